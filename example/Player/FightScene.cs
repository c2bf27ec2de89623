// The start's stand-in for FightScene and the fight prefabs src loads through Resources (blank art).
using System;
using System.Collections.Generic;
using UnityEngine;
using ixreLia.Audio;
using ixreLia.UI;
using static Player.DialogPrefabs;

namespace Player
{
    public static class FightSceneBuilder
    {
        /// <summary>
        /// Shared prefix for the fight prefab paths. Register uses it to build its asset keys and
        /// the builders below use it again for Resources.Load, so "Player/Fight/" + "Coin" names
        /// the same asset in both places.
        /// </summary>
        const string prefabs = "Player/Fight/";
        static readonly string[] effectCategories = { "Melee", "Range", "Area" };
        static readonly string[] effectNames = { "Force", "Electric", "Fear", "Toxic", "Buff", "Heal" };
        static readonly string[] fightSounds = { "CountdownFirst", "CountdownSecond", "CountdownThird", "Death", "CoinPickUp", "Bomb" };

        /// <summary>
        /// Maps each scene and asset path to the method that builds it. The paths here must match,
        /// character for character, the strings later passed to Resources.Load in this class and
        /// anywhere else these assets are requested.
        /// </summary>
        public static void Register()
        {
            PlayerLoop.RegisterScene("FightScene", Build);

            PlayerLoop.RegisterAsset("Fight/NumberEffect/NumberEffect", BuildNumberEffect);
            PlayerLoop.RegisterAsset("Fight/Countdown/Countdown", BuildCountdown);
            // Registers one particle asset for each category and effect: 3 categories times 6
            // effects gives 18 paths, for example
            // "Fight/ParticleEffects/Range/Toxic/ParticleEffect".
            foreach (string category in effectCategories)
            {
                foreach (string effect in effectNames)
                {
                    // Only the "Range" category builds projectile effects. This bool is a fresh
                    // local in each iteration, so each lambda captures its own value rather than
                    // the last one the loop saw.
                    bool projectile = category == "Range";
                    PlayerLoop.RegisterAsset("Fight/ParticleEffects/" + category + "/" + effect + "/ParticleEffect", () => BuildParticleEffect(projectile));
                }
            }
            // Monster ids run from 1 to 60 inclusive, so there are 60 paths, all built by the same
            // BuildMonster. "D3" pads the id to three digits, so 7 gives "Monsters/007/Monster"
            // and 60 gives "Monsters/060/Monster".
            for (int id = 1; id <= 60; id++)
            {
                PlayerLoop.RegisterAsset("Monsters/" + id.ToString("D3") + "/Monster", BuildMonster);
            }

            PlayerLoop.RegisterAsset(prefabs + "Coin", BuildCoin);
            PlayerLoop.RegisterAsset(prefabs + "Bomb", BuildBomb);
            PlayerLoop.RegisterAsset(prefabs + "Burst", BuildBurst);
            PlayerLoop.RegisterAsset(prefabs + "CookieButton", BuildCookieButton);
            // The three accuracy prefabs differ only in their label. "Perfect" builds an object
            // named "PerfectText" that shows the text "Perfect".
            PlayerLoop.RegisterAsset(prefabs + "PerfectText", () => BuildAccuracyText("Perfect"));
            PlayerLoop.RegisterAsset(prefabs + "GoodText", () => BuildAccuracyText("Good"));
            PlayerLoop.RegisterAsset(prefabs + "WeakText", () => BuildAccuracyText("Weak"));
        }

