/*
 * Absolute service URLs kept as constants; when posted through ServicePostDetails, ResolveUrl may
 * swap their host for SIMPLICITY_API_URL, keeping the path and query.
 */
namespace IxteRel.Helper
{
    /// <summary>
    /// Service URLs shared by more than one screen.
    /// </summary>
    public static class ServiceReferenceURL
    {
        public const string GETAPPLICATIONVERSION = "https://view.example/simplicityapi/api/MemberDefault/GetApplicationVersion";
        public const string AUTOMATICPAYMENTUPDATESETTINGS = "https://view.example/simplicityapi/api/MemberAccountSettings/UpdateAutomaticPaymentSettings";
        public const string AUTOMATICPAYMENTTERMSCONDITIONS = "https://view.example/simplicityapi/api/MemberAccountSettings/AutomaticPaymentTermsConditions";
    }
}
