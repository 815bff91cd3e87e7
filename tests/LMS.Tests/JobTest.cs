using System;
using System.Threading.Tasks;
using Launcher;
using LMS.Constants;
using LmsServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace LMS.Tests
{
    /// <summary>
    /// One job test's world: a fresh HOME, the server replacement with its seed data on the configured
    /// port, and the app started through the launcher on the text device.
    /// </summary>
    [Collection("App")]
    public abstract class JobTest : IAsyncLifetime
    {
        /// <summary>The seeded on-prem site on the server replacement that the configuration names.</summary>
        protected static readonly string Site = AppConstants.CloudBaseUrl + "/sites/contoso";

        protected readonly TestHome Home = new TestHome();
        protected readonly TextDevice Device = new TextDevice();
        protected WebApplication Server;

        public async Task InitializeAsync()
        {
            Server = ServerHost.Create(new Uri(AppConstants.CloudBaseUrl).Port);
            await Server.StartAsync();
        }

        public async Task DisposeAsync()
        {
            Device.Dispose();
            await Server.DisposeAsync();
            Home.Dispose();
        }

        /// <summary>Types into the first entry whose line holds the text.</summary>
        protected string Type(string entry, string text) => Device.Execute($"type {Device.NumberOf(entry)} {text}");

        protected string Tap(string text) => Device.Execute($"tap {Device.NumberOf(text)}");

        /// <summary>Starts the app and signs the seeded on-prem user in through the site list; returns the main page.</summary>
        protected string SignInOnPrem(string password = "Passw0rd")
        {
            Device.Start();
            Type("entry:", @"CONTOSO\jdoe");
            Tap("button: Login");
            Device.Execute($"pick {Device.NumberOf("picker:")} 0");
            Type("(Password)", password);
            return Tap("button: Login");
        }
    }
}
