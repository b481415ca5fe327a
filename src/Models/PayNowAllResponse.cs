/*
 * Bundles saved credit cards and e-checks with payment figures for one response. Every member is a
 * property over a private field, and Newtonsoft.Json maps each one by its property name.
 */
using System.Collections.Generic;

namespace IxteRel.Models
{
    public class PayNowAllResponse
    {
        /// <summary>
        /// Both lists start null and stay null if the JSON omits them, so callers must check them
        /// before iterating.
        /// </summary>
        List<CreditCard> m_creditCard = null;
        List<Echeck> m_echeck = null;

        /// <summary>
        /// The amounts and the due date are strings, unlike the decimal amounts in AccountSummary.
        /// Text such as 0.00 is kept exactly as received and is never parsed here.
        /// </summary>
        string m_PaymentAmount;
        string m_PayMinimum;
        string m_DueDate;
        string m_CurrentStatementBalance;

        public List<CreditCard> creditCard
        {
            get
            {
                return m_creditCard;
            }
            set
            {
                m_creditCard = value;
            }
        }

        public List<Echeck> echeck
        {
            get
            {
                return m_echeck;
            }
            set
            {
                m_echeck = value;
            }
        }

        public string PaymentAmount
        {
            get
            {
                return m_PaymentAmount;
            }
            set
            {
                m_PaymentAmount = value;
            }
        }

        public string PayMinimum
        {
            get
            {
                return m_PayMinimum;
            }
            set
            {
                m_PayMinimum = value;
            }
        }

        public string DueDate
        {
            get
            {
                return m_DueDate;
            }
            set
            {
                m_DueDate = value;
            }
        }

        public string CurrentStatementBalance
        {
            get
            {
                return m_CurrentStatementBalance;
            }
            set
            {
                m_CurrentStatementBalance = value;
            }
        }
    }
}
