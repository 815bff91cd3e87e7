/*
 * Checks ScormService and ScormViewModel against fakes built on DispatchProxy, so no database,
 * engine or files are touched. Fake<T>.Of turns answers keyed by name into an implementation of an
 * interface. It logs each call's method name, which the tests read back through CallsOf to prove
 * that a call did or did not happen. Service wires a ScormService with fakes for any dependency a
 * test leaves out, and Module wires a ScormViewModel around a faked user status and account. The
 * tests cover the context a play starts from, when an attempt may go on, the order and failure of
 * attempt saves, and when the open command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using Garbetro.SCORM.Engine;
using Garbetro.SCORM.Entities;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using LMS.Services;
using LMS.ViewModels.DetailsViewModels;
using Xunit;

namespace LMS.Tests
{
    /// <summary>The app's own rules around the SCORM engine: the context a play starts from, and when an attempt goes on.</summary>
    public class ScormServiceTests
    {
        /// <summary>An interface whose members answer from a table by name (get_X for properties); others give the default.</summary>
        public class Fake<T> : DispatchProxy where T : class
        {
            /// <summary>
            /// Keyed by method name only, so overloads of one name share one answer; names with no
            /// entry fall through to the defaults in Invoke.
            /// </summary>
            Dictionary<string, Func<object[], object>> _answers;
            /// <summary>
            /// Every call in arrival order, repeats included, whether or not it had an answer.
            /// </summary>
            public List<string> Calls { get; } = new List<string>();

            /// <summary>
            /// ToDictionary throws if the same name is given twice, so each name takes exactly one
            /// answer.
            /// </summary>
            public static T Of(params (string Name, Func<object[], object> Answer)[] answers)
            {
                // Create builds a type that implements T and derives from Fake<T>; the cast
                // through object reaches that instance so its table can be filled.
                var proxy = Create<T, Fake<T>>();
                ((Fake<T>)(object)proxy)._answers = answers.ToDictionary(a => a.Name, a => a.Answer);
                return proxy;
            }

            public static List<string> CallsOf(T proxy) => ((Fake<T>)(object)proxy).Calls;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Logged before the answer runs, so a call whose answer throws still shows in
                // Calls.
                Calls.Add(method.Name);
                Func<object[], object> answer;
                // The answer runs even for a plain Task return, so side effects such as capturing
                // an argument still happen.
                var result = _answers.TryGetValue(method.Name, out answer) ? answer(args) : null;
                var type = method.ReturnType;
                // A plain Task return drops the answer's result and reports completion at once.
                if (type == typeof(Task))
                    return Task.CompletedTask;
                // Wraps a bare answer for an async member: an answer "<manifest/>" for a
                // Task<string> method comes back as Task.FromResult<string>("<manifest/>"); an
                // answer that already is a Task is returned as it is.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>) && !(result is Task))
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { result });
                // Unanswered value-type members give their default, such as false or 0, instead of
                // null, which could not be unboxed; void and reference types give null.
                return result ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
            }
        }

        /// <summary>
        /// The web-service index is always an empty fake, so any lookup through it yields null.
        /// </summary>
        static ScormService Service(IDbRepository db, IFileService files = null, IScormEngine engine = null, IInsightService insights = null) =>
            new ScormService(db, engine ?? Fake<IScormEngine>.Of(), files ?? Fake<IFileService>.Of(), insights ?? Fake<IInsightService>.Of(),
                Fake<IIndex<WebServiceTypeEnum, IWebServiceRepository>>.Of());

        [Fact]
        public async Task ContextOfADownloadedModuleCarriesTheLastAttempt()
        {
            // CompletionStatus false with SuccessStatus true: the assertions below show the
            // context takes completion, not success, into AttemptResult.
            var attempt = new DbAttempt { State = "{\"Current\":1}", CompletionStatus = false, SuccessStatus = true, Progress = 0.5f, Points = 7 };
            var db = Fake<IDbRepository>.Of(
                ("GetScormConfiguration", a => "{\"AllowContinueIfCompletionStatusEqualsNo\":false}"),
                ("GetLastAttempt", a => attempt),
                ("GetActiveAccount", a => new Account { Id = 4, Login = "DOMAIN\\user" }));
            var files = Fake<IFileService>.Of(("GetManifest", a => "<manifest/>"));

            var context = await Service(db, files).CreateContext("course.zip", 9, false);

            Assert.Equal("<manifest/>", context.Manifest);
            Assert.Equal(attempt.State, context.State);
            // The account's numeric Id 4 reaches the context as the string "4".
            Assert.Equal("4", context.UserId);
            Assert.Equal("DOMAIN\\user", context.UserName);
            Assert.Equal(Mode.Normal, context.Mode);
            Assert.False(context.AttemptResult.CompletionStatus);
            Assert.Equal(0.5f, context.AttemptResult.Progress);
            Assert.Equal(7, context.AttemptResult.Points);
            // The configuration forbids going on after an uncompleted ending, and the last attempt
            // ended uncompleted, so AllowContinue is false.
            Assert.False(context.AllowContinue);
            // Since Calls holds every call, the absence of ExtractArchiveToTempFolder proves that
            // no extraction was requested.
            Assert.DoesNotContain("ExtractArchiveToTempFolder", Fake<IFileService>.CallsOf(files));
        }

        /// <summary>
        /// Read the rows this way: an unknown (null) completion lets the attempt go on; false lets
        /// it go on only when the configuration allows it; true never does.
        /// </summary>
        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, false, false)]
        [InlineData(false, null, true)]
        [InlineData(true, true, false)]
        public void AttemptGoesOnWhileOpenOrEndedWithoutCompletionWhenAllowed(bool allowIfNo, bool? completion, bool expected)
        {
            var service = Service(Fake<IDbRepository>.Of());
            // The old context's AllowContinue is set opposite to the expected answer, so a result
            // merely copied from it fails.
            var old = new Context("<manifest/>", new Configuration { AllowContinueIfCompletionStatusEqualsNo = allowIfNo }, "1", "u", "old", Mode.Normal, !expected);

            var context = service.ReCreateContext(old, new ProcessResult { AttemptResult = new AttemptResult { CompletionStatus = completion } });

            Assert.Equal(expected, context.AllowContinue);
            // A ProcessResult without NewState keeps the old context's state.
            Assert.Equal("old", context.State);
            Assert.Equal("new", service.ReCreateContext(old, new ProcessResult { NewState = "new" }).State);
        }

        [Fact]
        public void AnAttemptIsSavedInOrderBeforeItsCallReturnsAndAFailedSaveIsReported()
        {
            var saved = new List<string>();
            var db = Fake<IDbRepository>.Of(("UpdateAttempt", a =>
            {
                if ((string)a[1] == "bad")
                    throw new InvalidOperationException();
                saved.Add((string)a[1]);
                return null;
            }));
            var insights = Fake<IInsightService>.Of();
            // The engine echoes its second argument as the new state, so the string given to
            // ProcessScorm is the one UpdateAttempt receives.
            var engine = Fake<IScormEngine>.Of(("ProcessJavaScriptCallBack", a => new ProcessResult { NewState = (string)a[1] }));
            var service = Service(db, engine: engine, insights: insights);

            service.ProcessScorm(null, "first", 3, false);
            service.ProcessScorm(null, "second", 3, false);
            // Read right after synchronous calls with nothing awaited: both saves must be
            // finished, in call order, before ProcessScorm returns.
            Assert.Equal(new[] { "first", "second" }, saved);

            // An UpdateAttempt that throws must not escape: ProcessScorm gives null and the
            // failure goes to the insight service's Report.
            Assert.Null(service.ProcessScorm(null, "bad", 3, false));
            Assert.Contains("Report", Fake<IInsightService>.CallsOf(insights));
        }

        static ScormViewModel Module(CompletionStatus status, bool canStart, WebServiceTypeEnum type, IScormService service, IDialogProvider dialogs = null)
        {
            // IsOutOfAttempts is always the opposite of CanStartAttempt, the timeout always counts
            // as elapsed, and the last attempt has Id 3.
            var userStatus = Fake<IScormUserStatus>.Of(("get_Status", a => status), ("get_CanStartAttempt", a => canStart),
                ("get_IsOutOfAttempts", a => !canStart), ("get_IsTimeoutElapsed", a => true), ("get_LastAttempt", a => new DbAttempt { Id = 3 }));
            var accounts = Fake<IAccountService>.Of(("GetCurrentUser", a => new Account { WebServiceType = type, BaseUrl = "http://127.0.0.1:5080/_vti_bin/lms" }));
            var scorm = new Scorm { Title = "Module", ScormId = Guid.NewGuid().ToString(), Configuration = "{}", ScormUserStatus = userStatus };
            return new ScormViewModel(scorm, false, "course", Guid.NewGuid(), accounts, service, dialogs ?? Fake<IDialogProvider>.Of(), Fake<INavigator>.Of());
        }

        /// <summary>
        /// A completed module opens only for a cloud account with attempts left. A failed one with
        /// none left still enables its command, and the next test shows that this ends in the
        /// out-of-attempts alert.
        /// </summary>
        [Theory]
        [InlineData(CompletionStatus.Completed, true, WebServiceTypeEnum.OnPremService, false)]
        [InlineData(CompletionStatus.Completed, true, WebServiceTypeEnum.CloudService, true)]
        [InlineData(CompletionStatus.Completed, false, WebServiceTypeEnum.CloudService, false)]
        [InlineData(CompletionStatus.Failed, false, WebServiceTypeEnum.OnPremService, true)]
        public void ACompletedModuleReopensOnlyInTheCloudWithAttemptsLeft(CompletionStatus status, bool canStart, WebServiceTypeEnum type, bool expected)
        {
            Assert.Equal(expected, Module(status, canStart, type, Fake<IScormService>.Of()).OpenCommand.CanExecute(null));
        }

        [Fact]
        public void AnIncompleteModuleContinuesItsLastAttemptAndOneOutOfAttemptsSaysSo()
        {
            // Answers with the same Id 3 as the faked last attempt.
            var service = Fake<IScormService>.Of(("ContinueAttempt", a => new DbAttempt { Id = 3 }));
            // Incomplete with no attempts left: the last attempt is continued instead of refused.
            Module(CompletionStatus.Incomplete, false, WebServiceTypeEnum.OnPremService, service).OpenCommand.Execute(null);
            Assert.Contains("ContinueAttempt", Fake<IScormService>.CallsOf(service));
            Assert.DoesNotContain("CreateAttempt", Fake<IScormService>.CallsOf(service));

            string message = null;
            service = Fake<IScormService>.Of();
            // DisplayAlert's second argument is the message; returning null lets the proxy
            // complete the call's task.
            var dialogs = Fake<IDialogProvider>.Of(("DisplayAlert", a => { message = (string)a[1]; return null; }));
            Module(CompletionStatus.Failed, false, WebServiceTypeEnum.OnPremService, service, dialogs).OpenCommand.Execute(null);
            Assert.Equal(AppResources.OutOfAttemptMessage, message);
            Assert.DoesNotContain("CreateAttempt", Fake<IScormService>.CallsOf(service));
        }
    }
}
