// The start's stand-in for MenuScene and the menu prefabs its screens instantiate (blank art).
using System;
using System.Collections.Generic;
using UnityEngine;
using ixreLia.Audio;
using ixreLia.UI;
using static Player.DialogPrefabs;

namespace Player
{
    /// <summary>
    /// Builds MenuScene entirely in code. Register ties the scene name and each menu prefab path to
    /// a builder. Build assembles the cameras, input, audio and screens, and the helpers after the
    /// prefab section build the parts every screen repeats.
    /// </summary>
    public static class MenuSceneBuilder
    {
        /// <summary>
        /// Prefab and List load by this prefix plus a short name. For example,
        /// Prefab("ChallengeRow") loads "Player/Menu/ChallengeRow", which is exactly the path
        /// registered in Register.
        /// </summary>
        const string prefabs = "Player/Menu/";
        /// <summary>Layer of the menu's 3D monster: only the preview camera draws it.</summary>
        const int monster3DLayer = 9;
        /// <summary>
        /// This must equal MapObjects.arLayer. The UI camera's mask below leaves this layer out so
        /// that only the AR camera draws those objects.
        /// </summary>
        const int arLayer = 8;
        /// <summary>
        /// Each name becomes a one-shot AudioEffect loaded from resources. MenuMusic is added
        /// separately as looping music.
        /// </summary>
        static readonly string[] menuSounds = { "Scanner", "Dismiss", "MutagensSpend", "ChestReward", "CoinPickUp" };
        static readonly Color white = Color.white;
        /// <summary>
        /// Grey marks disabled leaderboard items and the locked and unavailable colours of ability
        /// rows.
        /// </summary>
        static readonly Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);

        public static void Register()
        {
            // The scene builder is registered under the name "MenuScene". The asset entries that
            // follow cover every row and slot prefab the screens load.
            PlayerLoop.RegisterScene("MenuScene", Build);

            // The three carousel items share BuildCharSelectItem and differ only in object name
            // and sprite.
            PlayerLoop.RegisterAsset(prefabs + "CharSelectMonster", () => BuildCharSelectItem("CharSelectMonster", "Icons/none"));
            PlayerLoop.RegisterAsset(prefabs + "CharSelectEmpty", () => BuildCharSelectItem("CharSelectEmpty", "Menu/SlotEmpty"));
            PlayerLoop.RegisterAsset(prefabs + "CharSelectBuy", () => BuildCharSelectItem("CharSelectBuy", "Menu/SlotBuy"));
            PlayerLoop.RegisterAsset(prefabs + "SwipeCatcher", BuildSwipeCatcher);
            PlayerLoop.RegisterAsset(prefabs + "ChallengeRow", BuildChallengeRow);
            PlayerLoop.RegisterAsset(prefabs + "CreatureSlot", BuildCreatureSlotPrefab);
            // Both rows use BuildMonstropediaRow with a different list item type. The generic
            // constraint requires the companions type to derive from
            // MonstropediaMonsterListItemInfo.
            PlayerLoop.RegisterAsset(prefabs + "MonstropediaRow", () => BuildMonstropediaRow<MonstropediaMonsterListItemInfo>("MonstropediaRow"));
            PlayerLoop.RegisterAsset(prefabs + "CompanionsRow", () => BuildMonstropediaRow<MonstropediaCompanionsListItemInfo>("CompanionsRow"));
            PlayerLoop.RegisterAsset(prefabs + "CraftingRow", BuildCraftingRow);
            PlayerLoop.RegisterAsset(prefabs + "CraftingSlot", BuildCraftingSlot);
            PlayerLoop.RegisterAsset(prefabs + "InventoryItemButton", BuildInventoryItemButton);
            PlayerLoop.RegisterAsset(prefabs + "InventoryLockedButton", BuildInventoryLockedButton);
            PlayerLoop.RegisterAsset(prefabs + "UserMonsterRow", BuildUserMonsterRow);
            PlayerLoop.RegisterAsset(prefabs + "AbilityBox", BuildAbilityBox);
            PlayerLoop.RegisterAsset(prefabs + "AbilityRow", BuildAbilityRow);
            // Leaderboard and friend entries are registered without the Player/Menu/ prefix and
            // share one builder.
            PlayerLoop.RegisterAsset("LeaderboardEntry", () => BuildLeaderboardEntry("LeaderboardEntry"));
            PlayerLoop.RegisterAsset("FriendEntry", () => BuildLeaderboardEntry("FriendEntry"));
        }

        /// <summary>Cameras, input, managers, then the screens under /Menu (all inactive until their state shows them).</summary>
        static void Build()
        {
            GameObject uiCameraObject = new GameObject("UICamera");
            // Tagging it MainCamera makes it the camera returned by Camera.main.
            uiCameraObject.tag = "MainCamera";
            // At z -10 the orthographic camera looks along +z at the menu, whose objects lie
            // between z 5 and z -8. An orthographicSize of 5 makes the view 10 units tall.
            uiCameraObject.transform.position = new Vector3(0f, 0f, -10f);
            Camera uiCamera = uiCameraObject.AddComponent<Camera>();
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = 5f;
            uiCamera.depth = 1f;
            // With layers 8 and 9 the mask is ~(256 | 512) = ~768, so the UI camera draws
            // everything except the AR and monster-preview objects. Depth 1 places it after the
            // preview camera at 0 and before the AR camera at 5.
            uiCamera.cullingMask = ~((1 << arLayer) | (1 << monster3DLayer));
            uiCameraObject.AddComponent<Camera2DPositioner>();

            // Input depth is measured through the orthographic UI camera, the one that draws the
            // buttons built below.
            new GameObject("InputManager").AddComponent<InputManager>().cameraForInputDepth = uiCamera;

            GameObject managers = new GameObject("MenuManagers");
            AudioPlayer audioPlayer = managers.AddComponent<AudioPlayer>();
            // The music entry goes first and the five menuSounds follow, six effects in all.
            List<AudioEffect> sounds = new List<AudioEffect> { new AudioEffect { name = "MenuMusic", volume = 1f, loop = true, playAsMusic = true, loadFromResources = true } };
            foreach (string sound in menuSounds)
            {
                sounds.Add(new AudioEffect { name = sound, volume = 1f, loadFromResources = true });
            }
            // The effect list is handed over through Set by field name, not with a direct field
            // write.
            Set(audioPlayer, "_audioEffects", sounds);
            // The single GeneralActions instance is passed to the screens whose back buttons use
            // its BackClick.
            GeneralActions general = managers.AddComponent<GeneralActions>();

            // The blocker is built as its own root, outside /Menu, before any screen exists.
            BuildScreenBlocker();

            GameObject root = new GameObject("Menu");
            // The linker sits on the Menu root and gets one reference per screen. Every Build
            // method returns its screen already inactive through Off.
            MenuScreenToGameObjectLinker linker = root.AddComponent<MenuScreenToGameObjectLinker>();
            Transform menu = root.transform;
            linker.screenBackground = BuildBackground(menu);
            linker.screenTopRow = BuildTopRow(menu, general);
            linker.screenTopCurrency = BuildTopCurrency(menu);
            linker.screenTitle = BuildTitle(menu);
            linker.screenMonster3D = BuildMonster3D(menu);
            linker.screenMonsterNameAndHP = BuildMonsterNameAndHP(menu);
            linker.screenMain = BuildMain(menu);
            linker.screenChallenges = BuildChallenges(menu);
            linker.screenMonstropedia = BuildMonstropedia(menu);
            linker.screenCrafting = BuildCrafting(menu);
            linker.screenInventory = BuildInventory(menu);
            linker.screenFightTypeSelect = BuildFightTypeSelect(menu, general);
            linker.screenUserMonsterSelector = BuildUserMonsterSelector(menu);
            linker.screenManageMonster = BuildManageMonster(menu);
            linker.screenManageMonsterAbilities = BuildManageMonsterAbilities(menu);
            linker.screenTutorialSelectMonster = BuildTutorialSelectMonster(menu, general);
            linker.screenAccountInfo = BuildAccountInfo(menu);
            // The Scanner and Camera screens are added last, once the linker exists on root, so
            // that BuildScannerAndCameraScreens finds it and fills in screenScanner and
            // screenCamera.
            MapObjects.BuildScannerAndCameraScreens(root);

            GameStateInitializer initializer = new GameObject("GameStateInitializer").AddComponent<GameStateInitializer>();
            // All four font slots get the same font.
            initializer.textureFont1 = font;
            initializer.textureFont2 = font;
            initializer.textureFont3 = font;
            initializer.textureFont4 = font;
        }

        internal static void BuildScreenBlocker()
        {
            GameObject root = new GameObject("ScreenBlocker");
            ScreenBlockerOverlayController blocker = root.AddComponent<ScreenBlockerOverlayController>();
            // The overlay at z -8 lies in front of every menu screen, whose parts sit no nearer
            // than -3, so its touchable area catches touches before they reach them.
            blocker.blockerOverlay = Child(root.transform, "Overlay", new Vector3(0f, 0f, -8f));
            // A null sprite path makes Area create a plain child, so this is an invisible collider
            // 17.8 wide and 1 tall.
            blocker.blockerOverlayTouchable = Touchable(blocker.blockerOverlay.transform, "Touchable", Vector3.zero, 17.8f, 1f, null);
            // The visual sits 0.1 behind the touch area and the texts 0.1 in front of it.
            blocker.blockerOverlayVisual = SpriteObject(blocker.blockerOverlay.transform, "Visual", new Vector3(0f, 0f, 0.1f), "Menu/BlockerPattern");
            blocker.blockerOverlayTexts = Child(blocker.blockerOverlay.transform, "Texts", new Vector3(0f, 0f, -0.1f));
            // The explanation wraps at 8 units, starting 4 left of the overlay's centre.
            blocker.explanationText = Text(blocker.blockerOverlayTexts.transform, "Explanation", new Vector3(-4f, 1f, 0f), "", 8f);
            // Only the overlay starts inactive. The ScreenBlocker root and its controller stay
            // active.
            blocker.blockerOverlay.SetActive(false);
        }

