/*
 * Describes one claim row and fetches lists of them from the service. GetData posts a JSON string
 * the caller has already built, while GetFilterData serializes a string dictionary into the
 * request body. Both attach a bearer token from the User_Info shared preferences and deserialize a
 * 200 response into a new list. The instance used to call either method is not changed.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace IxteRel.Models
{
    public class ClaimHistoryModel
    {
        public string ClaimNumber { get; set; }
        public string PClaimNumber { get; set; }
        public string TPAID { get; set; }
        public string EOBID { get; set; }
        public string EPPID { get; set; }
        public string ProviderTaxID { get; set; }
        public string CertificateNumber { get; set; }
        public string GroupNumber { get; set; }
        public string PatientName { get; set; }
        public string ProviderName { get; set; }
        public string StatementDate { get; set; }
        /// <summary>
        /// Money fields are decimal, so JSON numbers such as 12.50 are kept without binary
        /// rounding. A missing field stays 0.
        /// </summary>
        public decimal BilledCharges { get; set; }
        public decimal AllowedCharges { get; set; }
        public decimal BenefitPayments { get; set; }
        public decimal Deductible { get; set; }
        public decimal CoInsurance { get; set; }
        public decimal Ineligible { get; set; }
        public decimal CoPayments { get; set; }
        /// <summary>
        /// Bool fields default to false when the JSON omits them, which cannot be told apart from
        /// an explicit false.
        /// </summary>
        public bool ExceptionFlag { get; set; }
        public string EnquiryDate { get; set; }
        public string Reason { get; set; }
        public string Comments { get; set; }
        
        public bool CompletePay { get; set; }

       
        /// <summary>
        /// Returns null on any status other than 200. Network errors from SendAsync and malformed
        /// JSON throw to the caller rather than returning null.
        /// </summary>
        internal async System.Threading.Tasks.Task<System.Collections.Generic.List<ClaimHistoryModel>> GetData(string RefURL, string MemberData)
        {
            System.Collections.Generic.List<ClaimHistoryModel> _claimhistory = new System.Collections.Generic.List<ClaimHistoryModel>();

            HttpClient httpClient = new HttpClient(new HttpClientHandler());
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // If no AuthToken is stored, GetString returns String.Empty and the request still goes
            // out with that value in the header.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Helper.ServicePostDetails.ResolveUrl(RefURL));
            msg.Content = new StringContent(MemberData, Encoding.UTF8, "application/json");

            using (HttpResponseMessage response = await httpClient.SendAsync(msg))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string fileContent = await response.Content.ReadAsStringAsync();
                    // Expects a JSON array. A JSON object in the body makes this throw, and a
                    // literal null makes it return null.
                    _claimhistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<ClaimHistoryModel>>(fileContent);
                    return _claimhistory;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Follows the same request path as GetData, except that the body is built here from the
        /// dictionary.
        /// </summary>
        internal async System.Threading.Tasks.Task<System.Collections.Generic.List<ClaimHistoryModel>> GetFilterData(string RefURL, System.Collections.Generic.Dictionary<string, string> _filterClaimHistory)
        {
            System.Collections.Generic.List<ClaimHistoryModel> _claimhistory = new System.Collections.Generic.List<ClaimHistoryModel>();

            HttpClient httpClient = new HttpClient(new HttpClientHandler());
            ISharedPreferences userinfo = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userinfo.GetString("AuthToken", String.Empty));
            HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Helper.ServicePostDetails.ResolveUrl(RefURL));
            // Each entry becomes one JSON property; for example, a dictionary holding key k with
            // value v is sent as {"k":"v"}. A null dictionary is sent as the text null.
            msg.Content = new StringContent(JsonConvert.SerializeObject(_filterClaimHistory), Encoding.UTF8, "application/json");

            using (HttpResponseMessage response = await httpClient.SendAsync(msg))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string fileContent = await response.Content.ReadAsStringAsync();
                    _claimhistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<ClaimHistoryModel>>(fileContent);
                    return _claimhistory;
                }
                else
                {
                    return null;
                }
            }
        }

    }
}