        /// <summary>
        /// Builds the whole fight scene in one pass. The audio player has to exist before
        /// BuildFight3D, which stores it, and the back handler has to have its fight manager before
        /// the pause button is wired to it.
        /// </summary>
        static void Build()
        {
            GameObject uiCameraObject = new GameObject("UICamera");
            // The "MainCamera" tag makes Unity's Camera.main return this UI camera.
            uiCameraObject.tag = "MainCamera";
            uiCameraObject.transform.position = new Vector3(0f, 0f, -10f);
            Camera uiCamera = uiCameraObject.AddComponent<Camera>();
            uiCamera.orthographic = true;
            // An orthographic size of 5 shows 5 world units above and below the centre, so the
            // view is 10 units tall. At a 16:9 aspect it is about 17.8 units wide. The UI
            // positions below, such as y 4.3 or x 7.5, sit near those edges.
            uiCamera.orthographicSize = 5f;
            // Unity draws cameras in rising depth order. The background camera (-2) draws first,
            // then the 3D camera (-1), and this UI camera (1) draws last, on top of both.
            uiCamera.depth = 1f;
            uiCameraObject.AddComponent<Camera2DPositioner>();

            // The input manager is given the UI camera as its camera for input depth.
            new GameObject("InputManager").AddComponent<InputManager>().cameraForInputDepth = uiCamera;

            // Sounds the fight plays by name, loaded by the audio player when it wakes.
            AudioPlayer audioPlayer = new GameObject("FightAudio").AddComponent<AudioPlayer>();
            List<AudioEffect> sounds = new List<AudioEffect>();
            foreach (string sound in fightSounds)
            {
                // Every fight sound plays at full volume. Each is looked up by the same name as in
                // fightSounds, so the six entries stay in the order of that array.
                sounds.Add(new AudioEffect { name = sound, volume = 1f, loadFromResources = true });
            }
            // Hands the sound list to the audio player under the field name "_audioEffects".
            // Renaming that field on AudioPlayer breaks this call.
            Set(audioPlayer, "_audioEffects", sounds);

            MenuSceneBuilder.BuildScreenBlocker();

            GameObject root = new GameObject("Fight");
            // The linker, fight manager and back handler all sit on the root "Fight" object. The
            // three screens built below become its children and are stored on the linker.
            FightScreenToGameObjectLinker linker = root.AddComponent<FightScreenToGameObjectLinker>();
            FightManager fightManager = root.AddComponent<FightManager>();
            FightBackButtonHandler backHandler = root.AddComponent<FightBackButtonHandler>();
            backHandler.fightManager = fightManager;

            linker.fight3D = BuildFight3D(root.transform, audioPlayer);
            linker.screenGeneralUI = BuildGeneralUI(root.transform);
            linker.screenUserActionSelect = BuildUserActionSelect(root.transform);

            // The pause button sits near the top right of the UI camera's view, at z -1, which is
            // closer to the camera at z -10 than the screens at z 0.
            GameObject pause = SpriteObject(root.transform, "PauseButton", new Vector3(7.2f, 4.2f, -1f), "Icons/pause");
            // The 0.9 by 0.9 collider gives the button its clickable area.
            pause.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.2f);
            pause.AddComponent<GUIButton2D>().onClick = backHandler.PauseClick;
        }

        /// <summary>
        /// Builds the 3D stage: two cameras and empty transforms that mark where fighters,
        /// companions and effects stand. The objects are placed by position only and carry no art.
        /// </summary>
        static GameObject BuildFight3D(Transform parent, AudioPlayer audioPlayer)
        {
            GameObject fight3D = Child(parent, "Fight3D", Vector3.zero);
            Fight3DActions actions = fight3D.AddComponent<Fight3DActions>();
            FightCamerasController cameras = fight3D.AddComponent<FightCamerasController>();
            actions.audioPlayer = audioPlayer;

            GameObject backgroundCameraObject = Child(fight3D.transform, "Background2DCamera", new Vector3(0f, 0f, -20f));
            cameras.background2DCamera = backgroundCameraObject.AddComponent<Camera>();
            cameras.background2DCamera.orthographic = true;
            cameras.background2DCamera.orthographicSize = 5f;
            cameras.background2DCamera.depth = -2f;

            GameObject fightCameraObject = Child(fight3D.transform, "Fight3DCamera", new Vector3(0f, 2f, -10f));
            // "Fight_3D_Camera" is a custom tag. Unity throws when a tag is assigned that is not
            // defined in the project's tag list.
            fightCameraObject.tag = "Fight_3D_Camera";
            cameras.fight3DCamera = fightCameraObject.AddComponent<Camera>();
            // Unlike the two orthographic cameras, this one is a perspective camera with a 40
            // degree vertical field of view. It sits 2 units up and 10 back, looking along +z
            // toward the spots at z 0.
            cameras.fight3DCamera.fieldOfView = 40f;
            cameras.fight3DCamera.depth = -1f;
            actions.main3DCamera = fightCameraObject.transform;

            actions.background = Child(fight3D.transform, "Background", new Vector3(0f, 0f, 10f));
            actions.playerSpot = Child(fight3D.transform, "PlayerSpot", new Vector3(-2.5f, 0f, 0f)).transform;
            actions.playerCompanionSpot = Child(fight3D.transform, "PlayerCompanionSpot", new Vector3(-4f, 0f, 1f)).transform;
            actions.enemySpot = Child(fight3D.transform, "EnemySpot", new Vector3(2.5f, 0f, 0f)).transform;
            // The enemy spot is turned 180 degrees about y, so a model placed there faces the
            // player side on the left.
            actions.enemySpot.localRotation = Quaternion.Euler(0f, 180f, 0f);
            actions.enemyCompanionSpot = Child(fight3D.transform, "EnemyCompanionSpot", new Vector3(4f, 0f, 1f)).transform;
            // Each number effect spot sits 2.5 units above its fighter spot (x -2.5 and 2.5).
            actions.playerNumberEffectSpot = Child(fight3D.transform, "PlayerNumberEffectSpot", new Vector3(-2.5f, 2.5f, 0f)).transform;
            actions.enemyNumberEffectSpot = Child(fight3D.transform, "EnemyNumberEffectSpot", new Vector3(2.5f, 2.5f, 0f)).transform;
            // The melee effect spots are swapped toward the opponent. The player's is at x 1.5,
            // near the enemy at 2.5, and the enemy's is at x -1.5, near the player at -2.5.
            actions.playerMeleeEffectSpot = Child(fight3D.transform, "PlayerMeleeEffectSpot", new Vector3(1.5f, 1f, 0f)).transform;
            actions.enemyMeleeEffectSpot = Child(fight3D.transform, "EnemyMeleeEffectSpot", new Vector3(-1.5f, 1f, 0f)).transform;
            actions.countdownSpot = Child(fight3D.transform, "CountdownSpot", new Vector3(0f, 2f, -4f)).transform;

            // The stage is returned inactive. Unity delays Awake on its components until the
            // object is first activated.
            fight3D.SetActive(false);
            return fight3D;
        }