        static GameObject BuildBackground(Transform menu)
        {
            // At z 5 the background is the farthest menu item, behind every other screen.
            GameObject screen = SpriteObject(menu, "Background", new Vector3(0f, 0f, 5f), "Menu/Background");
            screen.AddComponent<BackgroundPositioner>();
            return Off(screen);
        }

        static GameObject BuildTopRow(Transform menu, GeneralActions general)
        {
            // The top row sits at y 4.4, the top of the 10-unit-tall view, and its tweener runs
            // for 0.3.
            GameObject screen = Child(menu, "TopRow", new Vector3(0f, 4.4f, -1f));
            TopRowActions actions = screen.AddComponent<TopRowActions>();
            screen.AddComponent<UIAppearTweener>().duration = 0.3f;
            // Back goes through GeneralActions, so the top row, the fight type screen and the
            // tutorial screen share one back handler.
            Button(screen.transform, "Back", new Vector3(-8.2f, 0f, 0f), 1.2f, 0.8f, "<", general.BackClick);
            // The four tab buttons are 3 wide and 3.1 apart, at x -5.8, -2.7, 0.4 and 3.5.
            actions.challengesButton = Button(screen.transform, "Challenges", new Vector3(-5.8f, 0f, 0f), 3f, 0.8f, "Challenges", actions.ChallengesClick);
            // The attention icon is a child of the Challenges button, so it moves and hides with
            // it.
            actions.challengesAttn = SpriteObject(actions.challengesButton.transform, "Attn", new Vector3(1.3f, 0.3f, -0.1f), "Icons/attention");
            actions.monstropadiaButton = Button(screen.transform, "Monstropedia", new Vector3(-2.7f, 0f, 0f), 3f, 0.8f, "Monstropedia", actions.MonstropediaClick);
            actions.craftingButton = Button(screen.transform, "Crafting", new Vector3(0.4f, 0f, 0f), 3f, 0.8f, "Crafting", actions.CraftingClick);
            actions.inventoryButton = Button(screen.transform, "Inventory", new Vector3(3.5f, 0f, 0f), 3f, 0.8f, "Inventory", actions.InventoryClick);
            return Off(screen);
        }

