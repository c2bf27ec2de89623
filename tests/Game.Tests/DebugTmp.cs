using Xunit;
using Xunit.Abstractions;
namespace Game.Tests {
    public class DebugTmp : GameHarness {
        readonly ITestOutputHelper o;
        public DebugTmp(ITestOutputHelper o) { this.o = o; }
        [Fact] public void Dbg() {
            o.WriteLine("c1 " + Info.currency1.intValue + " dev " + Info.userInfo.deviceId + " owned " + Info.userOwnedMonsters_list.Count);
            Wait(2);
            o.WriteLine("c1 " + Info.currency1.intValue);
        }
    }
}