        /// <summary>
        /// Builds the two fighter panels, mirrored left and right, plus the coin drop. The screen
        /// is returned inactive like the other screens.
        /// </summary>
        static GameObject BuildGeneralUI(Transform parent)
        {
            GameObject screen = Child(parent, "GeneralUI", Vector3.zero);
            GeneralUIActions actions = screen.AddComponent<GeneralUIActions>();

            Transform player1 = Child(screen.transform, "Player1", new Vector3(-7.5f, 4.3f, -1f)).transform;
            actions.player1_NameTextMesh = NameText(player1);
            // Player 1's health text sits 2 units right of the panel origin, and player 2's sits 2
            // units left, so each panel grows toward the middle of the view.
            actions.player1_HealthText = Label(player1, "HealthText", new Vector3(2f, 0f, 0f), "");
            // The shadow uses the same x and y as the health text but z 0.01, one hundredth of a
            // unit farther from the camera, so it lies behind the text.
            actions.player1_HealthText_shadow = Label(player1, "HealthTextShadow", new Vector3(2f, 0f, 0.01f), "");
            actions.player1_HealthProgressBar = SpriteObject(player1, "HealthBar", new Vector3(0f, -0.5f, 0f), "Fight/HealthBar");
            actions.player1_MonsterTypeIconBackground = SpriteObject(player1, "TypeIconBackground", new Vector3(-0.5f, -0.5f, 0f), "Fight/TypeIconBackground").GetComponent<SpriteRenderer>();
            // The type icon sits at z -0.01, just in front of its background at z 0, at the same x
            // and y. It starts with the "Icons/none" sprite.
            actions.player1_MonsterTypeIcon = SpriteObject(player1, "TypeIcon", new Vector3(-0.5f, -0.5f, -0.01f), "Icons/none").GetComponent<SpriteRenderer>();
            actions.player1_ActiveEffects = ActiveEffects(player1, new Vector3(0f, -1.1f, 0f), false);

            Transform player2 = Child(screen.transform, "Player2", new Vector3(7.5f, 4.3f, -1f)).transform;
            actions.player2_NameTextMesh = NameText(player2);
            actions.player2_HealthText = Label(player2, "HealthText", new Vector3(-2f, 0f, 0f), "");
            actions.player2_HealthText_shadow = Label(player2, "HealthTextShadow", new Vector3(-2f, 0f, 0.01f), "");
            actions.player2_HealthProgressBar = SpriteObject(player2, "HealthBar", new Vector3(0f, -0.5f, 0f), "Fight/HealthBar");
            actions.player2_MonsterTypeIconBackground = SpriteObject(player2, "TypeIconBackground", new Vector3(0.5f, -0.5f, 0f), "Fight/TypeIconBackground").GetComponent<SpriteRenderer>();
            actions.player2_MonsterTypeIcon = SpriteObject(player2, "TypeIcon", new Vector3(0.5f, -0.5f, -0.01f), "Icons/none").GetComponent<SpriteRenderer>();
            // Only player 2's effects row is right-aligned, matching its panel at x 7.5 on the
            // right side.
            actions.player2_ActiveEffects = ActiveEffects(player2, new Vector3(0f, -1.1f, 0f), true);

            actions.coinDropController = BuildCoinDrop(screen.transform);

            screen.SetActive(false);
            return screen;
        }

