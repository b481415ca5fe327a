/*
 * Keeps shared alert titles and the network error message as string constants, so dialogs can
 * reuse one wording.
 */
using Android.App;
using Android.Content;

namespace IxteRel.Helper
{
    public static class MessageConstants
    {
        public const string ALERTTITLE = "Alert!";
        public const string WARNINGTITLE = "Warning!";
        public const string ERRORTITLE = "Error!";
        public const string SUCCESSTITLE = "Success!";
        public const string FAILEDTITLE = "Failed!";
        public const string EXCEPTIONMSG = "Network Error, Please try again in a few moments.";
    }
}
