/*
 * Plain stand-in for the retired error-reporting service's client (lives under stubs/, see
 * README): nothing is sent anywhere; each report and identification is written to standard error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity
        {
            Warning,
            Error,
            Critical
        }

        /// <summary>The context is the platform's application context; the stand-in needs none.</summary>
        public static void Initialize(string apiKey, object context, bool blockOnStartupCrashes)
        {
        }

        public static void Identify(string uid, string key, string value)
        {
            Console.Error.WriteLine($"[insights] identify {uid}: {key}={value}");
        }

        public static void Report(Exception exception, Severity warningLevel = Severity.Warning)
        {
            Write(exception, null, warningLevel);
        }

        public static void Report(Exception exception, string key, string value, Severity warningLevel = Severity.Warning)
        {
            Write(exception, key + "=" + value, warningLevel);
        }

        public static void Report(Exception exception, IDictionary<string, string> extraData, Severity warningLevel = Severity.Warning)
        {
            Write(exception, extraData == null ? null : string.Join(", ", extraData.Select(p => p.Key + "=" + p.Value)), warningLevel);
        }

        private static void Write(Exception exception, string extra, Severity warningLevel)
        {
            Console.Error.WriteLine($"[insights] {warningLevel}: {exception?.GetType().Name}: {exception?.Message}" + (extra == null ? "" : " (" + extra + ")"));
        }
    }
}
