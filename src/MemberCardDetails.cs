/*
 * Holds one saved payment method as plain settable properties, covering card and bank fields, the
 * billing address, who last changed it, and its identifiers. Every value is a string except the
 * two long identifiers.
 */
namespace IxteRel
{
	public class MemberCardDetails
	{
        public string AccountNumber { get; set; }
        public string Status { get; set; }
        public string BankName { get; set; }
		public string BillingAddress1 { get; set; }
		public string BillingAddress2 { get; set; }
		public string BillingCity { get; set; }
		public string BillingState { get; set; }
		public string BillingZip { get; set; }
		public string CVC { get; set; }
		public string CardNumber { get; set; }
		public string ExpirationDate { get; set; }
		public string ExpirationYear { get; set; }
		public string ExpirationMonth { get; set; }
		public string InsuredRID { get; set; }
		public string IsActive { get; set; }
		public string NameOnCard { get; set; }
		public string PaymentMethod { get; set; }
		public string RoutingNumber { get; set; }
		public string SavedMode { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// This and InsuredPaymentSettingRID are long, so they read 0 when a payload leaves them
        /// out.
        /// </summary>
        public long SecuredReferenceID { get; set; }
        public string Amount { get; set; }
        public string emailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ModifiedBy { get; set; }

        public string CardFingerPrintID { get; set; }
        public string CardCustomerID { get; set; }
        public long InsuredPaymentSettingRID { get; set; }

		/// <summary>
		/// The empty constructor leaves every string property null.
		/// </summary>
		public MemberCardDetails()
		{
		}
	}
}
