/*
 * Drives the exploration flow through the harness's "tap", "gps" and "back" commands, then asserts
 * on scene objects and on the persistent Info data. The helpers are meant to be called in order:
 * ToScanner sets a GPS fix between the Fight and Seek taps, Scan waits until a scan has finished,
 * SearchFromMap opens the AR camera on one place, WalkSouthOf moves the fix near that place, and
 * TapAction starts the place's interaction. The tests share the static
 * ScannerScreenActions.allVisiblePlaces list, and look places up by their index in it, so the scan
 * and the later lookups see the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Exploration (jobs.md G): fight type select, the GPS map and its scans, the AR camera, chests and talks.</summary>
    public class ExplorationTests : GameHarness
    {
        /// <summary>
        /// Paris is used wherever a generated, non-POI place is needed.
        /// </summary>
        const double parisLat = 48.8566, parisLon = 2.3522;
        /// <summary>
        /// The tests rely on a Vilnius fix yielding a POI monster place, exactly one dialog place
        /// and an active area challenge.
        /// </summary>
        const double vilniusLat = 54.6872, vilniusLon = 25.2797;
        /// <summary>
        /// Path of the open fancy-header dialog clone, used to check that no dialog is left open
        /// and to reach the chest dialog's button.
        /// </summary>
        const string dialog = "/DialogsManager/DialogWithFancyHeader(Clone)";

        /// <summary>
        /// Resolved again on every access, so it always reads the scanner component currently
        /// linked to the screen.
        /// </summary>
        static ScannerScreenActions Scanner { get { return MenuScreenToGameObjectLinker.instance.screenScanner.GetComponent<ScannerScreenActions>(); } }

        static string Tr(string id) { return TranslationManager.instance.GetTranslationString(id); }

        /// <summary>
        /// Invariant formatting keeps "." as the decimal separator, so the command reads "gps
        /// 48.8566 2.3522" under any culture rather than "48,8566".
        /// </summary>
        static void Gps(double lat, double lon) { Do(FormattableString.Invariant($"gps {lat} {lon}")); }

        static void ToScanner(double lat, double lon)
        {
            // The fix is given after Fight and before Seek; J28 shows that Seek without a fix asks
            // for consent instead of opening the scanner.
            ToMain();
            Do("tap /Menu/Main/Fight");
            Gps(lat, lon);
            Do("tap /Menu/FightTypeSelect/Seek");
            WaitFor(() => State == S.scanner);
        }

        static void Scan()
        {
            Do("tap /Menu/Scanner/ScanButton");
            // The tests treat the re-enabled scan button collider as the sign that the scan is
            // done and its places are set.
            WaitFor(() => Scanner.scanButtonCollider.enabled);
        }

        static MapVisualSpot[] Spots() { return Scanner.spotHolder.GetComponentsInChildren<MapVisualSpot>(); }

        /// <summary>
        /// Tiles form a 5×5 grid named by index: (2, 2) is the centre, (0, 0) the south-west corner
        /// and (4, 4) the north-east one.
        /// </summary>
        static MapTile Tile(int ix, int iy) { return GameObject.Find("/Menu/Scanner/Tiles/MapTile[" + ix + ", " + iy + "]").GetComponent<MapTile>(); }

        /// <summary>The slippy-map tile of a position (x east from the antimeridian, y south from 85.05° N).</summary>
        static (int x, int y) WebMercatorTile(double lat, double lon, int zoom)
        {
            // n is the number of tiles per axis at this zoom. For longitude 20.25 at zoom 17, n =
            // 131072, and 200.25 / 360 × 131072 = 72908.8 floors to x = 72908.
            double n = Math.Pow(2, zoom), latRad = lat * Math.PI / 180;
            return ((int)Math.Floor((lon + 180) / 360 * n), (int)Math.Floor((1 - Math.Asinh(Math.Tan(latRad)) / Math.PI) / 2 * n));
        }

        /// <summary>Taps the place's spot on the map and the search button of its bubble: the camera.</summary>
        static ARGyroObjectHolderController SearchFromMap(Place place)
        {
            // Single fails the test unless exactly one spot shows the place.
            Tap(Spots().Single(s => s.place == place).gameObject);
            Do("tap /Menu/Scanner/Spots/MapSpotInfo(Clone)/SearchButton");
            Assert.Same(S.camera, State);
            // Inactive holders are included; the holder is chosen by matching its index against
            // the place's index in allVisiblePlaces.
            return MenuScreenToGameObjectLinker.instance.screenCamera.GetComponentsInChildren<ARGyroObjectHolderController>(true)
                .Single(h => h.chosenIndexInAllVisiblePlacesList == ScannerScreenActions.allVisiblePlaces.IndexOf(place));
        }

        /// <summary>Stands this many metres south of the place, so it lies straight ahead of the AR camera.</summary>
        static void WalkSouthOf(Place place, double metres) { Gps(place.lat - metres / 111195.0, place.lon); }

        static void TapAction(ARGyroObjectHolderController holder)
        {
            // The action button only appears once the player is near enough: J32 sees it hidden at
            // 110 m and usable at 30 m.
            Assert.True(holder.actionButtonHolder.activeInHierarchy, "no action button");
            Tap(holder.actionButtonHolder.GetComponentInChildren<GUIButton2D>().gameObject);
        }

        [Fact]
        public void J30_TheMapShowsTheWebMercatorTilesAroundThePlayerAtTheZoomOfItsLatitude()
        {
            ToScanner(10.5, 20.25);
            // Each case pairs a fix with the zoom the map must choose for its latitude; ±179.999
            // put the centre in the last and first columns, which tests the wrap-around at the
            // antimeridian.
            foreach ((double lat, double lon, int zoom) in new[] { (10.5, 20.25, 17), (vilniusLat, vilniusLon, 16), (-70.3, -60.3, 15), (80.2, 15.6, 14), (64.1, 179.999, 16), (64.1, -179.999, 16) })
            {
                Gps(lat, lon);
                (int x, int y) = WebMercatorTile(lat, lon, zoom);
                // Columns wrap but rows do not: at zoom 16, last = 65535, so x = 65535 plus 2
                // gives 65537 & 65535 = 1.
                int last = (1 << zoom) - 1;
                MapTile centre = Tile(2, 2), southWest = Tile(0, 0), northEast = Tile(4, 4);
                Assert.Equal((x, y, zoom), (centre.x, centre.y, centre.zoomLevel));
                // South-west lies two columns west and two rows south, and slippy-map y grows
                // southward, hence y + 2.
                Assert.Equal(((x - 2) & last, y + 2), (southWest.x, southWest.y));
                Assert.Equal(((x + 2) & last, y - 2), (northEast.x, northEast.y));
            }
            // Only the centre tile of the last fix must finish loading its texture.
            WaitFor(() => Tile(2, 2).loadedTexture != null);
        }

        [Fact]
        public void J28_SeekWithoutALocationAsksForItAndWithAFixOpensTheScanner()
        {
            ToMain();
            // No gps command has run yet, so Seek must show the consent dialog and stay on fight
            // type select.
            Do("tap /Menu/Main/Fight", "tap /Menu/FightTypeSelect/Seek");
            Assert.Contains(Tr("DIALOG_GPS_CONSENT_TITLE"), Texts());
            Assert.Same(S.fightTypeSelect, State);
            // Back closes the consent dialog, and Seek is then tapped again once a fix exists.
            Do("back");
            Gps(vilniusLat, vilniusLon);
            Do("tap /Menu/FightTypeSelect/Seek");
            Assert.Same(S.scanner, State);
            Assert.Null(GameObject.Find(dialog));
        }

        [Fact]
        public void J30_AScanCostsItsPriceAndPlacesFiveSpotsInRangeAtLeast80mApart()
        {
            ToScanner(parisLat, parisLon);
            int price = Info.allOtherItems[AllPersistentInfo.SCAN_PRICE_ID].priceCurrency1;
            Scan();
            // 450 is the coin balance the harness starts with.
            Assert.Equal(450 - price, Info.currency1.intValue);
            List<Place> places = ScannerScreenActions.allVisiblePlaces;
            Assert.Equal(5, places.Count);
            // Same places in the same order in the visible list, the map spots and the persisted
            // generated places.
            Assert.Equal(places, Spots().Select(s => s.place));
            Assert.Equal(places, Info.allGeneratedPlaces.Cast<Place>());
            // WorldDistance takes the longitude before the latitude.
            Assert.All(places, p => Assert.True(GPSWrapper.WorldDistance(p, parisLon, parisLat) < ScannerScreenActions.scannerLongRadiusInKilometers));
            // Every ordered pair is checked, so each pair is measured twice.
            foreach (Place a in places)
                foreach (Place b in places.Where(b => b != a))
                    Assert.True(GPSWrapper.WorldDistance(a, b) >= ScannerScreenActions.minDistanceAmongRandomPlacesInKilometers, a + " is too near " + b);
        }

        [Fact]
        public void J30_AScanWithoutEnoughCoinsOffersTheStoreAndPlacesNothing()
        {
            ToScanner(parisLat, parisLon);
            // One coin short of the scan price.
            Info.currency1.intValue = Info.allOtherItems[AllPersistentInfo.SCAN_PRICE_ID].priceCurrency1 - 1;
            Do("tap /Menu/Scanner/ScanButton");
            Assert.Contains(Tr("DIALOG_NOT_ENOUGH_CURRENCY1_TEXT"), Texts());
            TapText(Tr("TO_STORE"));
            Assert.NotNull(GameObject.Find("/DialogsManager/DialogStore(Clone)"));
            // A refused scan places no spots and leaves the button usable.
            Assert.Empty(Spots());
            Assert.True(Scanner.scanButtonCollider.enabled);
        }

        [Fact]
        public void J31_TheSelectorSwapsTheCurrentMonsterForAnotherOwnedOne()
        {
            ToMain();
            // With one more monster hired, the selector lists just the other one, which must be
            // the default monster 1.
            HireAnother();
            Do("tap /Menu/Main/Fight", "tap /Menu/UserMonsterSelector/Swap");
            UserMonsterSelectorActions selector = MenuScreenToGameObjectLinker.instance.screenUserMonsterSelector.GetComponent<UserMonsterSelectorActions>();
            UserMonsterListItem other = selector.userMonstersList.listItems.Single().GetComponent<UserMonsterListItem>();
            Assert.Equal(Info.defaultMonster1Id, other.monster.monsterId);
            Tap(other.gameObject);
            // The chosen monster becomes the current one in Info and in the selector, and the
            // selector closes.
            Assert.Equal(Info.defaultMonster1Id, Info.userOwnedMonsters_list[Info.currentUserMonster].monsterId);
            Assert.Equal(Info.defaultMonster1Id, selector.currentUserMonster.monster.monsterId);
            Assert.False(selector.isVisible);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void J32_WalkingUpToAMonsterSpotShowsItsFightAndStartsTheGPSFight(bool pointOfInterest)
        {
            if (pointOfInterest) ToScanner(vilniusLat, vilniusLon);
            else ToScanner(parisLat, parisLon);
            Scan();
            // First fails the test if no place matches the wanted POI kind with a fight
            // interaction and a monster object.
            Place place = ScannerScreenActions.allVisiblePlaces.First(p => (p is POIPlace) == pointOfInterest && ((IPlaceContent)p).interactionType == InteractionType.Fight
                && Place.GetPlaceObjectTypeForId(((IPlaceContent)p).placeObjectId) == PlaceObjectType.Monster);
            ARGyroObjectHolderController holder = SearchFromMap(place);
            Assert.IsType<ARGyroMonsterHolderController>(holder);
            // At 110 m the holder shows the go-closer hint; at 30 m the action button is expected.
            WalkSouthOf(place, 110);
            Assert.True(holder.goCloserInfo.activeInHierarchy);
            Assert.False(holder.actionButtonHolder.activeInHierarchy);
            WalkSouthOf(place, 30);
            TapAction(holder);
            Assert.Same(S.fight, State);
            Assert.Equal(pointOfInterest ? FightType.GPSPOISpot : FightType.GPSRandomSpot, Info.fightType);
            Assert.Equal(((IPlaceContent)place).placeObjectId, Info.chosenEnemyMonster.monsterId);
        }

        [Fact]
        public void J33_AChestOpensForItsDrinkAndItsRewardsAreAddedOnce()
        {
            ToScanner(parisLat, parisLon);
            Scan();
            // Each rescan moves the fix 0.01° north (about 1.1 km); i reaches 12 after 11 rescans
            // plus the first scan, and the test then fails.
            for (int i = 1; !ScannerScreenActions.allVisiblePlaces.Any(IsChest); i++)
            {
                Assert.True(i < 12, "no chest in " + i + " scans");
                Gps(parisLat + i * 0.01, parisLon);
                Scan();
            }
            Place chest = ScannerScreenActions.allVisiblePlaces.First(IsChest);
            ARGyroObjectHolderController holder = SearchFromMap(chest);
            WalkSouthOf(chest, 30);
            int coins = Info.currency1.intValue;
            int items = OwnedItems();
            TapAction(holder);
            Assert.Contains(Tr("DIALOG_CHESTOPEN_CAPTION"), Texts());
            Do("tap " + dialog + "/ContentVisuals/ActionButton");
            WaitFor(() => GameObject.Find(dialog + "/ContentHolder/DialogContentChestRewards(Clone)") != null);
            // An empty count text counts as one item; otherwise the first character is dropped and
            // the rest is parsed, so a one-character prefix followed by 3 counts 3.
            int dropped = UnityEngine.Object.FindObjectsOfType<DroppedItemInDialogs>().Sum(d => d.countText.text == "" ? 1 : int.Parse(d.countText.text.Substring(1)));
            Assert.InRange(dropped, 2, 6);
            // Opening costs the price of drink 21, rounded up.
            Assert.Equal(coins - Mathf.CeilToInt((float)Info.allItemDrinks[21].priceCurrency1), Info.currency1.intValue);
            // An opened chest is removed from both the visible list and the persisted places.
            Assert.DoesNotContain(chest, ScannerScreenActions.allVisiblePlaces);
            Assert.DoesNotContain(chest, Info.allGeneratedPlaces);
            TapText(Tr("NICE"));
            WaitFor(() => State == S.scanner);
            // Waits so the rewards can be saved, then restarts to check that they persisted and
            // were added only once.
            Wait(1f);
            Assert.Equal(items + dropped, OwnedItems());
            Restart();
            Assert.Equal(items + dropped, OwnedItems());
        }

        /// <summary>
        /// Only a GeneratedPlace whose object id maps to a treasure chest counts.
        /// </summary>
        static bool IsChest(Place place) { return place is GeneratedPlace && Place.GetPlaceObjectTypeForId(((IPlaceContent)place).placeObjectId) == PlaceObjectType.TreasureChest; }

        /// <summary>
        /// Sums ingredient and cookie counts, which are the kinds the chest test expects to be
        /// dropped.
        /// </summary>
        static int OwnedItems() { return Info.userOwnedItemIngredients.Values.Sum(i => i.count) + Info.userOwnedItemCookies.Values.Sum(i => i.count); }

        [Fact]
        public void J34_TalkingToTheMonsterOfAnAreaChallengeToTheEndCountsForIt()
        {
            ToScanner(vilniusLat, vilniusLon);
            // Exactly one area challenge must be active at the Vilnius fix, and its single
            // challenge is the one to count the talk.
            ChallengeChainEnterArea area = ChallengesManager.instance.activeChallenges.OfType<ChallengeChainEnterArea>().Single();
            ChallengeSingle talk = area.GetChallengeSingle();
            Assert.IsType<ChallengeDefeatMonsterAtGeneratedPlace>(talk);
            Scan();
            Place place = ScannerScreenActions.allVisiblePlaces.Single(p => ((IPlaceContent)p).interactionType == InteractionType.Dialog);
            ARGyroObjectHolderController holder = SearchFromMap(place);
            WalkSouthOf(place, 30);
            TapAction(holder);
            Assert.NotNull(GameObject.Find("/DialogsManager/DialogConversation(Clone)"));
            // Taps through at most 10 lines; the progress must stay 0 while the conversation is
            // open.
            for (int line = 0; line < 10 && GameObject.Find("/DialogsManager/DialogConversation(Clone)") != null; line++)
            {
                Assert.Equal(0, talk.progressCount);
                Do("tap /DialogsManager/DialogConversation(Clone)/ActionButton");
            }
            // Progress reaches 1 only once the conversation has closed, and the player is left on
            // the camera.
            Assert.Equal(1, talk.progressCount);
            Assert.True(talk.IsCompleted());
            Assert.Same(S.camera, State);
        }
    }
}
