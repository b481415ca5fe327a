/*
 * Single-list dialog of state entries. A tap hands the whole "XX - Name" text to the host activity
 * through StateListDialogListener and then closes the dialog, whether or not the host implements
 * the listener.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace IxteRel.Helper
{
    /// <summary>
    /// Lists the US states and DC as "CA - California"; the picked entry is passed to the hosting
    /// activity, which keeps the two-letter code.
    /// </summary>
    public class StateListDialog : DialogFragment
    {
        /// <summary>
        /// The host receives the full entry, such as "TX - Texas", and takes the code from it
        /// itself.
        /// </summary>
        public interface StateListDialogListener
        {
            void onFinishEditDialog(string selectedState);
        }

        /// <summary>
        /// Fifty states plus DC, in alphabetical order by name; the position of a tapped row
        /// indexes straight into this list.
        /// </summary>
        static readonly List<string> States = new List<string>
        {
            "AL - Alabama", "AK - Alaska", "AZ - Arizona", "AR - Arkansas", "CA - California",
            "CO - Colorado", "CT - Connecticut", "DE - Delaware", "DC - District of Columbia", "FL - Florida",
            "GA - Georgia", "HI - Hawaii", "ID - Idaho", "IL - Illinois", "IN - Indiana",
            "IA - Iowa", "KS - Kansas", "KY - Kentucky", "LA - Louisiana", "ME - Maine",
            "MD - Maryland", "MA - Massachusetts", "MI - Michigan", "MN - Minnesota", "MS - Mississippi",
            "MO - Missouri", "MT - Montana", "NE - Nebraska", "NV - Nevada", "NH - New Hampshire",
            "NJ - New Jersey", "NM - New Mexico", "NY - New York", "NC - North Carolina", "ND - North Dakota",
            "OH - Ohio", "OK - Oklahoma", "OR - Oregon", "PA - Pennsylvania", "RI - Rhode Island",
            "SC - South Carolina", "SD - South Dakota", "TN - Tennessee", "TX - Texas", "UT - Utah",
            "VT - Vermont", "VA - Virginia", "WA - Washington", "WV - West Virginia", "WI - Wisconsin",
            "WY - Wyoming"
        };

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Dialog is null when the fragment is embedded rather than shown as a dialog, so the
            // title is set only in the dialog case.
            if (Dialog != null)
            {
                Dialog.SetTitle("Select State");
            }

            ListView lvStates = new ListView(Activity);
            // Gives the built list a resource id, so that it can be found by that id like a layout
            // view.
            lvStates.Id = Resource.Id.lvStates;
            lvStates.Adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleListItem1, States);
            lvStates.ItemClick += (sender, e) =>
            {
                // A host that does not implement the listener gets no selection, yet the dialog
                // still closes.
                StateListDialogListener listener = Activity as StateListDialogListener;
                if (listener != null)
                {
                    listener.onFinishEditDialog(States[e.Position]);
                }
                Dismiss();
            };
            return lvStates;
        }
    }
}