        static TextMesh NameText(Transform parent)
        {
            // An empty text mesh at character size 0.1, at the panel origin.
            TextMesh name = Child(parent, "NameText", Vector3.zero).AddComponent<TextMesh>();
            name.characterSize = 0.1f;
            name.text = "";
            return name;
        }

        /// <summary>Five buff/over-time icons, each an icon with a text under a tweener; hidden until used.</summary>
        static ActiveEffectsController ActiveEffects(Transform parent, Vector3 localPosition, bool alignRight)
        {
            // The five effect icons are all created at the row's origin, so any spacing between
            // them has to come from the controller.
            GameObject row = Child(parent, "ActiveEffects", localPosition);
            ActiveEffectsController controller = row.AddComponent<ActiveEffectsController>();
            controller.alignRight = alignRight;
            controller.attackIndicator = EffectIcon(row.transform, "AttackIndicator", "Fight/EffectAttack");
            controller.defenceIndicator = EffectIcon(row.transform, "DefenceIndicator", "Fight/EffectDefence");
            controller.luckIndicator = EffectIcon(row.transform, "LuckIndicator", "Fight/EffectLuck");
            controller.damageIndicator = EffectIcon(row.transform, "DamageIndicator", "Fight/EffectDamage");
            controller.healIndicator = EffectIcon(row.transform, "HealIndicator", "Fight/EffectHeal");
            return controller;
        }

        /// <summary>
        /// Each icon is nested: root object, then "Tweener", then a sprite and a text. The
        /// controller receives the tweener and the text by field name through Set, so renaming
        /// those fields on the controller breaks these calls.
        /// </summary>
        static ActiveEffects_IconAbstractController EffectIcon(Transform parent, string name, string spritePath)
        {
            GameObject icon = Child(parent, name, Vector3.zero);
            ActiveEffects_IconWithTextController controller = icon.AddComponent<ActiveEffects_IconWithTextController>();
            GameObject tweener = Child(icon.transform, "Tweener", Vector3.zero);
            SpriteObject(tweener.transform, "Icon", new Vector3(0.27f, 0f, 0f), spritePath);
            Set(controller, "tweener", tweener);
            Set(controller, "text2D", Label(tweener.transform, "Text", new Vector3(0.6f, 0f, 0f), ""));
            // The icon is returned inactive.
            icon.SetActive(false);
            return controller;
        }

        static CoinDropController BuildCoinDrop(Transform parent)
        {
            GameObject drop = Child(parent, "CoinDrop", Vector3.zero);
            CoinDropController controller = drop.AddComponent<CoinDropController>();
            // The drop area is described by a centre transform and a 5 by 2.5 size. Its origin
            // spot is 2.5 units higher at the same x and z.
            controller.droppableAreaCenter = Child(drop.transform, "AreaCenter", new Vector3(3f, -1.5f, -2f)).transform;
            controller.droppableAreaSize = new Vector2(5f, 2.5f);
            controller.droppableObjectOriginSpot = Child(drop.transform, "OriginSpot", new Vector3(3f, 1f, -2f)).transform;
            // The pool holder sits 30 units below the scene, outside the UI camera's 10-unit-tall
            // view centred at y 0.
            controller.droppableObjectPoolHolder = Child(drop.transform, "Pool", new Vector3(0f, -30f, 0f)).transform;
            // Loads the coin and bomb prefabs registered in Register under the same prefix.
            controller.coin = Resources.Load<GameObject>(prefabs + "Coin");
            controller.bomb = Resources.Load<GameObject>(prefabs + "Bomb");
            // This camera sits 10 units in front of the pool position at y -30. It starts
            // disabled, so it renders nothing until something enables it.
            Camera offscreen = Child(drop.transform, "OffscreenCamera", new Vector3(0f, -30f, -10f)).AddComponent<Camera>();
            offscreen.orthographic = true;
            offscreen.enabled = false;
            controller.offscreenCamera = offscreen;
            return controller;
        }

