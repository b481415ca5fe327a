/*
 * Carries a member's saved credit cards and e-checks as two lists for JSON mapping. Both start
 * null and stay null when the JSON lacks them, so callers must check them before use.
 */
using System.Collections.Generic;

namespace IxteRel.Models
{
    public class CardInformation
    {
        List<CreditCard> m_creditCard = null;
        List<Echeck> m_echeck = null;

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
    }
}
