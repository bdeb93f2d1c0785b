/*
 * Exposes static analytics calls that forward to the Flurry service singleton obtained in Awake.
 * Instance is the last component to run Awake, and every static method reads it, so the methods
 * work only after that. A null parameter dictionary selects the service overload without
 * parameters.
 */
using Analytics;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace DRARITEC.Flurry
{
    public class FlurryAnalitycs : MonoBehaviour
    {
        private static FlurryAnalitycs Instance;

        private IAnalytics _service;

        [Header("Flurry Settings")]
        [SerializeField] private string _iosApiKey = string.Empty;
        [SerializeField] private string _androidApiKey = string.Empty;

        private void Awake()
        {
            Instance = this;

            _service = MonoSingleton<Analytics.Flurry>.Instance;

            // The logging level is set before the session starts with both platform keys.
            _service.SetLogLevel(LogLevel.All);

            _service.StartSession(_iosApiKey, _androidApiKey);
        }

        public static void LogEvent(string name, Dictionary<string, string> param = null)
        {
            if (param == null)
            {
                Instance._service.LogEvent(name);
            }
            else
            {
                Instance._service.LogEvent(name, param);
            }
        }

        public static void BeginTimedEvent(string name, Dictionary<string, string> param = null)
        {
            if (param == null)
            {
                Instance._service.BeginLogEvent(name);
            }
            else
            {
                Instance._service.BeginLogEvent(name, param);
            }
        }

        public static void EndTimedEvent(string name, Dictionary<string, string> param = null)
        {
            if (param == null)
            {
                Instance._service.EndLogEvent(name);
            }
            else
            {
                Instance._service.EndLogEvent(name, param);
            }
        }

        /// <summary>
        /// Passes this component itself as the error's context object.
        /// </summary>
        public static void LogError(string nameScripts, string message)
        {
            Instance._service.LogError(nameScripts, message, Instance);
        }

        /// <summary>
        /// Because of Conditional, calls to this method are compiled only when UNITY_EDITOR is
        /// defined. It logs the message with its context when the condition is false.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        private void Assert(bool condition, string message, Object context)
        {
            if (condition)
            {
                return;
            }

            UnityEngine.Debug.LogError(message, context);
        }

        [Conditional("UNITY_EDITOR")]
        private void AssertNotNull(object target, string message, Object context)
        {

        }
    }
}