        /// <summary>Currency texts end at their group's origin; the icons are moved left of them by TopCurrencyActions.</summary>
        static GameObject BuildTopCurrency(Transform menu)
        {
            // Each currency group keeps its amount text at the group's origin, the icon 0.7 to the
            // left and the add button 0.5 to the right. Coins is at x 4.6 and Mutagens at 7.
            GameObject screen = Child(menu, "TopCurrency", new Vector3(0f, 3.4f, -1f));
            TopCurrencyActions actions = screen.AddComponent<TopCurrencyActions>();
            GameObject coins = Child(screen.transform, "Coins", new Vector3(4.6f, 0f, 0f));
            actions.currency1Text = Text(coins.transform, "Amount", Vector3.zero, "", 2f);
            actions.currency1Icon = SpriteObject(coins.transform, "Icon", new Vector3(-0.7f, 0f, 0f), "Icons/currencySoft");
            Button(coins.transform, "Add", new Vector3(0.5f, 0f, 0f), 0.6f, 0.6f, "+", actions.Currency1AddClick);
            GameObject mutagens = Child(screen.transform, "Mutagens", new Vector3(7f, 0f, 0f));
            actions.currency2Text = Text(mutagens.transform, "Amount", Vector3.zero, "", 2f);
            actions.currency2Icon = SpriteObject(mutagens.transform, "Icon", new Vector3(-0.7f, 0f, 0f), "Icons/currencyHard");
            Button(mutagens.transform, "Add", new Vector3(0.5f, 0f, 0f), 0.6f, 0.6f, "+", actions.Currency2AddClick);
            // The Store button uses the general CurrencyAddClick, while each + button has its own
            // currency handler.
            Button(screen.transform, "Store", new Vector3(2f, 0f, 0f), 1.2f, 0.6f, "Store", actions.CurrencyAddClick);
            actions.iconBoost = Hidden(SpriteObject(screen.transform, "Boost", new Vector3(1f, 0f, 0f), "Icons/boost"));
            GameObject portrait = SpriteObject(screen.transform, "Portrait", new Vector3(8.2f, 1f, 0f), "Icons/portraitDefault");
            // The portrait has no button component. A 1 x 1 collider and a TouchableGameObject
            // with PortraitClick make it clickable, and its renderer is handed to actions so the
            // image can be swapped.
            portrait.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.2f);
            portrait.AddComponent<TouchableGameObject>().onClick = actions.PortraitClick;
            actions.portraitSpriteRenderer = portrait.GetComponent<SpriteRenderer>();
            return Off(screen);
        }

        static GameObject BuildTitle(Transform menu)
        {
            GameObject screen = Child(menu, "Title", Vector3.zero);
            TitleScreenActions actions = screen.AddComponent<TitleScreenActions>();
            SpriteObject(screen.transform, "Logo", new Vector3(0f, 2f, 1f), "Menu/Logo");
            // Start sits just below centre under the logo. About and Settings sit at the bottom
            // corners, x -7.5 and 7.5.
            Button(screen.transform, "Start", new Vector3(0f, -1f, -0.5f), 4f, 1.2f, "Start", actions.StartClick);
            Button(screen.transform, "About", new Vector3(-7.5f, -4f, -0.5f), 1.6f, 0.9f, "About", actions.InfoClick);
            Button(screen.transform, "Settings", new Vector3(7.5f, -4f, -0.5f), 2.2f, 0.9f, "Settings", actions.SettingsClick);
            return Off(screen);
        }

        /// <summary>The monster preview has its own perspective camera that draws only its layer.</summary>
        static GameObject BuildMonster3D(Transform menu)
        {
            // The preview is centred at x -3, the same x as the main screen's monster arrows and
            // carousel.
            GameObject screen = Child(menu, "Monster3D", new Vector3(-3f, -1f, 0f));
            Monster3DScreenActions actions = screen.AddComponent<Monster3DScreenActions>();
            GameObject cameraObject = Child(screen.transform, "Camera3D", new Vector3(0f, 1f, -8f));
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.fieldOfView = 30f;
            // Depth 0 makes the preview render before the UI camera at depth 1. Its mask of 1 << 9
            // = 512 draws only the preview layer, which the UI camera leaves out.
            camera.depth = 0f;
            camera.cullingMask = 1 << monster3DLayer;
            actions.monsterSpot = Child(screen.transform, "MonsterSpot", Vector3.zero).transform;
            // The companion is placed 1.8 left of the monster and 0.5 farther from the camera.
            actions.companionSpot = Child(screen.transform, "CompanionSpot", new Vector3(-1.8f, 0f, 0.5f)).transform;
            // SetLayer is called on the screen only after the camera and both spots exist under
            // it.
            SetLayer(screen.transform, monster3DLayer);
            return Off(screen);
        }

        static GameObject BuildMonsterNameAndHP(Transform menu)
        {
            GameObject screen = Child(menu, "MonsterNameAndHP", new Vector3(-6.5f, 2.3f, -1f));
            MonsterNameAndHPActions actions = screen.AddComponent<MonsterNameAndHPActions>();
            screen.AddComponent<UIAppearTweener>().duration = 0.3f;
            // The name uses a TextMesh rather than a Text2D, placed 0.6 right of the type badge.
            actions.nameTextMesh = Mesh(screen.transform, "Name", new Vector3(0.6f, 0.4f, 0f));
            actions.monsterTypeIconBackground = SpriteObject(screen.transform, "TypeBackground", Vector3.zero, "Icons/typeBackground").GetComponent<SpriteRenderer>();
            actions.monsterTypeIcon = SpriteObject(screen.transform, "TypeIcon", new Vector3(0f, 0f, -0.1f), "Icons/none").GetComponent<SpriteRenderer>();
            actions.hpElements = Child(screen.transform, "HP", new Vector3(2.6f, -0.4f, 0f));
            // The HP bar is a 4.2 x 0.5 touchable with no sprite. The fill and value text are its
            // children, so they move with it.
            GameObject bar = Touchable(actions.hpElements.transform, "HpBar", Vector3.zero, 4.2f, 0.5f, null);
            actions.hpBarButton = bar.GetComponent<TouchableGameObject>();
            actions.hpBarFill = SpriteObject(bar.transform, "Fill", new Vector3(0f, 0f, -0.05f), "Menu/HpBarFill").GetComponent<SpriteRenderer>();
            actions.hpText = Text(bar.transform, "Value", new Vector3(-1.8f, 0.15f, -0.1f), "", 3f);
            // The tired marker sits at the right end of the bar and starts hidden.
            actions.tiredMarker = Hidden(SpriteObject(actions.hpElements.transform, "Tired", new Vector3(2.4f, 0f, -0.1f), "Icons/tired"));
            // The popup anchor and arrow sit at z -3, in front of the screen's other parts at -1.
            actions.inventoryPopupAnchor = Child(screen.transform, "PopupAnchor", new Vector3(0.4f, -0.8f, -3f)).transform;
            actions.inventoryPopupArrow = Hidden(SpriteObject(screen.transform, "PopupArrow", new Vector3(2.6f, -0.8f, -3f), "Inventory/PopupArrow"));
            return Off(screen);
        }

        static GameObject BuildMain(Transform menu)
        {
            GameObject screen = Child(menu, "Main", Vector3.zero);
            MainScreenActions actions = screen.AddComponent<MainScreenActions>();
            // The arrows sit above and below the x -3 spot where the Monster3D screen shows the
            // monster.
            actions.ArrowToTop = SpriteObject(screen.transform, "ArrowToTop", new Vector3(-3f, 1.5f, 0f), "Menu/ArrowUp");
            actions.ArrowToBottom = SpriteObject(screen.transform, "ArrowToBottom", new Vector3(-3f, -2.5f, 0f), "Menu/ArrowDown");
            // PrevMonster at x -6 and NextMonster at 0 flank that spot by 3 units on each side.
            Button(screen.transform, "PrevMonster", new Vector3(-6f, -0.5f, -0.5f), 0.8f, 1.2f, "<", actions.OnPrevMonsterClick);
            Button(screen.transform, "NextMonster", new Vector3(0f, -0.5f, -0.5f), 0.8f, 1.2f, ">", actions.OnNextMonsterClick);
            Button(screen.transform, "Fight", new Vector3(5.5f, 0.5f, -0.5f), 4f, 1.2f, "Fight", actions.GoToScannerClick);
            Button(screen.transform, "ManageMonster", new Vector3(5.5f, -1f, -0.5f), 4f, 1f, "Manage monster", actions.GoToManageMonsterClick);

            GameObject carousel = Child(screen.transform, "CharSelect", new Vector3(-3f, -3.6f, -0.5f));
            CharSelectActions charSelect = carousel.AddComponent<CharSelectActions>();
            carousel.AddComponent<UIAppearTweener>().duration = 0.3f;
            charSelect.arrowToLeft = Touchable(carousel.transform, "ArrowLeft", new Vector3(-3.3f, 0f, -0.1f), 0.6f, 1.4f, "Menu/ArrowLeft");
            // Both arrows report touch-down, not click, to the same CharSelectActions handler.
            charSelect.arrowToLeft.GetComponent<TouchableGameObject>().onTouchDown = charSelect.ArrowIsBeingTouched;
            charSelect.arrowToRight = Touchable(carousel.transform, "ArrowRight", new Vector3(3.3f, 0f, -0.1f), 0.6f, 1.4f, "Menu/ArrowRight");
            charSelect.arrowToRight.GetComponent<TouchableGameObject>().onTouchDown = charSelect.ArrowIsBeingTouched;
            // There are five spot markers 3 apart. For i = 0 to 4 they sit at x -4.5, -1.5, 1.5,
            // 4.5 and 7.5 relative to the carousel.
            charSelect.spotPositions = new GameObject[5];
            for (int i = 0; i < charSelect.spotPositions.Length; i++)
            {
                charSelect.spotPositions[i] = Child(carousel.transform, "Spot" + i, new Vector3(-4.5f + i * 3f, 0f, 0f));
            }
            charSelect.listItemsHolder = Child(carousel.transform, "Items", Vector3.zero);
            // The three item prefabs and the swipe catcher are loaded from the paths registered in
            // Register.
            charSelect.prefab_CharSelect_monster = Prefab("CharSelectMonster");
            charSelect.prefab_CharSelect_empty = Prefab("CharSelectEmpty");
            charSelect.prefab_CharSelect_buy = Prefab("CharSelectBuy");
            charSelect.slotSwipeCatcher = Prefab("SwipeCatcher");
            actions.CharSelect = charSelect;
            return Off(screen);
        }

        static GameObject BuildChallenges(Transform menu)
        {
            GameObject screen = Child(menu, "Challenges", Vector3.zero);
            ChallengesScreenActions actions = screen.AddComponent<ChallengesScreenActions>();
            // The list is 10 wide and 7.5 tall and hangs down from (-8.5, 2.8). Its rows come from
            // the ChallengeRow prefab.
            actions.challengesList = List(screen.transform, "List", new Vector3(-8.5f, 2.8f, -0.5f), 10f, 7.5f, "ChallengeRow");

            GameObject box = SpriteObject(screen.transform, "InfoBox", new Vector3(5f, 0f, -0.5f), "Menu/InfoBox");
            ChallengesInfoBoxController info = box.AddComponent<ChallengesInfoBoxController>();
            info.infoBoxIcon = SpriteObject(box.transform, "Icon", new Vector3(0f, 2f, -0.1f), "Icons/none").GetComponent<SpriteRenderer>();
            // The caption and text both wrap at 6 units, starting 3 left of the box's centre.
            info.infoBoxCaption = Text(box.transform, "Caption", new Vector3(-3f, 1f, -0.1f), "", 6f);
            info.infoBoxText = Text(box.transform, "Text", new Vector3(-3f, 0.4f, -0.1f), "", 6f);
            // The not-completed and completed parts sit in separate children at y -2 and -2.5, so
            // each can be switched as a group.
            info.infoBoxNotCompletedStuff = Child(box.transform, "NotCompleted", new Vector3(0f, -2f, -0.1f));
            info.infoBoxNotCompletedStatus = Text(info.infoBoxNotCompletedStuff.transform, "Status", new Vector3(-3f, 0f, 0f), "", 6f);
            info.infoBoxNotCompletedReward = Text(info.infoBoxNotCompletedStuff.transform, "Reward", new Vector3(-3f, -0.6f, 0f), "", 6f);
            info.infoBoxCompletedStuff = Child(box.transform, "Completed", new Vector3(0f, -2.5f, -0.1f));
            // The Collect button's caption is empty. Its handler lives on the info box controller,
            // not on the screen actions.
            info.infoBoxCompletedButton = Button(info.infoBoxCompletedStuff.transform, "Collect", Vector3.zero, 5f, 1f, "", info.ButtonClick);
            // The info box keeps the same list instance the screen uses.
            info.listToUpdate = actions.challengesList;
            actions.infoBox = info;
            return Off(screen);
        }

        static GameObject BuildMonstropedia(Transform menu)
        {
            GameObject screen = Child(menu, "Monstropedia", Vector3.zero);
            MonstropediaScreenActions actions = screen.AddComponent<MonstropediaScreenActions>();
            // Tab index follows caption order: Monsters is 0 and Companions is 1.
            actions.tabManager = Tabs(screen.transform, new Vector3(-8f, 3.4f, -0.5f), actions.OnTabChange, "Monsters", "Companions");
            actions.monstersList = List(screen.transform, "Monsters", new Vector3(-7.5f, 2.6f, -0.5f), 9.5f, 7.4f, "MonstropediaRow");
            actions.companionsList = List(screen.transform, "Companions", new Vector3(-7.5f, 2.6f, -0.5f), 9.5f, 7.4f, "CompanionsRow");
            // Both lists share the same position and size. Only Monsters is active at first.
            actions.companionsList.gameObject.SetActive(false);
            return Off(screen);
        }

        static GameObject BuildCrafting(Transform menu)
        {
            GameObject screen = Child(menu, "Crafting", Vector3.zero);
            CraftingScreenActions actions = screen.AddComponent<CraftingScreenActions>();
            actions.tabManager = Tabs(screen.transform, new Vector3(-8f, 3.4f, -0.5f), actions.OnTabChange, "Ingredients", "Cookies", "Drinks");
            // At 16 units wide this list is much wider than the others, which are at most 10.5.
            actions.craftingList = List(screen.transform, "List", new Vector3(-8.5f, 2.6f, -0.5f), 16f, 7.4f, "CraftingRow");
            return Off(screen);
        }

        /// <summary>Item buttons are laid out between ButtonsStart (top left) and ButtonsEnd (bottom right), two per column.</summary>
        static GameObject BuildInventory(Transform menu)
        {
            GameObject screen = Child(menu, "Inventory", Vector3.zero);
            InventoryScreenActions actions = screen.AddComponent<InventoryScreenActions>();
            actions.tabManager = Tabs(screen.transform, new Vector3(-8f, 3.4f, -0.5f), actions.OnTabChange, "Cookies", "Drinks");
            // Item and locked buttons are placed under Slots, at z -0.5.
            actions.inventoryTabButtons = Child(screen.transform, "Slots", new Vector3(0f, 0f, -0.5f)).transform;
            actions.buttonPositioningStart = Child(screen.transform, "ButtonsStart", new Vector3(-6.6f, 1.4f, -0.5f)).transform;
            actions.buttonPositioningEnd = Child(screen.transform, "ButtonsEnd", new Vector3(6.6f, -1.4f, -0.5f)).transform;
            actions.itemButtonPrefab = Prefab("InventoryItemButton");
            actions.lockedButtonPrefab = Prefab("InventoryLockedButton");
            // The drag area covers the whole 17.8 x 10 view at z -2, in front of the slots. It
            // starts inactive.
            actions.dragCollider = Area(screen.transform, "DragArea", new Vector3(0f, 0f, -2f), 17.8f, 10f, "Icons/none");
            GUIButton2D drag = actions.dragCollider.AddComponent<GUIButton2D>();
            // Only move and up handlers are set here, so the drag area does nothing on touch-down.
            drag.onTouchMove = actions.DragMove;
            drag.onTouchUp = actions.DragEnd;
            actions.dragCollider.SetActive(false);
            return Off(screen);
        }

        static GameObject BuildFightTypeSelect(Transform menu, GeneralActions general)
        {
            GameObject screen = Child(menu, "FightTypeSelect", Vector3.zero);
            FightTypeSelectScreenActions actions = screen.AddComponent<FightTypeSelectScreenActions>();
            // Both components sit on the screen root. The positioner lays out the buttons that the
            // actions component handles.
            FightTypeSelectMenuPositioner positioner = screen.AddComponent<FightTypeSelectMenuPositioner>();
            Button(screen.transform, "Back", new Vector3(-8.2f, 4.4f, -0.5f), 1.2f, 0.8f, "<", general.BackClick);
            // All three buttons are created at the origin. The positioner gets each button's
            // GameObject through .gameObject.
            positioner.seekClickButton = Button(screen.transform, "Seek", Vector3.zero, 4f, 3f, "Seek monsters", actions.SeekClick).gameObject;
            positioner.quickFightButton = Button(screen.transform, "QuickFight", Vector3.zero, 4f, 3f, "Quick fight", actions.QuickFightClick).gameObject;
            positioner.networkFightButton = Button(screen.transform, "NetworkFight", Vector3.zero, 4f, 3f, "Network fight", actions.NetworkFightClick).gameObject;
            positioner.seekUIAppearTweener = positioner.seekClickButton.AddComponent<UIAppearTweener>();
            positioner.quickFightUIAppearTweener = positioner.quickFightButton.AddComponent<UIAppearTweener>();
            positioner.networkFightUIAppearTweener = positioner.networkFightButton.AddComponent<UIAppearTweener>();
            // Each array holds one 2D position per case. With three buttons they go at x -5, 0 and
            // 5; with two, at -2.5 and 2.5, all at y -0.5.
            positioner.itemPosition1of3 = new[] { new Vector2(-5f, -0.5f) };
            positioner.itemPosition2of3 = new[] { new Vector2(0f, -0.5f) };
            positioner.itemPosition3of3 = new[] { new Vector2(5f, -0.5f) };
            positioner.itemPosition1of2 = new[] { new Vector2(-2.5f, -0.5f) };
            positioner.itemPosition2of2 = new[] { new Vector2(2.5f, -0.5f) };
            // There is one tween vector per button in order: (-3,0,0), (0,-3,0) and (3,0,0) for
            // three buttons, and the two outer vectors for two.
            positioner.UIAppearTweenerPositionsFor3Items = new[] { new Vector3(-3f, 0f, 0f), new Vector3(0f, -3f, 0f), new Vector3(3f, 0f, 0f) };
            positioner.UIAppearTweenerPositionsFor2Items = new[] { new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f) };
            return Off(screen);
        }

        /// <summary>The current monster on top; the swap button drops down the list of the others below it.</summary>
        static GameObject BuildUserMonsterSelector(Transform menu)
        {
            // The selector sits at the top left, (-8.5, 3.6), in front of the screens at z -1.
            GameObject screen = Child(menu, "UserMonsterSelector", new Vector3(-8.5f, 3.6f, -1f));
            UserMonsterSelectorActions actions = screen.AddComponent<UserMonsterSelectorActions>();
            GameObject current = Child(screen.transform, "Current", Vector3.zero);
            actions.currentUserMonster = UserMonsterItem(current);
            // The swap button is at x 5, just right of the 5.5-wide current row's content.
            actions.swapButton = Button(screen.transform, "Swap", new Vector3(5f, -0.6f, -0.1f), 1f, 1f, "v", actions.SwapClick);
            // The top box and list background start hidden and sit behind the rows, at z 0.1 and
            // 0.2.
            actions.topPartBox = Hidden(SpriteObject(screen.transform, "TopPartBox", new Vector3(2.75f, -0.6f, 0.1f), "Menu/SelectorTop"));
            actions.listBackground = Hidden(SpriteObject(screen.transform, "ListBackground", new Vector3(2.75f, -1.3f, 0.2f), "Menu/SelectorList"));
            // The list hangs 1.3 below the current row. A UserMonsterItem row is at least 1.2
            // tall, which leaves a 0.1 gap.
            actions.userMonstersList = List(screen.transform, "List", new Vector3(0f, -1.3f, -0.1f), 5.5f, 5f, "UserMonsterRow");
            actions.scrollbar = actions.userMonstersList.scrollbar;
            // The selector holds the list's own scrollbar and hides it at first.
            actions.scrollbar.gameObject.SetActive(false);
            return Off(screen);
        }

        static GameObject BuildManageMonster(Transform menu)
        {
            GameObject screen = Child(menu, "ManageMonster", Vector3.zero);
            ManageMonsterScreenActions actions = screen.AddComponent<ManageMonsterScreenActions>();
            // The Hire caption is empty. Actions get both the button object and its top text
            // layer, so the text can be written later.
            GUIButton2D_Text hire = Button(screen.transform, "Hire", new Vector3(-3f, -3.8f, -0.5f), 5f, 1f, "", actions.HireMonsterClick);
            actions.hireButton = hire.gameObject;
            actions.hireButtonText = hire.topTextLayer;
            actions.releaseButton = Button(screen.transform, "Release", new Vector3(-7.5f, -3.8f, -0.5f), 2f, 0.8f, "Release", actions.ReleaseMonsterClick).gameObject;

            actions.xpElements = Child(screen.transform, "XP", new Vector3(-4f, 1.2f, -0.5f));
            actions.xpBar = Touchable(actions.xpElements.transform, "XpBar", Vector3.zero, 4.2f, 0.5f, null);
            // The XP bar's click is wired directly on its TouchableGameObject.
            actions.xpBar.GetComponent<TouchableGameObject>().onClick = actions.XPBarClick;
            actions.xpBarFill = SpriteObject(actions.xpBar.transform, "Fill", new Vector3(0f, 0f, -0.05f), "Menu/XpBarFill").GetComponent<SpriteRenderer>();
            actions.xpText = Text(actions.xpBar.transform, "Value", new Vector3(-1.8f, 0.15f, -0.1f), "", 3f);
            // The level text wraps at 0.8 and sits left of the XP value, at x -2.6.
            actions.levelText = Text(actions.xpBar.transform, "Level", new Vector3(-2.6f, 0.15f, -0.1f), "", 0.8f);
            actions.maxLevelReached = Hidden(SpriteObject(actions.xpBar.transform, "MaxLevel", new Vector3(2.4f, 0f, -0.1f), "Icons/maxLevel"));
            actions.inventoryPopupAnchor = Child(screen.transform, "PopupAnchor", new Vector3(-6f, 0.8f, -3f)).transform;
            actions.inventoryPopupArrow = Hidden(SpriteObject(screen.transform, "PopupArrow", new Vector3(-4f, 0.8f, -3f), "Inventory/PopupArrow"));

            GameObject stats = Child(screen.transform, "Stats", new Vector3(1.5f, 2f, -0.5f));
            // Captions and values alternate along x. Each value is 1 wide and sits 1.3 to 2 right
            // of its caption.
            Text(stats.transform, "AttackCaption", new Vector3(0f, 0f, 0f), "Attack", 2f);
            actions.attackText = Text(stats.transform, "Attack", new Vector3(2f, 0f, 0f), "", 1f);
            Text(stats.transform, "DefenceCaption", new Vector3(3f, 0f, 0f), "Defence", 2f);
            actions.defenceText = Text(stats.transform, "Defence", new Vector3(5f, 0f, 0f), "", 1f);
            Text(stats.transform, "LuckCaption", new Vector3(6f, 0f, 0f), "Luck", 1.5f);
            actions.luckText = Text(stats.transform, "Luck", new Vector3(7.3f, 0f, 0f), "", 1f);

            // The three ability holders are spaced 1.5 apart, at y 0.6, -0.9 and -2.4. The
            // AbilityBox prefab is handed over with them.
            actions.ability1Holder = Child(screen.transform, "Ability1", new Vector3(4.5f, 0.6f, -0.5f));
            actions.ability2Holder = Child(screen.transform, "Ability2", new Vector3(4.5f, -0.9f, -0.5f));
            actions.ability3Holder = Child(screen.transform, "Ability3", new Vector3(4.5f, -2.4f, -0.5f));
            actions.abilityPrefab = Prefab("AbilityBox");
            return Off(screen);
        }

        static GameObject BuildManageMonsterAbilities(Transform menu)
        {
            GameObject screen = Child(menu, "ManageMonsterAbilities", Vector3.zero);
            ManageMonsterAbilitiesScreenActions actions = screen.AddComponent<ManageMonsterAbilitiesScreenActions>();
            // The four tabs are Force 0, Fear 1, Toxic 2 and Electric 3, laid out by Tabs at x 1.6
            // + 3.3 * index.
            actions.tabManager = Tabs(screen.transform, new Vector3(-8f, 3.4f, -0.5f), actions.OnTabChange, "Force", "Fear", "Toxic", "Electric");
            actions.typeAbilityList = List(screen.transform, "List", new Vector3(-8.5f, 2.6f, -0.5f), 10.5f, 7.4f, "AbilityRow");
            GameObject header = Child(screen.transform, "Monster", new Vector3(3f, 3.4f, -0.5f));
            actions.nameTextMesh = Mesh(header.transform, "Name", new Vector3(0.6f, 0.2f, 0f));
            // maxVisualNameWidth of 4 is a plain number handed to actions beside the name
            // TextMesh.
            actions.maxVisualNameWidth = 4f;
            actions.monsterTypeIconBackground = SpriteObject(header.transform, "TypeBackground", Vector3.zero, "Icons/typeBackground").GetComponent<SpriteRenderer>();
            actions.monsterTypeIcon = SpriteObject(header.transform, "TypeIcon", new Vector3(0f, 0f, -0.1f), "Icons/none").GetComponent<SpriteRenderer>();
            // AbilityInfoBox takes no position, so it is moved after creation.
            actions.infoBox = AbilityInfoBox(screen.transform, "InfoBox");
            actions.infoBox.transform.localPosition = new Vector3(5.5f, 2.4f, -0.5f);
            return Off(screen);
        }

        static GameObject BuildTutorialSelectMonster(Transform menu, GeneralActions general)
        {
            GameObject screen = Child(menu, "TutorialSelectMonster", Vector3.zero);
            TutorialSelectMonsterScreenActions actions = screen.AddComponent<TutorialSelectMonsterScreenActions>();
            Button(screen.transform, "Back", new Vector3(-8.2f, 4.4f, -0.5f), 1.2f, 0.8f, "<", general.BackClick);
            actions.infoText = Text(screen.transform, "Info", new Vector3(-4f, 3f, -0.5f), "", 8f);
            // The three slots are 4 apart, at x -4, 0 and 4, named Monster1 to Monster3 from i +
            // 1.
            actions.monsterSlots = new CreatureSlotItem[3];
            for (int i = 0; i < actions.monsterSlots.Length; i++)
            {
                actions.monsterSlots[i] = CreatureSlot(screen.transform, "Monster" + (i + 1), new Vector3(-4f + i * 4f, 0f, -0.5f), 3f);
                // CreatureSlot builds through Touchable, so its root already has the
                // TouchableGameObject found here.
                actions.monsterSlots[i].GetComponent<TouchableGameObject>().onClick = actions.MonsterClick;
            }
            return Off(screen);
        }

        static GameObject BuildAccountInfo(Transform menu)
        {
            GameObject screen = Child(menu, "AccountInfo", Vector3.zero);
            ManageAccountInfoScreenActions actions = screen.AddComponent<ManageAccountInfoScreenActions>();
            actions.portraitSpriteRenderer = SpriteObject(screen.transform, "Portrait", new Vector3(-7.5f, 2.5f, -0.5f), "Icons/portraitDefault").GetComponent<SpriteRenderer>();
            actions.nameText = Text(screen.transform, "Name", new Vector3(-6.5f, 2.8f, -0.5f), "", 5f);
            // The name text gets a 5 x 0.7 collider centred 2.5 right and 0.3 down, so the touch
            // area covers the left-aligned text, which extends right and down from its origin.
            actions.nameText.gameObject.AddComponent<BoxCollider>().size = new Vector3(5f, 0.7f, 0.2f);
            // The collider is looked up again after AddComponent to set its centre.
            actions.nameText.GetComponent<BoxCollider>().center = new Vector3(2.5f, -0.3f, 0f);
            actions.nameText.gameObject.AddComponent<TouchableGameObject>().onClick = actions.NameClick;
            actions.nameInfoText = Text(screen.transform, "NameInfo", new Vector3(-6.5f, 2f, -0.5f), "", 6f);
            actions.nameInfoText.gameObject.SetActive(false);
            actions.signInButton = Button(screen.transform, "SignIn", new Vector3(2f, 2.5f, -0.5f), 2.5f, 0.8f, "Sign in", actions.SignInClick).gameObject;
            actions.signOutButton = Button(screen.transform, "SignOut", new Vector3(5f, 2.5f, -0.5f), 2.5f, 0.8f, "Sign out", actions.SignOutClick).gameObject;
            // No tab handler is passed. tabContents below lists the contents in the same order as
            // the captions: Experience, Victories, Friends.
            actions.tabManager = Tabs(screen.transform, new Vector3(-8f, 1.2f, -0.5f), null, "Experience", "Victories", "Friends");

            // The two boards differ in leaderboard type and in the local-score component type
            // given to Leaderboard.
            GameObject experience = Leaderboard(screen.transform, "ExperienceBoard", actions, SocialPlatformLeaderboards.LeaderboardType.experience, typeof(ExperienceLocalLeaderboardImplementation));
            GameObject victories = Leaderboard(screen.transform, "VictoriesBoard", actions, SocialPlatformLeaderboards.LeaderboardType.monstersDefeated, typeof(FightWonLocalLeaderboardImplementation));
            GameObject friends = Child(screen.transform, "Friends", new Vector3(-8f, 0f, -0.5f));
            FacebookFriendsDataHolder friendsHolder = friends.AddComponent<FacebookFriendsDataHolder>();
            friendsHolder.manageAccountInfoScreenActions = actions;
            // The friends login button uses FacebookSignInClick on the screen actions, unlike the
            // boards' login, which uses SocialPlatformSignInClick.
            GUIButton2D_Text login = Button(friends.transform, "LogIn", new Vector3(8f, -2f, 0f), 4f, 0.9f, "Log in with Facebook", actions.FacebookSignInClick);
            friendsHolder.loginButton = login;
            friendsHolder.loginButtonText = login.topTextLayer;
            friendsHolder.loginButtonCollider = login.GetComponent<Collider>();
            friendsHolder.friendEntryParent = Child(friends.transform, "Entries", Vector3.zero).transform;
            // The page buttons are built with no handler. Their onClick is assigned on the next
            // lines, and both start inactive.
            friendsHolder.previousPage = Button(friends.transform, "PreviousPage", new Vector3(14f, -1f, 0f), 1f, 0.8f, "^", null);
            friendsHolder.nextPage = Button(friends.transform, "NextPage", new Vector3(14f, -3f, 0f), 1f, 0.8f, "v", null);
            friendsHolder.previousPage.onClick = friendsHolder.PreviousPage_ButtonClick;
            friendsHolder.nextPage.onClick = friendsHolder.NextPage_ButtonClick;
            friendsHolder.previousPage.gameObject.SetActive(false);
            friendsHolder.nextPage.gameObject.SetActive(false);
            actions.facebookFriends = friendsHolder;
            actions.tabContents = new[] { experience, victories, friends };
            // All three tab contents start inactive, so no board shows until a tab is chosen.
            foreach (GameObject content in actions.tabContents)
            {
                content.SetActive(false);
            }
            return Off(screen);
        }

        static GameObject Leaderboard(Transform parent, string name, ManageAccountInfoScreenActions account, SocialPlatformLeaderboards.LeaderboardType type, Type localScore)
        {
            // Each board sits at (-8, 0), so the two boards and Friends overlap in one place.
            GameObject board = Child(parent, name, new Vector3(-8f, 0f, -0.5f));
            LeaderboardDataHolder holder = board.AddComponent<LeaderboardDataHolder>();
            holder.manageAccountInfoScreenActions = account;
            holder.leaderboardType = type;
            // localScore is added as a component by Type and then cast. A type that does not
            // derive from LocalLeaderboardAbstractImplementation makes the cast throw
            // InvalidCastException.
            holder.localLeaderboardScoreImplementation = (LocalLeaderboardAbstractImplementation)board.AddComponent(localScore);
            holder.disabledItemColor = grey;
            holder.leaderboardCaptionLabel = Text(board.transform, "Caption", new Vector3(0f, 0.2f, 0f), "", 6f);
            holder.globalRegionalTextLabel = Text(board.transform, "GlobalRegional", new Vector3(6f, 0.2f, 0f), "", 4f);
            holder.leaderboardEntryParent = Child(board.transform, "Entries", new Vector3(0f, -0.5f, 0f)).transform;
            // Sign-in goes to the screen's handler, not to the board, so both boards share one
            // sign-in path.
            holder.loginButton = Button(board.transform, "LogIn", new Vector3(8f, -2f, 0f), 4f, 0.9f, "Sign in", account.SocialPlatformSignInClick);
            holder.loginInfoText = Text(board.transform, "LoginInfo", new Vector3(5f, -3f, 0f), "", 7f);
            holder.showMoreButton = Button(board.transform, "ShowMore", new Vector3(8f, -4f, 0f), 2.5f, 0.8f, "Show more", holder.ShowMore_ButtonClick);
            holder.showMoreButtonCollider = holder.showMoreButton.GetComponent<Collider>();
            holder.retryButton = Button(board.transform, "Retry", new Vector3(8f, -3f, 0f), 2f, 0.8f, "Retry", holder.Retry_ButtonClick);
            holder.makePublicButton = Button(board.transform, "MakePublic", new Vector3(11f, -4f, 0f), 2.5f, 0.8f, "Make public", holder.MakePublic_ButtonClick);
            holder.previousPage = Button(board.transform, "PreviousPage", new Vector3(14f, -1f, 0f), 1f, 0.8f, "^", holder.PreviousPage_ButtonClick);
            holder.previousPageCollider = holder.previousPage.GetComponent<Collider>();
            holder.nextPage = Button(board.transform, "NextPage", new Vector3(14f, -3f, 0f), 1f, 0.8f, "v", holder.NextPage_ButtonClick);
            holder.nextPageCollider = holder.nextPage.GetComponent<Collider>();
            // The two mode buttons are icon buttons from LayeredButton, 1.2 apart at x 12 and
            // 13.2.
            holder.topScoresButton = LayeredButton(board.transform, "TopScores", new Vector3(12f, 0.3f, 0f), holder.LeaderboardStart_ButtonClick);
            holder.topScoresButtonCollider = holder.topScoresButton.GetComponent<Collider>();
            holder.globalScoresButton = LayeredButton(board.transform, "GlobalScores", new Vector3(13.2f, 0.3f, 0f), holder.LeaderboardGlobality_ButtonClick);
            holder.globalScoresButtonCollider = holder.globalScoresButton.GetComponent<Collider>();
            // Each pressed-state (_down) sprite reuses its normal sprite.
            holder.leaderboardStart_Top_img = Resources.Load<Sprite>("Icons/leaderboardTop");
            holder.leaderboardStart_Top_down_img = holder.leaderboardStart_Top_img;
            holder.leaderboardStart_UserCentered_img = Resources.Load<Sprite>("Icons/leaderboardAroundMe");
            holder.leaderboardStart_UserCentered_down_img = holder.leaderboardStart_UserCentered_img;
            holder.leaderboard_Global_img = Resources.Load<Sprite>("Icons/leaderboardGlobal");
            holder.leaderboard_Global_down_img = holder.leaderboard_Global_img;
            holder.leaderboard_Region_img = Resources.Load<Sprite>("Icons/leaderboardRegion");
            holder.leaderboard_Region_down_img = holder.leaderboard_Region_img;
            return board;
        }

        // ---- prefabs ----

        /// <summary>CharSelectActions reaches the item through the button's parent.</summary>
        static GameObject BuildCharSelectItem(string name, string sprite)
        {
            GameObject root = new GameObject(name);
            CharSelectItemActions item = root.AddComponent<CharSelectItemActions>();
            // The button object carries the sprite, the collider and the GUIButton2D. The item
            // component stays on the root.
            GameObject buttonObject = SpriteObject(root.transform, "Button", Vector3.zero, sprite);
            buttonObject.AddComponent<BoxCollider>().size = new Vector3(2.6f, 1.6f, 0.2f);
            item.button = buttonObject.AddComponent<GUIButton2D>();
            item.button.sendDragEvents = true;
            item.icon = buttonObject.GetComponent<SpriteRenderer>();
            // The frame is 0.1 behind the button. allSpriteRenderers lists exactly the two
            // renderers built here.
            SpriteRenderer frame = SpriteObject(root.transform, "Frame", new Vector3(0f, 0f, 0.1f), "Menu/SlotFrame").GetComponent<SpriteRenderer>();
            item.allSpriteRenderers = new[] { item.icon, frame };
            return root;
        }

        static GameObject BuildSwipeCatcher()
        {
            GameObject root = new GameObject("SwipeCatcher");
            // Set at z -4, with a 100 x 100 collider that covers far more than the view, it sits
            // in front of the carousel at -0.5.
            root.transform.position = new Vector3(0f, 0f, -4f);
            root.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0.1f);
            root.AddComponent<TouchableGameObject>();
            return root;
        }

        /// <summary>The row grows downwards from its origin; its touch area is the background's collider.</summary>
        static GameObject BuildChallengeRow()
        {
            GameObject root = new GameObject("ChallengeRow");
            root.AddComponent<TouchableGameObject>();
            ChallengesListItemInfo row = root.AddComponent<ChallengesListItemInfo>();
            // The background is centred at x 5, so the 10-wide row spans x 0 to 10 from its
            // origin.
            GameObject background = SpriteObject(root.transform, "Background", new Vector3(5f, 0f, 0.1f), "Menu/RowBackground");
            background.AddComponent<SpriteCut>();
            BoxCollider collider = background.AddComponent<BoxCollider>();
            collider.size = new Vector3(10f, 1.85f, 0.2f);
            // The centre at -0.925 is half of the 1.85 height, so the touch area runs from y 0
            // down to -1.85, equal to the row's minimum height.
            collider.center = new Vector3(0f, -0.925f, 0f);
            Set(row, "background", background.GetComponent<SpriteRenderer>());
            Set(row, "background_bottom", SpriteObject(root.transform, "BackgroundBottom", new Vector3(5f, -1.3f, 0.1f), "Menu/RowBackgroundBottom").GetComponent<SpriteRenderer>());
            Set(row, "icon", SpriteObject(root.transform, "Icon", new Vector3(0.8f, -0.9f, 0f), "Icons/none").GetComponent<SpriteRenderer>());
            Set(row, "captionText", Text(root.transform, "Caption", new Vector3(1.8f, -0.1f, 0f), "", 7.2f));
            Set(row, "descriptionText", Text(root.transform, "Description", new Vector3(1.8f, -0.6f, 0f), "", 7.2f));
            Set(row, "attn", SpriteObject(root.transform, "Attn", new Vector3(0.2f, -0.2f, -0.1f), "Icons/attention").GetComponent<SpriteRenderer>());
            GUIButton2D close = Button(root.transform, "Cancel", new Vector3(9.5f, -0.4f, -0.1f), 0.6f, 0.6f, "x", null);
            // Bind receives the close button, the event name and the row's handler name as
            // strings.
            Bind(root, close, "onClick", row, "CloseButtonClick");
            Set(row, "closeButton", (GUIButton2D)close);
            Set(row, "spriteColorForSingle", white);
            // A single challenge uses white and a continuous one a light blue, (0.8, 0.9, 1).
            Set(row, "spriteColorForContinuous", new Color(0.8f, 0.9f, 1f, 1f));
            Set(row, "_minimumItemHeight", 1.85f);
            // Rows range from 1.85 to 4 tall. The minimum matches the collider's height.
            Set(row, "_maximumItemHeight", 4f);
            return root;
        }

        static GameObject BuildCreatureSlotPrefab()
        {
            // With a null parent the slot is a root object. The position is half the 2.1 size plus
            // 0.1, so its collider spans x 0.1 to 2.2 and y -0.1 to -2.2.
            return CreatureSlot(null, "CreatureSlot", new Vector3(1.15f, -1.15f, 0f), 2.1f).gameObject;
        }

        static GameObject BuildMonstropediaRow<T>(string name) where T : MonstropediaMonsterListItemInfo
        {
            GameObject root = new GameObject(name);
            root.AddComponent<TouchableGameObject>();
            T row = root.AddComponent<T>();
            // Each row loads the CreatureSlot prefab registered in Register.
            row.slotPrefab = Prefab("CreatureSlot");
            // The 2.3 minimum height leaves 0.2 around a 2.1 creature slot.
            Set(row, "_minimumItemHeight", 2.3f);
            return root;
        }

        static GameObject BuildCraftingRow()
        {
            GameObject root = new GameObject("CraftingRow");
            root.AddComponent<TouchableGameObject>();
            CraftingListItemInfo row = root.AddComponent<CraftingListItemInfo>();
            row.slotPrefab = Prefab("CraftingSlot");
            // The 1.8 minimum height is the height of one CraftingSlot.
            Set(row, "_minimumItemHeight", 1.8f);
            return root;
        }

        /// <summary>Three ingredient icons, the result, and the craft button; the slot root only passes its handlers on.</summary>
        static GameObject BuildCraftingSlot()
        {
            // With a null parent the slot is a root object. The sprite is centred at y -0.9, so it
            // hangs below the row origin.
            GameObject root = SpriteObject(null, "CraftingSlot", new Vector3(0f, -0.9f, 0f), "Menu/CraftingSlot");
            root.AddComponent<TouchableGameObject>();
            CraftingSlotItem slot = root.AddComponent<CraftingSlotItem>();
            SpriteRenderer[] icons = new SpriteRenderer[3];
            Text2D[] counts = new Text2D[3];
            GameObject[] separators = new GameObject[3];
            // Ingredient icons sit at x 0.5, 2.0 and 3.5, with a plus separator 0.75 to the right
            // of each at 1.25, 2.75 and 4.25. The last separator lies before the result at x 5.
            for (int i = 0; i < 3; i++)
            {
                GameObject icon = Touchable(root.transform, "From" + (i + 1), new Vector3(0.5f + i * 1.5f, 0f, -0.1f), 1f, 1f, "Icons/none");
                icons[i] = icon.GetComponent<SpriteRenderer>();
                // Each count is a child of its icon, placed at the icon's lower left.
                counts[i] = Text(icon.transform, "Count", new Vector3(-0.4f, -0.4f, -0.1f), "", 1f);
                separators[i] = SpriteObject(root.transform, "Separator" + (i + 1), new Vector3(1.25f + i * 1.5f, 0f, -0.1f), "Menu/Plus");
            }
            slot.from_icon = icons;
            Set(slot, "from_text", counts);
            Set(slot, "from_separators", separators);
            GameObject result = Area(root.transform, "Result", new Vector3(5f, 0.2f, -0.1f), 1.2f, 1.2f, "Menu/ResultSlot");
            slot.to_button = result.AddComponent<GUIButton2D>();
            Set(slot, "to_icon", SpriteObject(result.transform, "Icon", new Vector3(0f, 0f, -0.05f), "Icons/none").GetComponent<SpriteRenderer>());
            slot.quantityFrame = Quantity(result.transform);
            // The craft button has an empty caption and no handler. Its top text layer is handed
            // to the slot so the text can be written later.
            slot.craftButton = Button(root.transform, "CraftButton", new Vector3(6.6f, -0.5f, -0.1f), 1.5f, 0.7f, "", null);
            Set(slot, "craftButtonText", slot.craftButton.topTextLayer);
            Set(slot, "enoughItemsColor", white);
            // Red marks too few ingredients, and a separate orange is the button colour in that
            // case.
            Set(slot, "notEnoughItemsColor", new Color(1f, 0.4f, 0.4f, 1f));
            Set(slot, "notEnoughItemsButtonColor", new Color(1f, 0.8f, 0.3f, 1f));
            return root;
        }

        static GameObject BuildInventoryItemButton()
        {
            GameObject root = SpriteObject(null, "InventoryItemButton", Vector3.zero, "Inventory/Slot");
            root.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.8f, 0.2f);
            // The button and the InventoryItemController share the root. The item's icon is the
            // button's second layer.
            GUIButton2D_SecondLayer button = root.AddComponent<GUIButton2D_SecondLayer>();
            button.secondLayer = SpriteObject(root.transform, "Icon", new Vector3(0f, 0f, -0.1f), "Icons/none").GetComponent<SpriteRenderer>();
            InventoryItemController item = root.AddComponent<InventoryItemController>();
            // quantityFrame stores the GameObject here, while CraftingSlotItem stores the
            // controller itself.
            item.quantityFrame = Quantity(root.transform).gameObject;
            item.infoIcon = SpriteObject(root.transform, "Info", new Vector3(0.6f, 0.6f, -0.2f), "Icons/info");
            return root;
        }

        static GameObject BuildInventoryLockedButton()
        {
            GameObject root = new GameObject("InventoryLockedButton");
            GameObject buttonObject = SpriteObject(root.transform, "Button", Vector3.zero, "Inventory/LockedSlot");
            // A locked slot is 3.6 tall, twice the 1.8 of an item button, so it fills both rows of
            // a column.
            buttonObject.AddComponent<BoxCollider>().size = new Vector3(1.8f, 3.6f, 0.2f);
            GUIButton2D_SecondLayer_Text button = buttonObject.AddComponent<GUIButton2D_SecondLayer_Text>();
            button.secondLayer = SpriteObject(buttonObject.transform, "Lock", new Vector3(0f, 0f, -0.1f), "Icons/lock").GetComponent<SpriteRenderer>();
            button.topTextLayer = Text(buttonObject.transform, "Price", new Vector3(-0.8f, 0.4f, -0.1f), "", 1.6f);
            button.bottomTextLayer = Text(buttonObject.transform, "Caption", new Vector3(-0.8f, -0.3f, -0.1f), "+2", 1.6f);
            return root;
        }

        /// <summary>Tagged NotDisappear so a tap on a row is not taken as a tap outside the list.</summary>
        static GameObject BuildUserMonsterRow()
        {
            GameObject root = new GameObject("UserMonsterRow");
            root.tag = "NotDisappear";
            // The 5.5 x 1.2 collider centred at (2.75, -0.6) covers x 0 to 5.5 and y 0 to -1.2
            // from the origin, the same as UserMonsterItem's 1.2 minimum height.
            BoxCollider collider = root.AddComponent<BoxCollider>();
            collider.size = new Vector3(5.5f, 1.2f, 0.2f);
            collider.center = new Vector3(2.75f, -0.6f, 0f);
            root.AddComponent<TouchableGameObject>();
            UserMonsterItem(root);
            return root;
        }

        /// <summary>AbilityBox sits on the button itself: the click handlers read it from the sender.</summary>
        static GameObject BuildAbilityBox()
        {
            GameObject root = SpriteObject(null, "AbilityBox", Vector3.zero, "Menu/AbilityBox");
            root.AddComponent<BoxCollider>().size = new Vector3(4f, 1.3f, 0.2f);
            // The AbilityBox and its GUIButton2D share the root object.
            AbilityBox box = root.AddComponent<AbilityBox>();
            box.button = root.AddComponent<GUIButton2D>();
            box.icon = SpriteObject(root.transform, "Icon", new Vector3(-1.4f, 0f, -0.1f), "Icons/none").GetComponent<SpriteRenderer>();
            box.nameText = Text(root.transform, "Name", new Vector3(-0.7f, 0.2f, -0.1f), "", 2.6f);
            // box.gameObject is root.
            return box.gameObject;
        }

        static GameObject BuildAbilityRow()
        {
            GameObject root = new GameObject("AbilityRow");
            root.AddComponent<TouchableGameObject>();
            AbilitiesListItemInfo row = root.AddComponent<AbilitiesListItemInfo>();
            // This is laid out like ChallengeRow but 10.5 wide: the background centre is at 5.25
            // and the collider spans x 0 to 10.5.
            GameObject background = SpriteObject(root.transform, "Background", new Vector3(5.25f, 0f, 0.1f), "Menu/RowBackground");
            background.AddComponent<SpriteCut>();
            BoxCollider collider = background.AddComponent<BoxCollider>();
            collider.size = new Vector3(10.5f, 1.85f, 0.2f);
            collider.center = new Vector3(0f, -0.925f, 0f);
            Set(row, "background", background.GetComponent<SpriteRenderer>());
            Set(row, "background_bottom", SpriteObject(root.transform, "BackgroundBottom", new Vector3(5.25f, -1.3f, 0.1f), "Menu/RowBackgroundBottom").GetComponent<SpriteRenderer>());
            Set(row, "iconImage", SpriteObject(root.transform, "Icon", new Vector3(0.8f, -0.9f, 0f), "Icons/none").GetComponent<SpriteRenderer>());
            Set(row, "captionText", Text(root.transform, "Caption", new Vector3(1.8f, -0.1f, 0f), "", 6f));
            Set(row, "descriptionText", Text(root.transform, "Description", new Vector3(1.8f, -0.6f, 0f), "", 6f));
            Set(row, "cooldownText", Text(root.transform, "Cooldown", new Vector3(1.8f, -1.2f, 0f), "", 6f));
            // Change and Learn come from RowButton and share the spot at x 9.3, the same spot as
            // the AlreadyUsed and Locked icons.
            Set(row, "changeAbilityButton", RowButton(root.transform, "Change", "Swap"));
            Set(row, "addAbilityButton", RowButton(root.transform, "Learn", "Learn"));
            Set(row, "alreadyUsed", Hidden(SpriteObject(root.transform, "AlreadyUsed", new Vector3(9.3f, -0.9f, -0.1f), "Icons/inUse")));
            GameObject locked = Hidden(SpriteObject(root.transform, "Locked", new Vector3(9.3f, -0.9f, -0.1f), "Icons/lock"));
            Set(row, "locked", locked);
            // The three locked texts are children of the Locked icon, so hiding it hides them too.
            Set(row, "lockedTextFirstPart", Text(locked.transform, "Upper", new Vector3(-0.9f, 0.5f, -0.1f), "", 2f));
            Set(row, "lockedTextSecondPart", Text(locked.transform, "Lower", new Vector3(-0.9f, -0.2f, -0.1f), "", 2f));
            Set(row, "lockedTextCentered", Text(locked.transform, "Centered", new Vector3(-0.9f, 0.2f, -0.1f), "", 2f));
            Set(row, "available_SpriteColor", white);
            Set(row, "unavailable_SpriteColor", grey);
            // This sets eight colour fields by composed name. For example, "Caption" gives
            // defaultCaptionColor white and lockedCaptionColor grey, and so on through
            // defaultText2Color and lockedText2Color.
            foreach (string part in new[] { "Caption", "Icon", "Text", "Text2" })
            {
                Set(row, "default" + part + "Color", white);
                Set(row, "locked" + part + "Color", grey);
            }
            Set(row, "_minimumItemHeight", 1.85f);
            Set(row, "_maximumItemHeight", 4f);
            return root;
        }

        static GameObject BuildLeaderboardEntry(string name)
        {
            GameObject root = new GameObject(name);
            LeaderboardEntry entry = root.AddComponent<LeaderboardEntry>();
            // defaultImage is loaded separately, but it is the same sprite path the icon starts
            // with.
            entry.defaultImage = Resources.Load<Sprite>("Icons/portraitDefault");
            entry.userIcon = SpriteObject(root.transform, "Icon", new Vector3(0.2f, -0.15f, 0f), "Icons/portraitDefault").GetComponent<SpriteRenderer>();
            entry.userPlace = Text(root.transform, "Place", new Vector3(0.5f, 0f, 0f), "", 1.5f);
            entry.userName = Text(root.transform, "Name", new Vector3(2f, 0f, 0f), "", 6f);
            entry.userScore = Text(root.transform, "Score", new Vector3(9f, 0f, 0f), "", 2f);
            // This records (0.5, 0, 0), the place label's local position set just above.
            entry.startingUserPlacePosition = entry.userPlace.transform.localPosition;
            return root;
        }

        // ---- parts ----

        static GameObject Off(GameObject screen)
        {
            // Every screen builder returns through this, which is why the linker and the screens
            // start inactive.
            screen.SetActive(false);
            return screen;
        }

        static GameObject Prefab(string name)
        {
            // This loads by the Player/Menu/ prefix, so only names registered under that prefix
            // resolve.
            return Resources.Load<GameObject>(prefabs + name);
        }

        /// <summary>A GUIButton2D_Text with a width x height collider; onClick may be null.</summary>
        static GUIButton2D_Text Button(Transform parent, string name, Vector3 localPosition, float width, float height, string caption, Action<ITouchable, TouchAndMouse> onClick)
        {
            // The width goes to TextButton, then its collider is resized to width x height.
            // GetComponent<BoxCollider> relies on TextButton having added one.
            GameObject go = TextButton(parent, name, localPosition, width, caption);
            go.GetComponent<BoxCollider>().size = new Vector3(width, height, 0.2f);
            GUIButton2D_Text button = go.GetComponent<GUIButton2D_Text>();
            // A null onClick leaves the button's handler unset. Several callers assign it later or
            // hand it over by name.
            if (onClick != null)
            {
                button.onClick = onClick;
            }
            return button;
        }

        static GUIButton2D_SecondLayer LayeredButton(Transform parent, string name, Vector3 localPosition, Action<ITouchable, TouchAndMouse> onClick)
        {
            // Icon buttons have a fixed 1 x 0.8 collider and start with the Icons/none sprite in
            // the second layer.
            GameObject go = SpriteObject(parent, name, localPosition, "Dialogs/Button");
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.8f, 0.2f);
            GUIButton2D_SecondLayer button = go.AddComponent<GUIButton2D_SecondLayer>();
            button.secondLayer = SpriteObject(go.transform, "Icon", new Vector3(0f, 0f, -0.05f), "Icons/none").GetComponent<SpriteRenderer>();
            button.onClick = onClick;
            return button;
        }

        static GUIButton2D RowButton(Transform row, string name, string caption)
        {
            // Resetting the centre to zero keeps the 1.6 x 1.8 area centred on the button at (9.3,
            // -0.9), the middle of a 1.85-tall row.
            GUIButton2D button = Button(row.transform, name, new Vector3(9.3f, -0.9f, -0.1f), 1.6f, 1.8f, caption, null);
            button.GetComponent<BoxCollider>().center = Vector3.zero;
            return button;
        }

        /// <summary>An object with a collider of the given size, drawn with spritePath when given.</summary>
        static GameObject Area(Transform parent, string name, Vector3 localPosition, float width, float height, string spritePath)
        {
            // A null path gives a plain child with no sprite. Any other path gives a sprite
            // object. Either way a width x height collider with 0.2 depth is added.
            GameObject go = spritePath != null ? SpriteObject(parent, name, localPosition, spritePath) : Child(parent, name, localPosition);
            go.AddComponent<BoxCollider>().size = new Vector3(width, height, 0.2f);
            return go;
        }

        static GameObject Touchable(Transform parent, string name, Vector3 localPosition, float width, float height, string spritePath)
        {
            // This is an Area with a TouchableGameObject added, so its collider receives touches.
            GameObject go = Area(parent, name, localPosition, width, height, spritePath);
            go.AddComponent<TouchableGameObject>();
            return go;
        }

        /// <summary>Left-aligned text wrapping at width.</summary>
        static Text2D Text(Transform parent, string name, Vector3 localPosition, string text, float width)
        {
            Text2D label = Label(parent, name, localPosition, text);
            // The frame starts at the label's origin and is width wide and 1 high, the width at
            // which the text wraps.
            label.frame = new Rect(0f, 0f, width, 1f);
            return label;
        }

        static TextMesh Mesh(Transform parent, string name, Vector3 localPosition)
        {
            TextMesh mesh = Child(parent, name, localPosition).AddComponent<TextMesh>();
            // characterSize 0.1 with fontSize 40 scales the mesh text down to fit the menu's unit
            // sizes.
            mesh.characterSize = 0.1f;
            mesh.fontSize = 40;
            return mesh;
        }

        static QuantityFrameController Quantity(Transform parent)
        {
            // The frame sits at (0.6, -0.6), the lower right corner of a slot, and its three
            // quantity sprites overlap at the frame's origin.
            GameObject frame = Child(parent, "Quantity", new Vector3(0.6f, -0.6f, -0.2f));
            QuantityFrameController quantity = frame.AddComponent<QuantityFrameController>();
            quantity.quantity1 = SpriteObject(frame.transform, "Quantity1", Vector3.zero, "Inventory/Quantity1");
            quantity.quantity2 = SpriteObject(frame.transform, "Quantity2", Vector3.zero, "Inventory/Quantity2");
            quantity.quantity3 = SpriteObject(frame.transform, "Quantity3", Vector3.zero, "Inventory/Quantity3");
            return quantity;
        }

        /// <summary>Touchable creature tile: icon, owned marker and type badge.</summary>
        static CreatureSlotItem CreatureSlot(Transform parent, string name, Vector3 localPosition, float size)
        {
            GameObject root = Touchable(parent, name, localPosition, size, size, "Menu/CreatureSlot");
            CreatureSlotItem slot = root.AddComponent<CreatureSlotItem>();
            slot.icon = SpriteObject(root.transform, "Icon", new Vector3(0f, 0f, -0.05f), "Icons/none").GetComponent<SpriteRenderer>();
            // The owned marker sits at the top right and the type badge at the bottom left, each
            // 0.3 in from the edge. For size 3 they land at (1.2, 1.2) and (-1.2, -1.2).
            slot.isOwnedGO = SpriteObject(root.transform, "Owned", new Vector3(size / 2f - 0.3f, size / 2f - 0.3f, -0.1f), "Icons/owned");
            slot.typeIconGO = Child(root.transform, "Type", new Vector3(-size / 2f + 0.3f, -size / 2f + 0.3f, -0.1f));
            slot.typeIconBackground = SpriteObject(slot.typeIconGO.transform, "Background", Vector3.zero, "Icons/typeBackground").GetComponent<SpriteRenderer>();
            slot.typeIcon = SpriteObject(slot.typeIconGO.transform, "Icon", new Vector3(0f, 0f, -0.05f), "Icons/none").GetComponent<SpriteRenderer>();
            return slot;
        }

        /// <summary>Name, level badge, icon and HP bar of one owned monster, 5.5 wide, growing downwards.</summary>
        static UserMonsterListItem UserMonsterItem(GameObject root)
        {
            UserMonsterListItem item = root.AddComponent<UserMonsterListItem>();
            item.iconRenderer = SpriteObject(root.transform, "Icon", new Vector3(0.6f, -0.6f, -0.05f), "Icons/none").GetComponent<SpriteRenderer>();
            // The icon renderer is stored twice: directly in iconRenderer and, through Set, in
            // monsterIconSpriteRenderer.
            Set(item, "monsterIconSpriteRenderer", item.iconRenderer);
            Set(item, "nameTextMesh", Mesh(root.transform, "Name", new Vector3(1.3f, -0.15f, -0.05f)));
            item.levelTextBackground = SpriteObject(root.transform, "LevelBackground", new Vector3(4.9f, -0.4f, -0.05f), "Icons/typeBackground").GetComponent<SpriteRenderer>();
            Set(item, "levelText", Text(item.levelTextBackground.transform, "Level", new Vector3(-0.2f, 0.15f, -0.05f), "", 0.8f));
            item.progressBarSlimHP_fill_Renderer = SpriteObject(root.transform, "HpBar", new Vector3(3f, -0.9f, -0.05f), "Menu/HpBarFill").GetComponent<SpriteRenderer>();
            item.tiredMarker = Hidden(SpriteObject(root.transform, "Tired", new Vector3(4.9f, -0.9f, -0.1f), "Icons/tired"));
            // A 1.2 minimum matches the UserMonsterRow collider height.
            Set(item, "_minimumItemHeight", 1.2f);
            return item;
        }

        /// <summary>A ListController whose rows hang down from origin, with a scrollbar at its right edge.</summary>
        static ListController List(Transform parent, string name, Vector3 localPosition, float width, float height, string rowPrefab)
        {
            GameObject go = Child(parent, name, localPosition);
            ListController list = go.AddComponent<ListController>();
            list.itemPrefab = Prefab(rowPrefab);
            list.itemsHolder = Child(go.transform, "Items", Vector3.zero).transform;
            // The background is centred at (width/2, -height/2), so it covers the area right and
            // down from the list origin. For the 10 x 7.5 challenges list the centre is (5,
            // -3.75).
            list.listBackground = SpriteObject(go.transform, "ListBackground", new Vector3(width / 2f, -height / 2f, 0.3f), "Menu/ListBackground");
            list.listBackground.AddComponent<SpriteSliced>();
            // The same height is used as the list's visible height and as the scrollbar's height.
            list.visibleHeight = height;
            // The scrollbar sits 0.3 past the right edge, at x 10.3 for the challenges list.
            GameObject bar = Child(go.transform, "Scrollbar", new Vector3(width + 0.3f, 0f, -0.1f));
            list.scrollbar = bar.AddComponent<Scrollbar2D>();
            list.scrollbar.height = height;
            GameObject thumb = Touchable(bar.transform, "Thumb", Vector3.zero, 0.4f, 1f, "Menu/ScrollbarThumb");
            // The thumb is tagged NotDisappear like the selector rows. Its collider is centred 0.5
            // down, so the 1-tall area hangs below the thumb origin.
            thumb.tag = "NotDisappear";
            thumb.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
            list.scrollbar.thumb = thumb.transform;
            return list;
        }

        /// <summary>A TabManager with one text tab per caption (each with its appear tween), reporting to onTabChange.</summary>
        static TabManager Tabs(Transform parent, Vector3 localPosition, Action<int> onTabChange, params string[] captions)
        {
            GameObject go = Child(parent, "Tabs", localPosition);
            TabManager tabs = go.AddComponent<TabManager>();
            tabs.tabs = new GUIButton2D[captions.Length];
            for (int i = 0; i < captions.Length; i++)
            {
                // Tab i sits at x 1.6 + 3.3i, so the 3.2-wide tabs leave 0.1 gaps: 1.6, 4.9, 8.2
                // and 11.5 for four tabs. The caption doubles as the object name.
                tabs.tabs[i] = Button(go.transform, captions[i], new Vector3(1.6f + i * 3.3f, 0f, 0f), 3.2f, 0.8f, captions[i], null);
                tabs.tabs[i].gameObject.AddComponent<UIAppearTweener>().duration = 0.2f;
            }
            // The handler is set after the tabs exist. AccountInfo passes null here.
            tabs.onTabChange = onTabChange;
            return tabs;
        }
    }
}
