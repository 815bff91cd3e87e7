/*
 * End-to-end tests of the My Training course list, run through the text device against the seeded
 * test server that JobTest starts for each test. Each test signs in and then checks the rendered
 * screen text. Rows pulls the course names out of the list rows. Show moves through the menu to a
 * tab. OpenCoursesInApp turns on the switch that opens courses inside the app. Post writes an
 * attempt straight to the site's service, so a later reload shows statuses the app did not produce
 * itself.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using LMS.Constants;
using Xunit;

namespace LMS.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own home, device and
    /// server from JobTest's InitializeAsync and DisposeAsync.
    /// </summary>
    public class CourseListJobTests : JobTest
    {
        [Fact]
        public void EachTabListsItsCoursesByNameWithPlanCoursesOnlyUnderTheirPlan()
        {
            // SignInOnPrem returns the main page, which is the Current training tab. The plan
            // courses Company Orientation and Benefits Overview do not appear here as their own
            // rows.
            var screen = SignInOnPrem();

            // The expected names are in alphabetical order, so this also checks the sort by name.
            // The locked plan's row carries its prerequisite plan in parentheses.
            Assert.Equal(new[] { "Company Intranet Guide", "Customer Service Skills", "Manager Track (Locked by: New Hire Onboarding)", "New Hire Onboarding", "Workplace Safety" }, Rows(screen));
            Assert.Equal(new[] { "New Hire Onboarding", "Workplace Safety" }, Rows(Show("In progress")));
            // All is the only tab that lists the completed, ended and pending courses alongside
            // the current ones. It still leaves out the courses that belong to a plan.
            Assert.Equal(new[] { "Company Intranet Guide", "Customer Service Skills", "Data Protection Essentials", "Fire Safety 2023", "Leadership Workshop",
                "Manager Track (Locked by: New Hire Onboarding)", "New Hire Onboarding", "Workplace Safety" }, Rows(Show("All")));
            Assert.Equal(new[] { "Data Protection Essentials" }, Rows(Show("Completed")));
            Assert.Equal(new[] { "Fire Safety 2023" }, Rows(Show("Ended")));
            Assert.Equal(new[] { "Leadership Workshop" }, Rows(Show("Pending")));
            // This tab has no rows, and Rows would just return an empty array, so the heading and
            // the empty-list message are checked instead.
            screen = Show("Downloaded");
            Assert.Contains("== Downloaded ==", screen);
            Assert.Contains("There are no courses to show.", screen);
        }

        [Fact]
        public void PlanExpandsInPlaceWithItsCoursesInPlanOrder()
        {
            SignInOnPrem();

            // This taps the element numbered one past the plan's row. Tapping it again further
            // down collapses the plan.
            var screen = Device.Execute($"tap {Device.NumberOf(">  New Hire Onboarding") + 1}");
            // The plan's courses are inserted right after the plan row, in plan order rather than
            // alphabetical order.
            Assert.Equal(new[] { "Company Intranet Guide", "Customer Service Skills", "Manager Track (Locked by: New Hire Onboarding)", "New Hire Onboarding",
                "Company Orientation", "Benefits Overview", "Workplace Safety" }, Rows(screen));
            // The second course of the plan is drawn with the locked icon and dimmed.
            Assert.Contains("Benefits Overview  <LockedWhite.png>  (dimmed)", screen);

            screen = Device.Execute($"tap {Device.NumberOf(">  New Hire Onboarding") + 1}");
            // After the second tap, the plan's courses are gone from the list again.
            Assert.DoesNotContain("Company Orientation", screen);
        }

        [Fact]
        public void RefreshButtonPullAndSyncReloadTheListFromTheServer()
        {
            SignInOnPrem();
            // Leaving Current training first makes it visible that Sync navigates back to it.
            Show("All");

            // Progress made elsewhere: the Sync menu item goes back to Current training with the server's statuses.
            Post("c1000000-0000-0000-0000-000000000003", "5c000000-0000-0000-0000-000000000031", false);
            Device.Execute("up");
            var screen = Tap("Sync");
            Assert.Contains("== Current training ==", screen);
            Assert.Contains("Customer Service Skills  <PauseWhite.png>", screen);

            // Completing this course's scorm on the server takes Workplace Safety off Current
            // training once the list is reloaded by the refresh command.
            Post("c1000000-0000-0000-0000-000000000001", "5c000000-0000-0000-0000-000000000011", true);
            screen = Device.Execute("refresh");
            Assert.DoesNotContain("Workplace Safety", screen);

            // Customer Service Skills has two scorms. It leaves the list only after both are
            // posted as completed and the Refresh item is tapped.
            Post("c1000000-0000-0000-0000-000000000003", "5c000000-0000-0000-0000-000000000031", true);
            Post("c1000000-0000-0000-0000-000000000003", "5c000000-0000-0000-0000-000000000032", true);
            screen = Tap("Refresh");
            Assert.DoesNotContain("Customer Service Skills", screen);
        }

        [Fact]
        public void CourseDetailsShowTheDescriptionAndModulesWithStatusAndProgress()
        {
            // With courses opening in the app, tapping a course shows its details page instead of
            // its LMS web page.
            OpenCoursesInApp();

            var screen = Tap("Workplace Safety");

            Assert.Contains("Hazards at work and how to report them.", screen);
            Assert.Contains("Learning modules", screen);
            Assert.Contains("Safety at work  <PauseWhite.png>", screen);
            // The 40% comes from the seeded progress of this course's module.
            Assert.Contains("progress 40%", screen);
        }

        [Fact]
        public void LockedPendingAndEndedCoursesShowTheirWarningInsteadOfDetails()
        {
            SignInOnPrem();
            Show("All");

            // Tap matches the first line that contains the text, so "Manager Track" reaches the
            // row that ends with "(Locked by: …)".
            foreach (var (course, warning) in new[] {
                ("Fire Safety 2023", "This course is no longer available."),
                ("Leadership Workshop", "Your enrollment in this course is awaiting approval."),
                ("Manager Track", "This course is locked until you complete its prerequisites.") })
            {
                var screen = Tap(course);
                Assert.Contains("! alert: Attention", screen);
                Assert.Contains(warning, screen);
                // Cancel dismisses the alert. The header check confirms the list is back, so the
                // next iteration's Tap works on the All tab.
                screen = Device.Execute("answer Cancel");
                Assert.Contains("== All ==  (up: menu)", screen);
            }
        }

        [Fact]
        public void PlanDetailsListItsCoursesInOrderLockTheLaterOneAndOpenACourse()
        {
            OpenCoursesInApp();

            // Tapping the plan row's text opens the plan's details page, unlike tapping the
            // element after it, which expands the row in place.
            var screen = Tap(">  New Hire Onboarding");
            Assert.Contains("Your first weeks: the orientation first, then the benefits.", screen);
            // Comparing the two screen positions checks plan order. The screen text is the failure
            // message.
            Assert.True(screen.IndexOf("Company Orientation  <PlayWhite.png>") < screen.IndexOf("Benefits Overview  <LockedWhite.png>"), screen);

            screen = Tap("Benefits Overview");
            Assert.Contains("This course is locked until you complete its prerequisites.", screen);
            // Dismissing the lock alert returns to the plan's details, so the first course can be
            // tapped from there.
            Device.Execute("answer Cancel");

            screen = Tap("Company Orientation");
            Assert.Contains("Who we are and how we work.", screen);
            Assert.Contains("Welcome  <PlayWhite.png>", screen);
        }

        /// <summary>The course names of the list's rows, in order.</summary>
        static string[] Rows(string screen) =>
            Regex.Matches(screen, @"^ +\[\d+\] <[^>]+>  (.+?)  <", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>Opens a tab of My Training from the menu.</summary>
        string Show(string tab)
        {
            // "up" opens the menu from the current page.
            Device.Execute("up");
            // A NumberOf result of 0 means no line holds the tab name. Tapping My Training then
            // brings its tabs into view before the tab is tapped.
            if (Device.NumberOf(" " + tab) == 0)
                Tap("My Training");
            return Device.Execute($"tap {Device.NumberOf(" " + tab)}");
        }

        /// <summary>Signs in and turns "open course in app" on, back on Current training.</summary>
        void OpenCoursesInApp()
        {
            SignInOnPrem();
            Device.Execute("up");
            Tap("Settings");
            // This taps the first switch shown as off on the Settings page, which this helper uses
            // to turn on opening courses in the app.
            Tap("switch: off");
            // Going back to Current training leaves every caller on the same starting list.
            Show("Current training");
        }

        /// <summary>An attempt made elsewhere (another device of the user), posted straight to the site service.</summary>
        static void Post(string courseId, string scormId, bool completed)
        {
            // The round-trip "o" format gives an ISO 8601 UTC timestamp, used for both the
            // creation and modification dates.
            var now = DateTime.UtcNow.ToString("o");
            // The JSON is built by hand. A completed attempt sends CompletionStatus true with
            // Progress 1; otherwise it sends false with 0.5.
            var body = $"{{\"CourseId\":\"{courseId}\",\"ScormId\":\"{scormId}\",\"CreationDate\":\"{now}\",\"ModificationDate\":\"{now}\",\"CompletionStatus\":{(completed ? "true" : "false")},\"Progress\":{(completed ? "1" : "0.5")}}}";
            using var client = new HttpClient();
            // The URL is the configured base URL plus the seeded site's service route, which is
            // the same host the test server listens on.
            using var request = new HttpRequestMessage(HttpMethod.Post, AppConstants.CloudBaseUrl + "/sites/contoso/_vti_bin/Garbetro/Dashboard/Data.svc/SaveAttempt")
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json")
            };
            // This is HTTP Basic authentication: the domain login and password joined by a colon,
            // UTF-8 encoded, then Base64 encoded.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(@"CONTOSO\jdoe:Passw0rd")));
            // EnsureSuccessStatusCode throws on any non-2xx answer, so a rejected post fails the
            // test here rather than at a later screen assertion.
            client.Send(request).EnsureSuccessStatusCode();
        }
    }
}