        /// <summary>
        /// Builds the action bar: three ability buttons, skip and cookie buttons, a full-screen
        /// click catcher, the power bar and the cookie box. The screen is returned inactive.
        /// </summary>
        static GameObject BuildUserActionSelect(Transform parent)
        {
            GameObject screen = Child(parent, "UserActionSelect", Vector3.zero);
            UserActionSelectActions actions = screen.AddComponent<UserActionSelectActions>();

            actions.abilityButtons = Child(screen.transform, "AbilityButtons", new Vector3(0f, -3.8f, -1f));
            // Ability slots sit at x -3, -1 and 1, 2 units apart. The buttons are 1.6 units wide,
            // so neighbouring buttons have a 0.4 gap. Each call writes its cooldown marker
            // straight into the matching field through out.
            actions.ability1Button = AbilityButton(actions.abilityButtons.transform, 1, new Vector3(-3f, 0f, 0f), actions.AbilityButton1Click, actions.InfoButton1Click, out actions.ability1CooldownMarker);
            actions.ability2Button = AbilityButton(actions.abilityButtons.transform, 2, new Vector3(-1f, 0f, 0f), actions.AbilityButton2Click, actions.InfoButton2Click, out actions.ability2CooldownMarker);
            actions.ability3Button = AbilityButton(actions.abilityButtons.transform, 3, new Vector3(1f, 0f, 0f), actions.AbilityButton3Click, actions.InfoButton3Click, out actions.ability3CooldownMarker);

            actions.skipTurnButton = IconButton(screen.transform, "SkipTurnButton", new Vector3(6.5f, -3.8f, -1f), "Fight/SkipTurn", actions.SkipTurnClick);
            // The label is placed below and to the left of the skip button's centre, at z -0.1, in
            // front of it.
            Label(actions.skipTurnButton.transform, "Text", new Vector3(-0.6f, -0.7f, -0.1f), "Skip turn");
            actions.cookieBoxButton = IconButton(screen.transform, "CookieBoxButton", new Vector3(3.5f, -3.8f, -1f), "Fight/CookieBox", actions.CookieBoxClick);
            Label(actions.cookieBoxButton.transform, "Text", new Vector3(-0.6f, -0.7f, -0.1f), "Cookies");
            // Only the cookie box gets an info button here. The ability buttons get theirs inside
            // AbilityButton.
            InfoButton(actions.cookieBoxButton.transform, actions.CookieBoxInfoClick);

            // The catcher is 40 by 20 units, more than the whole 10-unit-tall view. It sits at z
            // 1, behind the buttons at z -1 as seen from the camera at z -10.
            GameObject catcher = Child(screen.transform, "SecondClickCatcher", new Vector3(0f, 0f, 1f));
            catcher.AddComponent<BoxCollider>().size = new Vector3(40f, 20f, 0.1f);
            actions.secondClickCatcher = catcher.AddComponent<TouchableGameObject>();

            actions.powerBar = BuildPowerBar(screen.transform);
            actions.cookieBox = BuildCookieBox(screen.transform);

            screen.SetActive(false);
            return screen;
        }

        /// <summary>
        /// Builds an ability button with an info button at its lower right and a cooldown marker at
        /// its upper right, at z -0.2 so the marker lies in front of the icon.
        /// </summary>
        static GUIButton2D_SecondLayer AbilityButton(Transform parent, int slot, Vector3 localPosition, Action<ITouchable, TouchAndMouse> onClick, Action<ITouchable, TouchAndMouse> onInfoClick, out CooldownVisualEffects cooldownMarker)
        {
            GUIButton2D_SecondLayer button = IconButton(parent, "Ability" + slot + "Button", localPosition, "Abilities/none", onClick);
            InfoButton(button.transform, onInfoClick);

            GameObject marker = Child(button.transform, "Cooldown", new Vector3(0.5f, 0.5f, -0.2f));
            cooldownMarker = marker.AddComponent<CooldownVisualEffects>();
            GameObject tweener = Child(marker.transform, "Tweener", Vector3.zero);
            SpriteObject(tweener.transform, "Background", Vector3.zero, "Fight/CooldownMarker");
            cooldownMarker.cooldownText = Label(tweener.transform, "Text", new Vector3(-0.1f, 0.1f, -0.1f), "");
            // The cooldown effects receive their tweener by field name through Set.
            Set(cooldownMarker, "tweener", tweener);
            return button;
        }

