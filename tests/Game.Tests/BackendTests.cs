/*
 * Integration tests that run the game against the harness's test server and check what it does
 * when the server cannot be reached, when the server refuses a purchase, and when a request or an
 * answer is altered on the way. Each test steers the game with the GAME_SERVER_URL environment
 * variable, pointing it at a loopback port with no listener, at the real server, or at a Tamperer
 * proxy that rewrites JSON bodies in both directions. Results are checked on the local Info state
 * and again on ServerCopy, which asks the server through the game's own BackendAPI. The last two
 * tests skip the network and call BackendCalls directly to check how server data is merged and how
 * owned monsters are sorted.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ixreLia;
using ixreLia.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PersistentDataStructures;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's talk with its server: no connection, the answers its callers check, the hashes of both sides.</summary>
    public class BackendTests : GameHarness
    {
        /// <summary>
        /// Looks up the translated text for a key, so assertions match what the screen shows in the
        /// current language.
        /// </summary>
        static string T(string key) { return TranslationManager.instance.GetTranslationString(key); }

        /// <summary>
        /// Binding to port 0 lets the operating system pick a free port; once the probe is stopped
        /// nothing listens there, so the returned URL gives a refused connection. Tamperer also
        /// uses it to pick the port for its own listener.
        /// </summary>
        static string ClosedPortUrl()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        static StoreOffer Offer(int id)
        {
            // Searches every offer list; Single throws when the id is missing or appears twice, so
            // a changed offer table fails the test at once.
            return Info.allStoreOffers_list.SelectMany(list => list.items).Single(o => o.id == id);
        }

        /// <summary>The server's copy of this player, asked the way the game asks for it.</summary>
        static UserDataResponse ServerCopy()
        {
            UserDataResponse data = null;
            // Only the last argument, the callback, is given; WaitFor holds the test until the
            // callback has stored the answer, so the method returns the server's data rather than
            // null.
            BackendAPI.instance.GetUserData(null, null, null, null, null, null, null, d => data = d);
            WaitFor(() => data != null);
            return data;
        }

        [Fact]
        public void J3_WithTheServerDownTheNoInternetDialogOffersQuitAndLoadingGoesOnWhenItIsBack()
        {
            // Set before Restart so the start-up requests already go to the dead port.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", ClosedPortUrl());
            Restart(false);
            WaitFor(() => InternetConnectivityManager.instance.currentState == ConnectionState.NotConnected);
            // A short pause lets the dialog appear after the state changes; the failure message
            // lists every text on screen.
            Wait(0.5f);
            Assert.True(Shows(T("DIALOG_NO_INTERNET_TITLE")), string.Join(" | ", Texts()));
            Assert.Contains(T("QUIT"), Texts());
            Assert.Equal(AllPersistentInfo.UserDataStatus.NotAvailable, AllPersistentInfo.userDataStatus);

            // No tap follows this switch, so the game must retry by itself and finish loading to
            // pass the next wait.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.url);
            WaitFor(() => AllPersistentInfo.userDataStatus == AllPersistentInfo.UserDataStatus.UpToDate && State == S.title);
            Assert.Equal(ConnectionState.Connected, InternetConnectivityManager.instance.currentState);
            Assert.False(Shows(T("DIALOG_NO_INTERNET_TITLE")));
            // Info.allMonsters holding 40 or more entries shows that loading went on past the
            // reconnect.
            Assert.True(Info.allMonsters.Count >= 40);
        }

        [Fact]
        public void AnActionWhileTheServerIsDownIsCarriedOutWhenItIsBackSoTheChooseScreenChooses()
        {
            Do("tap /Menu/Title/Start");
            // The server goes down after the title screen but before the monster is chosen, so the
            // choice's own backend call is the one that fails.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", ClosedPortUrl());
            Do("tap /Menu/TutorialSelectMonster/Monster1");
            TapText(T("DIALOG_FIRST_MONSTER_CHOOSE"));
            WaitFor(() => InternetConnectivityManager.instance.currentState == ConnectionState.NotConnected);
            Wait(0.5f);
            Assert.True(Shows(T("DIALOG_NO_INTERNET_TITLE")));
            TapText(T("OK"));
            string result = null;
            BackendCalls.instance.BuyStoreOffer(Offer(1), r => result = r);
            // Checked right after the call with no wait: while offline, BuyStoreOffer must answer
            // "no internet" before it returns.
            Assert.Equal("no internet", result);
            // The chosen monster is not added locally while the server cannot confirm it.
            Assert.Empty(Info.userOwnedMonsters_list);

            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.url);
            // Reaching the fight state without another tap shows the held-back choice was sent
            // once the server was back.
            WaitFor(() => State == S.fight);
            Assert.Equal(new[] { Info.defaultMonster1Id }, Info.userOwnedMonsters_list.Select(m => m.monsterId));
            Assert.Equal(new[] { Info.defaultMonster1Id }, ServerCopy().userOwnedMonsters.Select(m => m.monsterId));
        }

        [Fact]
        public void TheServersNotEnoughAnswersPutBackItsCurrenciesAndOfferTheMatchingStoreTab()
        {
            ToMain();
            // The local purse says more than the server's (an old save or a changed memory value).
            Info.currency1.intValue = 5000;
            // Together with the line above, the local balances are raised to 5000 coins and 500
            // crystals while the server keeps its own.
            Info.currency2.intValue = 500;
            string soft = null, hard = null;
            BackendCalls.instance.BuyInventorySlot(ItemBoxType.CookieBox, r => soft = r, null);
            WaitFor(() => soft != null);
            // An empty string means success; the local coins then equal the server's 450 minus the
            // first slot price, so the server's balance replaced the local 5000.
            Assert.Equal("", soft);
            Assert.Equal(450 - Info.cookieSlotPrices[1].currency1, Info.currency1.intValue);
            Info.currency1.intValue = 5000;
            soft = null;
            // The second buy is refused by the server even though the local purse again shows
            // 5000, and the local coins are put back to the server's value.
            BackendCalls.instance.BuyInventorySlot(ItemBoxType.CookieBox, r => soft = r, null);
            WaitFor(() => soft != null);
            Assert.Equal("not enough", soft);
            Assert.Equal(450 - Info.cookieSlotPrices[1].currency1, Info.currency1.intValue);
            // Only the first purchase counted.
            Assert.Equal(4, Info.userInfo.cookieSlots);
            Assert.True(Shows(T("DIALOG_NOT_ENOUGH_CURRENCY1_SUBTITLE")));
            TapText(T("CANCEL"));

            BackendCalls.instance.BuyStoreOffer(Offer(22), r => hard = r);
            WaitFor(() => hard != null);
            Assert.Equal("", hard);
            // Offer 22 has already succeeded; the crystal balance is raised locally again before
            // trying offer 21.
            Info.currency2.intValue = 500;
            hard = null;
            BackendCalls.instance.BuyStoreOffer(Offer(21), r => hard = r);
            WaitFor(() => hard != null);
            Assert.Equal("not enough hard", hard);
            // The refusal puts the local crystals back to the server's balance, which offer 22
            // left at 0.
            Assert.Equal(0, Info.currency2.intValue);
            // Monster slots are the starting single slot plus the amount offer 22 gives.
            Assert.Equal(1 + Offer(22).getStoreGoods.amount, Info.userInfo.monsterSlots);
            Assert.True(Shows(T("DIALOG_NOT_ENOUGH_CURRENCY2_SUBTITLE")));
            TapText(T("TO_STORE"));
            // The TO_STORE button of the refusal dialog opens the store.
            Assert.True(DialogsManager.instance.IsDialogStoreVisible());

            UserDataResponse copy = ServerCopy();
            Assert.Equal(Info.currency1.intValue, copy.userCurrencies.currency1);
            Assert.Equal(0, copy.userCurrencies.currency2);
            Assert.Equal(Info.userInfo.monsterSlots, copy.userInfo.monsterSlots);
        }

        [Fact]
        public void AForgedRequestIsRefusedByTheServerAndTheGameEndsInItsBackendFailDialog()
        {
            ToMain();
            using (Tamperer cheat = new Tamperer(server.url))
            {
                // A cheat turns the cheap coin offer into the big one without signing it again.
                cheat.request = call => { if (call["theObject"]?["type"]?.ToString() == "offer") call["theObject"]["id"] = 2; };
                // The request hook set above changes the offer id in the body but leaves its hash
                // as it was, so the server should refuse the call.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", cheat.url);
                BackendCalls.instance.BuyStoreOffer(Offer(1));
                WaitFor(() => Shows(T("DIALOG_BACKEND_FAIL_TITLE")));
                // lastStatus is the status of the last POST through the proxy, here the server's
                // 403.
                Assert.Equal(403, cheat.lastStatus);
                // Coins and crystals stay at the new player's 450 and 25, locally here and on the
                // server below.
                Assert.Equal(450, Info.currency1.intValue);
                Assert.Equal(25, Info.currency2.intValue);

                // Switched back so ServerCopy talks to the server directly.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.url);
                UserDataResponse copy = ServerCopy();
                Assert.Equal(450, copy.userCurrencies.currency1);
                Assert.Equal(25, copy.userCurrencies.currency2);
                TapText(T("QUIT"));
                // Tapping QUIT in the failure dialog asks the player loop to quit.
                Assert.True(PlayerLoop.quitRequested);
            }
        }

        [Fact]
        public void AnAnswerWithABadHashIsRefusedByTheGame()
        {
            ToMain();
            using (Tamperer cheat = new Tamperer(server.url))
            {
                // The answer hook changes currency1 after the server has signed the answer.
                cheat.answer = reply => { if (reply["theObject"]?["currency1"] != null) reply["theObject"]["currency1"] = 99999; };
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", cheat.url);
                string result = null;
                BackendCalls.instance.BuyStoreOffer(Offer(1), r => result = r);
                WaitFor(() => Shows(T("DIALOG_BACKEND_FAIL_TITLE")));
                // The callback is never called, and the local coins keep 450 instead of taking the
                // edited 99999.
                Assert.Null(result);
                Assert.Equal(450, Info.currency1.intValue);
            }
        }

        [Fact]
        public void ARequestWithWordsOutsideAsciiAndATimeKeepsItsHashOnBothSides()
        {
            ToMain();
            OwnedMonster monster = Info.userOwnedMonsters_list[0];
            DateTime setTime = DateTime.UtcNow.AddMinutes(-5);
            string result = null;
            // Non-ASCII characters in the name and a DateTime in the body must hash the same on
            // the game and the server; an empty result means the server accepted the update.
            Info.UpdateUserOwnedMonster(monster.monsterId, displayname: "Żółw 龍 ñ", currenthealth: 12.5f, currenthealthsettime: setTime, onResult: r => result = r);
            WaitFor(() => result != null);
            Assert.Equal("", result);
            OwnedMonster copy = ServerCopy().userOwnedMonsters.Single();
            Assert.Equal("Żółw 龍 ñ", copy.displayName);
            Assert.Equal(12.5, copy.currentHealth);
            // Compared after ToUniversalTime so the copy's time matches even if it comes back as
            // local time.
            Assert.Equal(setTime, copy.currentHealthSetTime.ToUniversalTime());
        }

        [Fact]
        public void DataSavedOnTheDeviceThatIsOlderThanTheServersIsReplacedByItAtStart()
        {
            ToMain();
            OwnedMonster owned = Info.userOwnedMonsters_list[0];
            Info.currency1.intValue = 7;
            Info.userOwnedMonsters_list.Clear();
            Info.userOwnedMonsters.Clear();
            Info.userInfo.monsterSlots = 9;
            // Setting prevUserDataUpdateTimestamp to 0 marks the local save as older than the
            // server's data, so Restart takes the server's version of everything changed above.
            Info.prevUserDataUpdateTimestamp = 0;
            Restart();
            Assert.Equal(450, Info.currency1.intValue);
            Assert.Equal(1, Info.userInfo.monsterSlots);
            Assert.Equal(new[] { owned.monsterId }, Info.userOwnedMonsters_list.Select(m => m.monsterId));
            // Assert.Same checks that the dictionary and the list hold the same object, not two
            // copies.
            Assert.Same(Info.userOwnedMonsters_list[0], Info.userOwnedMonsters[owned.monsterId]);
        }

        [Fact]
        public void UserDataFromTheServerRebuildsTheListsWithoutDuplicatesStrongestFirst()
        {
            // Owned ids 4, 7, 4, 2 with experience 10, 500, 999, 80: the second 4 is dropped,
            // keeping the first with 10, and the rest sorts by experience as 7 (500), 2 (80), 4
            // (10). Discovered 4, 7, 7 becomes 4, 7, and the two entries for ingredient 3 keep the
            // first count, 2.
            UserDataResponse data = new UserDataResponse
            {
                userInfo = new UserInfo("d1") { monsterSlots = 5, cookieSlots = 4 },
                userCurrencies = new UserCurrencies("d1") { currency1 = 12, currency2 = 3 },
                userOwnedMonsters = new[] { 4, 7, 4, 2 }.Select((id, i) => new OwnedMonster("d1") { monsterId = id, experience = new[] { 10, 500, 999, 80 }[i] }).ToList(),
                userDiscoveredMonsters = new[] { 4, 7, 7 }.Select(id => new DiscoveredMonster { monsterId = id }).ToList(),
                userOwnedItemIngredients = new[] { new OwnedItem<ItemIngredient>(3, 2), new OwnedItem<ItemIngredient>(3, 9) }.ToList(),
            };
            // Index 6 is past the three monsters and comes back as 0.
            Info.currentUserMonster = 6;
            BackendCalls.instance.Callback_GetUserInfo_initial(data);
            Assert.Equal(5, Info.userInfo.monsterSlots);
            Assert.Equal(12, Info.currency1.intValue);
            Assert.Equal(3, Info.currency2.intValue);
            Assert.Equal(new[] { 7, 2, 4 }, Info.userOwnedMonsters_list.Select(m => m.monsterId));
            Assert.Equal(10, Info.userOwnedMonsters[4].experience);
            Assert.Equal(new[] { 4, 7 }, Info.userDiscoveredMonsters_list.Select(m => m.monsterId));
            Assert.Equal(2, Item.GetOwnedItemCount(3, ItemType.Ingredient));
            Assert.Equal(0, Info.currentUserMonster);
        }

        [Fact]
        public void SortingOwnedMonstersPutsTheStrongestFirstAndKeepsTheChosenOneChosen()
        {
            // The list is taken to start empty, so index 2 below points at monster 5. Monsters 9
            // and 5 tie at 50 experience and come out as 5 before 9; the chosen index follows
            // monster 5 to its new place, 1.
            Info.userOwnedMonsters_list.AddRange(new[] { new OwnedMonster { monsterId = 9, experience = 50 }, new OwnedMonster { monsterId = 3, experience = 700 }, new OwnedMonster { monsterId = 5, experience = 50 } });
            Info.currentUserMonster = 2;
            BackendCalls.instance.SortUserOwnedMonstersList();
            Assert.Equal(new[] { 3, 5, 9 }, Info.userOwnedMonsters_list.Select(m => m.monsterId));
            Assert.Equal(5, Info.userOwnedMonsters_list[Info.currentUserMonster].monsterId);
        }

        /// <summary>
        /// Between the game and its server: passes each call on, letting a test change a call or an
        /// answer on the way as a cheat (or a broken line) would.
        /// </summary>
        sealed class Tamperer : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            readonly HttpClient client = new HttpClient();
            readonly string target;
            /// <summary>
            /// A free port found by ClosedPortUrl becomes the proxy's own address.
            /// </summary>
            public readonly string url = ClosedPortUrl();
            /// <summary>
            /// The hooks do nothing by default; a test replaces one to edit the call or the answer
            /// as a JObject.
            /// </summary>
            public Action<JObject> request = call => { };
            public Action<JObject> answer = reply => { };
            /// <summary>
            /// volatile because the proxy's tasks write it while the test thread reads it.
            /// </summary>
            public volatile int lastStatus;

            public Tamperer(string target)
            {
                this.target = target;
                listener.Prefixes.Add(url);
                listener.Start();
                // The accept loop runs on a pool thread so the constructor returns at once.
                Task.Run(Loop);
            }

            async Task Loop()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once Dispose stops the listener; returning ends the
                    // loop.
                    try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                    // Each request is passed on its own task so a waiting request does not hold up
                    // the next one.
                    _ = Task.Run(() => Pass(context));
                }
            }

            async Task Pass(HttpListenerContext context)
            {
                string path = context.Request.Url.PathAndQuery.TrimStart('/');
                bool post = context.Request.HttpMethod == "POST";
                // Only POST bodies are parsed as JSON and passed through the request hook; GET
                // requests go to the server unchanged. The path and query are appended to the
                // target URL as they are.
                HttpResponseMessage reply = post
                    ? await client.PostAsync(target + path, new StringContent(Edit(new StreamReader(context.Request.InputStream).ReadToEnd(), request), Encoding.UTF8, "application/json"))
                    : await client.GetAsync(target + path);
                string text = await reply.Content.ReadAsStringAsync();
                // Only answers to POSTs are recorded and edited, and only when successful, so a
                // refusal such as 403 reaches the game as the server sent it.
                if (post)
                {
                    lastStatus = (int)reply.StatusCode;
                    if (reply.IsSuccessStatusCode) text = Edit(text, answer);
                }
                byte[] body = Encoding.UTF8.GetBytes(text);
                // Only the status and the body are copied back, the body written as UTF-8.
                context.Response.StatusCode = (int)reply.StatusCode;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }

            static string Edit(string json, Action<JObject> change)
            {
                // Parsing and writing back with Formatting.None happens even when the hook changes
                // nothing, so every body passed through Edit reaches the other side as compact
                // JSON.
                JObject message = JObject.Parse(json);
                change(message);
                return message.ToString(Formatting.None);
            }

            public void Dispose()
            {
                // Stopping the listener ends Loop through the exception in GetContextAsync.
                listener.Stop();
                listener.Close();
                client.Dispose();
            }
        }
    }
}
