/*
 * Sends exception reports to Insights at Error severity, with details of the active account
 * attached when one exists. If reading the account or sending the first report throws, the error
 * is reported again without any user data.
 */
namespace LMS.Services
{
    using System;
    using System.Collections.Generic;

    using LMS.DAL.Entities;
    using LMS.Interfaces;

    using Xamarin;

    public class InsightService : IInsightService
    {
        private readonly IDbRepository _dbRepository;

        public InsightService(IDbRepository dbRepository)
        {
            this._dbRepository = dbRepository;
        }

        public void Report(Exception error)
        {
            try
            {
                var account = this._dbRepository.GetActiveAccount();
                // With no active account a null dictionary is passed, so the report carries no
                // user details.
                var insightUser = account != null ? this.IdentifyUserForInsight(account) : null;
                Insights.Report(error, insightUser, Insights.Severity.Error);
            }
            catch (Exception)
            {
                // The fallback drops the user data, so a failure while gathering account details
                // still lets the original error be reported.
                Insights.Report(error, Insights.Severity.Error);
            }
        }

        /// <summary>
        /// Every value is a string: the enum and bool fields are converted with ToString, and the
        /// keys are fixed names for the report.
        /// </summary>
        private Dictionary<string, string> IdentifyUserForInsight(Account account)
        {
            return new Dictionary<string, string>
            {
                { "Path", account.Path },
                { "Login", account.Login },
                { "WebServiceType", account.WebServiceType.ToString() },
                { "BaseUrl", account.BaseUrl },
                { "Domain", account.Domain },
                { "IsLicenseAcivated", account.IsLicenseAcivated.ToString()}
            };
        }
    }
}
