/*
 * Holds three compile-time constants, one string and two integers, in a static class.
 */
namespace IxteRel.Helper
{
    public static class EncryptorConstants
    {
        public const string GETRANDOMKEY = "<secret-key>";
        public const int GETRANDOMVECTORBYTE = 16;
        public const int GETRANDOMKEYBYTE = 31;
    }
}
