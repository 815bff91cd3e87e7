/*
 * Device tests of how courses open, download availability, and the network and sync status. They
 * use the CourseJobTest helpers such as SignInWithCoursesInApp, GoOfflineInTheBackground, Script
 * and Tab as they stand. They cover opening a course's LMS page from the list or from its details,
 * offline behaviour for a non-SCORM course, the missing Download action while the licence is not
 * activated, and the menu's status line. The last test plays an attempt that finishes offline and
 * waits for it to sync once the network is back.
 */
using System;
using Xunit;

namespace LMS.Tests
{
    /// <summary>Jobs 8, 9, 13 and 14: a course's LMS page, download behind the licence, the network and the sync status.</summary>
    public class OfflineJobTests : CourseJobTest
    {
        /// <summary>
        /// This is the web line expected for Company Intranet Guide, the course whose id ends in
        /// 0006.
        /// </summary>
        static readonly string IntranetPage = "web: " + Site + "/courses/c1000000-0000-0000-0000-000000000006";

        [Fact]
        public void ACourseOpensItsLmsPageStraightFromTheListWithEncryptedCredentials()
        {
            SignInOnPrem();

            // Without in-app opening, this non-SCORM course goes straight to its web page. A
            // credentials line is shown, but neither the login nor the password appears in the
            // screen text.
            var screen = Tap("Company Intranet Guide");

            Assert.Contains(IntranetPage, screen);
            Assert.Contains("credentials: ", screen);
            Assert.DoesNotContain("Passw0rd", screen);
            Assert.DoesNotContain("jdoe", screen);
        }

        [Fact]
        public void InTheAppANonScormCourseOpensFromItsDetailsAndOfflineSaysItIsNotAvailable()
        {
            SignInWithCoursesInApp();
            var screen = Tap("Company Intranet Guide");
            Assert.Contains("Open your course", screen);
            Assert.DoesNotContain("Learning modules", screen);
            Assert.Contains(IntranetPage, Tap("Open your course"));
            Device.Execute("back");

            // The helper's returned screen still shows the course's details after the network is
            // cut.
            Assert.Contains("Open your course", GoOfflineInTheBackground());
            screen = Tap("Open your course");

            // Offline, the course cannot open, so the message is shown and no web page is opened.
            Assert.Contains(NotOffline, screen);
            Assert.DoesNotContain("web:", screen);
        }

        [Fact]
        public void DownloadIsNotOfferedWhileTheLicenceIsNotActivated()
        {
            SignInWithCoursesInApp();

            var screen = Tap("Workplace Safety");

            Assert.Contains("Safety at work", screen);
            // The seeded account's licence is not activated, so no Download action is offered and
            // the Downloaded tab stays empty.
            Assert.DoesNotContain("Download", screen);
            Device.Execute("back");
            Assert.Contains("There are no courses to show.", Tab("Downloaded"));
        }

        [Fact]
        public void TheStatusLineFollowsTheNetworkAndEachChangeReloadsTheList()
        {
            SignInOnPrem();

            // Turning the network off reloads the list, which is then empty, and the menu's status
            // reads Offline with Support disabled.
            var screen = Device.Execute("net off");
            Assert.Contains("There are no courses to show.", screen);
            screen = Device.Execute("up");
            Assert.Contains("Offline", screen);
            Assert.Contains("Support  (disabled)", screen);

            Device.Execute("back");
            // Turning it back on reloads the list with its courses, and nothing in the menu stays
            // disabled.
            screen = Device.Execute("net on");
            Assert.Contains("Workplace Safety", screen);
            screen = Device.Execute("up");
            Assert.Contains("Online", screen);
            Assert.DoesNotContain("(disabled)", screen);
        }

        [Fact]
        public void AnAttemptPlayedOfflineStaysUnsyncedUntilTheNetworkComesBack()
        {
            SignInWithCoursesInApp();
            Tap("Customer Service Skills");
            Tap("Listening");
            // LMSInitialize runs while online. The network is cut before LMSFinish, so the
            // finished attempt can only be stored on the device.
            Script("LMSInitialize");
            GoOfflineInTheBackground();
            Assert.Contains("Learning modules", Script("LMSFinish"));
            Device.Execute("back");

            var screen = Device.Execute("up");
            Assert.Contains("Offline", screen);
            Assert.Contains("Unsynced", screen);

            Device.Execute("net on");
            // WaitFor polls the screen for up to ten seconds until the status says Synced and no
            // longer Unsynced. The current screen is the failure message.
            Assert.True(Device.WaitFor(s => s.Contains("Synced") && !s.Contains("Unsynced"), TimeSpan.FromSeconds(10)), Device.Screen);
            // Once synced, the course shows the in-progress icon in the list.
            Assert.Contains("Customer Service Skills  <PauseWhite.png>", Device.Execute("back"));
        }
    }
}