        /// <summary>A button whose icon is its second layer.</summary>
        static GUIButton2D_SecondLayer IconButton(Transform parent, string name, Vector3 localPosition, string iconPath, Action<ITouchable, TouchAndMouse> onClick)
        {
            // The background sprite carries the 1.6 by 1.6 collider. The icon is a child at z
            // -0.05, in front of it.
            GameObject go = SpriteObject(parent, name, localPosition, "Fight/ButtonBackground");
            go.AddComponent<BoxCollider>().size = new Vector3(1.6f, 1.6f, 0.2f);
            GUIButton2D_SecondLayer button = go.AddComponent<GUIButton2D_SecondLayer>();
            button.secondLayer = SpriteObject(go.transform, "Icon", new Vector3(0f, 0f, -0.05f), iconPath).GetComponent<SpriteRenderer>();
            // A null handler leaves onClick untouched rather than overwriting it with null.
            if (onClick != null)
            {
                button.onClick = onClick;
            }
            return button;
        }

        static void InfoButton(Transform parent, Action<ITouchable, TouchAndMouse> onClick)
        {
            // The info button's 0.45 by 0.45 collider is much smaller than the 1.6 button it sits
            // on, at the parent's lower right and at z -0.1.
            GameObject info = SpriteObject(parent, "Info", new Vector3(0.6f, -0.6f, -0.1f), "Icons/about");
            info.AddComponent<BoxCollider>().size = new Vector3(0.45f, 0.45f, 0.2f);
            info.AddComponent<GUIButton2D>().onClick = onClick;
        }

        /// <summary>
        /// The bar and its pointer each carry an Animator. The pointer sprite is two levels deep,
        /// under "Translated" and then "Rotated", so the pointer, its translation and its rotation
        /// each have a separate transform.
        /// </summary>
        static PowerBarController BuildPowerBar(Transform parent)
        {
            GameObject holder = Child(parent, "PowerBar", new Vector3(0f, -1.2f, -2f));
            PowerBarController controller = holder.AddComponent<PowerBarController>();
            controller.powerBar = Child(holder.transform, "Bar", Vector3.zero);
            controller.powerBar.AddComponent<Animator>();
            controller.powerBarInsideRenderer = SpriteObject(controller.powerBar.transform, "Inside", Vector3.zero, "Fight/PowerBarInside").GetComponent<SpriteRenderer>();
            controller.powerBarPointer = Child(controller.powerBar.transform, "Pointer", Vector3.zero);
            controller.powerBarPointer.AddComponent<Animator>();
            controller.powerBarPointerTranslated = Child(controller.powerBarPointer.transform, "Translated", Vector3.zero).transform;
            controller.powerBarPointerRotated = SpriteObject(controller.powerBarPointerTranslated, "Rotated", Vector3.zero, "Fight/PowerBarPointer").transform;
            // The three accuracy text prefabs are the ones Register builds through
            // BuildAccuracyText.
            controller.perfectText = Resources.Load<GameObject>(prefabs + "PerfectText");
            controller.goodText = Resources.Load<GameObject>(prefabs + "GoodText");
            controller.weakText = Resources.Load<GameObject>(prefabs + "WeakText");
            // Only the bar child is hidden here; the holder and its controller stay active.
            controller.powerBar.SetActive(false);
            return controller;
        }

        static CookieBoxController BuildCookieBox(Transform parent)
        {
            GameObject box = Child(parent, "CookieBox", new Vector3(0f, -1.5f, -3f));
            CookieBoxController controller = box.AddComponent<CookieBoxController>();
            // The background sits at z 0.1, behind the cookie buttons' parent at z -0.1.
            controller.cookieBoxBackground = SpriteObject(box.transform, "Background", new Vector3(0f, 0f, 0.1f), "Fight/CookieBoxBackground");
            controller.cookieBoxBackground.AddComponent<SpriteSliced>();
            // The start and end marks are 12 units apart in x and 1.2 units apart in y.
            controller.cookieButtonStart = Child(box.transform, "CookieButtonStart", new Vector3(-6f, 0.6f, 0f)).transform;
            controller.cookieButtonEnd = Child(box.transform, "CookieButtonEnd", new Vector3(6f, -0.6f, 0f)).transform;
            controller.cookies = Child(box.transform, "Cookies", new Vector3(0f, 0f, -0.1f)).transform;
            controller.cookieButtonPrefab = Resources.Load<GameObject>(prefabs + "CookieButton");
            // The whole cookie box is returned inactive.
            box.SetActive(false);
            return controller;
        }

