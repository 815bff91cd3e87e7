/*
 * Gets a token per login and domain, clears a domain's cache, and logs an account in.
 */
using LMS.DAL.Entities;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
	public interface IAuthenticationService
	{
		Task<string> GetToken(string login, string domain);
		void ClearCache(string domain);
		Task<Account> Login(Account account);
	}
}
