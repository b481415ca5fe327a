using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace IxteRel.Helper
{
    /// <summary>
    /// Date picker hosted by an Android.App activity (the date of birth on the sign-in screen).
    /// The picked date goes to the listener given at construction.
    /// </summary>
    public class DatePickerDialog : DialogFragment
    {
        readonly Context context;
        readonly DateTime date;
        readonly Android.App.DatePickerDialog.IOnDateSetListener listener;

        public DatePickerDialog(Context context, DateTime date, Android.App.DatePickerDialog.IOnDateSetListener listener)
        {
            this.context = context;
            this.date = date;
            this.listener = listener;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The picker's month is 0-based.
            return new Android.App.DatePickerDialog(context, listener, date.Year, date.Month - 1, date.Day);
        }
    }
}
