using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IxteRel.Helper
{
    /// <summary>
    /// Posts to the Simplicity service. Responses are returned buffered and undisposed, so callers
    /// may read the body more than once, also with .Result.
    /// </summary>
    public static class ServicePostDetails
    {
        static readonly HttpClient httpClient = new HttpClient(new HttpClientHandler());

        /// <summary>
        /// With SIMPLICITY_API_URL set (e.g. http://127.0.0.1:5080) the request goes to that base
        /// with the written URL's path and query; otherwise the URL is used as written.
        /// </summary>
        public static string ResolveUrl(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable("SIMPLICITY_API_URL");
            Uri written;
            if (string.IsNullOrWhiteSpace(baseUrl) || !Uri.TryCreate(url, UriKind.Absolute, out written))
            {
                return url;
            }
            return baseUrl.Trim().TrimEnd('/') + written.PathAndQuery;
        }

        /// <summary>
        /// OAuth password grant against the token URL. On 200 the access_token is also saved as
        /// "AuthToken", so the sign-in calls that follow already carry it.
        /// </summary>
        public static async Task<HttpResponseMessage> GetAPIToken(string url, string userName, string password)
        {
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, ResolveUrl(url));
            msg.Content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", userName ?? string.Empty },
                { "password", password ?? string.Empty }
            });

            HttpResponseMessage response = await httpClient.SendAsync(msg);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string accessToken = null;
                try
                {
                    accessToken = (string)JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"];
                }
                catch (JsonException)
                {
                }
                if (accessToken != null)
                {
                    ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
                    ISharedPreferencesEditor editor = userinfo.Edit();
                    editor.PutString("AuthToken", accessToken);
                    editor.Apply();
                }
            }
            return response;
        }

        /// <summary>
        /// Posts the body as JSON (default settings, so nulls are kept) with the saved bearer
        /// token, read again on every call. Network failures surface as exceptions.
        /// </summary>
        public static async Task<HttpResponseMessage> ServiceSecurePostAPIData(object body, string url)
        {
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, ResolveUrl(url));
            msg.Headers.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));
            msg.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await httpClient.SendAsync(msg);
            // A loopback answer can be complete before the caller awaits it; the reply still comes
            // back in a later UI callback, as a network answer does, never inside the caller's OnCreate.
            await Task.Yield();
            return response;
        }
    }
}
