/*
 * Drives the Settings page on the text device through JobTest's Tap and Device.Execute, reading
 * each answer as screen text. A picked language shows only until Save or Cancel is tapped, and
 * Save keeps it and returns to the course list. The open-in-app switch chooses between the
 * course's web page and its details, and Support opens its help address only while online.
 */
using System;
using System.Globalization;
using System.Reflection;
using LMS.Droid.Services;
using Xunit;

namespace LMS.Tests
{
    public class SettingsJobTests : JobTest
    {
        [Fact]
        public void PickedLanguageWaitsForSaveOrCancelAndSaveKeepsIt()
        {
            // Captured before anything runs, so the finally block can restore both cultures even
            // when an assertion fails.
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            try
            {
                SignInOnPrem();
                var screen = OpenSettings();
                Assert.Contains("English  English  <CheckGreen.png>", screen);
                Assert.DoesNotContain("button: Save", screen);

                screen = Tap("Deutsch");
                Assert.Contains("Deutsch  German  <CheckGreen.png>", screen);
                // Cancel puts the check back on English and hides the Save button again.
                screen = Tap("button: Cancel");
                Assert.Contains("English  English  <CheckGreen.png>", screen);
                Assert.DoesNotContain("Deutsch  German  <CheckGreen.png>", screen);
                Assert.DoesNotContain("button: Save", screen);

                Tap("Português (Brasil)");
                screen = Tap("button: Save");
                // Save lands back on the course list.
                Assert.Contains("== Current training ==", screen);
                // The menu it reloads is the only one left listening: a course link tells of an ended course once.
                Device.Execute("open https://lms.example/CourseRedirect?courseId=c1000000-0000-0000-0000-000000000005");
                Assert.True(Device.WaitFor(s => s.Contains("! alert"), TimeSpan.FromSeconds(10)));
                Device.Execute("answer Cancel");
                // After the alert is answered, two quiet seconds with no further alert show that
                // no other listener repeats it.
                Assert.False(Device.WaitFor(s => s.Contains("! alert"), TimeSpan.FromSeconds(2)));
                screen = OpenSettings();
                Assert.Contains("Português (Brasil)  Portuguese (Brazil)  <CheckGreen.png>", screen);
                Assert.DoesNotContain("English  English  <CheckGreen.png>", screen);
            }
            finally
            {
                // The chosen language stays for the rest of the process (as on a phone): the next tests start from the device's.
                typeof(Localize).GetField("_cultureInfo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void OpenCourseInAppSwitchChoosesBetweenTheCoursePageAndItsDetails()
        {
            SignInOnPrem();
            var screen = Tap("Workplace Safety");
            // With the switch off, a course opens its web page under the site address.
            Assert.Contains($"web: {Site}/courses/c1000000-0000-0000-0000-000000000001", screen);
            Assert.Contains("== Current training ==", Device.Execute("back"));

            OpenSettings();
            screen = Tap("switch: off");
            Assert.Contains("switch: on", screen);
            // "up" opens the menu, as in OpenSettings.
            Device.Execute("up");
            Tap("My Training");
            Tap("Current training");
            screen = Tap("Workplace Safety");

            Assert.Contains("Learning modules", screen);
            Assert.DoesNotContain("web:", screen);
        }

        [Fact]
        public void SupportOpensTheHelpAddressOnlyOnline()
        {
            SignInOnPrem();
            Device.Execute("up");

            var screen = Tap("Support");
            Assert.Contains("> open https://help.example/hc/en-us/articles/mobile-app-user-guide", screen);

            // The menu is opened again after the network drops, and Support then shows as disabled
            // and opens nothing.
            Device.Execute("net off");
            Device.Execute("up");
            screen = Tap("Support");
            Assert.Contains("Support  (disabled)", screen);
            Assert.DoesNotContain("> open", screen);
        }

        /// <summary>
        /// Returns the Settings page's screen so the caller can check it.
        /// </summary>
        string OpenSettings()
        {
            Device.Execute("up");
            return Tap("Settings");
        }
    }
}
