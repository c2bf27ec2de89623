using System;
using System.Linq;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ExplorationTests : GameHarness
    {
        readonly ITestOutputHelper output;
        public ExplorationTests(ITestOutputHelper output) { this.output = output; }

        void Screen(string what) { output.WriteLine(what + ": " + State + " | " + string.Join(" | ", Texts())); }

        [Fact]
        public void Probe()
        {
            ToMain();
            Do("tap /Menu/Main/Fight");
            Screen("fts");
            Do("tap /Menu/FightTypeSelect/Seek");
            Screen("seek nofix");
            Do("back");
            Do("gps 54.6872 25.2797", "tap /Menu/FightTypeSelect/Seek");
            Wait(1f);
            Screen("seek fix");
            Do("tap /Menu/Scanner/ScanButton");
            Wait(3f);
            Screen("scanned");
            foreach (Place p in ScannerScreenActions.allVisiblePlaces) output.WriteLine(p.GetType().Name + " " + ((IPlaceContent)p).placeObjectId + " " + GPSWrapper.WorldDistance(p, 25.2797, 54.6872));
            output.WriteLine("coins " + Info.currency1.intValue);
        }
    }
}
