/*
 * Unit tests, with no device or server, of the DashboardFilters tab rules, ListEmptyConverter and
 * the resource strings' fallback to English. Model wraps a Course in a CourseViewModel, setting
 * only the flags the filters read. Courses holds one case per status or flag, and every tab filter
 * is checked by the comma-joined names it keeps, in list order. The class belongs to the App
 * collection, so it never runs alongside the app-starting tests. That matters because the last
 * test changes the static AppResources.Culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LMS.Helpers;
using LMS.Interfaces;
using LMS.Models.AppModels;
using LMS.Models.Enums;
using LMS.Resources;
using LMS.ViewModels;
using Xunit;

namespace LMS.Tests
{
    /// <summary>The My Training tab rules, the menu's expand-arrow converter and the strings' fallback.</summary>
    [Collection("App")]
    public class HelpersTests
    {
        /// <summary>
        /// WebServiceCourseId is set to the name, so the training-plan mapping below can use course
        /// names as ids. Every course is enrolled, and the view model gets WiFi as its network
        /// status and null for its other dependencies.
        /// </summary>
        static CourseViewModel Model(string name, CourseStatusEnum status = CourseStatusEnum.NotStarted, bool ended = false,
            bool pending = false, bool deleted = false, bool published = true, bool plan = false, bool inPlan = false) =>
            new CourseViewModel(new Course
            {
                Name = name, WebServiceCourseId = name, Status = status, IsEnded = ended, IsPending = pending,
                IsDeleted = deleted, IsPublished = published, IsTrainingPlan = plan, IsPartOfTrainingPlan = inPlan, IsEnrolled = true
            }, NetworkStatus.ReachableViaWiFiNetwork, null, null, null, null, null, null);

        /// <summary>
        /// Nine courses. "deleted" and "unpublished" are expected only under the All tab, and
        /// "endedDone" under both Completed and Ended.
        /// </summary>
        static readonly List<CourseViewModel> Courses = new List<CourseViewModel>
        {
            Model("new"),
            Model("started", CourseStatusEnum.InProgress),
            Model("locked", CourseStatusEnum.Locked),
            Model("done", CourseStatusEnum.Completed),
            Model("ended", CourseStatusEnum.InProgress, ended: true),
            Model("endedDone", CourseStatusEnum.Completed, ended: true),
            Model("pending", pending: true),
            Model("deleted", CourseStatusEnum.InProgress, deleted: true),
            Model("unpublished", published: false)
        };

        /// <summary>
        /// Names are joined in list order, so the expected strings also fix the order. A filter
        /// that keeps nothing gives an empty string.
        /// </summary>
        static string Names(System.Func<CourseViewModel, bool> filter) =>
            string.Join(",", Courses.Where(filter).Select(c => c.Course.Name));

        [Fact]
        public void EachTabShowsItsCourses()
        {
            // The All tab keeps every course, including the deleted and unpublished ones.
            Assert.Equal(string.Join(",", Courses.Select(c => c.Course.Name)), Names(DashboardFilters.AllTabFilter));
            // Current training keeps not-started, in-progress and locked courses. It drops
            // completed, ended and pending ones as well as the deleted and unpublished ones.
            Assert.Equal("new,started,locked", Names(DashboardFilters.CurrentTrainingTabFilter));
            Assert.Equal("started", Names(DashboardFilters.InProgressTabFilter));
            // A completed course that has also ended counts as completed.
            Assert.Equal("done,endedDone", Names(DashboardFilters.CompletedTabFilter));
            // Ended follows IsEnded whatever the status, so an ended course that is in progress is
            // listed here too.
            Assert.Equal("ended,endedDone", Names(DashboardFilters.EndedTabFilter));
            Assert.Equal("pending", Names(DashboardFilters.PendingTabFilter));
        }

        [Fact]
        public void CourseIsHiddenOnlyUnderItsTrainingPlanInTheSameList()
        {
            // Keys are plan course ids; values are the ids of the courses each plan contains.
            var mapping = new Dictionary<string, IEnumerable<string>> { { "plan", new[] { "a", "b" } }, { "other", new[] { "c" } } };
            var list = new List<CourseViewModel> { Model("plan", plan: true), Model("a", inPlan: true), Model("c", inPlan: true) };

            // "a" belongs to "plan", which this list holds as a training plan, so "a" is hidden
            // from the list.
            Assert.True(DashboardFilters.IsIncludedInTrainingPlan("a", mapping, list));
            // "c" belongs to a plan that this tab doesn't list, "z" to none.
            Assert.False(DashboardFilters.IsIncludedInTrainingPlan("c", mapping, list));
            Assert.False(DashboardFilters.IsIncludedInTrainingPlan("z", mapping, list));
            // Only a training plan hides: a course whose id is a mapping key is not one.
            Assert.False(DashboardFilters.IsIncludedInTrainingPlan("a", mapping, new List<CourseViewModel> { Model("plan"), Model("a", inPlan: true) }));
            // A null mapping gives false rather than throwing.
            Assert.False(DashboardFilters.IsIncludedInTrainingPlan("a", null, list));
        }

        [Fact]
        public void ListEmptyConverterInvertsWithParameterTrue()
        {
            var converter = new ListEmptyConverter();
            var items = new List<int> { 1 };

            // A null value counts as empty, so the converter returns true.
            Assert.Equal(true, converter.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, converter.Convert(items, typeof(bool), null, CultureInfo.InvariantCulture));
            // The string parameter "True" inverts the result: an empty list gives false and a
            // non-empty one gives true.
            Assert.Equal(false, converter.Convert(new List<int>(), typeof(bool), "True", CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.Convert(items, typeof(bool), "True", CultureInfo.InvariantCulture));
        }

        [Fact]
        public void OtherLanguagesFallBackToEnglishStrings()
        {
            // The culture is static and shared, so it is saved here and restored in finally even
            // when an assertion fails.
            var culture = AppResources.Culture;
            try
            {
                // With a French culture, both the generated property and the XAML markup extension
                // still return the English text.
                AppResources.Culture = new CultureInfo("fr-FR");
                Assert.Equal("Login", AppResources.LoginButton);
                // TranslateExtension is called through the IMarkupExtension interface with a null
                // service provider, looking up the key by its name.
                Assert.Equal("Login", ((Xamarin.Forms.Xaml.IMarkupExtension)new TranslateExtension { Text = "LoginButton" }).ProvideValue(null));
            }
            finally
            {
                AppResources.Culture = culture;
            }
        }
    }
}
