// Stand-in for the Android host: Android.App dialogs (Dialog, AlertDialog, ProgressDialog, DatePickerDialog).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        readonly Context context;
        Activity owner;

        public Dialog(Context context) { this.context = context; }

        public string Title { get; private set; }
        public bool IsShowing { get; private set; }

        public void SetTitle(string title) => Title = title;
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// The argument is ignored here, so a touch outside never cancels the dialog; on Android
        /// this setting decides whether a touch outside the window cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        // Never throws: a dialog whose activity is gone is simply not shown.
        public void Show()
        {
            owner ??= Activity.OwnerOf(context);
            if (owner == null || owner.Destroyed) return;
            owner.Dialogs.Remove(this);
            owner.Dialogs.Add(this);
            IsShowing = true;
        }

        public void Hide() => IsShowing = false;

        public void Dismiss()
        {
            IsShowing = false;
            if (owner == null || !owner.Dialogs.Remove(this)) return;
            var dismissed = Dismissed;
            Dismissed = null;
            dismissed?.Invoke();
        }

        // Host side.
        internal bool Cancelable = true;
        internal View Content;
        internal Action Dismissed;
        internal virtual string Describe() => "dialog: " + AndroidHost.ScreenText.Quote(Title);
    }

    public class AlertDialog : Dialog
    {
        readonly SortedDictionary<int, (string label, EventHandler<DialogClickEventArgs> handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));

        protected AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        public IReadOnlyList<string> Buttons => buttons.Values.Select(b => b.label).ToList();

        public void SetMessage(string message) => Message = message;
        public void SetView(View view) => Content = view;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => buttons[-1] = (text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => buttons[-2] = (text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => buttons[-3] = (text, handler);

        // Pressing a button runs its handler, then the dialog goes away.
        internal bool Press(string label)
        {
            foreach (var kv in buttons)
                if (kv.Value.label == label)
                {
                    try { kv.Value.handler?.Invoke(this, new DialogClickEventArgs(kv.Key)); }
                    finally { Dismiss(); }
                    return true;
                }
            return false;
        }

        internal override string Describe() =>
            "dialog: " + AndroidHost.ScreenText.Quote(Title) + " " + AndroidHost.ScreenText.Quote(Message)
            + string.Concat(Buttons.Select(b => " [" + b + "]"));

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetView(View view) { dialog.SetView(view); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton2(text, handler); return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            /// <summary>
            /// Each call hands back the same dialog the builder has been filling in, whereas
            /// Android's AlertDialog.Builder.create() builds a new AlertDialog every time it is
            /// called.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        /// <summary>
        /// The indeterminate argument is ignored in this stub; Android's ProgressDialog.show passes
        /// it on to setIndeterminate.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context);
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetCancelable(false);
            dialog.Show();
            return dialog;
        }

        internal override string Describe() => "progress: " + AndroidHost.ScreenText.Quote(Message);
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> callBack;
        readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : this(context, year, monthOfYear, dayOfMonth) { this.callBack = callBack; }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth)
            : this(context, year, monthOfYear, dayOfMonth) { this.listener = listener; }

        DatePickerDialog(Context context, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            // The button labels are fixed English text here, while Android takes them from the
            // system's localized resources.
            SetButton("OK", (s, e) => Notify());
            SetButton2("Cancel", null);
        }

        internal readonly DatePicker DatePicker;

        // The date chosen on the device: the listener hears it (month 0-based), then the dialog closes.
        internal void Pick(DateTime date)
        {
            DatePicker.Date = date.Date;
            try { Notify(); }
            finally { Dismiss(); }
        }

        void Notify()
        {
            var d = DatePicker.Date;
            listener?.OnDateSet(DatePicker, d.Year, d.Month - 1, d.Day);
            callBack?.Invoke(this, new DateSetEventArgs(DatePicker, d.Year, d.Month - 1, d.Day));
        }

        internal override string Describe() =>
            "dialog: date picker " + DatePicker.Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture)
            + string.Concat(Buttons.Select(b => " [" + b + "]"));

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            }
            public DateTime Date { get; }
        }
    }
}
