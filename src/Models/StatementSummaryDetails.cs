/*
 * Pairs a creation date string with a decimal payment amount.
 */
namespace IxteRel.Models
{
    public class StatementSummaryDetails
    {
        public string CreatedOn { get; set; }
        public decimal PaymentAmount { get; set; }
    }
}
