/*
 * Carries one saved electronic check payment method as a JSON data shape. It holds bank account
 * details, billing address, contact names and payment settings, each exposed as a public property
 * over a private m_ field. Newtonsoft.Json maps the public properties by their names as written,
 * so the private fields never appear in the JSON under their own names. Many members share names
 * with CreditCard, but the types and spellings differ in places.
 */
namespace IxteRel.Models
{
    public class Echeck
    {
        /// <summary>
        /// This is stored apart from m_AccountNumberFull, and the class never copies or derives one
        /// from the other.
        /// </summary>
        string m_AccountNumber;

        string m_BankName;

        /// <summary>
        /// This is a string here, unlike the int InsuredRID on CreditCard, so a JSON number given
        /// for it is converted to text when read. Its property is spelled InsuredRid, so it is
        /// written under a different key from CreditCard's InsuredRID.
        /// </summary>
        string m_InsuredRid;

        string m_NameOnAccount;

        /// <summary>
        /// Routing and account numbers are plain strings, so leading zeros survive because nothing
        /// parses them as numbers.
        /// </summary>
        string m_RoutingNumber;

        string m_Description;

        /// <summary>
        /// This is written under the same key, DefaultCard, as on CreditCard. It reads false when
        /// it is unset or absent.
        /// </summary>
        bool m_DefaultCard;

        string m_PaymentMethod;

        string m_Automate;

        string m_PayFull;

        /// <summary>
        /// Stored as a string, and this class does no numeric parsing, so text like 25.00 passes
        /// through unchanged.
        /// </summary>
        string m_Amount;

        string m_PaymentType;

        /// <summary>
        /// Both ids are long and read 0 when the JSON does not supply them.
        /// </summary>
        long m_InsuredPaymentSettingRID;

        long m_SecuredReferenceID;

        /// <summary>
        /// The address lines, city, state and zip are separate strings with no validation.
        /// </summary>
        string m_Address1;

        string m_Address2;

        string m_Address3;

        string m_City;

        string m_State;

        /// <summary>
        /// The property over this field is named Zip, whereas CreditCard uses ZIP, so the two are
        /// written under different keys.
        /// </summary>
        string m_Zip;

        /// <summary>
        /// This is held as a free-form string like the other dates here, and no format is enforced.
        /// </summary>
        string m_ExpirationDate;

        /// <summary>
        /// The field and the property differ in case. The JSON key comes from the property name
        /// emailAddress, not from this field.
        /// </summary>
        string m_Emailaddress;

        string m_FirstName;
        
        string m_ModifiedBy;

        /// <summary>
        /// This is a string, not a DateTime, so any date text is kept as sent and is never parsed
        /// or compared here.
        /// </summary>
        string m_ModifiedDate;

        string m_CardFingerPrintID;

        string m_CardCustomerID;

        string m_AccountNumberFull;

        /// <summary>
        /// The getter and setter pass straight through to the backing field with no checks, as do
        /// all the properties below.
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return m_AccountNumber;
            }
            set
            {
                m_AccountNumber = value;
            }
        }

        public string BankName
        {
            get
            {
                return m_BankName;
            }
            set
            {
                m_BankName = value;
            }
        }

        public string InsuredRid
        {
            get
            {
                return m_InsuredRid;
            }
            set
            {
                m_InsuredRid = value;
            }
        }

        public string NameOnAccount
        {
            get
            {
                return m_NameOnAccount;
            }
            set
            {
                m_NameOnAccount = value;
            }
        }
        public string RoutingNumber
        {
            get
            {
                return m_RoutingNumber;
            }
            set
            {
                m_RoutingNumber = value;
            }
        }
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }
        public bool DefaultCard
        {
            get
            {
                return m_DefaultCard;
            }
            set
            {
                m_DefaultCard = value;
            }
        }
        public string PaymentMethod
        {
            get
            {
                return m_PaymentMethod;
            }
            set
            {
                m_PaymentMethod = value;
            }
        }
        public string Automate
        {
            get
            {
                return m_Automate;
            }
            set
            {
                m_Automate = value;
            }
        }
        public string PayFull
        {
            get
            {
                return m_PayFull;
            }
            set
            {
                m_PayFull = value;
            }
        }
        public string Amount
        {
            get
            {
                return m_Amount;
            }
            set
            {
                m_Amount = value;
            }
        }
        public string PaymentType
        {
            get
            {
                return m_PaymentType;
            }
            set
            {
                m_PaymentType = value;
            }
        }
        public long InsuredPaymentSettingRID
        {
            get
            {
                return m_InsuredPaymentSettingRID;
            }
            set
            {
                m_InsuredPaymentSettingRID = value;
            }
        }

        public long SecuredReferenceID
        {
            get
            {
                return m_SecuredReferenceID;
            }
            set
            {
                m_SecuredReferenceID = value;
            }
        }

        public string Address1
        {
            get
            {
                return m_Address1;
            }
            set
            {
                m_Address1 = value;
            }
        }

        public string Address2
        {
            get
            {
                return m_Address2;
            }
            set
            {
                m_Address2 = value;
            }
        }

        public string Address3
        {
            get
            {
                return m_Address3;
            }
            set
            {
                m_Address3 = value;
            }
        }

        public string City
        {
            get
            {
                return m_City;
            }
            set
            {
                m_City = value;
            }
        }

        public string State
        {
            get
            {
                return m_State;
            }
            set
            {
                m_State = value;
            }
        }

        public string Zip
        {
            get
            {
                return m_Zip;
            }
            set
            {
                m_Zip = value;
            }
        }

        public string ExpirationDate
        {
            get
            {
                return m_ExpirationDate;
            }
            set
            {
                m_ExpirationDate = value;
            }
        }

        public string emailAddress
        {
            get
            {
                return m_Emailaddress;
            }
            set
            {
                m_Emailaddress = value;
            }
        }
        public string FirstName
        {
            get
            {
                return m_FirstName;
            }
            set
            {
                m_FirstName = value;
            }
        }

        public string ModifiedBy
        {
            get
            {
                return m_ModifiedBy;
            }
            set
            {
                m_ModifiedBy = value;
            }
        }

        public string ModifiedDate
        {
            get
            {
                return m_ModifiedDate;
            }
            set
            {
                m_ModifiedDate = value;
            }
        }

        /// <summary>
        /// The fingerprint and customer ids are opaque strings that this class only stores.
        /// </summary>
        public string CardFingerPrintID
        {
            get
            {
                return m_CardFingerPrintID;
            }
            set
            {
                m_CardFingerPrintID = value;
            }
        }

        public string CardCustomerID
        {
            get
            {
                return m_CardCustomerID;
            }
            set
            {
                m_CardCustomerID = value;
            }
        }

        /// <summary>
        /// This is independent of AccountNumber, so setting one leaves the other untouched.
        /// </summary>
        public string AccountNumberFull
        {
            get
            {
                return m_AccountNumberFull;
            }
            set
            {
                m_AccountNumberFull = value;
            }
        }
    }
}
