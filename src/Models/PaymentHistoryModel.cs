/*
 * Describes one payment history row and fetches lists of them from the service. GetData posts a
 * JSON string built by the caller, while GetFilterData serializes a string dictionary into the
 * body instead. Both send a bearer token from the User_Info shared preferences and deserialize a
 * 200 response into a new list. For any other status, both return null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Android.App;
using Android.Content;
using Newtonsoft.Json;

namespace IxteRel.Models
{
    public class PaymentHistoryModel
    {
        public string TransactionDate { get; set; }
        /// <summary>
        /// This is a double, unlike the decimal amounts elsewhere, so a value such as 0.1 is held
        /// as the nearest binary value.
        /// </summary>
        public double Amount { get; set; }
        public string PaymentType { get; set; }
        public string EndingDigit { get; set; }
        public string Description { get; set; }
        public string PaymentStatus { get; set; }

        /// <summary>
        /// isError and errorBrief sit on every row, so each deserialized element can carry its own
        /// error state.
        /// </summary>
        public bool isError { get; set; }

        public string errorBrief { get; set; }

        
       
        /// <summary>
        /// Exceptions from SendAsync or from malformed JSON are not caught and reach the awaiting
        /// caller. A body holding the literal null yields null even on a 200 response.
        /// </summary>
        internal async System.Threading.Tasks.Task<System.Collections.Generic.List<PaymentHistoryModel>> GetData(string RefURL, string MemberData)
        {
            System.Collections.Generic.List<PaymentHistoryModel> _paymenthistory = new System.Collections.Generic.List<PaymentHistoryModel>();

            HttpClient httpClient = new HttpClient(new HttpClientHandler());
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // The token read falls back to String.Empty when no AuthToken is stored.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Helper.ServicePostDetails.ResolveUrl(RefURL));
            msg.Content = new StringContent(MemberData, Encoding.UTF8, "application/json");

            using (HttpResponseMessage response = await httpClient.SendAsync(msg))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string fileContent = await response.Content.ReadAsStringAsync();
                    _paymenthistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<PaymentHistoryModel>>(fileContent);
                    return _paymenthistory;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends the dictionary as a flat JSON object of string pairs; for example, entries a=1 and
        /// b=2 become {"a":"1","b":"2"}. The response handling matches GetData.
        /// </summary>
        internal async System.Threading.Tasks.Task<System.Collections.Generic.List<PaymentHistoryModel>> GetFilterData(string RefURL, System.Collections.Generic.Dictionary<string, string> _filterPaymentHistory)
        {
            System.Collections.Generic.List<PaymentHistoryModel> _paymenthistory = new System.Collections.Generic.List<PaymentHistoryModel>();

            HttpClient httpClient = new HttpClient(new HttpClientHandler());
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Helper.ServicePostDetails.ResolveUrl(RefURL));
            msg.Content = new StringContent(JsonConvert.SerializeObject(_filterPaymentHistory), Encoding.UTF8, "application/json");

            using (HttpResponseMessage response = await httpClient.SendAsync(msg))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string fileContent = await response.Content.ReadAsStringAsync();
                    _paymenthistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<PaymentHistoryModel>>(fileContent);
                    return _paymenthistory;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
