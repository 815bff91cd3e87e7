/*
 * Part of the SCORM engine replacement (stubs/, see README): the engine's contracts as the app
 * calls them. The context an engine call works on, the package configuration, the results of
 * Init and of processing a script call or a navigation request, the attempt and user status.
 */
using System;
using Garbetro.SCORM.Entities;
using Newtonsoft.Json;

namespace Garbetro.SCORM.Engine
{
    /// <summary>The player's buttons a package allows (the configuration's NavOptions).</summary>
    [Flags]
    public enum NavigationOptions
    {
        None = 0,
        Title = 1,
        Back = 2,
        Next = 4,
        Pause = 8,
        Exit = 16,
        ScormEnabled = 32
    }

    /// <summary>cmi.mode of the launched content.</summary>
    public enum Mode
    {
        Normal,
        Browse,
        Review
    }

    /// <summary>What the player does after a call: nothing, show the SCO the new state points at, or close.</summary>
    public enum RenderAction
    {
        None,
        Render,
        ScormShutdown,
        AppQuit
    }

    /// <summary>
    /// A package's configuration, stored as JSON with the package:
    /// {"NavOptions": flags, "MaxAttempts": n (0 = unlimited), "TimeoutBetweenAttempts": minutes,
    /// "AllowContinueIfCompletionStatusEqualsNo": bool}.
    /// </summary>
    public class Configuration
    {
        private NavigationOptions _navOptions = NavigationOptions.Title | NavigationOptions.Back | NavigationOptions.Next
                                                | NavigationOptions.Pause | NavigationOptions.Exit | NavigationOptions.ScormEnabled;

        public virtual NavigationOptions NavOptions
        {
            get { return _navOptions; }
            set { _navOptions = value; }
        }

        /// <summary>An attempt that ended without completion may be continued instead of started anew.</summary>
        public bool AllowContinueIfCompletionStatusEqualsNo { get; set; }

        [JsonProperty("MaxAttempts")]
        public int AttemptsLimit { get; set; }

        /// <summary>Minutes that must pass after an ended attempt before a new one starts.</summary>
        public int TimeoutBetweenAttempts { get; set; }
    }

    public class AttemptResult
    {
        /// <summary>True: completed; false: ended without completion; null: attempt still open.</summary>
        public bool? CompletionStatus { get; set; }
        public bool? SuccessStatus { get; set; }
        public float? Scale { get; set; }
        public int? Points { get; set; }
        /// <summary>0..1: mean of the SCOs' progress (progress_measure, 1 when completed).</summary>
        public float? Progress { get; set; }
        /// <summary>0..1: share of the SCOs completed.</summary>
        public float? AlternateProgress { get; set; }
    }

    public interface IContext
    {
        string Manifest { get; }
        Configuration Configuration { get; }
        string UserId { get; }
        string UserName { get; }
        string State { get; }
        Mode Mode { get; }
        bool AllowContinue { get; }
        AttemptResult AttemptResult { get; }
    }

    public class Context : IContext
    {
        public Context(string manifest, Configuration configuration, string userId, string userName, string state, Mode mode, bool allowContinue)
        {
            Manifest = manifest;
            Configuration = configuration;
            UserId = userId;
            UserName = userName;
            State = state;
            Mode = mode;
            AllowContinue = allowContinue;
        }

        public Context(IContext oldContext, string newState)
            : this(oldContext, newState, oldContext.AttemptResult, oldContext.AllowContinue)
        {
        }

        public Context(IContext oldContext, string newState, AttemptResult attemptResult, bool allowContinue)
            : this(oldContext.Manifest, oldContext.Configuration, oldContext.UserId, oldContext.UserName, newState, oldContext.Mode, allowContinue)
        {
            AttemptResult = attemptResult;
        }

        public string Manifest { get; }
        public Configuration Configuration { get; }
        public string UserId { get; }
        public string UserName { get; }
        public string State { get; }
        public Mode Mode { get; }
        public bool AllowContinue { get; }
        public AttemptResult AttemptResult { get; set; }
    }

