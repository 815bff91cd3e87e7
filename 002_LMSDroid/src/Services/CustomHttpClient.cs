/*
 * Posts a body as JSON to a URL, authenticated by a bearer token (cloud service) or by the user's
 * name and password as Basic credentials (on-prem site service). A status other than success
 * throws WindowsRequestException with the status code.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using LMS.Interfaces;
using LMS.Models.Exceptions;
using Newtonsoft.Json;

namespace LMS.Droid.Services
{
    public class CustomHttpClient : ICustomHttpClient
    {
        public Task PostRequest(string requestUrl, string token, object bodyParameter)
        {
            return PostRequest(requestUrl, new AuthenticationHeaderValue("Bearer", token), bodyParameter);
        }

        public Task PostRequest(string requestUrl, string userName, string password, object bodyParameter)
        {
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password}"));
            return PostRequest(requestUrl, new AuthenticationHeaderValue("Basic", credentials), bodyParameter);
        }

        private static async Task PostRequest(string requestUrl, AuthenticationHeaderValue authorization, object bodyParameter)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, requestUrl))
            {
                request.Headers.Authorization = authorization;
                request.Content = new StringContent(JsonConvert.SerializeObject(bodyParameter), Encoding.UTF8, "application/json");

                using (var response = await client.SendAsync(request))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new WindowsRequestException((int)response.StatusCode);
                    }
                }
            }
        }
    }
}
