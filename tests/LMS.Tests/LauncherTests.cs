/*
 * AppCollection defines the "App" xUnit collection with parallelization turned off. Every test
 * class here that joins it runs one at a time, because starting the app touches process-wide
 * state. LauncherTests checks the start page's login entry without any server. Each test gets its
 * own TestHome and TextDevice, and Dispose releases them, device first.
 */
using System;
using System.IO;
using Launcher;
using LMS.Resources;
using Xunit;

namespace LMS.Tests
{
    /// <summary>Tests that start the app share static state (Application.Current, the container, the main looper): one at a time.</summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so the home and device fields are never shared
    /// between tests.
    /// </summary>
    [Collection("App")]
    public class LauncherTests : IDisposable
    {
        readonly TestHome _home = new TestHome();
        readonly TextDevice _device = new TextDevice();

        public LauncherTests()
        {
        }

        public void Dispose()
        {
            _device.Dispose();
            _home.Dispose();
        }

        [Fact]
        public void StartShowsTheStartPage()
        {
            var screen = _device.Start();

            Assert.Contains("<logo.png>", screen);
            Assert.Contains("button: " + AppResources.LoginButton + "  (disabled)", screen);
        }

        [Fact]
        public void MalformedLoginKeepsLoginDisabledAndShowsTheErrorMark()
        {
            _device.Start();
            // The entry's number is read once and reused for both typing commands.
            var login = _device.NumberOf("entry:");

            // A login without a domain part shows the error mark and leaves Login disabled.
            var screen = _device.Execute($"type {login} user");
            Assert.Contains("<error.png>", screen);
            Assert.Contains("button: " + AppResources.LoginButton + "  (disabled)", screen);

            screen = _device.Execute($"type {login} DOMAIN\\user");
            Assert.Contains("<success.png>", screen);
            Assert.DoesNotContain("<error.png>", screen);
            Assert.DoesNotContain("button: " + AppResources.LoginButton + "  (disabled)", screen);
        }
    }
}
