using System;
using Android.OS;

namespace IxteRel.Helper
{
    /// <summary>
    /// Date picker for the support-library fragments (claim, payment and statement searches). The
    /// picked date goes to the listener given at construction, usually the calling fragment.
    /// </summary>
    public class DatePickerFragment : Android.Support.V4.App.DialogFragment
    {
        readonly Android.App.DatePickerDialog.IOnDateSetListener listener;
        readonly DateTime date;

        public DatePickerFragment(Android.App.DatePickerDialog.IOnDateSetListener listener, DateTime date)
        {
            this.listener = listener;
            this.date = date;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The picker's month is 0-based.
            return new Android.App.DatePickerDialog(Activity, listener, date.Year, date.Month - 1, date.Day);
        }
    }
}
