using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using PersistentDataStructures;

/// <summary>
/// Keeps the device's geofences for the places of the map, so the background service can tell the player about
/// monsters nearby. Geofence ids are five digits; the first digit tells the kind of place (see Place.GeofencingPlaceId).
/// </summary>
public class GeofenceManager
{
    public static string geofenceNameUnidentified = "unidentified";

    public readonly long POI_GEOFENCE_STARTING_ID = 10000;
    public readonly long GENERATED_GEOFENCE_STARTING_ID = 20000;
    public readonly long CHALLENGE_GEOFENCE_STARTING_ID = 30000;
    private const long GEOFENCE_ID_RANGE = 10000;

    private const int MAX_POI_GEOFENCES = 20;
    private const int DWELL_TIME_IN_MILLISECONDS = 60 * 1000;
    private const int POI_GEOFENCE_DURATION_IN_MILLISECONDS = 7 * 24 * 60 * 60 * 1000;
    private const int GENERATED_GEOFENCE_DURATION_IN_MILLISECONDS = 24 * 60 * 60 * 1000;

    private static GeofenceManager _instance;

    public static GeofenceManager instance {
        get {
            if (_instance == null) {
                _instance = new GeofenceManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Replaces the POI geofences by those of the given places closest to the position.
    /// </summary>
    public void AddPOIGeofences(List<POIPlace> places, double lat, double lon) {
        RemoveGeofencesInRange(POI_GEOFENCE_STARTING_ID);
        List<POIPlace> closest = new List<POIPlace>(places);
        closest.Sort((a, b) => GPSWrapper.WorldDistance(a, lon, lat).CompareTo(GPSWrapper.WorldDistance(b, lon, lat)));
        for (int i = 0; i < closest.Count && i < MAX_POI_GEOFENCES; i++) {
            // A POI's object changes every week, so after a week it is announced as unidentified.
            int placeObjectId = closest[i].placeObjectId;
            bool isMonster = Place.GetPlaceObjectTypeForId(placeObjectId) == PlaceObjectType.Monster && AllPersistentInfo.instance.allMonsters.ContainsKey(placeObjectId);
            string monsterName = isMonster ? AllPersistentInfo.instance.allMonsters[placeObjectId].name : geofenceNameUnidentified;
            string iconName = isMonster ? placeObjectId.ToString("D3") : geofenceNameUnidentified;
            CreateGeofence(closest[i].GeofencingPlaceId(), closest[i], POI_GEOFENCE_DURATION_IN_MILLISECONDS, monsterName, iconName);
        }
    }

    /// <summary>
    /// What stands at a generated place stays unknown until it is seen in the camera.
    /// </summary>
    public void AddRandomMonsterGeofence(GeneratedPlace place) {
        CreateGeofence(place.GeofencingPlaceId(), place, GENERATED_GEOFENCE_DURATION_IN_MILLISECONDS, geofenceNameUnidentified, geofenceNameUnidentified);
    }

    public void ClearRandomGeofences() {
        RemoveGeofencesInRange(GENERATED_GEOFENCE_STARTING_ID);
    }

    public void RemoveAnyGeofence(Place place) {
        int key;
        if (int.TryParse(place.GeofencingPlaceId(), out key)) {
            ixreLia.Geofencing.CrossPlatform.RemoveAllGeofencesInRange(key, key);
        }
    }

    private void RemoveGeofencesInRange(long startingId) {
        ixreLia.Geofencing.CrossPlatform.RemoveAllGeofencesInRange((int)startingId, (int)(startingId + GEOFENCE_ID_RANGE - 1));
    }

    private void CreateGeofence(string key, Place place, int durationInMilliseconds, string monsterName, string iconName) {
        DateTime now = DateTime.Now;
        Stream icon = IconStream(iconName);
        Stream iconAfterWeek = IconStream(geofenceNameUnidentified);
        ixreLia.Geofencing.CrossPlatform.CreateGeofence(
            key, place.lon, place.lat,
            ScannerScreenActions.scannerShortRadiusInKilometers * 1000d, DWELL_TIME_IN_MILLISECONDS, now,
            durationInMilliseconds, monsterName, geofenceNameUnidentified,
            now.Year, now.Month, now.Day,
            icon, iconName + ".png",
            iconAfterWeek, geofenceNameUnidentified + ".png");
    }

    private static Stream IconStream(string iconName) {
        Sprite sprite = VisualItemsLoader.LoadMonsterIconForNotification(iconName);
        if (sprite == null || sprite.texture == null) {
            return null;
        }
        byte[] png = sprite.texture.EncodeToPNG();
        return png != null ? new MemoryStream(png) : null;
    }
}
