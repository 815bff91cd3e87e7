/*
 * Lets shared code ask the platform to close the app.
 */
namespace LMS.Interfaces
{
	public interface IAppLifecycleService
	{
		void CloseApp();
	}
}
