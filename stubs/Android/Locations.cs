// Stand-in for Android.Locations of the Android OS (Mono.Android): the location manager hands the device's GPS fixes to its listeners.
using System;
using Android.OS;

namespace Android.Locations
{
    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
    }

    public class LocationChangedEventArgs : EventArgs
    {
    }

    public enum Availability
    {
    }

    public enum Accuracy
    {
        Fine = 1
    }

    public enum Power
    {
        NoRequirement = 0
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        internal static LocationManager Instance = new LocationManager();

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            if (!AndroidStandIn.LocationListeners.Contains(listener))
                AndroidStandIn.LocationListeners.Add(listener);
            AndroidStandIn.Print($"{provider} updates every {minTimeMs} ms");
        }

        public void RemoveUpdates(ILocationListener listener) => AndroidStandIn.LocationListeners.Remove(listener);

        public bool SendExtraCommand(string provider, string command, Bundle extras)
        {
            AndroidStandIn.Print($"{provider} command: {command}");
            return true;
        }
    }
}
