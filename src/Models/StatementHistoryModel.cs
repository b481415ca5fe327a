using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Android.App;
using Android.Content;
using Newtonsoft.Json;

namespace IxteRel.Models
{
    /// <summary>
    /// One past statement row; the instance methods fetch lists of these.
    /// </summary>
    public class StatementHistoryModel
    {
        /// <summary>
        /// The statement period as "MM/dd/yyyy-MM/dd/yyyy"; sending a statement splits it on '-'.
        /// </summary>
        public string StatementDate { get; set; }
        public string DeliveryDate { get; set; }
        public decimal AmountDue { get; set; }
        public string InsuredStatementRID { get; set; }

        public bool isError { get; set; }

        public string errorBrief { get; set; }

        /// <summary>
        /// Posts MemberData as-is with the saved bearer token. It returns the statement list on
        /// 200 OK and null for any other status. An empty JSON array gives an empty list.
        /// </summary>
        internal async System.Threading.Tasks.Task<System.Collections.Generic.List<StatementHistoryModel>> GetData(string RefURL, string MemberData)
        {
            System.Collections.Generic.List<StatementHistoryModel> _statementhistory = new System.Collections.Generic.List<StatementHistoryModel>();

            HttpClient httpClient = new HttpClient(new HttpClientHandler());
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Helper.ServicePostDetails.ResolveUrl(RefURL));
            msg.Content = new StringContent(MemberData, Encoding.UTF8, "application/json");

            using (HttpResponseMessage response = await httpClient.SendAsync(msg))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string fileContent = await response.Content.ReadAsStringAsync();
                    _statementhistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<StatementHistoryModel>>(fileContent);
                    return _statementhistory;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends the filter dictionary as a JSON object of string pairs instead of a prepared
        /// string. The return rules match GetData.
        /// </summary>
        internal async System.Threading.Tasks.Task<System.Collections.Generic.List<StatementHistoryModel>> GetFilterData(string RefURL, System.Collections.Generic.Dictionary<string, string> _filterStatementHistory)
        {
            System.Collections.Generic.List<StatementHistoryModel> _statementhistory = new System.Collections.Generic.List<StatementHistoryModel>();

            HttpClient httpClient = new HttpClient(new HttpClientHandler());
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Helper.ServicePostDetails.ResolveUrl(RefURL));
            msg.Content = new StringContent(JsonConvert.SerializeObject(_filterStatementHistory), Encoding.UTF8, "application/json");

            using (HttpResponseMessage response = await httpClient.SendAsync(msg))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string fileContent = await response.Content.ReadAsStringAsync();
                    _statementhistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<StatementHistoryModel>>(fileContent);
                    return _statementhistory;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
