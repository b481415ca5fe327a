/*
 * Menu screen that sends the user to the card list or the check list, each reachable from both its
 * label and its icon. The member details JSON saved in the "User_Info" preferences is parsed once
 * in OnCreate. It is serialized again into a "MemberDetails" extra for whichever list is opened.
 * If the terms have not been accepted, the terms screen is opened for a result, and a cancelled
 * result closes the task. Back is ignored, and OnResume puts the passcode lock on top when the
 * base class has flagged a return from the background.
 */
namespace IxteRel
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Net.Http;

    [Activity(Label = "Payment Information", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        Theme = "@android:style/Theme.Holo.Light.NoActionBar",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PaymentInfoActivity : CustomBaseActivity
    {
        ImageView ivBackPayment;
        TextView txtCardInfo;
        ImageView ivCardInfo;
        TextView txtCheckInfo;
        ImageView ivCheckInfo;
        Dictionary<string, string> memberDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Create your application here
            SetContentView(Resource.Layout.PaymentInfo);

            ISharedPreferences prefs = global::Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // Requires a stored "MemberDetails" entry that holds at least "InsuredRid", which the
            // terms check below reads by key; a missing key throws KeyNotFoundException.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));

            ivBackPayment = FindViewById<ImageView>(Resource.Id.ivBackPayment);
            ivBackPayment.Click += delegate
            {
                GoToMyProfile();
            };

            txtCardInfo = FindViewById<TextView>(Resource.Id.txtCardInfo);
            ivCardInfo = FindViewById<ImageView>(Resource.Id.ivCardInfo);
            txtCardInfo.Click += delegate
            {
                GoToMyCardInfo();
            };
            ivCardInfo.Click += delegate
            {
                GoToMyCardInfo();
            };
            txtCheckInfo = FindViewById<TextView>(Resource.Id.txtCheckInfo);
            ivCheckInfo = FindViewById<ImageView>(Resource.Id.ivCheckInfo);
            txtCheckInfo.Click += delegate
            {
                GoToCheckInfo();
            };
            ivCheckInfo.Click += delegate
            {
                GoToCheckInfo();
            };
            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent termsIntent = new Intent(this, typeof(TermsConditionActivity));
                termsIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
                // Request code 0 is never checked on return; OnActivityResult reacts only to the
                // result code.
                StartActivityForResult(termsIntent, 0);

            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // A screen that finishes without setting a result also reports Canceled. So leaving
            // the terms screen in any way that does not set OK finishes this screen and the ones
            // below it in the task, through FinishAffinity.
            if (resultCode == Result.Canceled)
            {
                this.FinishAffinity();
            }
        }

        private void GoToMyCardInfo()
        {
            Intent navCards = new Intent(this, typeof(CardListActivity));
            // The child screen receives the parsed dictionary again as JSON text, not a reference
            // to this object.
            navCards.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            StartActivity(navCards);
        }

        private void GoToCheckInfo()
        {
            Intent navChecks = new Intent(this, typeof(CheckListActivity));
            navChecks.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            StartActivity(navChecks);
        }

        private void GoToMyProfile()
        {
           
            // Only finishes, which returns to whichever screen lies beneath this one.
            Finish();
        }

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
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(intent);
                // Cleared after launching the lock, so the resume that follows unlocking does not
                // open a second lock screen.
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }
    }
}
