using System.Text.RegularExpressions;

namespace IxteRel.Helper
{
    /// <summary>
    /// Input checks for the forms. Each returns false for null or empty input.
    /// </summary>
    public static class Validator
    {
        /// <summary>
        /// At least 8 characters with an uppercase letter, a lowercase letter and a special
        /// character (anything that is not a letter, digit or space).
        /// </summary>
        public static bool IsValidPassword(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < 8)
            {
                return false;
            }
            bool hasUpper = false, hasLower = false, hasSpecial = false;
            foreach (char c in password)
            {
                if (char.IsUpper(c))
                {
                    hasUpper = true;
                }
                else if (char.IsLower(c))
                {
                    hasLower = true;
                }
                else if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c))
                {
                    hasSpecial = true;
                }
            }
            return hasUpper && hasLower && hasSpecial;
        }

        /// <summary>
        /// US ZIP code: 12345 or 12345-6789.
        /// </summary>
        public static bool IsValidZip(string zip)
        {
            if (string.IsNullOrWhiteSpace(zip))
            {
                return false;
            }
            return Regex.IsMatch(zip.Trim(), @"^\d{5}(-\d{4})?$");
        }

        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }
            return Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// US 10-digit number, optionally with a leading 1 and the usual separators, e.g.
        /// 555-555-0100, (555) 555-0100 or 5555550100.
        /// </summary>
        public static bool IsValidPhoneNumber(string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return false;
            }
            return Regex.IsMatch(phoneNumber.Trim(), @"^(\+?1[-. ]?)?(\(\d{3}\)|\d{3})[-. ]?\d{3}[-. ]?\d{4}$");
        }
    }
}
