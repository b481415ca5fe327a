/*
 * First registration screen: it shows the name and address from the dictionary passed in as JSON
 * under "Registrationdetails", and makes the two name fields non-focusable so only the address can
 * be edited. Continue validates the address fields, merges the edits back into the same dictionary
 * while flagging whether any address part changed, and passes the JSON to
 * RegMemberCredentialActivity under "RegStepOneDetails" before finishing this screen. The state
 * field opens StateListDialog, and the chosen state comes back through onFinishEditDialog. Step
 * two sends the dictionary back here on cancel, so the dictionary and its isAddressModified flag
 * can pass through this screen more than once.
 */
using System;
using System.Collections.Generic;


using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxteRel.Helper;

namespace IxteRel
{
    [Activity(Label = "Profile Information", Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RegProfileInformationActivity : Activity, StateListDialog.StateListDialogListener
    {
        EditText etFirstName;
        EditText etLastName;
        EditText etStreetAddress1;
        EditText etStreetAddress2;
        EditText etCity;
        TextView etState;
        /// <summary>
        /// The state is a plain TextView filled by the picker dialog, not typed text.
        /// </summary>
        EditText etPostalCode;
        Button btnContinue;

        Dictionary<String, String> registrationStepOneDetails;
        /// <summary>
        /// Tracks whether any address field changed. It is rebuilt on each Continue in
        /// AssignValuesToDictionary and written to the dictionary as the string "True" or "False".
        /// </summary>
        bool IsAddressChanged;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            
            SetContentView(Resource.Layout.reg_profile_info_layout);

            var registrationData = Intent.GetStringExtra("Registrationdetails");

            // The extra must be a JSON object of string values. AssignValuesToControl indexes its
            // keys directly and throws KeyNotFoundException if one is absent.
            registrationStepOneDetails = JsonConvert.DeserializeObject<Dictionary<String, String>>(registrationData);

            etFirstName = FindViewById<EditText>(Resource.Id.firstName);
            // Non-focusable fields cannot receive input, so the names pass through unchanged while
            // the address stays editable.
            etFirstName.Focusable = false;
            etLastName = FindViewById<EditText>(Resource.Id.lastName);
            etLastName.Focusable = false;

            etStreetAddress1 = FindViewById<EditText>(Resource.Id.addressTextView);
            etStreetAddress2 = FindViewById<EditText>(Resource.Id.addressTextView2);
            etCity = FindViewById<EditText>(Resource.Id.cityTextView);
            etState = FindViewById<TextView>(Resource.Id.etStateSpinner);
            etPostalCode = FindViewById<EditText>(Resource.Id.zipTextView);
            btnContinue = FindViewById<Button>(Resource.Id.regcontinue);

            // The controls must be filled from the dictionary before any Continue, because
            // AssignValuesToDictionary detects changes by comparing the fields with these loaded
            // values.
            AssignValuesToControl(registrationStepOneDetails);

            btnContinue.Click += delegate
            {
                // Validation runs synchronously on the UI thread, so the dialog is closed again on
                // both branches within the same click.
                var progressDialog = ProgressDialog.Show(this, "Please wait...", "Processing..", true);

                if (IsFormValidated())
                {
                    AssignValuesToDictionary();
                    var registrationDetails = JsonConvert.SerializeObject(registrationStepOneDetails);

                    StopProgress(progressDialog);
                    Intent proceedView = new Intent(this, typeof(RegMemberCredentialActivity));
                    proceedView.PutExtra("RegStepOneDetails", registrationDetails);
                    this.StartActivity(proceedView);
                    // Finishing here means that step two's back and cancel start a new instance of
                    // this screen from the serialized dictionary rather than returning to this
                    // one.
                    Finish();
                }
                else
                {
                    StopProgress(progressDialog);
                }
            };

            etState.Click += delegate
            {
                FragmentTransaction transaction = FragmentManager.BeginTransaction();

                StateListDialog stateDialog = new StateListDialog();
                // The dialog is shown with no tag. The chosen state comes back through
                // onFinishEditDialog, the listener method this activity implements.
                stateDialog.Show(transaction, null);
            };


        }

       

        private bool IsFormValidated()
        {
            // These checks use IsNullOrEmpty on the raw text. Address 2 is optional and not
            // checked.
            if (String.IsNullOrEmpty(etStreetAddress1.Text))
            {
                ShowAlert("Warning!", "Address 1 can not be blank.");
                return false;
            }
            if (String.IsNullOrEmpty(etCity.Text))
            {
                ShowAlert("Warning!", "City can not be blank.");
                return false;
            }
            if (String.IsNullOrEmpty(etState.Text))
            {
                ShowAlert("Warning!", "State can not be blank.");
                return false;
            }
            if (String.IsNullOrEmpty(etPostalCode.Text))
            {
                ShowAlert("Warning!", "Zip can not be blank.");
                return false;
            }
            // The zip must be non-empty and then pass Validator.IsValidZip; the two failures show
            // different titles.
            if (!Validator.IsValidZip(etPostalCode.Text))
            {
                ShowAlert("Error", "Invalid Zip.");
                return false;
            }

            return true;
        }


        private void ShowAlert(String title, String alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("OK", (s, ev) =>
                {
                });

                alert.Show();
            }
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }

        }

