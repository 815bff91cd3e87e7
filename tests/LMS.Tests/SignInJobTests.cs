/*
 * Runs the sign-in journeys on the text device: on-premises sign-in and sign-in with a site typed
 * by hand, a wrong password, and a cloud licence failure. It also checks what a later start, a
 * version change and a sign-out leave behind. Restart ends the app and starts another TextDevice
 * under the same HOME, so data written before it shows what the app keeps across starts. That
 * second device is held in _again and freed by Dispose, which xUnit calls after each test.
 */
using Launcher;
using LMS.Droid.Services;
using Xunit;

namespace LMS.Tests
{
    public class SignInJobTests : JobTest, System.IDisposable
    {
        [Fact]
        public void OnPremSignInOpensTheCourseList()
        {
            var screen = SignInOnPrem();

            Assert.Contains("== Current training ==", screen);
            Assert.Contains("Workplace Safety", screen);
        }

        [Fact]
        public void WrongPasswordShowsTheLoginErrorAndStaysOnTheStartPage()
        {
            var screen = SignInOnPrem("wrong");

            // The wrong password surfaces as an error alert; answering the alert leaves the typed
            // login in place.
            Assert.Contains("! alert: Error", screen);
            Assert.Contains("The login or password is incorrect.", screen);
            screen = Device.Execute("answer Cancel");
            Assert.Contains("entry: \"CONTOSO\\jdoe\"", screen);
            Assert.DoesNotContain("Current training", screen);
        }

        [Fact]
        public void SiteEnteredByHandMustBeAnHttpAddressThenSignsIn()
        {
            Device.Start();
            Type("entry:", @"CONTOSO\jdoe");
            Tap("button: Login");
            var screen = Device.Execute($"pick {Device.NumberOf("picker:")} 2");
            Assert.Contains("entry: \"http://\"  (Site URL)", screen);
            Assert.Contains("<error.png>", screen);
            Assert.Contains("button: Login  (disabled)", screen);

            screen = Type("(Site URL)", Site.Replace("http://", "htp:/"));
            Assert.Contains("<error.png>", screen);
            Assert.Contains("button: Login  (disabled)", screen);

            screen = Type("(Site URL)", Site);
            Assert.DoesNotContain("<error.png>", screen);
            screen = Tap("button: Login");
            Assert.Contains("(Password)", screen);
            Type("(Password)", "Passw0rd");
            screen = Tap("button: Login");

            Assert.Contains("== Current training ==", screen);
        }

        [Fact]
        public void CloudSignInEndsInTheLicenceAlertAndSignsNobodyIn()
        {
            Device.Start();
            Type("entry:", "jdoe@contoso.com");
            Tap("button: Login");
            // Item 1 is a choice that shows no password field, so Login goes straight on.
            var screen = Device.Execute($"pick {Device.NumberOf("picker:")} 1");
            Assert.DoesNotContain("(Password)", screen);
            screen = Tap("button: Login");

            Assert.Contains("Your license is not valid.", screen);
            Device.Execute("answer Cancel");
            // After a restart the start page shows again, so the failed cloud sign-in stored no
            // user.
            Assert.Contains("<logo.png>", Restart());
        }

        [Fact]
        public void LaterStartOpensTheCourseListDirectly()
        {
            SignInOnPrem();

            var screen = Restart();

            Assert.Contains("== Current training ==", screen);
            Assert.Contains("Workplace Safety", screen);
        }

        [Fact]
        public void FirstStartOfThisVersionWipesTheDatabaseOfAnEarlierOne()
        {
            SignInOnPrem();
            // An earlier version's install: its database, but not this version's mark.
            new KeyVaultStorage().Delete("IsUpdatedVersion3LMS");

            var screen = Restart();

            // An empty login entry after the restart shows that the earlier database was wiped
            // along with the sign-in.
            Assert.Contains("entry: \"\"  (DOMAIN\\user", screen);
            Assert.DoesNotContain("Current training", screen);
        }

        [Fact]
        public void SignOutOpensTheStartPageWithTheLastLoginAndItsSite()
        {
            SignInOnPrem();
            Device.Execute("up");

            var screen = Tap("Sign out");
            Assert.Contains("entry: \"CONTOSO\\jdoe\"", screen);
            screen = Tap("button: Login");
            // Sign-out keeps the last site selected in the picker and clears the password.
            Assert.Contains($"picker: Select a site: {Site} ", screen);
            Assert.Contains("entry: \"\"  (Password)", screen);

            // The kept login outlives a restart, but nobody is signed in.
            screen = Restart();
            Assert.Contains("entry: \"CONTOSO\\jdoe\"", screen);
            Assert.DoesNotContain("Current training", screen);
        }

        /// <summary>The app's process ends and the app starts again in the same HOME; returns its first screen.</summary>
        string Restart()
        {
            // Device is disposed here and not replaced, so after Restart a test may only read the
            // returned screen or use _again.
            Device.Dispose();
            _again = new TextDevice();
            return _again.Start();
        }

        /// <summary>
        /// Null until Restart runs; Dispose allows for that.
        /// </summary>
        TextDevice _again;

        public void Dispose() => _again?.Dispose();
    }
}
