using System;
using System.Linq;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class SessionTests : GameHarness
    {
        readonly ITestOutputHelper output;
        public SessionTests(ITestOutputHelper output) { this.output = output; }

        void Screen(string what) { output.WriteLine(what + ": " + State + " | " + string.Join(" | ", Texts())); }

        [Fact]
        public void Probe()
        {
            ToMain();
            Do("tap /Menu/TopCurrency/Portrait", "tap /Menu/AccountInfo/Tabs/Friends");
            Screen("friends");
            Do("tap /Menu/AccountInfo/Friends/LogIn");
            Screen("login");
            Do("back", "back");
            Do("tap /Menu/TopCurrency/Coins/Add");
            Screen("store");
            foreach (var t in UnityEngine.Object.FindObjectsOfType<TouchableGameObject>().Where(t => t.visible)) output.WriteLine(t.gameObject.name + " " + t.transform.parent?.name);
        }
    }
}