    /// <summary>The script the player page puts before the content: "window.parent." + Constructor, then Body.</summary>
    public class JavaScriptApi
    {
        public string Constructor { get; set; }
        public string Body { get; set; }
    }

    public class InitResult
    {
        /// <summary>Launch address of the SCO to show, relative to the package folder.</summary>
        public string NavigationUrl { get; set; }
        public JavaScriptApi JavaScriptApi { get; set; }
        public NavigationOptions AvaliableNavigation { get; set; }
        public string NewState { get; set; }
    }

    public class ProcessResult
    {
        public string NewState { get; set; }
        public AttemptResult AttemptResult { get; set; }
        public RenderAction Action { get; set; }
        /// <summary>What the API function returns to the content (null after a navigation request).</summary>
        public string DataForCallBack { get; set; }
    }

    public interface IJavaScriptCallBackHandler
    {
        /// <summary>Name of the native function the JavaScript API sends its messages to.</summary>
        string CallBack { get; }
    }

    public class UniqJavaScriptCallBackHandler : IJavaScriptCallBackHandler
    {
        public string CallBack { get; } = "scormCallBack" + Guid.NewGuid().ToString("N").Substring(0, 8);
    }
}

namespace Garbetro.SCORM.Entities
{
    using Garbetro.SCORM.Engine;

    public enum CompletionStatus
    {
        Unknown,
        Incomplete,
        Failed,
        Completed
    }

    public interface IScormAttempt
    {
        bool? CompletionStatus { get; }
        bool? SuccessStatus { get; }
        float? Progress { get; }
        DateTime ModifiedAt { get; }
    }

    public interface IScormUserStatus
    {
        CompletionStatus Status { get; }
        bool CanStartAttempt { get; }
        bool IsOutOfAttempts { get; }
        bool IsTimeoutElapsed { get; }
        int Progress { get; }
        IScormAttempt LastAttempt { get; }
    }

    public class ScormUserStatus : IScormUserStatus
    {
        public ScormUserStatus(Configuration configuration, int attemptCount, IScormAttempt lastAttempt)
        {
            configuration = configuration ?? new Configuration();
            LastAttempt = lastAttempt;
            IsOutOfAttempts = configuration.AttemptsLimit > 0 && attemptCount >= configuration.AttemptsLimit;
            IsTimeoutElapsed = configuration.TimeoutBetweenAttempts <= 0 || lastAttempt?.CompletionStatus == null
                               || DateTime.UtcNow - lastAttempt.ModifiedAt >= TimeSpan.FromMinutes(configuration.TimeoutBetweenAttempts);
            CanStartAttempt = !IsOutOfAttempts && IsTimeoutElapsed;

            if (lastAttempt == null)
                Status = CompletionStatus.Unknown;
            else if (lastAttempt.CompletionStatus == true)
                Status = lastAttempt.SuccessStatus == false ? CompletionStatus.Failed : CompletionStatus.Completed;
            else if (lastAttempt.CompletionStatus == false && !configuration.AllowContinueIfCompletionStatusEqualsNo)
                Status = CompletionStatus.Failed;
            else
                Status = CompletionStatus.Incomplete;

            var progress = lastAttempt?.CompletionStatus == true ? 1f : lastAttempt?.Progress ?? 0f;
            Progress = (int)Math.Round(Math.Max(0f, Math.Min(1f, progress)) * 100);
        }

        public CompletionStatus Status { get; }
        public bool CanStartAttempt { get; }
        public bool IsOutOfAttempts { get; }
        public bool IsTimeoutElapsed { get; }
        public int Progress { get; }
        public IScormAttempt LastAttempt { get; }
    }
}

namespace Garbetro.SCORM.Standards.ActivityTree
{
    public enum NavigationRequestEnum
    {
        Continue,
        Previous,
        Exit,
        ExitAll,
        SuspendAll
    }
}
