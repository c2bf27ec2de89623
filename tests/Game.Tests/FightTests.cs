using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class FightTests : GameHarness
    {
        readonly ITestOutputHelper output;
        public FightTests(ITestOutputHelper output) { this.output = output; }

        static FightManager Fight { get { return UnityEngine.Object.FindObjectOfType<FightManager>(); } }

        static void Until(Func<bool> condition, float maxSeconds = 60f)
        {
            for (float t = 0f; !condition(); t += 1f / 30f)
            {
                Assert.True(t < maxSeconds, "timed out; fight " + Fight?.fightSubState + ", screen: " + string.Join(" | ", Texts()));
                PlayerLoop.Tick(1f / 30f);
            }
        }

        [Fact]
        public void Explore()
        {
            var sw = Stopwatch.StartNew();
            ToMain();
            output.WriteLine("main " + sw.ElapsedMilliseconds);
            Do("tap /Menu/Main/Fight", "tap /Menu/FightTypeSelect/QuickFight");
            WaitFor(() => Fight != null && Fight.fightSubState != FightManager.FightStateEnum.NotStarted);
            output.WriteLine("fight loaded " + sw.ElapsedMilliseconds + " " + Time.time);
            Until(() => Fight.fightSubState == FightManager.FightStateEnum.PlayerTurn);
            output.WriteLine("player turn " + sw.ElapsedMilliseconds + " " + Time.time);
            output.WriteLine(string.Join(" | ", Texts()));
            for (int i = 0; i < 30 && Fight.fightSubState != FightManager.FightStateEnum.Ended; i++)
            {
                Do("tap /Fight/UserActionSelect/AbilityButtons/Ability1Button");
                output.WriteLine("after tap " + string.Join(" | ", Texts()) + " power " + GameObject.Find("/Fight/UserActionSelect/PowerBar/Bar")?.activeInHierarchy);
                Do("tap /Fight/UserActionSelect/SecondClickCatcher");
                float t0 = Time.time;
                Until(() => Fight.fightSubState != FightManager.FightStateEnum.PlayerTurn);
                Until(() => Fight.fightSubState != FightManager.FightStateEnum.EnemyTurn);
                output.WriteLine("turn " + i + " took " + (Time.time - t0) + " real " + sw.ElapsedMilliseconds + " " + string.Join(" | ", Texts()));
            }
            output.WriteLine("end " + sw.ElapsedMilliseconds);
            Until(() => GameObject.Find("/DialogsManager/DialogWithFancyHeader(Clone)") != null, 10);
            output.WriteLine(string.Join(" | ", Texts()));
        }
    }
}
