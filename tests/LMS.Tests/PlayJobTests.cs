using System;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace LMS.Tests
{
    /// <summary>Steps the course jobs share: courses opened in the app, the menu, and the module's script calls.</summary>
    public abstract class CourseJobTest : JobTest
    {
        protected const string NotOffline = "This course is not available offline.";
        protected const string NoLongerAvailable = "This course is no longer available.";

        /// <summary>A script call's answer is handled off the main thread: wait longer for the queue to settle before reading the screen.</summary>
        protected CourseJobTest()
        {
            Device.Quiet = TimeSpan.FromMilliseconds(800);
        }

        /// <summary>Signs in, turns "open course in app" on in Settings and comes back to the course list through Sync.</summary>
        protected string SignInWithCoursesInApp()
        {
            SignInOnPrem();
            Menu("Settings");
            Tap("switch: off");
            return Menu("Sync");
        }

        protected string Menu(string item)
        {
            Device.Execute("up");
            return Tap(item);
        }

        /// <summary>Opens a tab of My Training from the course list.</summary>
        protected string Tab(string name)
        {
            Menu("My Training");
            return Tap(name);
        }

        /// <summary>What the module's page does through the script API: hands the message to the player's native function.</summary>
        protected string Script(string method, params string[] values)
        {
            var function = Regex.Match(Device.Screen, @"functions: (\w+)").Groups[1].Value;
            var message = JsonSerializer.Serialize(new { method, @params = values.Length == 0 ? new[] { "" } : values });
            return Device.Execute($"web {function} {message}");
        }

        /// <summary>Goes offline while the app is in the background, so the page that shows stays.</summary>
        protected string GoOfflineInTheBackground()
        {
            Device.Execute("sleep");
            Device.Execute("net off");
            return Device.Execute("resume");
        }
    }

    public class PlayJobTests : CourseJobTest
    {
        [Fact]
        public void AModuleCompletedThroughTheScriptIsSyncedAndShowsCompleted()
        {
            SignInWithCoursesInApp();
            var screen = Tap("Workplace Safety");
            Assert.Contains("Safety at work  <PauseWhite.png>", screen);
            Assert.Contains("progress 40%", screen);

            screen = Tap("Safety at work");
            Assert.Contains("Safety at work", screen);
            Assert.Contains("Previous", screen);
            Assert.Contains("Exit", screen);
            Assert.Contains("Next", screen);
            Assert.DoesNotContain("Suspend", screen);
            Assert.Contains("> returned: true", Script("Initialize"));
            Script("SetValue", "cmi.completion_status", "completed");
            screen = Script("Terminate");

            Assert.Contains("Safety at work  <OkWhite.png>", screen);
            Assert.Contains("progress 100%", screen);
            // The server folded the attempt into the registration: the course is completed.
            Assert.Contains("Workplace Safety  <OkWhite.png>", Device.Execute("back"));
            Assert.Contains("Workplace Safety", Tab("Completed"));
        }

        [Fact]
        public void NavigationRendersTheOtherLessonAndASuspendedAttemptGoesOnWhereItWasLeft()
        {
            SignInWithCoursesInApp();
            Tap("Customer Service Skills");
            var screen = Tap("Answering");
            Assert.Contains("Suspend", screen);
            Assert.EndsWith("lesson1.html", Lesson());

            Tap("Next");
            Assert.EndsWith("lesson2.html", Lesson());
            Tap("Previous");
            Assert.EndsWith("lesson1.html", Lesson());
            Tap("Previous");
            Assert.EndsWith("lesson1.html", Lesson());

            // The lesson ends itself: on to the next one.
            Script("LMSInitialize");
            Script("LMSSetValue", "cmi.core.lesson_status", "completed");
            Script("LMSFinish");
            Assert.EndsWith("lesson2.html", Lesson());

            screen = Tap("Suspend");
            Assert.Contains("Answering  <PauseWhite.png>", screen);
            Assert.Contains("progress 50%", screen);
            Assert.Contains("Customer Service Skills  <PauseWhite.png>", Device.Execute("back"));

            Tap("Customer Service Skills");
            Tap("Answering");
            Assert.EndsWith("lesson2.html", Lesson());
            Assert.Contains("Answering  <PauseWhite.png>", Tap("Exit"));
        }

        [Fact]
        public void AFailedModuleStartsNewAttemptsUntilItsAttemptsRunOut()
        {
            SignInWithCoursesInApp();
            Tap("Customer Service Skills");
            var screen = "";
            for (var attempt = 1; attempt <= 3; attempt++)
            {
                Tap("Answering");
                Assert.EndsWith("lesson1.html", Lesson());
                foreach (var status in new[] { "failed", "passed" })
                {
                    Script("LMSInitialize");
                    Script("LMSSetValue", "cmi.core.lesson_status", status);
                    screen = Script("LMSFinish");
                }
                Assert.Contains(attempt < 3 ? "Answering  <RetryWhite.png>" : "Answering  <CancelWhite.png>", screen);
            }

            screen = Tap("Answering");
            Assert.Contains("You have no attempts left for this learning module.", screen);
            Assert.DoesNotContain("functions:", screen);
        }

        /// <summary>The lesson the player's frame shows.</summary>
        string Lesson() => Regex.Match(Device.WebView?.LoadedContent ?? "", "src='([^']*)'").Groups[1].Value;
    }
}
