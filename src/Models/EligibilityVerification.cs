/*
 * Holds the identifiers for an eligibility check, with isError and errorBrief to report a failure.
 * It is a plain data shape with no methods.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace IxteRel.Models
{
    public class EligibilityVerification
    {
        public string Groupnumber { get; set; }
        public string MemberID { get; set; }
        public string DateOfBirth { get; set; }
        public string Tpa { get; set; }
        public bool isError { get; set; }
        public string errorBrief { get; set; }
    }
}
