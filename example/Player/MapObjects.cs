// The start's stand-in for the scanner and camera screens of MenuScene and for the map and AR prefabs (blank art).
using System;
using UnityEngine;
using ixreLia.UI;
using static Player.DialogPrefabs;

namespace Player
{
    /// <summary>
    /// Builds the map and AR objects in code. Register gives PlayerLoop one builder per resource
    /// path. BuildScannerAndCameraScreens adds the two menu screens, and some of them load those
    /// same paths.
    /// </summary>
    public static class MapObjects
    {
        /// <summary>
        /// The same prefix is used to register MapTile, MapSpot and MapSpotInfo and to load them
        /// later with Resources.Load, so both sides use identical path strings. Changing the prefix
        /// on only one side would make the lookups miss.
        /// </summary>
        const string prefabs = "Player/Map/";
        /// <summary>Layer of the AR world: only the AR camera draws it, so InputManager hit-tests its buttons through that camera.</summary>
        const int arLayer = 8;

        public static void Register()
        {
            // Both AR holders come from BuildARHolder. They differ only in the controller type
            // added to the root and in the caption of the action button, "Fight" or "Open".
            PlayerLoop.RegisterAsset("ARGyroObjectHolders/ARGyroMonsterHolder", () => BuildARHolder<ARGyroMonsterHolderController>("ARGyroMonsterHolder", "Fight"));
            PlayerLoop.RegisterAsset("ARGyroObjectHolders/ARGyroTreasureChestHolder", () => BuildARHolder<ARGyroTreasureChestHolderController>("ARGyroTreasureChestHolder", "Open"));
            // The chest is registered under its own full path rather than under the prefabs prefix
            // used by the three map entries below.
            PlayerLoop.RegisterAsset("VariousObjects/TreasureChest01/TreasureChest", BuildTreasureChest);
            PlayerLoop.RegisterAsset(prefabs + "MapTile", BuildMapTile);
            PlayerLoop.RegisterAsset(prefabs + "MapSpot", BuildMapSpot);
            PlayerLoop.RegisterAsset(prefabs + "MapSpotInfo", BuildMapSpotInfo);
        }

        /// <summary>Adds the screens "Scanner" and "Camera" under menuRoot (inactive) and links them in MenuScreenToGameObjectLinker.</summary>
        public static void BuildScannerAndCameraScreens(GameObject menuRoot)
        {
            // Both screens are created before the loop so that every linker receives both
            // references in one pass.
            GameObject scanner = BuildScanner(menuRoot.transform);
            GameObject camera = BuildCamera(menuRoot.transform);
            // Passing true includes inactive objects, which matters here because the menu screens
            // are built inactive. GetComponentsInChildren also checks menuRoot itself. Every
            // linker found gets the same Scanner and Camera objects.
            foreach (MenuScreenToGameObjectLinker linker in menuRoot.transform.GetComponentsInChildren<MenuScreenToGameObjectLinker>(true))
            {
                linker.screenScanner = scanner;
                linker.screenCamera = camera;
            }
        }

        static GameObject BuildScanner(Transform parent)
        {
            GameObject screen = Child(parent, "Scanner", Vector3.zero);
            ScannerScreenActions actions = screen.AddComponent<ScannerScreenActions>();
            screen.AddComponent<MapTilesLoader>();

            // The screen's layers are set by z. Tiles are at 5, the scanner areas at 2 and 3, the
            // player marker at -0.5, the spots at -1 and the scan button at -3, so each later item
            // sits nearer the camera than the map behind it.
            actions.tileHolder = Child(screen.transform, "Tiles", new Vector3(0f, 0f, 5f));
            // This loads the MapTile path registered in Register.
            actions.tilePrefab = Resources.Load<GameObject>(prefabs + "MapTile");
            actions.spotHolder = Child(screen.transform, "Spots", new Vector3(0f, 0f, -1f));
            actions.spotPrefab = Resources.Load<GameObject>(prefabs + "MapSpot");
            actions.mapTilePlaceholder = Resources.Load<Sprite>("Map/TilePlaceholder");

            actions.scannerAreaNear = SpriteObject(screen.transform, "ScannerAreaNear", new Vector3(0f, 0f, 2f), "Map/ScannerAreaNear");
            actions.scannerAreaFar = SpriteObject(screen.transform, "ScannerAreaFar", new Vector3(0f, 0f, 3f), "Map/ScannerAreaFar");
            // Both scanner areas start inactive. They stay that way until ScannerScreenActions,
            // which holds them as fields, shows them.
            actions.scannerAreaNear.SetActive(false);
            actions.scannerAreaFar.SetActive(false);
            SpriteObject(screen.transform, "PlayerMarker", new Vector3(0f, 0f, -0.5f), "Map/PlayerMarker");

            // The caption is empty. The button's text is handed to ScannerScreenActions as
            // scanButtonText, together with its collider and a new Animator.
            GameObject scanButton = Button(screen.transform, "ScanButton", new Vector3(0f, -4.2f, -3f), "", actions.ScanClick);
            actions.scanButtonCollider = scanButton.GetComponent<Collider>();
            actions.scanButtonText = scanButton.GetComponent<GUIButton2D_Text>().topTextLayer;
            actions.animatedScanButtonAnimator = scanButton.AddComponent<Animator>();

            // The screen is returned inactive, like the other menu screens, so it is hidden until
            // something activates it.
            screen.SetActive(false);
            return screen;
        }

