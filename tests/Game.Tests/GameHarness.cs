using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One fresh game a test, as a new process starts it: its own data folder, the statics back to their
    /// initial values, the server stand-in on a free port, MenuScene loaded through the start's builders.
    /// </summary>
    public abstract class GameHarness : IDisposable
    {
        const float frameTime = 1f / 30f;
        static List<Action> restoreStatics;

        /// <summary>Each game its own server stand-in, run as the README runs it, so games meet neither there nor in its memory.</summary>
        protected readonly ServerProcess server = new ServerProcess();
        readonly string dataDir;
        readonly string[] environment = { Environment.GetEnvironmentVariable("GAME_DATA_DIR"), Environment.GetEnvironmentVariable("GAME_SERVER_URL") };

        protected GameHarness()
        {
            dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.url);
            try
            {
                StartGame();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>A new process on the same device: statics, engine and PlayerPrefs cache start over.</summary>
        void StartGame(bool waitForData = true)
        {
            if (restoreStatics == null) restoreStatics = RecordStatics(typeof(AllPersistentInfo).Assembly, typeof(Go).Assembly);
            PlayerLoop.Reset();
            RestoreStatics();
            // The last game's AllPersistentInfo reads evriniaManagerMonoBehaviour.instance in its finalizer, which builds
            // one where none is set: let it run now, and clear what it built, not while this game builds its scene.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            PlayerLoop.Reset();
            RestoreStatics();
            typeof(PlayerPrefs).GetField("loadedFrom", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Player.Scenes.RegisterAll();
            Application.LoadLevel("MenuScene");
            if (waitForData) WaitFor(() => AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate && State == MenuStates.i.title, 30f);
        }

        /// <summary>Quits the game the way the player does (or, killed, without a word) and starts it again.</summary>
        protected void Restart(bool waitForData = true, bool killed = false)
        {
            if (!killed)
            {
                Application.Quit();
                PlayerLoop.Tick(frameTime);
            }
            EndGame();
            StartGame(waitForData);
        }

        static void RestoreStatics()
        {
            // Answers still coming in are queued under this lock, so the queues are emptied under it too.
            lock (typeof(ixreLia.Internal.evriniaManagerMonoBehaviour).GetField("_queueLock", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
            {
                restoreStatics.ForEach(restore => restore());
            }
        }

        /// <summary>
        /// Runs every class initializer once and records what it left, so each game can put the static
        /// fields (and the contents of static lists, dictionaries and arrays) back to it.
        /// </summary>
        static List<Action> RecordStatics(params Assembly[] assemblies)
        {
            List<Action> restore = new List<Action>();
            foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<')))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral))
                {
                    object value = field.GetValue(null);
                    if (value is Array array)
                    {
                        Array copy = (Array)array.Clone();
                        restore.Add(() => Array.Copy(copy, array, array.Length));
                    }
                    else if (value is IList list)
                    {
                        object[] items = list.Cast<object>().ToArray();
                        restore.Add(() => { list.Clear(); foreach (object item in items) list.Add(item); });
                    }
                    else if (value is IDictionary dictionary)
                    {
                        List<DictionaryEntry> entries = new List<DictionaryEntry>();
                        for (IDictionaryEnumerator e = dictionary.GetEnumerator(); e.MoveNext();) entries.Add(e.Entry);
                        restore.Add(() => { dictionary.Clear(); foreach (DictionaryEntry entry in entries) dictionary[entry.Key] = entry.Value; });
                    }
                    if (!field.IsInitOnly) restore.Add(() => field.SetValue(null, value));
                }
            }
            return restore;
        }

        /// <summary>
        /// Stops the game and lets the requests still on their way come back, so their answers reach this
        /// game's queue (which the next start clears) and not the next game.
        /// </summary>
        static void EndGame()
        {
            PlayerLoop.Reset();
            System.Threading.Thread.Sleep(200);
        }

        public void Dispose()
        {
            EndGame();
            server.Dispose();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", environment[0]);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", environment[1]);
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }

        /// <summary>The server stand-in's own program on a free port; killed with the game.</summary>
        protected sealed class ServerProcess : IDisposable
        {
            readonly Process process;
            public readonly string url;

            public ServerProcess()
            {
                ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
                start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
                start.ArgumentList.Add("--port");
                start.ArgumentList.Add("0");
                process = Process.Start(start);
                string line = process.StandardOutput.ReadLine();
                Assert.True(line != null && line.Contains("http://127.0.0.1:"), "the server stand-in did not start: " + line);
                url = line.Substring(line.IndexOf("http://"));
            }

            public void Dispose()
            {
                process.Kill(true);
                process.WaitForExit();
                process.Dispose();
            }
        }

        protected static StateMachine.State<GlobalGameStateManager> State { get { return GlobalGameStateManager.instance.stateMachine.State; } }

        protected static MenuStates S { get { return MenuStates.i; } }

        protected static AllPersistentInfo Info { get { return AllPersistentInfo.instance; } }

        /// <summary>Start commands (tap/drag/type/gps/wait/back) exactly as the start runs them.</summary>
        protected static void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Assert.True(Player.Program.Execute(command), "the game quit at: " + command);
            }
        }

        protected static void Wait(float seconds)
        {
            Player.Program.Run(seconds);
        }

        /// <summary>Runs frames until the condition holds; fails after maxSeconds.</summary>
        protected static void WaitFor(Func<bool> condition, float maxSeconds = 15f)
        {
            for (float t = 0f; !condition(); t += 0.1f)
            {
                Assert.True(t < maxSeconds, "timed out; state " + GlobalGameStateManager.instance.stateMachine?.State + ", data " + AllPersistentInfo.userDataStatus + ", screen: " + string.Join(" | ", Texts()));
                Player.Program.Run(0.1f);
            }
        }

        /// <summary>Texts of the active Text2D and TextMesh objects.</summary>
        protected static List<string> Texts()
        {
            return UnityEngine.Object.FindObjectsOfType<Text2D>().Select(t => t.text)
                .Concat(UnityEngine.Object.FindObjectsOfType<TextMesh>().Select(t => t.text))
                .Where(t => !string.IsNullOrEmpty(t)).ToList();
        }

        protected static bool Shows(string text)
        {
            return Texts().Any(t => t.Contains(text));
        }

        /// <summary>A tap on this object, as the start's tap does for a path (for rows that share a name); then frames run for thenWait seconds.</summary>
        protected static void Tap(GameObject target, float thenWait = 0.5f)
        {
            Assert.True(target != null && target.activeInHierarchy, "nothing to tap");
            Vector2 p = Player.Program.ScreenPointOf(target);
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Input.SetTouches(new Touch { position = p, phase = phase, tapCount = 1, deltaTime = frameTime });
                PlayerLoop.Tick(frameTime);
            }
            Input.SetTouches();
            if (thenWait > 0f) Wait(thenWait);
        }

        /// <summary>A lost quick fight of the first monster in which this many coins were picked up, reported to the challenges as the fight does.</summary>
        protected static void FightEndedWithCoins(int coins)
        {
            ChallengeFightInfo fight = new ChallengeFightInfo();
            fight.player1Info.coinsCollected = coins;
            ChallengesManager.instance.UserEndedFight(Info.userOwnedMonsters_list[0], Info.userOwnedMonsters_list[0], false, FightType.RandomPlayer, null, fight);
        }

        /// <summary>Coins or bombs lying on the ground ready to be picked (the pool keeps the others out of sight).</summary>
        protected static List<DroppableObject> Dropped<T>() where T : Component
        {
            Vector3 pool = FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().coinDropController.droppableObjectPoolHolder.position;
            return UnityEngine.Object.FindObjectsOfType<DroppableObject>().Where(d => d.GetComponent<T>() != null && d.currentState == DroppableObject.DropState.Enabled && d.transform.position != pool).ToList();
        }

        /// <summary>The landed coin farthest from the landed bomb (drops may overlap, and a tap where both lie takes the bomb); null before both have landed.</summary>
        protected static GameObject CoinAwayFromTheBomb()
        {
            List<DroppableObject> bombs = Dropped<Bomb>();
            return bombs.Count == 0 ? null : Dropped<Coin>().OrderByDescending(c => (c.transform.position - bombs[0].transform.position).sqrMagnitude).FirstOrDefault()?.gameObject;
        }

        /// <summary>Taps the touchable that holds the active text.</summary>
        protected static void TapText(string text)
        {
            Text2D label = UnityEngine.Object.FindObjectsOfType<Text2D>().LastOrDefault(t => t.text == text);
            Assert.True(label != null, "no text \"" + text + "\" on screen: " + string.Join(" | ", Texts()));
            Tap(label.GetComponentInParent<TouchableGameObject>().gameObject);
        }

        /// <summary>The first monster hired and discovered as the tutorial does, the tutorials done, then Start: the main screen.</summary>
        protected static void ToMain()
        {
            string bought = null, discovered = null;
            Info.BuyMonster(Info.defaultMonster1Id, r => bought = r);
            WaitFor(() => bought != null);
            Assert.Equal("", bought);
            Info.AddUserDiscoveredMonster(Info.defaultMonster1Id, r => discovered = r);
            WaitFor(() => discovered != null);
            foreach (TutorialManager.TutorialStates tutorial in Enum.GetValues(typeof(TutorialManager.TutorialStates)))
                Info.userInfo.tutorialProgress.Set(tutorial);
            Do("tap /Menu/Title/Start");
            WaitFor(() => State == S.main);
        }

        /// <summary>
        /// As a player finds and hires a monster: a scan near Paris, the camera at a spot of a monster not owned, a tap
        /// on it (its fight is left at once), then in the monstropedia a slot from the store and the hire. Its id.
        /// </summary>
        protected static int HireAnother()
        {
            Do("tap /Menu/Main/Fight", "gps 48.8566 2.3522", "tap /Menu/FightTypeSelect/Seek", "tap /Menu/Scanner/ScanButton");
            ScannerScreenActions scanner = MenuScreenToGameObjectLinker.instance.screenScanner.GetComponent<ScannerScreenActions>();
            WaitFor(() => scanner.scanButtonCollider.enabled);
            Func<PersistentDataStructures.Place, int> monster = p => ((PersistentDataStructures.IPlaceContent)p).placeObjectId;
            PersistentDataStructures.Place place = ScannerScreenActions.allVisiblePlaces.First(p => PersistentDataStructures.Place.GetPlaceObjectTypeForId(monster(p)) == PersistentDataStructures.PlaceObjectType.Monster && !Info.userOwnedMonsters.ContainsKey(monster(p)));
            int id = monster(place), index = ScannerScreenActions.allVisiblePlaces.IndexOf(place);
            Tap(scanner.spotHolder.GetComponentsInChildren<MapVisualSpot>().Single(s => s.place == place).gameObject);
            Do("tap /Menu/Scanner/Spots/MapSpotInfo(Clone)/SearchButton", FormattableString.Invariant($"gps {place.lat - 0.0003} {place.lon}"));
            ARGyroObjectHolderController holder = MenuScreenToGameObjectLinker.instance.screenCamera.GetComponentsInChildren<ARGyroMonsterHolderController>().Single(h => h.chosenIndexInAllVisiblePlacesList == index);
            Tap(holder.actionButtonHolder.GetComponentInChildren<GUIButton2D>().gameObject);
            WaitFor(() => UnityEngine.Object.FindObjectOfType<FightManager>() != null && !LoadingScreenManager.instance.visible);
            Do("back");
            TapText(TranslationManager.instance.GetTranslationString("LEAVE"));
            WaitFor(() => State == S.fightTypeSelect);
            Do("tap /Menu/FightTypeSelect/Back", "tap /Menu/TopRow/Monstropedia");
            Tap(MenuScreenToGameObjectLinker.instance.screenMonstropedia.GetComponentsInChildren<CreatureSlotItem>().Single(s => s.creatureId == id).gameObject);
            Assert.Same(S.monsterInfo, State);
            Do("tap /Menu/ManageMonster/Hire");
            TapText(TranslationManager.instance.GetTranslationString("TO_STORE"));
            Tap(UnityEngine.Object.FindObjectsOfType<StoreOfferSlotItem>().Single(o => o.storeOffer.getStoreGoods is PersistentDataStructures.StoreGoodsMonsterSlot && o.storeOffer.getStoreGoods.amount == 1).buyButton.gameObject);
            WaitFor(() => Shows(TranslationManager.instance.GetTranslationString("NICE")));
            TapText(TranslationManager.instance.GetTranslationString("NICE"));
            Do("tap /DialogsManager/DialogStore(Clone)/CloseButton", "tap /Menu/ManageMonster/Hire");
            WaitFor(() => State == S.main);
            return id;
        }
    }
}
