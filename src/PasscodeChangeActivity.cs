/*
 * Lets the user replace the app PIN kept in the User_Info preferences. OnCreate wires the three
 * PIN fields, the change and cancel buttons and the same four-row drawer as the profile screen; a
 * change tap runs ValidateForm, then compares the entered current PIN with the stored one and, on
 * a match, saves the new PIN and marks a PIN as set. Cancel and the drawer leave by starting
 * another screen and finishing this one, while the back button does nothing. OnStart, OnStop and
 * OnResume keep the shared activity counter so a return from the background shows the PIN sign-in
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
using Android.Graphics;
using IxteRel.Helper;
using Newtonsoft.Json;

namespace IxteRel
{
	[Activity(Label = "Change App PIN", Theme = "@style/SimplicityTheme", 
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, 
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class PasscodeChangeActivity : ActionBarActivity
	{
		#region Properties
		private Android.Support.V7.Widget.Toolbar _mToolBar;
		private DrawerLayout _mDrawerLayout;
		private ListView _leftDrawer;
		private MyDrawerToggle _mDrawerToggle;
		private ArrayAdapter _mLeftAdapter;
		private List<string> _mLeftDrawerItems;
		/// <summary>
		/// Used for the log out clean-up; the change handler opens its own handle to the same file.
		/// </summary>
		private ISharedPreferences pref = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
		EditText etCurrentPasscode,etNewPasscode,etConfirmPasscode;
		Button btnChangePasscode,btnCancelPasscode;
		Dictionary<string, string> memberDetails;
		#endregion

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.PasscodeChangeLayout);
			etCurrentPasscode = FindViewById<EditText> (Resource.Id.etCurrentPasscode);
			etNewPasscode = FindViewById<EditText> (Resource.Id.etNewPasscode);
			etConfirmPasscode = FindViewById<EditText> (Resource.Id.etConfirmPasscode);

			btnChangePasscode= FindViewById<Button> (Resource.Id.btnChangePasscode);
			btnChangePasscode.Click += btnChangePasscode_Click;
			btnCancelPasscode= FindViewById<Button> (Resource.Id.btnCancelPasscode);
			btnCancelPasscode.Click += btnCancelPasscode_Click;

			_mToolBar = FindViewById<Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
			_mDrawerLayout = FindViewById<DrawerLayout> (Resource.Id.drawer);
			_leftDrawer = FindViewById<ListView> (Resource.Id.left_drawer);
			_mLeftDrawerItems = new List<string> ();

			// Order matters because ListItemClicked switches on the row position: 0 Home, 1 My
			// Profile, 2 this screen, 3 Log Out.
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

			_mDrawerToggle = new MyDrawerToggle (this, _mDrawerLayout,
				Resource.String.open_drawer, Resource.String.close_drawer);
			_mDrawerLayout.SetDrawerListener (_mDrawerToggle);
			SupportActionBar.SetHomeButtonEnabled (true);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.SetDisplayShowTitleEnabled (true);
			_mDrawerToggle.SyncState ();
		}
		/// <summary>
		/// Returns to the landing screen and finishes this one, leaving the stored PIN unchanged.
		/// </summary>
		private void btnCancelPasscode_Click (object sender, EventArgs e)
		{
			var homeIntent= new Intent (this, typeof(LandingActivity));
			StartActivity (homeIntent);
			this.Finish ();
		}
		/// <summary>
		/// Runs only when ValidateForm passes. The current PIN must equal the stored Passcode
		/// exactly and untrimmed, while the new PIN is saved trimmed: with 1234 stored, entering
		/// 1234 as current and 5678 twice saves 5678 and sets IsPasscodeSet to True. The screen
		/// stays open and shows the result alert either way.
		/// </summary>
		private void btnChangePasscode_Click (object sender, EventArgs e)
		{
			if (ValidateForm ()) {
				ISharedPreferences pref = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
				memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(pref.GetString("MemberDetails", string.Empty));
					if(pref.GetString("Passcode","")==etCurrentPasscode.Text)
					{
						ISharedPreferencesEditor editor = pref.Edit ();
						editor.PutString("IsPasscodeSet", "True");
						editor.PutString("Passcode", etNewPasscode.Text.Trim());
						editor.Apply ();
						ShowAlert ("Success!","PIN Updated");
					}
					else 
					{
						ShowAlert ("Alert!","Current PIN is not correct.");
					}
			}
		}
		/// <summary>
		/// Checks run in field order and stop at the first failure, so one alert shows at a time:
		/// each field must be non-empty and at least four characters, then new and confirm must be
		/// equal.
		/// </summary>
		private bool ValidateForm()
		{
			if (etCurrentPasscode.Text.Equals(string.Empty)) {
				ShowAlert ("Alert!","Please provide current PIN.");
				return false;
			}
			if (etCurrentPasscode.Text.Length < 4) {
				ShowAlert ("Alert!","Please provide four digit current PIN.");
				return false;
			}

			if (etNewPasscode.Text.Equals(string.Empty)) {
				ShowAlert ("Alert!","Please provide new PIN.");
				return false;
			}
			if (etNewPasscode.Text.Length < 4) {
				ShowAlert ("Alert!","Please provide four digit new PIN.");
				return false;
			}
			if (etConfirmPasscode.Text.Equals(string.Empty)) {
				ShowAlert ("Alert!","Please provide confirm PIN.");
				return false;
			}
			if (etConfirmPasscode.Text.Length < 4) {
				ShowAlert ("Alert!","Please provide four digit confirm PIN.");
				return false;
			}
			// Compared as plain strings before any trim, so 5678 and 5678 followed by a space do
			// not match.
			if (etNewPasscode.Text!= etConfirmPasscode.Text) {
				ShowAlert ("Alert!","PIN does not match.");
				return false;
			}

			return true;
		}
		/// <summary>
		/// Shows a one-button dialog that stays until OK is tapped; if building or showing it
		/// throws, it calls itself again with a fixed message.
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
		/// Position 2 is this screen, so it has no case and only closes the drawer; log out blanks
		/// the same stored values as the profile screen's drawer.
		/// </summary>
		private void ListItemClicked (int position){
			switch (position) {
			case 0:
				var homeIntent= new Intent (this, typeof(LandingActivity));
				StartActivity (homeIntent);
				this.Finish ();
				break;

			case 1:
				var myProfileIntent= new Intent (this, typeof(MyProfileActivity));
				StartActivity (myProfileIntent);
				this.Finish ();
				break;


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
		#region Navigation Drawer
		public override bool OnOptionsItemSelected (IMenuItem item){
			switch (item.ItemId) {
			case Android.Resource.Id.Home:
				_mDrawerLayout.CloseDrawer (_leftDrawer);
				_mDrawerToggle.OnOptionsItemSelected (item);
				return true;
			// Refresh is consumed with no action on this screen.
			case Resource.Id.action_refresh:
				{
					return true;
				}
			default:
				return base.OnOptionsItemSelected (item);

			}
		}
		public override bool OnCreateOptionsMenu (IMenu menu){
			MenuInflater.Inflate (Resource.Menu.action_items, menu);
			return base.OnCreateOptionsMenu (menu);
		}

		public override void OnConfigurationChanged (Android.Content.Res.Configuration newConfig){
			base.OnConfigurationChanged (newConfig);
			_mDrawerToggle.OnConfigurationChanged (newConfig);
		}
		#endregion
		/// <summary>
		/// Left empty, so the back button neither closes this screen nor asks; the user leaves with
		/// Cancel or the drawer.
		/// </summary>
		public override void OnBackPressed()
		{
		} 
		/// <summary>
		/// Decrements the counter shared with other screens; below 1 with the main screen not
		/// visible, the app is marked as gone to the background.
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
		/// Unlike the profile screen, resuming here refreshes no data and only checks for a return
		/// from the background, showing the PIN sign-in screen once.
		/// </summary>
		protected override void OnResume()
		{
			
			if (CustomBaseActivity.m_isAppWentToBg)
			{
				Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
				StartActivity(intent);
				CustomBaseActivity.m_isAppWentToBg = false;
			}

			base.OnResume();
		}
	}
}
