// Stand-in for the Plugin.Geolocator library (Xam.Plugin.Geolocator): the device position through CrossGeolocator.Current.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
        Task<bool> StopListeningAsync();
    }

    public class Position
    {
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public enum ActivityType { Other, AutomotiveNavigation }

    public class ListenerSettings
    {
        public ActivityType ActivityType { get; set; }
        public bool AllowBackgroundUpdates { get; set; }
        public bool DeferLocationUpdates { get; set; }
        public double? DeferralDistanceMeters { get; set; }
        public TimeSpan? DeferralTime { get; set; }
        public bool ListenForSignificantChanges { get; set; }
        public bool PauseLocationUpdatesAutomatically { get; set; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(string message) : base(message) { }
    }
}

namespace Plugin.Geolocator
{
    // Without a device there is no location provider: geolocation is off and no position can be had.
    public class CrossGeolocator : IGeolocator
    {
        public static IGeolocator Current { get; set; } = new CrossGeolocator();

        public double DesiredAccuracy { get; set; } = 100;
        public bool IsListening { get; private set; }
        public bool IsGeolocationEnabled => false;

        /// <summary>
        /// Always faults with GeolocationException and ignores its arguments; the library reads the
        /// device position.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
            Task.FromException<Position>(new GeolocationException("Geolocation is unavailable"));

        /// <summary>
        /// Never starts listening and returns false; the library starts position updates and sets
        /// IsListening.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null) =>
            Task.FromResult(IsListening = false);

        public Task<bool> StopListeningAsync() => Task.FromResult(true);
    }
}
