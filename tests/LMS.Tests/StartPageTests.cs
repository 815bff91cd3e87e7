/*
 * Binds StartPage to StartViewModel with a stub account service and sets the entries' Text
 * directly, so the page's validator behaviours and bindings run as they would on the device. Each
 * test reads the model's validity flags, the mark image beside an entry and
 * LoginCommand.CanExecute to see when Login is allowed. Site discovery answers from
 * Accounts.Sites, so a test decides whether discovery finds sites before it runs LoginCommand.
 * Membership in the "App" collection keeps these tests from running in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using LMS.DAL.Entities;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using LMS.ViewModels;
using LMS.Views;
using LMS.Views.CustomViews;
using Xamarin.Forms;
using Xunit;

namespace LMS.Tests
{
    /// <summary>The start page joined to StartViewModel as the app joins them: typing runs the validator behaviours.</summary>
    [Collection("App")]
    public class StartPageTests
    {
        /// <summary>
        /// One stub per test instance, so Sites set by one test never reaches another.
        /// </summary>
        readonly Accounts _accounts = new Accounts();
        readonly StartViewModel _model;
        readonly StartPage _page;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own model and page.
        /// </summary>
        public StartPageTests()
        {
            // As in the app's process the Android project is loaded first: DependencyService scans the loaded assemblies once.
            _ = typeof(LMS.Droid.MainActivity).Assembly;
            Xamarin.Forms.Forms.Init(null, null);
            Android.OS.MainLooper.Instance.Attach();   // bindings hand changes on directly only on the main thread
            // The other two dependencies are null; the tests here only reach paths that go through
            // the account service.
            _model = new StartViewModel(_accounts, null, null);
            _page = new StartPage { BindingContext = _model };
        }

        /// <summary>
        /// Reads a private instance field of the page by name; a wrong name makes GetField return
        /// null and the call throw.
        /// </summary>
        T Field<T>(string name) => (T)typeof(StartPage).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_page);

        bool CanLogin => _model.LoginCommand.CanExecute(null);

        /// <summary>The mark beside an entry: error.png or success.png.</summary>
        static string Mark(View entry) => ((FileImageSource)((Image)((StackLayout)entry.Parent).Children[1]).Source).File;

        [Fact]
        public void LoginMustBeDomainUserOrEmail()
        {
            var login = Field<ExtendedEntry>("LoginEntry");

            // Neither a domain part nor an @ part: invalid, error mark, Login disabled.
            login.Text = "user";
            Assert.False(_model.IsLoginValid);
            // Mark expects the entry inside a StackLayout whose second child is the Image; any
            // other layout fails its casts.
            Assert.Equal("error.png", Mark(login));
            Assert.False(CanLogin);

            login.Text = "DOMAIN\\user";
            Assert.True(_model.IsLoginValid);
            Assert.Equal("success.png", Mark(login));
            Assert.True(CanLogin);

            login.Text = "user@company.com";
            Assert.True(_model.IsLoginValid);

            // A cleared entry counts as invalid too.
            login.Text = null;
            Assert.False(_model.IsLoginValid);
        }

        [Fact]
        public void PickerShowsANullDisplayValueAsEmptyAndKeepsItsObjectWhenItsItemsAreRebuilt()
        {
            var sites = new List<Tuple<string, string>> { Tuple.Create("a", (string)null), Tuple.Create("b", "B") };
            // Item2 of the first site is null, and the picker shows it as "".
            var picker = new ExtendedPicker { ItemsSource = sites, DisplayProperty = "Item2", SelectedItem = sites[1] };
            Assert.Equal(new[] { "", "B" }, picker.Items);

            // Changing FontSize rebuilds the items; the selection must stay the same object at
            // index 1.
            picker.FontSize = 20;
            Assert.Same(sites[1], picker.SelectedItem);
            Assert.Equal(1, picker.SelectedIndex);
        }

        [Fact]
        public void ManualUrlMustBeHttpThenPasswordIsRequired()
        {
            Field<ExtendedEntry>("LoginEntry").Text = "DOMAIN\\user";
            _model.LoginCommand.Execute(null);   // discovery finds no site
            var url = Field<ExtendedEntry>("UrlEntry");
            Assert.True(((View)url.Parent).IsVisible);
            Assert.Equal("http://", url.Text);
            Assert.False(CanLogin);

            url.Text = "ftp://lms.example";
            Assert.False(_model.IsUrlValid);
            Assert.Equal("error.png", Mark(url));

            url.Text = "http://lms.example";
            Assert.True(CanLogin);

            // A valid manual address leads to the password step, where Login waits for a password.
            _model.LoginCommand.Execute(null);
            Assert.True(_model.IsPasswordVisible);
            Assert.False(CanLogin);
            Field<ExtendedEntry>("PasswordEntry").Text = "secret";
            Assert.True(CanLogin);
        }

        [Fact]
        public void PickedSiteDecidesPasswordOrManualUrl()
        {
            _accounts.Sites = new List<Tuple<WebServiceTypeEnum, string>>
            {
                Tuple.Create(WebServiceTypeEnum.OnPremService, "http://lms.example"),
                Tuple.Create(WebServiceTypeEnum.CloudService, "https://company.sharepoint.com/sites/lms")
            };
            Field<ExtendedEntry>("LoginEntry").Text = "DOMAIN\\user";
            _model.LoginCommand.Execute(null);
            var picker = Field<ExtendedPicker>("UrlPicker");
            // The manual-entry item follows the discovered sites.
            Assert.Equal(new[] { "http://lms.example", "https://company.sharepoint.com/sites/lms", AppResources.ManuallyUrlItem }, picker.Items);
            Assert.False(CanLogin);

            // An on-premises site asks for a password, so Login waits.
            picker.SelectedIndex = 0;
            Assert.True(_model.IsPasswordVisible);
            Assert.False(CanLogin);

            // A cloud site needs no password and enables Login at once.
            picker.SelectedIndex = 1;
            Assert.False(_model.IsPasswordVisible);
            Assert.True(CanLogin);

            picker.SelectedIndex = 2;
            Assert.True(_model.IsNeedUrl);
            Assert.Equal("http://", Field<ExtendedEntry>("UrlEntry").Text);
            Assert.False(CanLogin);
        }

        /// <summary>Site discovery answers with Sites; nothing else is reached from the start page here.</summary>
        class Accounts : IAccountService
        {
            /// <summary>
            /// Stays null unless a test sets it, so discovery then finds no site.
            /// </summary>
            public List<Tuple<WebServiceTypeEnum, string>> Sites;

            /// <summary>
            /// Ignores the login and answers every discovery with the current Sites; the members
            /// that throw NotSupportedException make any call outside discovery, last login and
            /// site address fail the test.
            /// </summary>
            public Task<LoginResult> LoginUser(string login) => Task.FromResult(new LoginResult { UrlList = Sites });
            public string GetLastUserLogin() => null;
            public string GetUserUrl(string name) => null;
            public bool CheckIsUserLogin() => throw new NotSupportedException();
            public void Logout(bool needCloseApp = false) => throw new NotSupportedException();
            public Account GetCurrentUser() => throw new NotSupportedException();
            public Task<LoginResult> LoginOnPremUser(string login, string password, string baseUrl) => throw new NotSupportedException();
            public Task<LoginResult> LoginCloudUser(string login, string domain) => throw new NotSupportedException();
            public void UpdateVersion() => throw new NotSupportedException();
        }
    }
}
