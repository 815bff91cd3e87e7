/*
 * Posts a body to a URL, authenticated either by a token or by user name and password.
 */
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface ICustomHttpClient
	{
		Task PostRequest(string requestUrl, string token, object bodyParameter);
		Task PostRequest(string requestUrl, string userName, string password, object bodyParameter);
	}
}
