/*
 * Carries member and group identifiers plus two Is...Checked flags, which are stored as strings
 * rather than bools.
 */
namespace IxteRel.Models
{
    public class ForgotDetails
    {
        public string MemberID { get; set; }
        public string GroupNumber { get; set; }
        public string IsUserNameChecked { get; set; }
        public string IsPasswordChecked { get; set; }
    }
}
