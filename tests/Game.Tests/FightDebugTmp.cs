using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using ixreLia.UI;
namespace Game.Tests
{
    public class FightDebugTmp : GameHarness
    {
        readonly ITestOutputHelper o;
        public FightDebugTmp(ITestOutputHelper o) { this.o = o; }
        static FightManager Fight { get { return UnityEngine.Object.FindObjectOfType<FightManager>(); } }
        static void Until(Func<bool> c, float m = 60f) { for (float t = 0; !c(); t += 1f/30f) { Assert.True(t < m, "timeout"); PlayerLoop.Tick(1f/30f); } }
        [Fact]
        public void Coins()
        {
            ToMain();
            string res = null;
            Info.UpdateUserOwnedMonster(Info.userOwnedMonsters_list[0].monsterId, attack: 5000, onResult: r => res = r);
            WaitFor(() => res != null);
            Do("tap /Menu/Main/Fight", "tap /Menu/FightTypeSelect/QuickFight");
            WaitFor(() => Fight != null && Fight.fightSubState != FightManager.FightStateEnum.NotStarted);
            Until(() => Fight.fightSubState == FightManager.FightStateEnum.PlayerTurn && GameObject.Find("/Fight/UserActionSelect/SkipTurnButton") != null);
            Do("tap /Fight/UserActionSelect/AbilityButtons/Ability1Button", "tap /Fight/UserActionSelect/SecondClickCatcher");
            for (int i = 0; i < 60; i++)
            {
                var ds = UnityEngine.Object.FindObjectsOfType<DroppableObject>();
                o.WriteLine(Time.time + " " + Fight.fightSubState + " " + string.Join(", ", ds.Select(d => d.name + ":" + d.currentState + "@" + d.transform.position + " sp " + Player.Program.ScreenPointOf(d.gameObject) + " col " + d.GetComponent<Collider>().enabled)));
                PlayerLoop.Tick(0.1f);
                var c = ds.FirstOrDefault(d => d is Coin && d.currentState == DroppableObject.DropState.Enabled);
                if (c != null) {
                    Tap(c.gameObject);
                    o.WriteLine("collected " + FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().coinDropController.coinsCollected + " state " + c.currentState);
                    break;
                }
            }
            o.WriteLine("screen " + Screen.width + "x" + Screen.height + " cam " + Camera.main?.orthographicSize + " inputcam " + InputManager.instance?.cameraForInputDepth?.name);
        }
    }
}