        /// <summary>
        /// Requires all seven keys in the incoming dictionary; a null value simply leaves its field
        /// empty.
        /// </summary>
        private void AssignValuesToControl(Dictionary<String, String> registrationStepOneDetails)
        {
            etFirstName.Text = registrationStepOneDetails["FirstName"];
            etLastName.Text = registrationStepOneDetails["LastName"];
            etStreetAddress1.Text = registrationStepOneDetails["Addressline1"];
            etStreetAddress2.Text = registrationStepOneDetails["Addressline2"];
            etCity.Text = registrationStepOneDetails["City"];
            etState.Text = registrationStepOneDetails["State"];
            etPostalCode.Text = registrationStepOneDetails["Zip"];
        }

        /// <summary>
        /// Fields are compared with what was loaded, so the flag tells the server whether the user
        /// changed the address. After a trip back from step two the stored values are the earlier
        /// edits, so a change flagged then stays flagged.
        /// </summary>
        private void AssignValuesToDictionary()
        {
            // The flag starts from the stored value, and only the exact, case-sensitive string
            // "True" counts. A missing key or "False" starts it false.
            IsAddressChanged = registrationStepOneDetails.ContainsKey("isAddressModified") && registrationStepOneDetails["isAddressModified"] == "True";



            // A null stored value counts as empty, as its field shows it.
            if (!(registrationStepOneDetails["Addressline1"] ?? string.Empty).Equals(etStreetAddress1.Text))
            {
                IsAddressChanged = true;
                // For example, if the stored City is "A" and the field now reads "B", the flag
                // turns true and "B" replaces "A". A field left as loaded changes nothing.
                registrationStepOneDetails["Addressline1"] = etStreetAddress1.Text;
            }
            if (!(registrationStepOneDetails["Addressline2"] ?? string.Empty).Equals(etStreetAddress2.Text))
            {
                IsAddressChanged = true;
                registrationStepOneDetails["Addressline2"] = etStreetAddress2.Text;
            }
            if (!(registrationStepOneDetails["City"] ?? string.Empty).Equals(etCity.Text))
            {
                IsAddressChanged = true;
                registrationStepOneDetails["City"] = etCity.Text;
            }
            if (!(registrationStepOneDetails["State"] ?? string.Empty).Equals(etState.Text))
            {
                IsAddressChanged = true;
                registrationStepOneDetails["State"] = etState.Text;
            }
            if (!(registrationStepOneDetails["Zip"] ?? string.Empty).Equals(etPostalCode.Text))
            {
                IsAddressChanged = true;
                registrationStepOneDetails["Zip"] = etPostalCode.Text;
            }

            // The flag is always written, so step two and the server always receive an
            // isAddressModified key.
            if (IsAddressChanged){
                registrationStepOneDetails["isAddressModified"] = "True";
            }
            else
            {
                registrationStepOneDetails["isAddressModified"] = "False";
            }


                // Marks the request source; step two writes the same key again before submitting.
                registrationStepOneDetails["RegisteredFrom"] = "App";

        }

        static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Back asks first: Yes finishes this screen and abandons registration, No leaves
        /// everything as it is.
        /// </summary>
        public override void OnBackPressed()
        {
            AlertDialog alert = new AlertDialog.Builder(this).Create();
            alert.SetMessage("Do you want to exit?");

            alert.SetCanceledOnTouchOutside(false);

            // SetButton sets the positive button and SetButton2 the negative one.
            alert.SetButton("Yes", (s, ev) =>
            {

                Finish();
            });

            alert.SetButton2("No", (s, ev) =>
            {

            });

            alert.Show();
        } 

        public void onFinishEditDialog(string selectedState)
        {
            // Keeps only the first two characters of the chosen entry; an entry shorter than two
            // characters makes Substring throw ArgumentOutOfRangeException.
            etState.Text = selectedState.Substring(0, 2);
        }
    }
}
