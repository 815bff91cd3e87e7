using Xunit;

namespace LMS.Tests
{
    public class SignInJobTests : JobTest
    {
        [Fact]
        public void OnPremSignInOpensTheCourseList()
        {
            var screen = SignInOnPrem();

            Assert.Contains("== Current training ==", screen);
            Assert.Contains("Workplace Safety", screen);
        }
    }
}
