/*
 * Shows the member's profile menu, opens the matching detail screen for each tapped label, and
 * keeps the stored member details in step with the server. OnCreate reads the member details saved
 * as JSON in the User_Info preferences, builds the navigation drawer and wires the label clicks,
 * then opens the terms screen if the terms flag is unset; cancelling there closes the task. Each
 * OnResume checks the network and, when connected, calls updateData, which signs in again with the
 * stored credentials and may rewrite the stored details. OnStart and OnStop share a static
 * activity counter with other screens, so a return from the background shows the PIN sign-in
 * screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using IxteRel.Helper;
using Newtonsoft.Json;
using System.Net.Http;
using IxteRel.Models;

namespace IxteRel
{
	[Activity (Label = "My Profile", Theme = "@style/SimplicityTheme",
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
	   	ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation|Android.Content.PM.ConfigChanges.ScreenSize|Android.Content.PM.ConfigChanges.Keyboard|Android.Content.PM.ConfigChanges.KeyboardHidden)]			
	public class MyProfileActivity : ActionBarActivity
	{
		/// <summary>
		/// Used by every method here; the same User_Info file holds the JSON member details, the
		/// login values blanked on log out and the network flag.
		/// </summary>
		private ISharedPreferences pref = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
		private Android.Support.V7.Widget.Toolbar _mToolBar;
		private DrawerLayout _mDrawerLayout;
		private ListView _leftDrawer;
		private MyDrawerToggle _mDrawerToggle;
		private ArrayAdapter _mLeftAdapter;
		private List<string> _mLeftDrawerItems;

		private TextView txtStatementDF,txtUserInfo,txtSavedPayment,txtAutoPayment,tvPaymentPlanEnrollment;
		private ImageView ivStatementDF,ivUserInfo;
		/// <summary>
		/// Member details keyed by field name; loaded in OnCreate, reloaded by updateData and
		/// passed on as JSON to the statement and payment screens.
		/// </summary>
		Dictionary<string, string> memberDetails;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.MyProfileLayout);
			// The details are kept as one flat JSON object of string pairs; keys read later
			// include InsuredRid, userName and Password.
			memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(pref.GetString("MemberDetails", ""));
			_mToolBar = FindViewById<Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
			_mDrawerLayout = FindViewById<DrawerLayout> (Resource.Id.drawer);
			_leftDrawer = FindViewById<ListView> (Resource.Id.left_drawer);
			_mLeftDrawerItems = new List<string> ();

			// Order matters because ListItemClicked switches on the row position: 0 is Home, 1 My
			// Profile, 2 Change App PIN and 3 Log Out.
			_mLeftDrawerItems.Add ("Home");
			_mLeftDrawerItems.Add ("My Profile");
			_mLeftDrawerItems.Add ("Change App PIN");
			_mLeftDrawerItems.Add ("Log Out");

			_mLeftAdapter = new ArrayAdapter<string> (this, Android.Resource.Layout.SimpleListItem1, _mLeftDrawerItems);
			_leftDrawer.Adapter = _mLeftAdapter;

			_leftDrawer.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs args) {
				ListItemClicked (args.Position);
			};


			SetSupportActionBar (_mToolBar);

			// The toggle ties the toolbar's home button to the drawer; SyncState runs after the
			// action bar settings so the icon matches the drawer's current open or closed state.
			_mDrawerToggle = new MyDrawerToggle (this, _mDrawerLayout,
				                 Resource.String.open_drawer, Resource.String.close_drawer);
			_mDrawerLayout.SetDrawerListener (_mDrawerToggle);
			SupportActionBar.SetHomeButtonEnabled (true);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.SetDisplayShowTitleEnabled (true);
			_mDrawerToggle.SyncState ();

			//TextViews layout
			txtUserInfo = FindViewById<TextView> (Resource.Id.txtUserInfo);
			ivUserInfo = FindViewById<ImageView> (Resource.Id.ivUserInfo);
			txtStatementDF= FindViewById<TextView> (Resource.Id.txtStatementPreference);
			ivStatementDF= FindViewById<ImageView> (Resource.Id.ivStatementPreference);
			txtSavedPayment = FindViewById<TextView> (Resource.Id.txtSavedPayment);
			txtAutoPayment=FindViewById<TextView> (Resource.Id.txtAutoPayment);
			tvPaymentPlanEnrollment=FindViewById<TextView> (Resource.Id.tvPaymentPlanEnrollment);

			//TextView clicks
			txtUserInfo.Click += delegate {
				MoveToMyInfo(txtUserInfo.Text);
			};
			ivUserInfo.Click += delegate {
				MoveToMyInfo(txtUserInfo.Text);
			};


			txtStatementDF.Click += delegate {
				MoveToMyInfo(txtStatementDF.Text);
			};
			ivStatementDF.Click += delegate {
				MoveToMyInfo(txtStatementDF.Text);
			};
			txtSavedPayment.Click+= delegate {
				MoveToMyInfo(txtSavedPayment.Text);
			};

			txtAutoPayment.Click+= delegate {
				MoveToMyInfo(txtAutoPayment.Text);
			};

			tvPaymentPlanEnrollment.Click+= delegate {
				MoveToMyInfo(tvPaymentPlanEnrollment.Text);
			};

			// Until the terms flag is stored as true, the terms screen is started for a result
			// with request code 0 and the insured id; OnActivityResult handles its outcome.
			if (!pref.GetBoolean("TermsConditionsAccepted", false))
			{
				var tAndCIntent = new Intent(this, typeof(TermsConditionActivity));
				tAndCIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
				StartActivityForResult(tAndCIntent, 0);
			}           
			
		}

		/// <summary>
		/// Only the result code is checked, so any cancelled child result, such as leaving the
		/// terms screen without accepting, finishes this activity and those below it in the task.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (resultCode == Result.Canceled)
			{
				FinishAffinity();
			}
		}

		/// <summary>
		/// Matches the clicked label text exactly; the two detail screens that need member data get
		/// it as a JSON extra. Text that matches none of the four titles, whatever its wording,
		/// opens the automatic payment setup with an empty RetainDictionary extra.
		/// </summary>
		private void MoveToMyInfo(string title)
		{
			if(title=="User Information")
			{
				var activity = new Intent (this, typeof(MyInfoActivity));
				StartActivity (activity);
					
			}
			else if(title=="Statement Delivery Preferences")
			{
				var activity = new Intent (this, typeof(StatementDeliveryPreferencesActivity));
				activity.PutExtra ("MemberDetails", Newtonsoft.Json.JsonConvert.SerializeObject(memberDetails));
				StartActivity (activity);
			}
			else if(title=="Saved Payment Information")
			{
				var activity = new Intent (this, typeof(PaymentInfoActivity));
				activity.PutExtra ("MemberDetails", Newtonsoft.Json.JsonConvert.SerializeObject(memberDetails));
				StartActivity (activity);
			}
			else if(title=="Payment Plan Enrollment")
			{
				var activity = new Intent (this, typeof(PaymentPlanEnrollmentActivity));
				StartActivity (activity);
			}
			else
			{
				var activity = new Intent (this, typeof(AutomaticPaymentSetUpActivity));
				activity.PutExtra("RetainDictionary","");
				StartActivity (activity);
			}
		}

		/// <summary>
		/// Position 1 is this screen, so it has no case and only closes the drawer; the other cases
		/// start their target and finish this activity so it is not left on the back stack.
		/// </summary>
		private void ListItemClicked (int position){
			switch (position) {
			case 0:
				var homeIntent= new Intent (this, typeof(LandingActivity));
				StartActivity (homeIntent);
				this.Finish ();
				break;

			case 2:
				var changePinIntent= new Intent (this, typeof(PasscodeChangeActivity));
				StartActivity (changePinIntent);
				this.Finish ();
				break;

			// Log out returns to HomeActivity and blanks the stored member details and
			// credentials; Finish only marks the activity to close, so the edits after it still
			// run, and Apply writes them in the background.
			case 3:
				var intent = new Intent (this, typeof(HomeActivity));
				StartActivity (intent);
				this.Finish ();
				ISharedPreferencesEditor editor = pref.Edit();
				editor.PutString("IsAppInBackground", "False");
				editor.PutString("MemberDetails", string.Empty);
				editor.PutString("Username",string.Empty);
				editor.PutString("Password",string.Empty);
				editor.PutString("IsLogout","True");
				editor.Apply();
				break;			
			}
			_mDrawerLayout.CloseDrawers ();
		}
		/// <summary>
		/// Hides and then dismisses the dialog; each branch of updateData calls it once after the
		/// request ends.
		/// </summary>
		private static void StopProgress(ProgressDialog progressDialog)
		{
			progressDialog.Hide();
			progressDialog.Dismiss();
		}
		#region Navigation Drawer
		public override bool OnOptionsItemSelected (IMenuItem item){
			switch (item.ItemId) {
			case Android.Resource.Id.Home:
				_mDrawerLayout.CloseDrawer (_leftDrawer);
				_mDrawerToggle.OnOptionsItemSelected (item);
				return true;
			// Refresh repeats the OnResume network check: when connected it calls updateData,
			// otherwise it shows the network alert, and either way it records YES or NO under
			// isAppConnectedToNetwork.
			case Resource.Id.action_refresh:
				{
					var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
					NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
					string isNetAvailable = "NO";
					if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
					{
						isNetAvailable = "YES";
						updateData();

					}
					else
					{
						isNetAvailable = "NO";
						ShowAlert("", "Network Error. Please try again in a few moments.");
					}
					ISharedPreferencesEditor editor = pref.Edit();
					editor.PutString("isAppConnectedToNetwork", isNetAvailable);
					editor.Apply();
					return true;
				}
			default:
				return base.OnOptionsItemSelected (item);

			}
		}
		/// <summary>
		/// Declared async void so lifecycle and menu handlers can start it without waiting; it
		/// returns at the first await, and the rest resumes on the UI context, so the dialog and
		/// preference calls after it stay on the UI thread.
		/// </summary>
		private async void updateData()
		{
			ProgressDialog progress = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
			// Other screens change the stored details (a new password), so sign in with what is stored now.
			memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(pref.GetString("MemberDetails", "")) ?? memberDetails;
			AESEcryptor objEnc = new AESEcryptor();
			// A fresh 16-character IV and a key from the hash helper are made on each call, and
			// the stored password is encrypted with them before it is sent.
			string strPwdIV = AESEcryptor.GenerateRandomIV(16);
			string strPwdKey = AESEcryptor.getHashSha256("<secret-key>", 31);

			LoginDetails loginDetails = new LoginDetails
			{
				UserName =memberDetails["userName"],
				UserPassword = objEnc.encrypt(memberDetails["Password"],strPwdKey, strPwdIV)
			};

			HttpResponseMessage responseMessage = await ServicePostDetails.ServiceSecurePostAPIData(loginDetails,"https://api.example/simplicityapi/api/MemberDefault/MemberLoginDetails");

			// Only a 200 reply can refresh the stored details, and only when the returned userName
			// equals the one signed in with, so details for another member are never stored. A 401
			// clears the login and returns to HomeActivity; any other status just closes the
			// dialog.
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
			{
				// The body is parsed as a flat JSON object of string pairs, the same shape as the
				// stored details.
				Dictionary<string, string> objMemberDetails=JsonConvert.DeserializeObject<Dictionary<string, string>>(responseMessage.Content.ReadAsStringAsync().Result);

				if(objMemberDetails!=null)
				{
					if(objMemberDetails["userName"]==memberDetails["userName"])
					{
						ISharedPreferencesEditor editor = pref.Edit();
						editor.PutString("MemberDetails", Newtonsoft.Json.JsonConvert.SerializeObject(objMemberDetails));
						editor.Apply();
					}
				}
				StopProgress(progress);			


			}
			else if(responseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized){
				StopProgress(progress);
				NavigateToLoginScreen();
			}
			else
			{
				StopProgress(progress);
			}
		}
	
		public override bool OnCreateOptionsMenu (IMenu menu){
			MenuInflater.Inflate (Resource.Menu.action_items, menu);
			return base.OnCreateOptionsMenu (menu);
		}

		/// <summary>
		/// Orientation and screen size changes are declared in the Activity attribute, so the
		/// activity is not recreated and the toggle must be told to update its icon.
		/// </summary>
		public override void OnConfigurationChanged (Android.Content.Res.Configuration newConfig){
			base.OnConfigurationChanged (newConfig);
			_mDrawerToggle.OnConfigurationChanged (newConfig);
		}
		#endregion
		/// <summary>
		/// Asks before leaving; Yes finishes only this activity, No just closes the dialog, and
		/// touches outside it are ignored.
		/// </summary>
		public override void OnBackPressed()
		{
			Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
			alert.SetMessage("Do you want to exit?");
			alert.SetCanceledOnTouchOutside(false);
			alert.SetButton("Yes", (s, ev) =>
				{
					this.Finish();
				});
			alert.SetButton2("No", (s, ev) =>
				{
				});
			alert.Show();
		} 
		/// <summary>
		/// Shows a one-button dialog that stays until OK is tapped; if building or showing it
		/// throws, it calls itself again with a fixed network message.
		/// </summary>
		private void ShowAlert(string title,string alertMsg) {
			try
			{
				Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
				alert.SetTitle(title);
				alert.SetMessage(alertMsg);
				alert.SetCanceledOnTouchOutside(false);
				alert.SetButton("OK", (s, ev) =>
					{
						return;
					});
				alert.Show();
			}
			catch (Exception )
			{
				ShowAlert("Error!", "Network Error, Please try again in a few moments.");
			}
		}
		/// <summary>
		/// Each screen decrements the shared counter when stopped; when it drops below 1 and the
		/// main screen is not visible, the app is marked as gone to the background. Android starts
		/// the next screen before stopping the previous one, so moving between screens keeps the
		/// count at one or more.
		/// </summary>
		protected override void OnStop()
		{
			CustomBaseActivity.s_activitycounter--;
			if (!CustomBaseActivity.s_mainactivityvisible && CustomBaseActivity.s_activitycounter < 1)
			{
				CustomBaseActivity.m_isAppWentToBg = true;
			}
			base.OnStop();
		}
		protected override void OnStart()
		{
			CustomBaseActivity.s_activitycounter++;
			base.OnStart();
		}
		/// <summary>
		/// Runs on every return to this screen, so the member details are refreshed each time it
		/// becomes visible, not only at creation.
		/// </summary>
		protected override void OnResume()
		{            
			ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
			NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
			string isNetAvailable = "NO";

			if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
			{
				isNetAvailable = "YES";
				updateData();

			}
			else {
				isNetAvailable = "NO";
				ShowAlert("", "Network Error. Please try again in a few moments.");
			}
			ISharedPreferencesEditor editor = pref.Edit();
			editor.PutString("isAppConnectedToNetwork", isNetAvailable);
			editor.Apply();


			// A background return pushes the PIN sign-in screen above this one and clears the flag
			// so it appears once per return.
			if (CustomBaseActivity.m_isAppWentToBg)
			{
				Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
				StartActivity(intent);
				CustomBaseActivity.m_isAppWentToBg = false;
			}


			base.OnResume();
		}
		/// <summary>
		/// Same clean-up as the drawer's log out plus a blank auth token; updateData calls it when
		/// the server rejects the stored credentials.
		/// </summary>
		public void NavigateToLoginScreen()
		{
			ISharedPreferences sharedPreferences = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
			var intent = new Intent (this, typeof(HomeActivity));
			StartActivity (intent);
			this.Finish ();
			ISharedPreferencesEditor editor = sharedPreferences.Edit();
			editor.PutString("IsAppInBackground", "False");
			editor.PutString("MemberDetails", string.Empty);
			editor.PutString("Username",string.Empty);
			editor.PutString("Password",string.Empty);
			editor.PutString("IsLogout","True");
			editor.PutString("AuthToken", string.Empty);
			editor.Apply();
		}
	}
}
