/*
 * A menu screen that opens the member's information and contact screens. OnCreate loads the stored
 * member details from the "User_Info" preferences. It then wires the back icon to finish, and the
 * text and icon of each entry to one shared navigation method that passes the details on as a JSON
 * extra. When the terms are not yet accepted it starts TermsConditionActivity, and a canceled
 * answer closes the task.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Newtonsoft.Json;
using Android.Runtime;
using Android.Content.PM;

namespace IxteRel
{
    [Activity(Label = "My Information", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class MyInfoActivity : CustomBaseActivity
    {
        ImageView ivBack;
        TextView txtUserInfo;
        ImageView ivMyInfo;
        TextView txtContact;
        ImageView ivContact;
        Dictionary<string, string> memberDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Create your application here
            SetContentView(Resource.Layout.MyInfoView);

            var pref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // The details are parsed only to pass them on and to read InsuredRid; a missing
            // InsuredRid key throws when the terms check runs.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(pref.GetString("MemberDetails", ""));

            ivBack = FindViewById<ImageView>(Resource.Id.ivProfileBack);
            ivBack.Click += delegate
            {
                GoToMyProfile();
            };
            txtUserInfo = FindViewById<TextView>(Resource.Id.txtuserInfo);
            ivMyInfo = FindViewById<ImageView>(Resource.Id.ivInfo);
            // The text label and the icon of an entry share one method, so a tap on either opens
            // the same screen.
            txtUserInfo.Click += delegate
            {
                GoToMyInfo();
            };
            ivMyInfo.Click += delegate
            {
                GoToMyInfo();
            };

            txtContact = FindViewById<TextView>(Resource.Id.txtContact);
            ivContact = FindViewById<ImageView>(Resource.Id.ivContact);
            txtContact.Click += delegate
            {
                GoToContactInfo();
            };
            ivContact.Click += delegate
            {
                GoToContactInfo();
            };
            // If the terms are unaccepted, TermsConditionActivity starts with request code 0 and
            // InsuredRid as the "Insured" extra.
            if (!pref.GetBoolean("TermsConditionsAccepted", false))
            {
                var intent = new Intent(this, typeof(TermsConditionActivity));
                intent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(intent, 0);
            }
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any canceled result, whatever its request code, closes this activity and those below
            // it in the task.
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }
        private void GoToMyProfile()
        {
            Finish();
        }
        private void GoToContactInfo()
        {
            Intent intent = new Intent(this, typeof(MemberContactDetailsActivity));
            // The details travel as a JSON string under the "MemberDetails" extra.
            intent.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            this.StartActivity(intent);
        }
        private void GoToMyInfo()
        {
            Intent intent = new Intent(this, typeof(MemberInfromationActivity));
            // MemberInfromationActivity reloads the details from the preferences, not from this
            // extra.
            intent.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            this.StartActivity(intent);
        }
        /// <summary>
        /// Left empty, so the hardware back key does nothing; the back icon finishes the screen
        /// instead.
        /// </summary>
        public override void OnBackPressed()
        {
        }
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
        protected override void OnResume()
        {
            // When m_isAppWentToBg is set, PasscodeSignInActivity opens first, and the flag is
            // cleared.
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(intent);
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }
    }
}
