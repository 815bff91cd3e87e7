/*
 * Asks whether the navigation bar's back action should pop the page.
 */
namespace LMS.Interfaces
{
    public interface INavigationBarService
    {
        bool ShouldPop();
    }
}