        static GameObject BuildCamera(Transform parent)
        {
            GameObject screen = Child(parent, "Camera", Vector3.zero);
            CameraScreenActions actions = screen.AddComponent<CameraScreenActions>();

            GameObject arCameraObject = Child(screen.transform, "ARCamera", Vector3.zero);
            Camera arCamera = arCameraObject.AddComponent<Camera>();
            // The AR camera draws only arLayer, which gives a mask of 1 << 8 = 256. Depth 5 makes
            // it render after the menu's UI camera at depth 1. The UI camera's mask excludes the
            // same layer.
            arCamera.fieldOfView = 33f;
            arCamera.nearClipPlane = 0.3f;
            arCamera.cullingMask = 1 << arLayer;
            arCamera.depth = 5f;
            ARGyroCameraController cameraController = arCameraObject.AddComponent<ARGyroCameraController>();
            // The controller is given the very object it sits on as its ARCameraObject.
            cameraController.ARCameraObject = arCameraObject;

            // The background sits at z 10, behind the ARObjects holder at the screen's origin.
            GameObject background = Child(screen.transform, "CameraBackground", new Vector3(0f, 0f, 10f));
            background.AddComponent<MeshRenderer>();
            background.AddComponent<WebcamTextureApplier>();

            GameObject arObjects = Child(screen.transform, "ARObjects", Vector3.zero);
            ARGyroCharacterPositioner positioner = arObjects.AddComponent<ARGyroCharacterPositioner>();
            positioner.ARGyroCamera = arCamera;
            // The notice is a child of the screen itself, beside ARObjects rather than under it.
            // It starts inactive.
            positioner.noMonstersInRangeObject = Child(screen.transform, "NoMonstersInRange", new Vector3(0f, 1f, -2f));
            positioner.noMonstersInRangeText = TextOn(positioner.noMonstersInRangeObject, "");
            positioner.noMonstersInRangeText.textProvider = TTextProvider.Translation;
            positioner.noMonstersInRangeText.text = "No monsters in range. Walk around and look again.";
            positioner.noMonstersInRangeObject.SetActive(false);

            // The Back button is placed at the top left, in front of the AR view at z -3.
            Button(screen.transform, "BackButton", new Vector3(-2.5f, 4.2f, -3f), "Back", actions.BackClick);

            // CameraScreenActions gets the holder and the positioner that the AR camera was handed
            // to.
            actions.arObjectsHolder = arObjects.transform;
            actions.characterPositioner = positioner;

            screen.SetActive(false);
            return screen;
        }

        static GameObject BuildMapTile()
        {
            GameObject tile = new GameObject("MapTile");
            // This is the same placeholder sprite that BuildScanner hands to ScannerScreenActions
            // as mapTilePlaceholder.
            tile.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Map/TilePlaceholder");
            tile.AddComponent<MapTile>();
            return tile;
        }

        static GameObject BuildMapSpot()
        {
            GameObject spot = new GameObject("MapSpot");
            spot.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Map/Spot");
            // The 0.8 x 0.8 collider is the spot's hit area for its GUIButton2D. The 0.2 depth is
            // the thin slab used for the flat buttons throughout.
            spot.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.2f);
            spot.AddComponent<GUIButton2D>();
            // Each spot carries the MapSpotInfo path loaded through Resources.Load, so that
            // registered builder is reached through the spot.
            spot.AddComponent<MapVisualSpot>().placeObjectSpotInfoPrefab = Resources.Load<GameObject>(prefabs + "MapSpotInfo");
            return spot;
        }

