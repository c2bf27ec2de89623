/*
 * Exposes Bluetooth setup, advertising, scanning and scan results as static calls, and forwards
 * every call unchanged to the Android class. This class holds no state of its own, so any ordering
 * rules and any errors come from Android.
 */
namespace ixreLia.Bluetooth
{
    public static class crossPlatform
    {
        public static void Initialize()
        {
            Android.Initialize();
        }

        public static bool IsSupported()
        {
            return Android.IsSupported();
        }

        public static bool IsAdvertiseSupported()
        {
            return Android.IsAdvertiseSupported();
        }

        public static bool IsBluetoothOn()
        {
            return Android.IsBluetoothOn();
        }

        public static void StartAdvertising()
        {
            Android.StartAdvertising();
        }

        public static void StopAdvertising()
        {
            Android.StopAdvertising();
        }

        public static void StartScanning()
        {
            Android.StartScanning();
        }

        public static void StopScanning()
        {
            Android.StopScanning();
        }

        public static void SetSendableData(string ip, string name)
        {
            Android.SetSendableData(ip, name);
        }

        /// <summary>
        /// ScannedDevices returns Android's int as is, and GetIP and GetName pass their index
        /// through without checking or caching it.
        /// </summary>
        public static int ScannedDevices()
        {
            return Android.ScannedDevices();
        }
        
        public static string GetIP(int i)
        {
            return Android.GetIP(i);
        }

        public static string GetName(int i)
        {
            return Android.GetName(i);
        }
    }
}
