using UnityEngine;
using System;
using System.Collections;
using ixreLia.Internal;
using PersistentDataStructures;

/// <summary>
/// Location service facade over Input.location, polled on the persistent manager object.
/// Coordinates are reported as (longitude, latitude, horizontal accuracy in metres); distances are in kilometres.
/// </summary>
public static class GPSWrapper
{
    public enum UnifiedLocationServiceStatus
    {
        Stopped,
        Init,
        Initializing,
        Running,
        Failed
    }

    private const double earthRadiusInKilometers = 6371.0d;
    private const double degToRad = Math.PI / 180d;

    private const float desiredAccuracyInMeters = 5f;
    private const float updateDistanceInMeters = 1f;

    public static event Action<UnifiedLocationServiceStatus> onGPSStatusChanged;

    private static Action<double, double, float> _coordinateChanged;

    /// <summary>
    /// A new subscriber is called at once with the last known position, if there is one.
    /// </summary>
    public static event Action<double, double, float> onGPSCoordinateChanged {
        add {
            _coordinateChanged += value;
            if (_hasPosition && value != null) {
                value(_lon, _lat, _accuracy);
            }
        }
        remove {
            _coordinateChanged -= value;
        }
    }

    private static UnifiedLocationServiceStatus _status = UnifiedLocationServiceStatus.Stopped;
    private static Coroutine _poller = null;
    private static MonoBehaviour _pollerHost = null;
    private static bool _hasPosition = false;
    private static double _lon;
    private static double _lat;
    private static float _accuracy;
    private static double _timestamp;

    public static void StartGPS() {
        if (_poller != null && _pollerHost != null) {
            // A failed service (for example location turned off) is asked again.
            if (_status == UnifiedLocationServiceStatus.Failed) {
                Input.location.Start(desiredAccuracyInMeters, updateDistanceInMeters);
            }
            return;
        }
        // A poller whose host object was destroyed is gone, so it is started anew.
        StopPoller();
        SetStatus(UnifiedLocationServiceStatus.Init);
        Input.location.Start(desiredAccuracyInMeters, updateDistanceInMeters);
        _pollerHost = evriniaManagerMonoBehaviour.instance;
        _poller = _pollerHost.StartCoroutine(Poll());
    }

    public static void StopGPS() {
        if (_poller != null) {
            StopPoller();
            Input.location.Stop();
        }
        SetStatus(UnifiedLocationServiceStatus.Stopped);
    }

    private static void StopPoller() {
        if (_poller != null && _pollerHost != null) {
            _pollerHost.StopCoroutine(_poller);
        }
        _poller = null;
        _pollerHost = null;
    }

    /// <summary>
    /// The service is read from the next frame on, as a device reports asynchronously; callers subscribe right after StartGPS.
    /// </summary>
    private static IEnumerator Poll() {
        bool reportedSinceStart = false;
        while (true) {
            yield return null;
            SetStatus(ToUnified(Input.location.status));
            if (_status == UnifiedLocationServiceStatus.Running) {
                LocationInfo data = Input.location.lastData;
                // Each start reports the current fix once, even when it has not changed.
                if (!reportedSinceStart || !_hasPosition || data.timestamp != _timestamp || data.longitude != _lon || data.latitude != _lat) {
                    reportedSinceStart = true;
                    _hasPosition = true;
                    _lon = data.longitude;
                    _lat = data.latitude;
                    _accuracy = data.horizontalAccuracy;
                    _timestamp = data.timestamp;
                    if (_coordinateChanged != null) {
                        _coordinateChanged(_lon, _lat, _accuracy);
                    }
                }
            }
        }
    }

    private static UnifiedLocationServiceStatus ToUnified(LocationServiceStatus serviceStatus) {
        switch (serviceStatus) {
            case LocationServiceStatus.Initializing:
                return UnifiedLocationServiceStatus.Initializing;
            case LocationServiceStatus.Running:
                return UnifiedLocationServiceStatus.Running;
            case LocationServiceStatus.Failed:
                return UnifiedLocationServiceStatus.Failed;
            default:
                // Right after Start the service may still report Stopped.
                return _status == UnifiedLocationServiceStatus.Init ? UnifiedLocationServiceStatus.Init : UnifiedLocationServiceStatus.Stopped;
        }
    }

    private static void SetStatus(UnifiedLocationServiceStatus newStatus) {
        if (_status == newStatus) {
            return;
        }
        _status = newStatus;
        if (onGPSStatusChanged != null) {
            onGPSStatusChanged(newStatus);
        }
    }

    #region geodesy

    /// <summary>
    /// Great-circle (haversine) distance in kilometres.
    /// </summary>
    public static double WorldDistance(double lon1, double lat1, double lon2, double lat2) {
        double dLat = (lat2 - lat1) * degToRad;
        double dLon = (lon2 - lon1) * degToRad;
        double a = Math.Sin(dLat / 2d) * Math.Sin(dLat / 2d) +
                   Math.Cos(lat1 * degToRad) * Math.Cos(lat2 * degToRad) * Math.Sin(dLon / 2d) * Math.Sin(dLon / 2d);
        return earthRadiusInKilometers * 2d * Math.Atan2(Math.Sqrt(a), Math.Sqrt(Math.Max(0d, 1d - a)));
    }

    public static double WorldDistance(Place place, double lon, double lat) {
        return WorldDistance(place.lon, place.lat, lon, lat);
    }

    public static double WorldDistance(Place a, Place b) {
        return WorldDistance(a.lon, a.lat, b.lon, b.lat);
    }

    /// <summary>
    /// Degrees of longitude that span the given distance along the parallel at this latitude.
    /// </summary>
    public static double KilometersToLongitudeDelta(double latitude, double kilometers) {
        double kilometersPerDegree = earthRadiusInKilometers * degToRad * Math.Cos(latitude * degToRad);
        return kilometers / Math.Max(kilometersPerDegree, 1e-9d);
    }

    /// <summary>
    /// Initial bearing from the first point to the second, in degrees clockwise from north (0..360).
    /// </summary>
    public static double AzimuthTowards(double fromLon, double fromLat, double toLon, double toLat) {
        double lat1 = fromLat * degToRad;
        double lat2 = toLat * degToRad;
        double dLon = (toLon - fromLon) * degToRad;
        double y = Math.Sin(dLon) * Math.Cos(lat2);
        double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
        double bearing = Math.Atan2(y, x) / degToRad;
        return (bearing + 360d) % 360d;
    }

    #endregion
}
