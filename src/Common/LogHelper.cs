using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenvodor.XQuest1.Common
{
    /// <summary>
    /// Logging front end for the game: debug messages, caught exceptions and analytics-style
    /// events all go to the engine log.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Writes a debug message to the log.
        /// </summary>
        public static void LogDebug(string message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// Writes a caught exception, with its stack trace, to the error log.
        /// </summary>
        public static void LogException(Exception exception)
        {
            Debug.LogException(exception);
        }

        /// <summary>
        /// Records a named game event with its parameters, e.g. "BossKilled" with the enemy type.
        /// Events are written to the log as "Event: name key=value, key=value".
        /// </summary>
        public static void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            Debug.Log("Event: " + eventName + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