        /// <summary>
        /// Builds a parentless cookie button prefab. It has the same background and icon layers as
        /// IconButton, but a 1.4 collider instead of 1.6 and no click handler, plus a quantity
        /// frame and an info icon.
        /// </summary>
        static GameObject BuildCookieButton()
        {
            GameObject go = SpriteObject(null, "CookieButton", Vector3.zero, "Fight/ButtonBackground");
            go.AddComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 0.2f);
            GUIButton2D_SecondLayer button = go.AddComponent<GUIButton2D_SecondLayer>();
            button.secondLayer = SpriteObject(go.transform, "Icon", new Vector3(0f, 0f, -0.05f), "Icons/none").GetComponent<SpriteRenderer>();
            InventoryItemController item = go.AddComponent<InventoryItemController>();

            item.quantityFrame = Child(go.transform, "Quantity", new Vector3(0f, -0.6f, -0.1f));
            QuantityFrameController quantity = item.quantityFrame.AddComponent<QuantityFrameController>();
            // The three quantity markers are spaced 0.3 units apart, centred under the button.
            quantity.quantity1 = SpriteObject(item.quantityFrame.transform, "Quantity1", new Vector3(-0.3f, 0f, 0f), "Fight/QuantityMarker");
            quantity.quantity2 = SpriteObject(item.quantityFrame.transform, "Quantity2", Vector3.zero, "Fight/QuantityMarker");
            quantity.quantity3 = SpriteObject(item.quantityFrame.transform, "Quantity3", new Vector3(0.3f, 0f, 0f), "Fight/QuantityMarker");

