/*
 * Manages the signed-in account through two sign-in paths, each returning a LoginResult. On-prem
 * sign-in takes a password and base URL, cloud sign-in takes a domain. Logout can also close the
 * app.
 */
using LMS.DAL.Entities;
using LMS.Models.AppModels;
using System.Threading.Tasks;

namespace LMS.Interfaces
{
    public interface IAccountService
    {
        bool CheckIsUserLogin();
        void Logout(bool needCloseApp = false);
        Account GetCurrentUser();
        string GetLastUserLogin();
        Task<LoginResult> LoginUser(string login);
        Task<LoginResult> LoginOnPremUser(string login, string password, string baseUrl);
        Task<LoginResult> LoginCloudUser(string login, string domain);
        string GetUserUrl(string name);
	    void UpdateVersion();
    }
}
