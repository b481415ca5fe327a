/*
 * Carries one saved credit card payment method as a JSON data shape. Card and billing details are
 * public fields, and payment settings are properties over private fields. Newtonsoft.Json reads
 * and writes both public fields and public properties and uses each member name as written for its
 * key, so renaming any public member changes the JSON it maps to. The private m_ fields are
 * reached only through their properties.
 */
namespace IxteRel.Models
{
    public class CreditCard
    {
        public string Address1;

        public string Address2;

        public string Address3;

        /// <summary>
        /// The card number, CVC and expiration are kept as plain strings, and nothing here checks
        /// their length or format.
        /// </summary>
        public string CVC;

        public string City;

        public string ExpirationDate;

        public string Name;

        public string State;

        public string ZIP;

        /// <summary>
        /// The name is lower-case, so this value is written under the key cardNumber.
        /// </summary>
        public string cardNumber;

        /// <summary>
        /// This is an int here, whereas Echeck and PayNowDetails hold their InsuredRid or
        /// InsuredRID as a string.
        /// </summary>
        public int InsuredRID;

        string m_Description;

        /// <summary>
        /// Defaults to false when it is unset or absent from the JSON.
        /// </summary>
        bool m_DefaultCard;

        string m_PaymentMethod;

        string m_Automate;

        string m_PayFull;

        /// <summary>
        /// The amount is a string, not a number, and this class does no numeric parsing of it.
        /// </summary>
        string m_Amount;

        string m_PaymentType;

        /// <summary>
        /// Both ids are long and read 0 when the JSON does not supply them.
        /// </summary>
        long m_InsuredPaymentSettingRID;

        long m_SecuredReferenceID;

        string m_BankName;
        /// <summary>
        /// Bank fields sit beside the card fields on the same type, and nothing here requires
        /// either group to be filled.
        /// </summary>
        string m_RoutingNumber;
        string m_ModifiedDate;
        string m_CardFingerPrintID;
        string m_CardCustomerID;
        /// <summary>
        /// This is kept apart from cardNumber. The class keeps the two values independent and never
        /// derives one from the other.
        /// </summary>
        string m_AccountNumberFull;
        /// <summary>
        /// This is held as a string rather than a bool, so its JSON value is carried as text.
        /// </summary>
        string m_IsHSA;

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

        public string IsHSA
        {
            get
            {
                return m_IsHSA;
            }
            set
            {
                m_IsHSA = value;
            }
        }
    }
    
}
