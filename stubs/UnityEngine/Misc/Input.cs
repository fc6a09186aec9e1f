// Stand-in for the Unity engine's Input, Touch, TouchPhase, KeyCode and location service.
using System;

namespace UnityEngine
{
    /// <summary>No device gives input here: no touches, keys, buttons or typed text; the mouse stays at the origin.</summary>
    public sealed class Input
    {
        private static readonly LocationService g_location = new LocationService();

        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static string inputString { get { return ""; } }
        public static LocationService location { get { return g_location; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException("index", "Index out of bounds: there are no touches.");
        }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Delete = 127,
        Insert = 277,
        PageUp = 280,
        PageDown = 281
    }

    /// <summary>This machine has no location service the user enabled: Start fails at once and no fix is ever given.</summary>
    public sealed class LocationService
    {
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get { return new LocationInfo(); } }

        /// <summary>
        /// Both arguments are ignored here, while Unity uses them as the desired accuracy and the
        /// distance between location updates.
        /// </summary>
        public void Start(float desiredAccuracyInMeters = 10f, float updateDistanceInMeters = 10f)
        {
            status = LocationServiceStatus.Failed;
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    public enum LocationServiceStatus
    {
        Stopped = 0,
        Initializing = 1,
        Running = 2,
        Failed = 3
    }

    public struct LocationInfo
    {
        public float latitude { get; private set; }
        public float longitude { get; private set; }
        public float altitude { get; private set; }
        public float horizontalAccuracy { get; private set; }
        public float verticalAccuracy { get; private set; }
        public double timestamp { get; private set; }
    }
}
