/*
 * Device tests for course links, the back key and the toolbar menu button. They build on
 * CourseJobTest, whose helpers (SignInWithCoursesInApp, NoLongerAvailable) are used as they stand.
 * A link is the open command with a course URL, and the screen text it returns is checked. The
 * other tests follow how "up", "back" and "resume" move between the menu, the list, course pages,
 * full-screen play and the web view's history.
 */
using System.Threading.Tasks;
using Xunit;

namespace LMS.Tests
{
    /// <summary>Jobs 15 and 16: the course link, the back key and the toolbar's menu button.</summary>
    public class LinkAndBackJobTests : CourseJobTest
    {
        /// <summary>
        /// The course id is one digit short, and each test appends that digit; for example Link +
        /// "3" opens the course whose id ends in 0003.
        /// </summary>
        const string Link = "open https://lms.example/CourseRedirect?courseId=c1000000-0000-0000-0000-00000000000";

        [Fact]
        public void ACourseLinkOpensThatCoursesDetails()
        {
            SignInWithCoursesInApp();

            // With courses opening in the app, the link lands on the course's details page with
            // its modules.
            var screen = Device.Execute(Link + "3");

            Assert.Contains("Customer Service Skills", screen);
            Assert.Contains("Answering  <PlayWhite.png>", screen);
        }

        [Fact]
        public void ALinkToAnEndedOrUnknownCourseSaysItIsNoLongerAvailableAndWithoutInAppOpensTheLmsPage()
        {
            SignInOnPrem();

            // "5" is an ended course and "f" gives an id that is not in the seeded data. Both show
            // the same alert, which Cancel dismisses.
            foreach (var course in new[] { "5", "f" })
            {
                var screen = Device.Execute(Link + course);
                Assert.Contains(NoLongerAvailable, screen);
                Device.Execute("answer Cancel");
            }

            // Without in-app opening, a link to an available course opens that course's page on
            // the site.
            Assert.Contains($"web: {Site}/courses/c1000000-0000-0000-0000-000000000003", Device.Execute(Link + "3"));

            // The site does not answer.
            Task.Run(() => Server.StopAsync()).Wait();
            // When the site cannot be reached, even a valid course gets the no-longer-available
            // message.
            Assert.Contains(NoLongerAvailable, Device.Execute(Link + "3"));
        }

        [Fact]
        public void TheMenuButtonTogglesTheMenuAtTheRootAndGoesBackDeeper()
        {
            SignInOnPrem();

            // At the root, "up" opens the menu and "back" closes it. Deeper in, "up" acts like
            // back, and "back" at the root sends the app to the background until "resume".
            Assert.Contains("== CONTOSO LEARNING ==", Device.Execute("up"));
            Assert.Contains("== Current training ==", Device.Execute("back"));
            Assert.Contains("web: ", Tap("Company Intranet Guide"));
            Assert.Contains("== Current training ==", Device.Execute("up"));
            Assert.Contains("the app went to the background", Device.Execute("back"));
            Assert.Contains("== Current training ==", Device.Execute("resume"));
        }

        [Fact]
        public void BackLeavesFullScreenFirstAndStepsBackThroughTheWebViewHistory()
        {
            SignInWithCoursesInApp();
            Tap("Workplace Safety");
            Tap("Safety at work");

            // Full screen hides the toolbar and the Previous control, and shows the functions line
            // instead.
            var screen = Tap("Full screen");
            Assert.DoesNotContain("toolbar:", screen);
            Assert.DoesNotContain("Previous", screen);
            Assert.Contains("functions:", screen);
            // The first back only leaves full screen. The next one leaves the player and returns
            // to the course's details.
            screen = Device.Execute("back");
            Assert.Contains("toolbar: [1] Full screen", screen);
            Assert.Contains("Previous", screen);
            Assert.Contains("Learning modules", Device.Execute("back"));

            Device.Execute("back");
            Tap("Company Intranet Guide");
            Tap("Open your course");
            // Following a link inside the web view adds a history entry. Back steps through that
            // entry to the course page before it leaves the web view.
            Assert.Contains($"web: {Site}/courses/help", Device.Execute($"link {Site}/courses/help"));
            Assert.Contains("courses/c1000000-0000-0000-0000-000000000006", Device.Execute("back"));
            Assert.Contains("Open your course", Device.Execute("back"));
        }
    }
}