            item.infoIcon = SpriteObject(go.transform, "Info", new Vector3(0.587f, 0.589f, -0.1f), "Icons/about");
            item.infoIcon.AddComponent<BoxCollider>().size = new Vector3(0.45f, 0.45f, 0.2f);
            // The info icon's button has no handler assigned, and the icon is returned inactive.
            item.infoIcon.AddComponent<GUIButton2D>();
            item.infoIcon.SetActive(false);
            return go;
        }

        /// <summary>
        /// The label shows the given text on an object named after it, for example "Weak" on
        /// "WeakText". The object is returned inactive.
        /// </summary>
        static GameObject BuildAccuracyText(string text)
        {
            GameObject go = new GameObject(text + "Text");
            go.AddComponent<PowerBarAccuracyTextController>();
            Label(go.transform, "Text", Vector3.zero, text);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Builds the coin prefab: a clickable 0.9 collider, a container holding a visual and a
        /// glow, and the shared "Burst" prefab for glitter.
        /// </summary>
        static GameObject BuildCoin()
        {
            GameObject go = new GameObject("Coin");
            go.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.2f);
            go.AddComponent<TouchableGameObject>();
            Coin coin = go.AddComponent<Coin>();
            coin.coinContainer = Child(go.transform, "Container", Vector3.zero);
            coin.coinVisual = SpriteObject(coin.coinContainer.transform, "Visual", Vector3.zero, "Fight/Coin");
            // The glow sits at z 0.05, behind the coin visual.
            coin.coinGlow = SpriteObject(coin.coinContainer.transform, "Glow", new Vector3(0f, 0f, 0.05f), "Fight/CoinGlow");
            coin.glitterPrefab = Resources.Load<GameObject>(prefabs + "Burst");
            return go;
        }

        /// <summary>
        /// Has the same 0.9 collider and touchable setup as the coin, with no glow. It uses the
        /// same "Burst" prefab as its explosion.
        /// </summary>
        static GameObject BuildBomb()
        {
            GameObject go = new GameObject("Bomb");
            go.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.2f);
            go.AddComponent<TouchableGameObject>();
            Bomb bomb = go.AddComponent<Bomb>();
            bomb.bombContainer = Child(go.transform, "Container", Vector3.zero);
            bomb.bombVisual = SpriteObject(bomb.bombContainer.transform, "Visual", Vector3.zero, "Fight/Bomb");
            bomb.explosionPrefab = Resources.Load<GameObject>(prefabs + "Burst");
            return go;
        }

        /// <summary>Glitter of a picked coin and explosion of a bomb: a particle burst.</summary>
        static GameObject BuildBurst()
        {
            GameObject go = new GameObject("Burst");
            go.AddComponent<ParticleSystem>();
            return go;
        }

        /// <summary>
        /// The crit marker sits behind the number at z 0.05 and starts inactive.
        /// </summary>
        static GameObject BuildNumberEffect()
        {
            GameObject go = new GameObject("NumberEffect");
            NumberEffect effect = go.AddComponent<NumberEffect>();
            effect.numberText = Child(go.transform, "Number", Vector3.zero).AddComponent<TextMesh>();
            effect.numberText.characterSize = 0.1f;
            effect.critMarker = SpriteObject(go.transform, "CritMarker", new Vector3(0f, 0f, 0.05f), "Fight/CritMarker");
            effect.critMarker.SetActive(false);
            return go;
        }

        /// <summary>
        /// The three countdown labels share one spot at (0, 1, 0), so they overlap. Their texts are
        /// "Ready", "Fight!" and "Who starts?", stored in the first, second and third effect
        /// fields.
        /// </summary>
        static GameObject BuildCountdown()
        {
            GameObject go = new GameObject("Countdown");
            CountdownController countdown = go.AddComponent<CountdownController>();
            countdown.firstEffect = Hidden(Label(go.transform, "FirstEffect", new Vector3(0f, 1f, 0f), "Ready").gameObject);
            countdown.thirdEffect = Hidden(Label(go.transform, "ThirdEffect", new Vector3(0f, 1f, 0f), "Who starts?").gameObject);
            countdown.secondEffect = Hidden(Label(go.transform, "SecondEffect", new Vector3(0f, 1f, 0f), "Fight!").gameObject);

            GameObject luckRoll = Child(go.transform, "LuckRoll", Vector3.zero);
            LuckRollController controller = luckRoll.AddComponent<LuckRollController>();
            countdown.luckRollController = controller;
            // The two luck labels sit 1.5 units either side of the roll's centre. The spin arrow
            // sits between them at z -0.05.
            controller.player1Luck = Label(luckRoll.transform, "Player1Luck", new Vector3(-1.5f, 0f, -0.1f), "");
            controller.player2Luck = Label(luckRoll.transform, "Player2Luck", new Vector3(1.5f, 0f, -0.1f), "");
            controller.player2LuckZone = Child(luckRoll.transform, "Player2LuckZone", Vector3.zero);
            controller.player2LuckZone.AddComponent<MeshRenderer>();
            controller.spinArrow = SpriteObject(luckRoll.transform, "SpinArrow", new Vector3(0f, 0f, -0.05f), "Fight/LuckRollArrow");
            return go;
        }

        /// <summary>
        /// Every particle effect gets a particle system and a controller. Only projectiles, the
        /// "Range" category in Register, also get a trigger collider and a Rigidbody.
        /// </summary>
        static GameObject BuildParticleEffect(bool projectile)
        {
            GameObject go = new GameObject("ParticleEffect");
            go.AddComponent<ParticleSystem>();
            if (projectile)
            {
                go.AddComponent<SphereCollider>().isTrigger = true;
                // Unity reports trigger contacts only when at least one of the two objects has a
                // Rigidbody. Gravity is turned off so the projectile does not fall while it moves.
                go.AddComponent<Rigidbody>().useGravity = false;
            }
            go.AddComponent<ParticleEffectController>();
            return go;
        }

        /// <summary>A monster model: the animated model, its effect helper spot and a collider.</summary>
        static GameObject BuildMonster()
        {
            GameObject go = new GameObject("Monster");
            // One 1.5 by 2 by 1.5 collider on the root covers the whole model.
            go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1.5f);
            GameObject model = Child(go.transform, "Model", Vector3.zero);
            model.AddComponent<Animator>();
            model.AddComponent<MeshRenderer>();
            // The "hlp_effect" point sits 0.8 units forward-side and 1 unit up from the model
            // origin. Its zero scale collapses anything parented under it to a single point.
            Child(model.transform, "hlp_effect", new Vector3(0.8f, 1f, 0f)).transform.localScale = Vector3.zero;
            return go;
        }
    }
}
