/*
 * Drives the location scanner screen: it lays out a 5×5 grid of map tiles around the GPS position,
 * places tappable spots for nearby points of interest and generated places, and hands the chosen
 * spot to the camera screen. ScannerOnEnter builds the tile grid once and subscribes to touch, GPS
 * and focus events; ScannerOnExit removes each of those subscriptions and destroys the spots. A
 * scan button press asks the persistent store for a scan and rebuilds the spot list from stored
 * places and POIs. A coroutine then adds random places until five spots exist or about a second of
 * searching passes. allVisiblePlaces and allVisiblePlacesVisual are filled in step so one index
 * names the same place in both, and the static list outlives a trip to the camera screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ixreLia.UI;
using ixreLia.Internal;
using ixreLia.Extensions;
using ixreLia.Motion;
using PersistentDataStructures;
using ixreLia.Audio;

public class ScannerScreenActions : MonoBehaviour
{
    /// <summary>
    /// Radius of the scan area: stored places, POIs and new random places farther than this from
    /// the player are left out, and random places are drawn inside it.
    /// </summary>
    public readonly static double scannerLongRadiusInKilometers = 0.2859509d;
    public readonly static float scannerShortRadiusInKilometers = 0.1458671f;
    public readonly static float cameraPossibleFightDistanceInKilometers = 0.07f; //0.07km = 70m
    public readonly static float minDistanceAmongRandomPlacesInKilometers = 0.08f; //0.08km = 80m
    /// <summary>
    /// Scale from kilometres on the ground to local units under the spot holder;
    /// RepositionPlaceVisuals multiplies every offset by it.
    /// </summary>
    public readonly static float kilometersToUnityUnits = 16.6788f;
    /// <summary>
    /// Target number of spots on screen after a scan, counting POIs as well as random places. It is
    /// also the size above which the stored generated list is wiped on scan.
    /// </summary>
    private readonly static int TOTAL_RANDOM_COUNT = 5;

    public GameObject tileHolder;
    public GameObject tilePrefab;

    public GameObject spotHolder;
    public GameObject spotPrefab;

    public Collider scanButtonCollider;
    public Text2D scanButtonText;
    public Animator animatedScanButtonAnimator;

    public GameObject scannerAreaNear;
    public GameObject scannerAreaFar;

    public Sprite mapTilePlaceholder;

    private double currLon;
    private double currLat;

    /// <summary>
    /// Spot components on screen. Entry i shows allVisiblePlaces[i], so both lists must be added to
    /// and removed from together.
    /// </summary>
    private List<MapVisualSpot> allVisiblePlacesVisual;
    public static List<Place> allVisiblePlaces;
    /// <summary>
    /// Index into allVisiblePlaces of the spot whose info panel was open when SearchClick ran; -1
    /// means none.
    /// </summary>
    public static int chosenIndexInAllVisiblePlacesList = -1;

    /// <summary>
    /// Tiles indexed [column, row] with row 0 lowest in local space; created lazily in
    /// ScannerOnEnter and kept for the lifetime of the component.
    /// </summary>
    private MapTile[,] allTilesOnScreen;
    /// <summary>
    /// Successful scans since the screen was last entered; from the second one on, one stored
    /// generated place is moved rather than kept.
    /// </summary>
    private int _scanCount = 0;

    /// <summary>
    /// Lets OnCoordinatesChanged notify the challenges manager only for the first fix after
    /// entering the screen.
    /// </summary>
    private bool isFirstTimeCoordinatesChanged = true;

    /// <summary>
    /// Forgets a place the player has dealt with. A generated place is removed from the persistent
    /// generated list, and a POI gets its defeat time recorded. In both cases the place leaves the
    /// visible list and loses its geofence. A negative index, such as the -1 default of
    /// chosenIndexInAllVisiblePlacesList, does nothing, and spot objects are not touched here.
    /// </summary>
    public static void RemovePlaceFromVisibleLists(int indexInAllVisiblePlacesList)
    {
        if (indexInAllVisiblePlacesList >= 0)
        {
            Place destroyedPlace = allVisiblePlaces[indexInAllVisiblePlacesList];

            if (destroyedPlace is GeneratedPlace)
            {
                // Only the first matching entry is removed, searching from the end.
                for (int j = AllPersistentInfo.instance.allGeneratedPlaces.Count-1; j >= 0; j--)
                {
                    if (destroyedPlace.IsSamePlace(AllPersistentInfo.instance.allGeneratedPlaces[j]))
                    {
                        AllPersistentInfo.instance.allGeneratedPlaces.RemoveAt(j);
                        break;
                    }
                }
            }
            else if (destroyedPlace is POIPlace)
            {
                string id = destroyedPlace.id;

                // Removing an earlier entry first keeps Add from meeting an existing key, so a
                // repeat defeat just refreshes the time.
                if (AllPersistentInfo.instance.allDefeatedPOIPlaces.ContainsKey(id))
                {
                    AllPersistentInfo.instance.allDefeatedPOIPlaces.Remove(id);
                }
                AllPersistentInfo.instance.allDefeatedPOIPlaces.Add(id, System.DateTime.UtcNow);
            }

            allVisiblePlaces.RemoveAt(indexInAllVisiblePlacesList);
            GeofenceManager.instance.RemoveAnyGeofence(destroyedPlace);
        }
    }

    /// <summary>
    /// Picks a uniform point inside a circle whose radius is given in degrees of longitude. The
    /// latitude offset is halved, so the area is an ellipse twice as wide as it is tall in degrees.
    /// Example: with radius 0.002 and a unit-circle sample of (0.5, 0.5), the place is 0.001° east
    /// and 0.0005° north.
    /// </summary>
    private Place GenerateOneRandom(double currentLon, double currentLat, double radius)
    {
        Vector2 rnd = Random.insideUnitCircle * (float)radius;
        return new Place(currentLon + rnd.x, currentLat + rnd.y / 2);
    }

    /// <summary>
    /// Creates a spot for a place under spotHolder, sets its type and label, wires its click to
    /// VisualSpotClick and positions it at once. The spot starts at zero scale. Callers add the
    /// place to allVisiblePlaces right after this, so the two lists stay aligned.
    /// </summary>
    private void AddVisualSpot(Place newPlace)
    {
        GameObject ob = (GameObject)Instantiate(spotPrefab, spotHolder.transform.position, Quaternion.identity);
        ob.transform.parent = spotHolder.transform;
        MapVisualSpot visualSpot = ob.GetComponent<MapVisualSpot>();
        visualSpot.place = newPlace;
        visualSpot.distance = (float)GPSWrapper.WorldDistance(visualSpot.place, currLon, currLat);

        if (newPlace is POIPlace)
        {
            visualSpot.type = PlaceVisualSpotType.POI;
            visualSpot.text = TranslationManager.instance.GetTranslationStringFormated("SCANNER_MSG_POI", ((POIPlace)newPlace).description);
        }
        else
        {
            visualSpot.type = PlaceVisualSpotType.Random;
            visualSpot.text = TranslationManager.instance.GetTranslationString("SCANNER_MSG_RANDOM");
        }

        GUIButton2D visualSpotButton = ob.GetComponent<GUIButton2D>();
        visualSpotButton.onClick = VisualSpotClick;
        ob.transform.localScale = new Vector3(0f, 0f, 0f);

        allVisiblePlacesVisual.Add(visualSpot);

        //Only X is needed for radius calculations
        double oneDegreeToKilometers = GPSWrapper.WorldDistance(0d, currLat, 1d, currLat);
        // Only the spot just appended is positioned, at the last index.
        RepositionPlaceVisuals(oneDegreeToKilometers, allVisiblePlacesVisual.Count - 1);
    }

    /// <summary>
    /// Coroutine that tops up the screen with random generated places until TOTAL_RANDOM_COUNT
    /// spots exist. It starts from however many spots the scan already placed, so 3 existing spots
    /// leave 2 to add. Each candidate must be on an allowed surface type and at least
    /// minDistanceAmongRandomPlacesInKilometers from every spot. The first place added reuses
    /// regeneratePlaceObjectId unless it is -1, in which case a fresh object id is drawn. The scan
    /// button stays disabled until the coroutine ends.
    /// </summary>
    private IEnumerator GenerateRandomPlaceObjects(int regeneratePlaceObjectId)
    {
        scanButtonCollider.enabled = false;
        scanButtonText.text = TranslationManager.instance.GetTranslationString("SCANNING");
        animatedScanButtonAnimator.speed = 2f;

        int maxUserOwnedMonsterLevel = AllPersistentInfo.instance.userInfo.maxMonsterLevel;

        float triesThisFrame = 0;
        float timeSpent = 0;

        int currentMarker = allVisiblePlacesVisual.Count;
        
        while(currentMarker < TOTAL_RANDOM_COUNT)
        {
            bool found = false;
            while(found == false)
            {
                // The radius in km is turned into a longitude span at the current latitude,
                // because GenerateOneRandom works in degrees.
                Place newPlace = GenerateOneRandom(currLon, currLat, GPSWrapper.KilometersToLongitudeDelta(currLat, scannerLongRadiusInKilometers));

                //checking for forbidden surface
                PlaceChecker.PlaceType pt = PlaceChecker.CheckPlaceForMarker(newPlace.lon,
                                                                             newPlace.lat,
                                                                             zoomLevel,
                                                                             ref allTilesOnScreen);

                // Tiles already on screen are passed in so the surface check can read them.
                if (pt != PlaceChecker.PlaceType.Other && pt != PlaceChecker.PlaceType.Water)
                {
                    //checking for collision with others
                    bool tooNear = false;
                    // Spots added by this coroutine are in allVisiblePlacesVisual too, so new
                    // places also keep their distance from each other.
                    for (int j = allVisiblePlacesVisual.Count - 1; j >= 0;j--)
                    {
                        if (GPSWrapper.WorldDistance(allVisiblePlacesVisual[j].place, newPlace) < minDistanceAmongRandomPlacesInKilometers)
                        {
                            tooNear = true;
                            break;
                        }
                    }

                    if (tooNear == false)
                    {
                        found = true;
                    }
                }

                // timeSpent only grows on yielded frames, so this is roughly one second of
                // searching. If no spot existed when the search began, the current candidate is
                // accepted even when it failed the checks, so at least one spot gets placed.
                // Otherwise the search stops with fewer spots.
                if (timeSpent > 1)
                {
                    if (currentMarker == 0)
                    {
                        found = true;
                    }
                    else
                    {
                        // The outer increment below then pushes the counter past the limit and
                        // both loops end.
                        currentMarker = TOTAL_RANDOM_COUNT; //not found any, so will end coroutine
                        break;
                    }
                }

                if (found)
                {
                    int newPlaceObjectId = 1;

                    // The carried-over id is used once and then cleared so later places get fresh
                    // ids.
                    if (regeneratePlaceObjectId == -1)
                    {
                        newPlaceObjectId = AllPersistentInfo.instance.GenerateRandomPlaceObjectId(maxUserOwnedMonsterLevel);
                    }
                    else
                    {
                        newPlaceObjectId = regeneratePlaceObjectId;
                        regeneratePlaceObjectId = -1;
                    }

                    GeneratedPlace newGeneratedPlace = new GeneratedPlace(newPlace.lon, newPlace.lat, newPlaceObjectId);

                    AddVisualSpot(newGeneratedPlace);
                    allVisiblePlaces.Add(newGeneratedPlace);
                    AllPersistentInfo.instance.allGeneratedPlaces.Add(newGeneratedPlace);

                    GeofenceManager.instance.AddRandomMonsterGeofence(newGeneratedPlace);

                    // One place is added per frame.
                    timeSpent += Time.deltaTime;
                    yield return null;
                }
                else
                {
                    // Failed tries are batched: the counter climbs past 10, then the next failure
                    // yields a frame and resets it, so about a dozen candidates are tried per
                    // frame.
                    if (triesThisFrame > 10)
                    {
                        triesThisFrame = 0;
                        timeSpent += Time.deltaTime;
                        yield return null;
                    }
                    else
                    {
                        triesThisFrame++;
                    }
                }
            }
            currentMarker++;
        }

        animatedScanButtonAnimator.speed = 1f;
        scanButtonText.text = TranslationManager.instance.GetTranslationStringFormated("SCANNER_SCAN", AllPersistentInfo.instance.allOtherItems[AllPersistentInfo.SCAN_PRICE_ID].priceCurrency1);
        scanButtonCollider.enabled = true;

        yield return null;
    }

    /// <summary>
    /// Wraps a tile index that ran one step past either end of the range 0..maxTileId. With
    /// maxTileId 0xFFFF, 65536 becomes 0 and -1 becomes 65535. An index more than one range away is
    /// not fully wrapped.
    /// </summary>
    public int FixTilePos(int pos)
    {
        if (pos > maxTileId)
        {
            return (pos - maxTileId - 1);
        }
        else if (pos < 0)
        {
            return (pos + maxTileId + 1);
        }
        return pos;
    }

    /// <summary>
    /// Places one spot relative to the player at the centre. X is the longitude difference times
    /// the km per degree passed in. Y is the distance along the meridian from the player's latitude
    /// to the place, signed by direction. Example: with 100 km per degree, a place 0.001° east lies
    /// 0.1 km × 16.6788 ≈ 1.67 units right. The spot's distance field is refreshed and an open info
    /// panel follows it.
    /// </summary>
    public void RepositionPlaceVisuals(double oneDegreeToKilometers, int visualId)
    {
        // Both points share the place's longitude, so this measures only the north–south
        // separation.
        double dist = GPSWrapper.WorldDistance(allVisiblePlacesVisual[visualId].place.lon,
                                               currLat,
                                               allVisiblePlacesVisual[visualId].place.lon,
                                               allVisiblePlacesVisual[visualId].place.lat);

        allVisiblePlacesVisual[visualId].transform.localPosition = new Vector3(
            (float)((allVisiblePlacesVisual[visualId].place.lon - currLon) * oneDegreeToKilometers * kilometersToUnityUnits),
            (float)(System.Math.Sign(allVisiblePlacesVisual[visualId].place.lat - currLat) * dist * kilometersToUnityUnits),
            allVisiblePlacesVisual[visualId].transform.localPosition.z);

        allVisiblePlacesVisual[visualId].GetComponent<MapVisualSpot>().distance = (float)GPSWrapper.WorldDistance(allVisiblePlacesVisual[visualId].place, currLon, currLat);

        if (allVisiblePlacesVisual[visualId].placeObjectSpotInfo != null)
        {
            // The info panel sits 0.5 units nearer on z than its spot.
            allVisiblePlacesVisual[visualId].placeObjectSpotInfo.transform.localPosition = new Vector3(allVisiblePlacesVisual[visualId].transform.localPosition.x,
                                                                                                       allVisiblePlacesVisual[visualId].transform.localPosition.y,
                                                                                                       allVisiblePlacesVisual[visualId].transform.localPosition.z - 0.5f);
        }
    }

    /// <summary>
    /// Recomputes every spot position after the player moves. The km per degree of longitude
    /// depends on latitude, so it is taken once here at the current latitude.
    /// </summary>
    public void RepositionAllPlaceObjectSpots()
    {
        double oneDegreeToKilometers = GPSWrapper.WorldDistance(0d, currLat, 1d, currLat);

        if (allVisiblePlacesVisual != null)
        {
            for (int i = 0; i < allVisiblePlacesVisual.Count; i++)
            {
                RepositionPlaceVisuals(oneDegreeToKilometers, i);
            }
        }
    }

    /// <summary>
    /// Picks a tile zoom level from the latitude band, then shifts the 5×5 grid so the player's
    /// exact position stays at the centre and gives each tile its wrapped tile id. Needs
    /// allTilesOnScreen, which is built in ScannerOnEnter.
    /// </summary>
    public void RepositionMapTiles()
    {
        float floatLat = Mathf.Abs((float)currLat);
        // Holds the previous zoom; zoomLevel starts at -1, so the first call always rescales the
        // holder.
        int newZoomLevel = zoomLevel;
        // Toward the poles the zoom drops one step per band: 17, 16, 15, then 14. maxTileId is
        // 2^zoom − 1, the last tile index on one axis.
        if (floatLat < 35)
        {
            zoomLevel = 17;
            maxTileId = 0x1FFFF;
        }
        else if (floatLat < 65)
        {
            zoomLevel = 16;
            maxTileId = 0xFFFF;
        }
        else if (floatLat < 78)
        {
            zoomLevel = 15;
            maxTileId = 0x7FFF;
        }
        else
        {
            zoomLevel = 14;
            maxTileId = 0x3FFF;
        }

        // The holder is rescaled by the ground width of one tile at this latitude only when the
        // zoom changes.
        if (newZoomLevel != zoomLevel)
        {
            double deltaLonLat = GPSWrapper.WorldDistance(0d, currLat, (360d / (maxTileId + 1)), currLat);

            tileHolder.transform.localScale = new Vector3((float)(deltaLonLat / 0.15348826),
                                                          (float)(deltaLonLat / 0.15348826),
                                                          tileHolder.transform.localScale.z);
        }

        double x, y;
        // x and y come back as fractional tile coordinates. Their floor is the centre tile and the
        // remainder is how far the player is inside it.
        MapTilesLoader.MapTileInfo.WorldPosToTiles(out x, out y, currLon, currLat, zoomLevel);
        int fx = Mathf.FloorToInt((float)x);
        int fy = Mathf.FloorToInt((float)y);

        // The grid moves left by the fraction in x and up by the fraction in y, in tile-sized
        // steps, so the point under the player lands at the holder's origin.
        Vector3 pos = new Vector3(
                (float)(-(x - fx) * (MapTilesLoader.MapTileInfo.tileSize / 100d) * allTilesOnScreen[0, 0].transform.localScale.x),
                (float)((y - fy) * (MapTilesLoader.MapTileInfo.tileSize / 100d) * allTilesOnScreen[0, 0].transform.localScale.y),
                allTilesOnScreen[0, 0].transform.localScale.z);

        Vector3 newTileSize = new Vector3(
                MapTilesLoader.MapTileInfo.tileSize / 100f * allTilesOnScreen[0, 0].transform.localScale.x,
                MapTilesLoader.MapTileInfo.tileSize / 100f * allTilesOnScreen[0, 0].transform.localScale.y,
                1f);

        int allTilesOnScreenXLength = allTilesOnScreen.GetLength(0);
        int allTilesOnScreenYLength = allTilesOnScreen.GetLength(1);

        int halfFullCountX = allTilesOnScreenXLength / 2;
        int halfFullCountY = allTilesOnScreenYLength / 2;

        for (int ix = 0; ix < allTilesOnScreenXLength; ix++)
        {
            for (int iy = 0; iy < allTilesOnScreenYLength; iy++)
            {
                allTilesOnScreen[ix, iy].transform.localPosition = new Vector3(
                        (pos.x + (ix - halfFullCountX) * newTileSize.x),
                        (pos.y + (iy - halfFullCountY) * newTileSize.y),
                        pos.z);

                // Columns map straight across, but rows are mirrored because iy grows upward while
                // tile y is counted the other way. With half 2, iy 0 gets fy+2 and iy 4 gets fy−2.
                allTilesOnScreen[ix, iy].SetTileId(
                        FixTilePos(fx + ix - halfFullCountX),
                        FixTilePos(fy - iy + halfFullCountY),
                        zoomLevel);
            }
        }
    }

    //DO NOT SCHEDULE THING! IT CHANGES FREQUENTLY!
    public void OnCoordinatesChanged(double newLon, double newLat, float accurcay)
    {
        // The map and spots move on every fix, so this handler must stay light.
        currLon = newLon;
        currLat = newLat;

        RepositionMapTiles();
        RepositionAllPlaceObjectSpots();
        // The first fix after entering also tells the challenges manager where the player is,
        // using the stored maximum monster level.
        if (isFirstTimeCoordinatesChanged)
        {
            isFirstTimeCoordinatesChanged = false;
            ChallengesManager.instance.PositionChanged(currLon, currLat, AllPersistentInfo.instance.userInfo.maxMonsterLevel);
        }
    }

    /// <summary>
    /// Closes every open spot info panel; the spots themselves stay.
    /// </summary>
    private void RemovePlaceObjectSpotInfo()
    {
        if (allVisiblePlacesVisual != null)
        {
            for (int i = 0; i < allVisiblePlacesVisual.Count; i++)
            {
                if (allVisiblePlacesVisual[i].placeObjectSpotInfo != null)
                {
                    Destroy(allVisiblePlacesVisual[i].placeObjectSpotInfo.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Starts a scan request and keeps the button disabled until the callback runs. On success the
    /// callback clears all spots and rebuilds them from stored generated places, active challenge
    /// POIs and the POIs returned by the scan, all within scannerLongRadiusInKilometers. It then
    /// starts the random-place coroutine. On failure the button is restored.
    /// </summary>
    public void ScanClick(ITouchable sender, TouchAndMouse touch)
    {
        scanButtonCollider.enabled = false;
        scanButtonText.text = TranslationManager.instance.GetTranslationString("SCANNING");
        animatedScanButtonAnimator.speed = 2f;

        AllPersistentInfo.instance.Scan(currLat, currLon,
        delegate (string result, List<POIPlace> closePOIPlaces)
        {
            // An empty result string means the scan succeeded.
            if (string.IsNullOrEmpty(result))
            {
                _scanCount++;

                HideScannerArea();

                GeofenceManager.instance.ClearRandomGeofences();

                //Clearing visited arrays
                if (allVisiblePlacesVisual == null)
                {
                    allVisiblePlacesVisual = new List<MapVisualSpot>();
                }
                if (allVisiblePlaces == null)
                {
                    allVisiblePlaces = new List<Place>();
                }

                // Spot objects and any open panels are destroyed, walking backwards so RemoveAt
                // does not skip entries.
                for (int i = allVisiblePlacesVisual.Count - 1; i >= 0; i--)
                {
                    if (allVisiblePlacesVisual[i] != null)
                    {
                        if (allVisiblePlacesVisual[i].placeObjectSpotInfo != null)
                        {
                            Destroy(allVisiblePlacesVisual[i].placeObjectSpotInfo.gameObject);
                        }
                        Destroy(allVisiblePlacesVisual[i].gameObject);
                        allVisiblePlacesVisual[i] = null;
                    }
                    allVisiblePlacesVisual.RemoveAt(i);
                }
                allVisiblePlaces.Clear();

                // More stored places than one screen's worth resets the store entirely.
                if (AllPersistentInfo.instance.allGeneratedPlaces.Count > TOTAL_RANDOM_COUNT)
                {
                    AllPersistentInfo.instance.allGeneratedPlaces.Clear();
                }

                int regeneratePlaceObjectId = -1;
                // From the second scan in a visit, one stored place is removed at random and its
                // object id is handed to the coroutine, so that object reappears at a new random
                // spot.
                if (_scanCount > 1)
                {
                    if (AllPersistentInfo.instance.allGeneratedPlaces.Count > 0)
                    {
                        int indexToRegenerate = Random.Range(0, AllPersistentInfo.instance.allGeneratedPlaces.Count);
                        regeneratePlaceObjectId = AllPersistentInfo.instance.allGeneratedPlaces[indexToRegenerate].placeObjectId;
                        AllPersistentInfo.instance.allGeneratedPlaces.RemoveAt(indexToRegenerate);
                    }
                }

                // Highest level among owned monsters, at least 1. It filters stored monster places
                // and is passed to the challenges manager.
                int maxUserOwnedMonsterLevel = 1;
                for (int i = 0; i < AllPersistentInfo.instance.userOwnedMonsters_list.Count; i++)
                {
                    maxUserOwnedMonsterLevel = Mathf.Max(maxUserOwnedMonsterLevel, AllPersistentInfo.instance.userOwnedMonsters_list[i].level);
                }

                ChallengesManager.instance.PositionChanged(currLon, currLat, maxUserOwnedMonsterLevel);
                ShowScannerArea();

                //Generating stored places nearby icons   
                for (int i = 0; i < AllPersistentInfo.instance.allGeneratedPlaces.Count;)
                {
                    // Stored places are kept and shown only if they are within range and either
                    // not a monster or a monster allowed at the player's level; the rest are
                    // removed from the store. i advances only when an entry stays, because
                    // RemoveAt shifts the next one into i.
                    if (GPSWrapper.WorldDistance(currLon,
                                                 currLat,
                                                 AllPersistentInfo.instance.allGeneratedPlaces[i].lon,
                                                 AllPersistentInfo.instance.allGeneratedPlaces[i].lat) < scannerLongRadiusInKilometers)
                    {
                        if (Place.GetPlaceObjectTypeForId(AllPersistentInfo.instance.allGeneratedPlaces[i].placeObjectId) != PlaceObjectType.Monster || AllPersistentInfo.instance.allMonsters[AllPersistentInfo.instance.allGeneratedPlaces[i].placeObjectId].generateFromUserLevel <= maxUserOwnedMonsterLevel)
                        {
                            AddVisualSpot(AllPersistentInfo.instance.allGeneratedPlaces[i]);
                            allVisiblePlaces.Add(AllPersistentInfo.instance.allGeneratedPlaces[i]);

                            GeofenceManager.instance.AddRandomMonsterGeofence(AllPersistentInfo.instance.allGeneratedPlaces[i]);

                            i++;
                        }
                        else
                        {
                            AllPersistentInfo.instance.allGeneratedPlaces.RemoveAt(i);
                        }
                    }
                    else
                    {
                        AllPersistentInfo.instance.allGeneratedPlaces.RemoveAt(i);
                    }
                }

                //Generating POIs nearby icons
                List<POIPlace> activeChallengePOIPlaces = ChallengesManager.instance.GetActiveChallengePOIs();
                // Challenge POIs are added first so the close POIs below can skip duplicates of
                // them.
                if (activeChallengePOIPlaces != null)
                {
                    for (int i = 0; i < activeChallengePOIPlaces.Count; i++)
                    {
                        if (GPSWrapper.WorldDistance(activeChallengePOIPlaces[i], currLon, currLat) < scannerLongRadiusInKilometers)
                        {
                            AddVisualSpot(activeChallengePOIPlaces[i]);
                            allVisiblePlaces.Add(activeChallengePOIPlaces[i]);
                        }
                    }
                }

                for (int i = 0; i < closePOIPlaces.Count; i++)
                {
                    if (GPSWrapper.WorldDistance(closePOIPlaces[i], currLon, currLat) < scannerLongRadiusInKilometers)
                    {
                        // A close POI matching any active challenge POI is already on screen.
                        bool placeAdded = false;
                        if (activeChallengePOIPlaces != null)
                        {
                            for (int j = 0; j < activeChallengePOIPlaces.Count; j++)
                            {
                                if (activeChallengePOIPlaces[j].IsSamePlace(closePOIPlaces[i]))
                                {
                                    placeAdded = true;
                                }
                            }
                        }

                        if (!placeAdded)
                        {
                            AddVisualSpot(closePOIPlaces[i]);
                            allVisiblePlaces.Add(closePOIPlaces[i]);
                        }
                    }
                }

                // Started by name so ScannerOnExit can stop it with StopCoroutine using the same
                // name.
                StartCoroutine("GenerateRandomPlaceObjects", regeneratePlaceObjectId);
            }
            else
            {
                animatedScanButtonAnimator.speed = 1f;
                scanButtonText.text = TranslationManager.instance.GetTranslationStringFormated("SCANNER_SCAN", AllPersistentInfo.instance.allOtherItems[AllPersistentInfo.SCAN_PRICE_ID].priceCurrency1);
                scanButtonCollider.enabled = true;
            }
        });
    }

    /// <summary>
    /// Rebuilds spots after returning from the camera screen, using the static allVisiblePlaces and
    /// the last known position. Places now out of range are dropped from the list, which keeps it
    /// aligned with the new spots.
    /// </summary>
    private void RestorePlaces()
    {
        if (allVisiblePlacesVisual == null)
        {
            allVisiblePlacesVisual = new List<MapVisualSpot>();
        }
        if (allVisiblePlaces == null)
        {
            allVisiblePlaces = new List<Place>();
        }

        for (int i = allVisiblePlacesVisual.Count - 1; i >= 0; i--)
        {
            if (allVisiblePlacesVisual[i] != null)
            {
                if (allVisiblePlacesVisual[i].placeObjectSpotInfo != null)
                {
                    Destroy(allVisiblePlacesVisual[i].placeObjectSpotInfo.gameObject);
                }
                Destroy(allVisiblePlacesVisual[i].gameObject);
                allVisiblePlacesVisual[i] = null;
            }
            allVisiblePlacesVisual.RemoveAt(i);
        }

        ShowScannerArea();

        // i advances only when a place is kept, since RemoveAt shifts the next one into i.
        for (int i = 0; i < allVisiblePlaces.Count;)
        {
            if (GPSWrapper.WorldDistance(allVisiblePlaces[i], currLon, currLat) < scannerLongRadiusInKilometers)
            {
                AddVisualSpot(allVisiblePlaces[i]);
                i++;
            }
            else
            {
                allVisiblePlaces.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Opens the info panel of the tapped spot, whose button then calls SearchClick.
    /// </summary>
    public void VisualSpotClick(ITouchable sender, TouchAndMouse touch)
    {
        if ((GUIButton2D)sender != null)
        {
            MapVisualSpot spot = ((GUIButton2D)sender).GetComponent<MapVisualSpot>();
            spot.ShowPlaceObjectSpotInfo(SearchClick);
        }
    }

    /// <summary>
    /// Records which spot has its panel open and switches to the camera screen.
    /// </summary>
    public void SearchClick(ITouchable sender, TouchAndMouse touch)
    {
        if (allVisiblePlacesVisual != null)
        {
            // The index of the first spot with an open panel is used; because both lists are
            // aligned, it is also an index into allVisiblePlaces. If no panel is open, the
            // previous chosen index stays.
            for (int i = 0; i < allVisiblePlacesVisual.Count; i++)
            {
                if (allVisiblePlacesVisual[i].placeObjectSpotInfo != null)
                {
                    chosenIndexInAllVisiblePlacesList = i;
                    break;
                }
            }
        }
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowCameraScreen;
    }

    /// <summary>
    /// Any touch closes open info panels, except a touch on a MonoBehaviour tagged NotDisappear. A
    /// null sender also closes them, and other non-null senders leave them open.
    /// </summary>
    public void TouchAnywhere(ITouchable sender, TouchAndMouse touch)
    {
        if(sender == null)
        {
            RemovePlaceObjectSpotInfo();
        }
        else if (sender is MonoBehaviour)
        {
            if (((MonoBehaviour)sender).tag != "NotDisappear")
            {
                RemovePlaceObjectSpotInfo();
            }
        }
    }

    private GoTween scannerAreaNearTween;
    private GoTween scannerAreaFarTween;

    /// <summary>
    /// Grows a transform to full scale with a sine ease-out.
    /// </summary>
    private GoTweenConfig fullConfig = new GoTweenConfig().setEaseType(GoEaseType.SineOut).scale(1f, false);
    /// <summary>
    /// Endless ping-pong between the current scale and 1.01.
    /// </summary>
    private GoTweenConfig pulseConfig = new GoTweenConfig().setIterations(-1, GoLoopType.PingPong).setEaseType(GoEaseType.CubicIn).scale(1.01f, false);

    /// <summary>
    /// Plays the scanner sound and pops both scan area rings from zero to full size: near over 0.3
    /// s and far over 0.2 s. When each grow tween ends, it is replaced by an endless pulse tween.
    /// </summary>
    private void ShowScannerArea()
    {
        AudioManager.instance.PlaySound("Scanner");

        scannerAreaNearTween = new GoTween(scannerAreaNear.transform, 0.3f, fullConfig);
        scannerAreaNearTween.setOnCompleteHandler(obj =>
        {
            Go.removeTween(scannerAreaNearTween);
            scannerAreaNearTween.destroy();
            scannerAreaNearTween = new GoTween(scannerAreaNear.transform, 0.5f, pulseConfig);
            Go.addTween(scannerAreaNearTween);
        });
        // Scale is zeroed before activation so the ring does not show at full size for a frame.
        scannerAreaNear.transform.localScale = Vector3.zero;
        scannerAreaNear.SetActive(true);
        Go.addTween(scannerAreaNearTween);

        scannerAreaFarTween = new GoTween(scannerAreaFar.transform, 0.2f, fullConfig);
        scannerAreaFarTween.setOnCompleteHandler(obj =>
        {
            Go.removeTween(scannerAreaFarTween);
            scannerAreaFarTween.destroy();
            scannerAreaFarTween = new GoTween(scannerAreaFar.transform, 0.5f, pulseConfig);
            Go.addTween(scannerAreaFarTween);
        });
        scannerAreaFar.transform.localScale = Vector3.zero;
        scannerAreaFar.SetActive(true);
        Go.addTween(scannerAreaFarTween);
    }

    /// <summary>
    /// Hides both scan area rings and takes their tweens off Go.
    /// </summary>
    private void HideScannerArea()
    {
        scannerAreaNear.SetActive(false);
        scannerAreaFar.SetActive(false);

        if(scannerAreaNearTween != null)
        {
            Go.removeTween(scannerAreaNearTween);
            scannerAreaNearTween.destroy();
            scannerAreaNearTween = null;
        }

        if(scannerAreaFarTween != null)
        {
            Go.removeTween(scannerAreaFarTween);
        }
    }

    /// <summary>
    /// Current tile zoom and last tile index; both are -1 until RepositionMapTiles first runs.
    /// </summary>
    private int zoomLevel = -1;
    private int maxTileId = -1;
    /// <summary>
    /// Sets up the screen each time it becomes active; the tile grid is built only on the first
    /// entry. It shows the scanner panels and restores spots when coming back from the camera
    /// screen. It also subscribes to touch, GPS and focus events that ScannerOnExit unsubscribes.
    /// </summary>
    public void ScannerOnEnter(GlobalGameStateManager sender)
    {
        // Tiles start laid out around the holder origin, one tile size apart; RepositionMapTiles
        // later shifts and scales them.
        if (allTilesOnScreen == null)
        {
            allTilesOnScreen = new MapTile[5, 5];

            Vector3 zeroPos = new Vector3(0f, 0f, tilePrefab.transform.localScale.z);
            Vector3 newTileSize = new Vector3(MapTilesLoader.MapTileInfo.tileSize / 100f, MapTilesLoader.MapTileInfo.tileSize / 100f, 1f);
            int allTilesOnScreenXLength = allTilesOnScreen.GetLength(0);
            int allTilesOnScreenYLength = allTilesOnScreen.GetLength(1);
            int halfFullCountX = allTilesOnScreenXLength / 2;
            int halfFullCountY = allTilesOnScreenYLength / 2;

            for (int ix = 0; ix < allTilesOnScreenXLength; ix++)
            {
                for (int iy = 0; iy < allTilesOnScreenYLength; iy++)
                {
                    GameObject ob = (GameObject)Instantiate(tilePrefab, tileHolder.transform.position, Quaternion.identity);
                    ob.name = "MapTile[" + ix + ", " + iy + "]";
                    ob.transform.parent = tileHolder.transform;
                    allTilesOnScreen[ix, iy] = ob.GetComponent<MapTile>();
                    allTilesOnScreen[ix, iy].loader = GetComponent<MapTilesLoader>();
                    allTilesOnScreen[ix, iy].transform.localPosition = new Vector3(
                            (zeroPos.x + (ix - halfFullCountX) * newTileSize.x),
                            (zeroPos.y + (iy - halfFullCountY) * newTileSize.y),
                            zeroPos.z);
                }
            }
            tileHolder.transform.localScale = new Vector3(2.3f,
                                                          2.3f,
                                                          tileHolder.transform.localScale.z);
        }

        scanButtonText.text = TranslationManager.instance.GetTranslationStringFormated("SCANNER_SCAN", AllPersistentInfo.instance.allOtherItems[AllPersistentInfo.SCAN_PRICE_ID].priceCurrency1);

        // The scan counter restarts per visit, so the first scan after entering never moves a
        // stored place.
        _scanCount = 0;

        MenuScreenToGameObjectLinker.instance.screenScanner.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenUserMonsterSelector.SetActive(true);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(true);

        // RestorePlaces uses the position from the previous visit, since no new fix has arrived
        // yet.
        if (sender.stateMachine.PrevState == MenuStates.i.camera)
        {
            RestorePlaces();
        }

        InputManager.instance.onTouchBegan += TouchAnywhere;

        // Reset before subscribing, so the first fix of this visit notifies the challenges
        // manager.
        isFirstTimeCoordinatesChanged = true;
        GPSWrapper.onGPSCoordinateChanged += OnCoordinatesChanged;
        GPSWrapper.StartGPS();
        GPSWrapper.onGPSStatusChanged += GPSStatusHandler.GPSStatusChanged;

        if (sender.stateMachine.PrevState != MenuStates.i.camera) //without this GPS status handler sees problem with reopening of camera app as GPS problem
        {
            // The check runs on the manager object, so the handle is kept to stop it in
            // ScannerOnExit.
            accelerometerCoroutine = evriniaManagerMonoBehaviour.instance.StartCoroutine(CheckAccelerometerValues());
            if (CrossPlatform.IsFullMotionSupported() || CrossPlatform.IsPartialMotionSupported())
            {
                CrossPlatform.Start();
            }
        }

        evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause += OnApplicationFocusOrUnpause;
    }

    Coroutine accelerometerCoroutine = null;
    /// <summary>
    /// Set by CheckAccelerometerValues, which resets it to false when a check starts.
    /// </summary>
    public static bool accelerometerBroken = false;

    private List<Vector3> accelerometerValues = new List<Vector3>();
    /// <summary>
    /// Samples accelerometer events for 61 frames. It then marks the accelerometer broken when
    /// every sample shares at least one axis value with the first sample. With no samples at all
    /// the flag stays false.
    /// </summary>
    private IEnumerator CheckAccelerometerValues()
    {
        accelerometerBroken = false;
        accelerometerValues.Clear();
        int checkCounter = 0;
        while (checkCounter <= 60)
        {
            for (int i = 0; i < Input.accelerationEventCount; i++)
            {
                AccelerationEvent accEvent = Input.GetAccelerationEvent(i);
                accelerometerValues.Add(accEvent.acceleration);
            }

            checkCounter++;
            yield return null;
        }

        Vector3 first = Vector3.zero;
        if (accelerometerValues.Count > 0)
        {
            first.x = accelerometerValues.First().x;
            first.y = accelerometerValues.First().y;
            first.z = accelerometerValues.First().z;
            accelerometerBroken = accelerometerValues.All(o => o.x == first.x || o.y == first.y || o.z == first.z);
        }
        accelerometerValues.Clear();
    }

    /// <summary>
    /// Tears down the screen: stops the coroutines, restores the scan button, destroys spots and
    /// undoes the subscriptions made in ScannerOnEnter. It also stops GPS, hides the panels and
    /// puts placeholders on the tiles. allVisiblePlaces is kept so RestorePlaces can use it.
    /// </summary>
    public void ScannerOnExit(GlobalGameStateManager sender)
    {
        StopCoroutine("GenerateRandomPlaceObjects");
        if(accelerometerCoroutine != null)
        {
            evriniaManagerMonoBehaviour.instance.StopCoroutine(accelerometerCoroutine);
        }
        animatedScanButtonAnimator.speed = 1f;
        scanButtonText.text = TranslationManager.instance.GetTranslationStringFormated("SCANNER_SCAN", AllPersistentInfo.instance.allOtherItems[AllPersistentInfo.SCAN_PRICE_ID].priceCurrency1);
        scanButtonCollider.enabled = true;

        HideScannerArea();

        if (allVisiblePlacesVisual != null)
        {
            for (int i = allVisiblePlacesVisual.Count - 1; i >= 0; i--)
            {
                if (allVisiblePlacesVisual[i] != null)
                {
                    if (allVisiblePlacesVisual[i].placeObjectSpotInfo != null)
                    {
                        Destroy(allVisiblePlacesVisual[i].placeObjectSpotInfo.gameObject);
                    }
                    Destroy(allVisiblePlacesVisual[i].gameObject);
                    allVisiblePlacesVisual[i] = null;
                }
                allVisiblePlacesVisual.RemoveAt(i);
            }
        }

        InputManager.instance.onTouchBegan -= TouchAnywhere;
        GPSWrapper.onGPSCoordinateChanged -= OnCoordinatesChanged;
        GPSWrapper.onGPSStatusChanged -= GPSStatusHandler.GPSStatusChanged;
        GPSWrapper.StopGPS();

        MenuScreenToGameObjectLinker.instance.screenScanner.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenUserMonsterSelector.GetComponent<UserMonsterSelectorActions>().HideList();
        MenuScreenToGameObjectLinker.instance.screenUserMonsterSelector.SetActive(false);
        MenuScreenToGameObjectLinker.instance.screenTopCurrency.SetActive(false);

        // Tiles are kept but lose their images, since the loaded tiles are unloaded from memory
        // next.
        if (allTilesOnScreen != null)
        {
            int allTilesOnScreenXLength = allTilesOnScreen.GetLength(0);
            int allTilesOnScreenYLength = allTilesOnScreen.GetLength(1);
            for (int ix = 0; ix < allTilesOnScreenXLength; ix++)
            {
                for (int iy = 0; iy < allTilesOnScreenYLength; iy++)
                {
                    allTilesOnScreen[ix, iy].GetComponent<SpriteRenderer>().sprite = mapTilePlaceholder;
                }
            }
        }
        MapTilesLoader.UnloadAllTilesFromMemory();

        evriniaManagerMonoBehaviour.instance.onApplicationFocusOrUnpause -= OnApplicationFocusOrUnpause;
    }

    /// <summary>
    /// When the app regains focus and mock locations are both enabled and running, a dialog is
    /// shown; confirming it moves the game to the fight type selection screen.
    /// </summary>
    private void OnApplicationFocusOrUnpause(bool activated)
    {
        if (activated)
        {
            if (MockLocationChecker.IsMockLocationsEnabled() && MockLocationChecker.IsMockLocationsRunning())
            {
                DialogsManager.instance.ShowDialog(
                    () =>
                    {
                        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowFightTypeSelectScreen;
                        return true;
                    },
                    null,
                    VisualItemsLoader.LoadIcon("error"),
                    TranslationManager.instance.GetTranslationString("MOCK_LOCATION_TITLE"),
                    TranslationManager.instance.GetTranslationString("MOCK_LOCATION_SUBTITLE"),
                    string.Empty,
                    TranslationManager.instance.GetTranslationString("MOCK_LOCATION_MESSAGE"),
                    TranslationManager.instance.GetTranslationString("OK"),
                    string.Empty,
                    7.15f
                );
            }
        }
    }
}
