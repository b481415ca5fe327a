/*
 * Pairs a user name with a password string, and nothing here validates either.
 */
namespace IxteRel.Models
{
    public class LoginDetails
    {
        public string UserName{ get; set; }
        public string UserPassword { get; set; }
    }
}
