using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using PersistentDataStructures;

public interface IPOIDataProvider
{
    /// <summary>
    /// Adds to the list the points of interest near the position.
    /// </summary>
    void GetNearPoints(double lat, double lon, ref List<POIPlace> list);
}

/// <summary>
/// Points of interest shipped with the game, in Resources/POI/points (a JSON list of POIPlace).
/// </summary>
public static class POIDataProviderLocal
{
    private static IPOIDataProvider _poiDataProvider;

    public static IPOIDataProvider POIDataProvider {
        get {
            if (_poiDataProvider == null) {
                _poiDataProvider = new LocalPOIDataProvider("POI/points");
            }
            return _poiDataProvider;
        }
    }

    private class LocalPOIDataProvider : IPOIDataProvider
    {
        private const double nearRadiusInKilometers = 1.0d;

        private readonly string _json;

        public LocalPOIDataProvider(string resourcePath) {
            TextAsset asset = Resources.Load<TextAsset>(resourcePath);
            _json = asset != null ? asset.text : null;
            if (string.IsNullOrEmpty(_json)) {
                Debug.LogWarning("No points of interest at Resources/" + resourcePath);
            }
        }

        public void GetNearPoints(double lat, double lon, ref List<POIPlace> list) {
            if (list == null) {
                list = new List<POIPlace>();
            }
            if (string.IsNullOrEmpty(_json)) {
                return;
            }
            // Fresh objects on every call, so callers may keep or change them.
            foreach (POIPlace point in JsonConvert.DeserializeObject<List<POIPlace>>(_json)) {
                if (GPSWrapper.WorldDistance(point, lon, lat) <= nearRadiusInKilometers) {
                    list.Add(point);
                }
            }
        }
    }
}
