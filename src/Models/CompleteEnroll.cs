namespace IxteRel.Models
{
    /// <summary>
    /// Request body of MemberDefault/SelectOptionEnrollment; the property names become the JSON
    /// keys.
    /// </summary>
    public class CompleteEnroll
    {
        public bool CPUpgradeDeclined { get; set; }
        public bool ForEnrollment { get; set; }
        public bool IsTCAccepted { get; set; }
        public string EnrolledBy { get; set; }
        public string EnrollmentStartDate { get; set; }
        public int InsuredRID { get; set; }
        public string IPAddress { get; set; }
        public string TermsAndConditions { get; set; }
    }
}
