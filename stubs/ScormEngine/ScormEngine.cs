/*
 * Part of the SCORM engine replacement (stubs/, see README): the engine. Init picks the SCO to show
 * and gives the JavaScript API the content calls (SCORM 1.2 `API` and 2004 `API_1484_11`); each API
 * function sends the native function named by IJavaScriptCallBackHandler.CallBack a JSON message
 *   {"method":"SetValue","params":["cmi.completion_status","completed"]}
 * (method: Initialize, Terminate, GetValue, SetValue, Commit, GetLastError, GetErrorString,
 * GetDiagnostic or their 1.2 names LMSInitialize, LMSFinish, LMSGetValue, ...), and returns the
 * plain string answer (ProcessResult.DataForCallBack: "true"/"false", the value, the error code).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garbetro.SCORM.Standards.ActivityTree;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garbetro.SCORM.Engine
{
    /// <summary>
    /// Every call rebuilds its view from the context: it reads the package from the manifest, loads
    /// the attempt state, changes it, and returns it saved as NewState. Init lays the SCO's stored
    /// data over the defaults and passes the result into the script's cache, so the content can
    /// still get answers when the native bridge gives none at once. ProcessJavaScriptCallBack keeps
    /// the last error code and the SCO's Initialized and Terminated flags. A Terminate outside a
    /// navigation command moves on through AfterTerminate. ProcessNavigationRequest steps Current
    /// through the package's SCOs, and stepping past the last SCO ends the attempt.
    /// </summary>
    public interface IScormEngine
    {
        InitResult Init(IContext context);
        ProcessResult ProcessJavaScriptCallBack(IContext context, string message, bool isNavigationCommandBeingProcessed);
        ProcessResult ProcessNavigationRequest(IContext context, NavigationRequestEnum request, string attemptId);
    }

    public class ScormEngine : IScormEngine
    {
        static readonly string[] Methods =
        {
            "Initialize", "Terminate", "GetValue", "SetValue", "Commit", "GetLastError", "GetErrorString", "GetDiagnostic",
            "LMSInitialize", "LMSFinish", "LMSGetValue", "LMSSetValue", "LMSCommit", "LMSGetLastError", "LMSGetErrorString", "LMSGetDiagnostic"
        };

        static readonly Dictionary<string, string> Errors = new Dictionary<string, string>
        {
            { "0", "No error" }, { "101", "General exception" }, { "103", "Already initialized" },
            { "112", "Termination before initialization" }, { "122", "Retrieve data before initialization" },
            { "132", "Store data before initialization" }, { "142", "Commit before initialization" },
            { "201", "Invalid argument error" }, { "301", "Not initialized" }, { "401", "Not implemented error" },
            { "403", "Data model element value not initialized" }
        };

        readonly IJavaScriptCallBackHandler _callBackHandler;

        public ScormEngine(IJavaScriptCallBackHandler callBackHandler)
        {
            _callBackHandler = callBackHandler;
        }

        public InitResult Init(IContext context)
        {
            var package = Package.Read(context.Manifest);
            var state = AttemptState.Load(context, package, true);
            state.Suspended = false;

            var cache = state.Defaults(context);
            foreach (var pair in state.Sco.Data)
                cache[pair.Key] = pair.Value;
            cache["cmi.entry"] = cache["cmi.core.entry"] = state.Defaults(context)["cmi.entry"];
            var cacheJson = JsonConvert.SerializeObject(cache, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeHtml });

            return new InitResult
            {
                NavigationUrl = package[state.Current].Href,
                AvaliableNavigation = context.Configuration.NavOptions,
                NewState = state.Save(),
                JavaScriptApi = new JavaScriptApi
                {
                    Constructor = "API = window.parent.API_1484_11 = window.API = window.API_1484_11 = new LmsScormApi(" + cacheJson + ")",
                    Body = ApiBody.Replace("CALLBACK", _callBackHandler.CallBack).Replace("METHODS", JsonConvert.SerializeObject(Methods))
                }
            };
        }

        public ProcessResult ProcessJavaScriptCallBack(IContext context, string message, bool isNavigationCommandBeingProcessed)
        {
            var package = Package.Read(context.Manifest);
            var state = AttemptState.Load(context, package, false);
            string method;
            string[] args;
            try
            {
                var json = JObject.Parse(message);
                method = (string)json["method"] ?? "";
                args = (json["params"] as JArray)?.Select(p => (string)p ?? "").ToArray() ?? new string[0];
            }
            catch (JsonException)
            {
                return new ProcessResult { NewState = state.Save(), AttemptResult = state.Result(), DataForCallBack = "false" };
            }

            var is12 = method.StartsWith("LMS");
            var name = is12 ? method.Substring(3).Replace("Finish", "Terminate") : method;
            var arg0 = args.Length > 0 ? args[0] : "";
            var sco = state.Sco;
            var action = RenderAction.None;
            var lastError = state.LastError;
            string answer;
            state.LastError = "0";

            if (!Methods.Contains(method))
            {
                state.LastError = "101";
                answer = "false";
            }
            else if (name == "GetLastError")
                answer = state.LastError = lastError;
            else if (name == "GetErrorString" || name == "GetDiagnostic")
            {
                state.LastError = lastError;
                Errors.TryGetValue(arg0, out answer);
                answer = answer ?? "";
            }
            else if (name == "Initialize")
            {
                if (sco.Initialized && !sco.Terminated)
                    state.LastError = is12 ? "101" : "103";
                else
                {
                    var defaults = state.Defaults(context);
                    sco.Data["cmi.entry"] = sco.Data["cmi.core.entry"] = defaults["cmi.entry"];
                    sco.Data.Remove("cmi.exit");
                    sco.Data.Remove("cmi.core.exit");
                    sco.Initialized = sco.Entered = true;
                    sco.Terminated = false;
                }
                answer = state.LastError == "0" ? "true" : "false";
            }
            else if (!sco.Initialized || sco.Terminated)
            {
                state.LastError = is12 ? "301" : name == "GetValue" ? "122" : name == "SetValue" ? "132" : name == "Commit" ? "142" : "112";
                answer = name == "GetValue" ? "" : "false";
            }
            else if (name == "GetValue")
            {
                answer = state.Value(context, arg0);
                if (answer == null)
                    state.LastError = arg0 == "" ? "201" : is12 ? "401" : "403";
                answer = answer ?? "";
            }
            else if (name == "SetValue")
            {
                if (arg0 == "")
                    state.LastError = "201";
                else
                    sco.Data[arg0] = args.Length > 1 ? args[1] : "";
                answer = state.LastError == "0" ? "true" : "false";
            }
            else if (name == "Commit")
                answer = "true";
            else
            {
                sco.Terminated = true;
                answer = "true";
                if (!isNavigationCommandBeingProcessed)
                    action = AfterTerminate(state, package.Count);
            }

            return new ProcessResult { NewState = state.Save(), AttemptResult = state.Result(), Action = action, DataForCallBack = answer };
        }

        public ProcessResult ProcessNavigationRequest(IContext context, NavigationRequestEnum request, string attemptId)
        {
            var package = Package.Read(context.Manifest);
            var state = AttemptState.Load(context, package, false);
            var action = Navigate(state, request, package.Count);
            return new ProcessResult { NewState = state.Save(), AttemptResult = state.Result(), Action = action };
        }

        /// <summary>A SCO ended itself: its adl.nav.request, else its exit (suspend, logout), else on to the next SCO or the end.</summary>
        static RenderAction AfterTerminate(AttemptState state, int count)
        {
            var request = state.Sco.Get("adl.nav.request");
            var exit = state.Sco.Get("cmi.exit") ?? state.Sco.Get("cmi.core.exit");
            state.Sco.Data.Remove("adl.nav.request");
            switch (request)
            {
                case "continue": return Navigate(state, NavigationRequestEnum.Continue, count);
                case "previous": return Navigate(state, NavigationRequestEnum.Previous, count);
                case "exit": return Navigate(state, NavigationRequestEnum.Exit, count);
                case "exitAll": return Navigate(state, NavigationRequestEnum.ExitAll, count);
                case "suspendAll": return Navigate(state, NavigationRequestEnum.SuspendAll, count);
            }
            if (exit == "suspend")
                return Navigate(state, NavigationRequestEnum.SuspendAll, count);
            return Navigate(state, exit == "logout" || exit == "time-out" ? NavigationRequestEnum.ExitAll : NavigationRequestEnum.Continue, count);
        }

        static RenderAction Navigate(AttemptState state, NavigationRequestEnum request, int count)
        {
            switch (request)
            {
                case NavigationRequestEnum.Continue:
                case NavigationRequestEnum.Previous:
                    var next = state.Current + (request == NavigationRequestEnum.Continue ? 1 : -1);
                    if (next < 0)
                        return RenderAction.None;
                    if (next >= count)
                        goto default;
                    state.Sco.Terminated = true;
                    state.Current = next;
                    return RenderAction.Render;
                case NavigationRequestEnum.SuspendAll:
                    state.Sco.Data["cmi.exit"] = "suspend";
                    state.Suspended = true;
                    return RenderAction.AppQuit;
                default:
                    state.Ended = true;
                    return RenderAction.ScormShutdown;
            }
        }

        // Each API function keeps the SCO's data model in `cache` (filled by the constructor) and sends
        // its message to the native function; it returns the native answer when the bridge gives it at
        // once, else the answer worked out from the cache.
        const string ApiBody = @"function LmsScormApi(cache) {
  var self = this, err = '0';
  function local(m, p) {
    if (/GetLastError$/.test(m)) return err;
    err = '0';
    if (/GetValue$/.test(m)) { if (cache.hasOwnProperty(p[0])) return cache[p[0]]; err = /^LMS/.test(m) ? '401' : '403'; return ''; }
    if (/SetValue$/.test(m)) { cache[p[0]] = p[1]; return 'true'; }
    if (/(ErrorString|Diagnostic)$/.test(m)) return '';
    return 'true';
  }
  METHODS.forEach(function (m) {
    self[m] = function () {
      var p = Array.prototype.slice.call(arguments).map(function (a) { return a === undefined || a === null ? '' : String(a); });
      var fallback = local(m, p), answer;
      CALLBACK(JSON.stringify({ method: m, params: p }), function (a) { answer = a; });
      return answer === undefined || answer === null ? fallback : String(answer);
    };
  });
}";
    }
}