        /// <summary>Touches on the bubble keep it open (tag NotDisappear, read by ScannerScreenActions.TouchAnywhere).</summary>
        static GameObject BuildMapSpotInfo()
        {
            GameObject info = new GameObject("MapSpotInfo");
            // Unity throws when a tag is not defined in the project's tag list, so "NotDisappear"
            // has to exist there.
            info.tag = "NotDisappear";
            info.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Map/SpotInfo");
            Label(info.transform, "Text", new Vector3(0f, 0.9f, -0.1f), "");
            // The Search button gets no click handler here. It is tagged separately because it is
            // its own child object with its own collider, and a tag on the parent does not carry
            // over to children.
            GameObject search = Button(info.transform, "SearchButton", new Vector3(0f, 0.2f, -0.1f), "Search", null);
            search.tag = "NotDisappear";
            return info;
        }

        /// <summary>The AR holder: Stuff3D is placed in the AR world, Stuff2D holds the screen overlays.</summary>
        static GameObject BuildARHolder<T>(string name, string actionText) where T : ARGyroObjectHolderController
        {
            GameObject root = new GameObject(name);
            // The constraint lets both holder controllers share this build. Every field set below
            // comes through ARGyroObjectHolderController.
            T holder = root.AddComponent<T>();

            holder.stuff3D = Child(root.transform, "Stuff3D", Vector3.zero);
            holder.objectVisualHolder = Child(holder.stuff3D.transform, "ObjectVisualHolder", Vector3.zero).transform;
            // The action button and the "Go closer" text share the spot 2 above the visual. The
            // button starts hidden, so at first only the text shows.
            holder.actionButtonHolder = Child(holder.stuff3D.transform, "ActionButtonHolder", new Vector3(0f, 2f, 0f));
            Button(holder.actionButtonHolder.transform, "ActionButton", Vector3.zero, actionText, null);
            holder.actionButtonHolder.SetActive(false);
            holder.goCloserInfo = Child(holder.stuff3D.transform, "GoCloserInfo", new Vector3(0f, 2f, 0f));
            TextOn(holder.goCloserInfo, "Go closer");
            // SetLayer runs once every Stuff3D child exists. Stuff2D, built afterwards, is never
            // passed to it, so the screen overlays stay off arLayer.
            SetLayer(holder.stuff3D.transform, arLayer);

            holder.stuff2D = Child(root.transform, "Stuff2D", Vector3.zero);
            holder.recognitionTarget = Child(holder.stuff2D.transform, "RecognitionTarget", new Vector3(0f, 0f, -1f));
            GameObject rectangle = SpriteObject(holder.recognitionTarget.transform, "RecognitionRectangle", Vector3.zero, "Camera/RecognitionRectangle");
            rectangle.AddComponent<RecognitionRectangleAnimator>();
            holder.recognitionTargetDistanceText = Label(holder.recognitionTarget.transform, "DistanceText", new Vector3(0f, -0.6f, -0.1f), "");
            // The recognition target and the direction arrow with its distance text all start
            // inactive. Only the Stuff2D root stays active.
            holder.recognitionTarget.SetActive(false);
            holder.directionArrow = SpriteObject(holder.stuff2D.transform, "DirectionArrow", new Vector3(0f, 0f, -1f), "Camera/DirectionArrow");
            holder.directionArrow.SetActive(false);
            holder.directionArrowDistanceTextObject = Child(holder.stuff2D.transform, "DirectionArrowDistance", new Vector3(0f, 0f, -1.1f));
            holder.directionArrowDistanceText = TextOn(holder.directionArrowDistanceTextObject, "");
            holder.directionArrowDistanceTextObject.SetActive(false);
            return root;
        }

        static GameObject BuildTreasureChest()
        {
            GameObject chest = new GameObject("TreasureChest");
            // The renderer and Animator go on a Model child, not on the TreasureChest root.
            GameObject model = Child(chest.transform, "Model", Vector3.zero);
            model.AddComponent<MeshRenderer>();
            model.AddComponent<Animator>();
            return chest;
        }


        static GameObject Button(Transform parent, string name, Vector3 localPosition, string caption, Action<ITouchable, TouchAndMouse> onClick)
        {
            // The width is fixed at 2 here, unlike MenuSceneBuilder.Button, which takes both width
            // and height. A null onClick leaves the button's onClick untouched.
            GameObject go = TextButton(parent, name, localPosition, 2f, caption);
            if (onClick != null) go.GetComponent<GUIButton2D>().onClick = onClick;
            return go;
        }

        static Text2D TextOn(GameObject go, string text)
        {
            // This adds the text to an existing object instead of creating a child. It uses the
            // shared font field.
            Text2D label = go.AddComponent<Text2D>();
            label.textureFont = font;
            label.text = text;
            return label;
        }
    }
}
