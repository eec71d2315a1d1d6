/*
 * The shared-code analytics contract: log a named event with no, one or several string parameters,
 * and set the user id.
 */
using System.Collections.Generic;

namespace ZaldeTra.Interfaces
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventName);
        void LogEvent(string eventName, string paramName, string value);
        void LogEvent(string eventName, Dictionary<string, string> parameters);
        void SetUserId(string userId);
    }
}
