/*
 * Carries one payment method entry, card or bank, with its billing address as flat
 * auto-properties. Every value except the two flags is a string.
 */
namespace IxteRel.Models
{
    public class PayNowDetails
    {
        public string AccountNumber { get; set; }
        public string BankName { get; set; }
        public string BillingAddress1 { get; set; }
        public string BillingAddress2 { get; set; }
        public string BillingAddress3 { get; set; }
        public string BillingCity { get; set; }
        public string BillingState { get; set; }
        public string BillingZip { get; set; }
        public string CardNumber { get; set; }
        public string CVC { get; set; }
        public string ExpirationDate { get; set; }
        /// <summary>
        /// This is a string here, while CreditCard holds InsuredRID as an int.
        /// </summary>
        public string InsuredRID { get; set; }
        /// <summary>
        /// IsActive and SavedMode are bools that read false when they are not set.
        /// </summary>
        public bool IsActive { get; set; }
        public string NameOnCard { get; set; }
        public string PaymentMethod { get; set; }
        public string RoutingNumber { get; set; }
        public bool SavedMode { get; set; }
        public string Description { get; set; }	  
    }
}
