// Stand-in for the Flurry analytics plug-in (third-party): nothing is sent anywhere; the sessions and the
// events logged (with a copy of their parameters) are kept in LoggedEvents.
using System.Collections.Generic;

public static class FlurryBinding
{
    /// <summary>One event as logged.</summary>
    public class LoggedEvent
    {
        public string Name;
        public Dictionary<string, string> Parameters;
        public bool Timed;
        /// <summary>The session it was logged in, or null outside a session.</summary>
        public string SessionApiKey;
    }

    private static readonly List<LoggedEvent> g_events = new List<LoggedEvent>();
    private static string g_sessionApiKey;
    private static bool g_reportLocation;

    /// <summary>Every event logged so far, oldest first.</summary>
    public static IList<LoggedEvent> LoggedEvents
    {
        get { return g_events.AsReadOnly(); }
    }

    public static void startSession(string apiKey)
    {
        g_sessionApiKey = apiKey;
    }

    public static void endSession()
    {
        g_sessionApiKey = null;
    }

    public static void setReportLocation(bool reportLocation)
    {
        g_reportLocation = reportLocation;
    }

    public static void logEvent(string eventName, bool isTimed)
    {
        logEventWithParameters(eventName, null, isTimed);
    }

    public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        g_events.Add(new LoggedEvent
        {
            Name = eventName,
            Parameters = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>(),
            Timed = isTimed,
            SessionApiKey = g_sessionApiKey,
        });
    }
}
