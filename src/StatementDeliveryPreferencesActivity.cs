/*
 * Menu for statement delivery settings with two entries, paperless settings and new-charges
 * settings, each reachable from its label or its icon. Both entries start the target screen with
 * the stored member details serialized into a "MemberDetails" extra. As on the other settings
 * screens, unaccepted terms open the terms screen, and cancelling it closes the task. Returning
 * from the background opens the PIN sign-in screen.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Content;
using IxteRel.Helper;
using System.Net.Http;
using System.Text;
using IxteRel.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxteRel
{
    [Activity(Label = "StatementDeliveryPreferencesActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class StatementDeliveryPreferencesActivity : CustomBaseActivity
    {
        ImageView backButton;

        TextView txtPaperLessSettings;
        ImageView ivtxtPaperLessSettings;

        TextView txtNewCharges;
        ImageView ivtxtNewCharges;

        /// <summary>
        /// Parsed once in OnCreate, so later changes saved by the paperless screen are not reread
        /// here.
        /// </summary>
        Dictionary<string, string> memberDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.StatementDeliveryPreferences);

            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // Must contain "InsuredRid" when the terms check below runs, or that lookup throws.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));

            backButton = FindViewById<ImageView>(Resource.Id.backButton);
            backButton.Click += delegate (object sender, EventArgs e)
            {
                GoToMyProfile();
            };


            txtPaperLessSettings = FindViewById<TextView>(Resource.Id.txtPaperLessSettings);
            ivtxtPaperLessSettings = FindViewById<ImageView>(Resource.Id.ivtxtPaperLessSettings);

            // Label and icon share one handler, so either tap opens the paperless screen.
            txtPaperLessSettings.Click += delegate (object sender, EventArgs e)
            {
                GoToPaperlessSettingsPage();
            };

            ivtxtPaperLessSettings.Click += delegate (object sender, EventArgs e)
            {
                GoToPaperlessSettingsPage();
            };

            txtNewCharges = FindViewById<TextView>(Resource.Id.txtNewCharges);
            ivtxtNewCharges = FindViewById<ImageView>(Resource.Id.ivtxtNewCharges);

            txtNewCharges.Click += delegate (object sender, EventArgs e)
            {
                GoToNewChargesSettingsPage();
            };

            ivtxtNewCharges.Click += delegate (object sender, EventArgs e)
            {
                GoToNewChargesSettingsPage();
            };

            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent termsCondition = new Intent(this, typeof(TermsConditionActivity));
                // The insured ID goes to the terms screen under the "Insured" extra.
                termsCondition.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsCondition, 0);
            }
        }

        /// <summary>
        /// Canceled closes this activity and those beneath it in the task; other results keep it
        /// open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }
        /// <summary>
        /// Finishing returns to the screen that started this one.
        /// </summary>
        void GoToMyProfile()
        {
            Finish();
        }
        void GoToPaperlessSettingsPage()
        {
            var paperlessSettingsPage = new Intent(this, typeof(SDPaperlessSettingsActivity));
            // The paperless screen shown here reads member details from preferences, so this extra
            // does not change what it displays.
            paperlessSettingsPage.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            this.StartActivity(paperlessSettingsPage);

            Console.WriteLine("GoToPaperlessSettingsPage Row Selected");
        }
        void GoToNewChargesSettingsPage()
        {
            var newChargesPage = new Intent(this, typeof(SDNewChargesActivity));
            newChargesPage.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            this.StartActivity(newChargesPage);
            Console.WriteLine("GoToNewChargesSettingsPage");
        }
        /// <summary>
        /// The hardware back key does nothing; the back image is the way out.
        /// </summary>
        public override void OnBackPressed()
        {
        }
        /// <summary>
        /// Paired with OnStart: the base-class counter goes up when this screen starts and down
        /// when it stops.
        /// </summary>
        protected override void OnStop()
        {
            s_activitycounter--;
            base.OnStop();
        }

        protected override void OnStart()
        {
            s_activitycounter++;
            base.OnStart();
        }
        /// <summary>
        /// After a return from the background, the PIN sign-in screen opens over this one and the
        /// flag is cleared.
        /// </summary>
        protected override void OnResume()
        {
            if (m_isAppWentToBg)
            {
                var passcodeSignInPage = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(passcodeSignInPage);
                m_isAppWentToBg = false;
            }
            base.OnResume();

        }
    }
}
