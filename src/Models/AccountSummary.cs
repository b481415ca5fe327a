/*
 * Holds one account statement summary and fetches it from the service. GetData posts a JSON string
 * supplied by the caller, with a bearer token read from the User_Info shared preferences, and on
 * HTTP 200 deserializes the body into a new AccountSummary. An instance is needed to call GetData,
 * but the result is a separate object, and the calling instance's properties are left as they
 * were.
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
    public class AccountSummary
    {
        public string FromDate { get; set; }
        public decimal StatementDue { get; set; }
        public string ToDate { get; set; }
        public decimal AmountDue { get; set; }
        public decimal CurrentBalance { get; set; }
        public string DueDate { get; set; }
        public string InsuredStatementRID { get; set; }
        public decimal MinPay { get; set; }
        public decimal ActualPay { get; set; }
        public decimal Diff { get; set; }
        public decimal NewMin { get; set; }
        public decimal StatementAmount { get; set; }
        public string DeliveryType { get; set; }
        public string Status { get; set; }
        public string StatementPath { get; set; }
        public decimal PayorPayment { get; set; }
        public decimal PreviousBalance { get; set; }
        /// <summary>
        /// Filled from a JSON array in the response. It stays null if the body omits it, so readers
        /// must check it before iterating.
        /// </summary>
        public System.Collections.Generic.List<StatementSummaryDetails> lstStatementSummaryDetails { get; set; }
        public bool isError { get; set; }
        public string errorBrief { get; set; }

        public double CreditAdjustments { get; set; }
        public decimal NewCharges { get; set; }
        public decimal PastDue { get; set; }
        public decimal LateFee { get; set; }
        public string CardDetails { get; set; }
        public string AutomaticModifiedDate { get; set; }

       
        /// <summary>
        /// Returns null for any status other than 200, including other 2xx codes. Exceptions from
        /// SendAsync and from malformed JSON are not caught here and reach the awaiting caller.
        /// </summary>
        internal async System.Threading.Tasks.Task<AccountSummary> GetData(string RefURL, string MemberData)
        {            
            AccountSummary _ActsummaryInfo = new AccountSummary();
            HttpClient httpClient = new HttpClient(new HttpClientHandler());

            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Helper.ServicePostDetails.ResolveUrl(RefURL));
            msg.Content = new StringContent(MemberData, Encoding.UTF8, "application/json");
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // Falls back to String.Empty when no AuthToken is stored. The header goes on
            // DefaultRequestHeaders, which HttpClient merges into msg when SendAsync runs.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));

            using (HttpResponseMessage response = await httpClient.SendAsync(msg))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Console.Out.WriteLine("Error Fetching data.");
                    string fileContent = await response.Content.ReadAsStringAsync();
                    // A body holding the literal JSON null yields a null result here even on a 200
                    // response.
                    _ActsummaryInfo = JsonConvert.DeserializeObject<AccountSummary>(fileContent);
                    return _ActsummaryInfo;
                }
                else
                {
                    return null;
                }
            }
        }    
    }
}
