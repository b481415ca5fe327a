/*
 * Runs the signed-in home screen: a toolbar with a left navigation drawer, a tabbed pager of pages
 * from LandingAdapter, and a Pay Now button. Member details and app flags are read from and
 * written to the shared "User_Info" preferences that the other screens also use. On creation, if
 * the terms have not been accepted, it opens the terms screen for a result, and a cancelled result
 * closes the app's task. OnStart and OnStop keep a shared count of started screens to detect when
 * the app went to the background. OnResume then routes either to passcode setup or to passcode
 * sign-in.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Newtonsoft.Json;
using IxteRel.Helper;
using IxteRel.Adapter;
using Android.Graphics;
using Android.Net;
using static Android.Support.V4.View.ViewPager;
using Android.Support.V4.View;
using System.Net.Http;
using com.refractored;

namespace IxteRel
{
    /// <summary>
    /// ConfigurationChanges makes rotation and screen-size changes call OnConfigurationChanged
    /// instead of recreating the activity, so the drawer toggle and pager are not rebuilt.
    /// </summary>
    [Activity(Label = "Home", Theme = "@style/SimplicityTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LandingActivity : ActionBarActivity
    {
        private Android.Support.V7.Widget.Toolbar _mToolBar;
        private Android.Support.V4.Widget.DrawerLayout _mDrawerLayout;
        private ListView _leftDrawer;
        MyDrawerToggle _mDrawerToggle;
        private ArrayAdapter _mLeftAdapter;
        private List<string> _mLeftDrawerItems;
        /// <summary>
        /// The initializer runs at construction, before OnCreate, so it uses the application
        /// context rather than this activity.
        /// </summary>
        private ISharedPreferences prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
        Dictionary<string, string> memberDetails;
        Button btnPaynow;
        ViewPager pager;
        PagerSlidingTabStrip tabs;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.tabs);
            
            // Expects a prior login to have stored MemberDetails as a JSON object of string pairs,
            // since the terms check below looks up its InsuredRid key. An empty stored value
            // deserializes to null.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));
            _mToolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.landingtoolbar);
            _mDrawerLayout = FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.drawerLayout);
            btnPaynow = FindViewById<Button>(Resource.Id.btnPay);
            _leftDrawer = FindViewById<ListView>(Resource.Id.leftDrawer);
            // The click position is passed straight to ListItemClicked, so the switch cases there
            // depend on the order of the items added below.
            _leftDrawer.ItemClick += (object sender, AdapterView.ItemClickEventArgs args) =>
            {
                ListItemClicked(args.Position);
            };
            // prepare the item list for the left side drawer
            _mLeftDrawerItems = new List<string>();
            // Positions 0 to 3 are Home, My Profile, Change App PIN and Log Out, matching cases 0
            // to 3 in ListItemClicked.
            _mLeftDrawerItems.Add("Home");

            _mLeftDrawerItems.Add("My Profile");
            _mLeftDrawerItems.Add("Change App PIN");
            _mLeftDrawerItems.Add("Log Out");

            //Bind the data to the list
            _mLeftAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, _mLeftDrawerItems);
            _leftDrawer.Adapter = _mLeftAdapter;
            SetSupportActionBar(_mToolBar);
            // The toggle is created after SetSupportActionBar so it attaches to the toolbar now
            // acting as the action bar.
            _mDrawerToggle = new MyDrawerToggle(this, _mDrawerLayout, Resource.String.openDrawer, Resource.String.closeDrawer);
            _mDrawerLayout.SetDrawerListener(_mDrawerToggle);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            // SyncState runs last so the toolbar's drawer indicator matches the drawer's current
            // open or closed state.
            _mDrawerToggle.SyncState();
            pager = FindViewById<ViewPager>(Resource.Id.post_writing_ViewPager);
            // Keeps up to four pages on each side of the current one alive, so switching tabs does
            // not recreate their fragments.
            pager.OffscreenPageLimit = 4;
            pager.Adapter = new LandingAdapter(SupportFragmentManager);
            tabs = FindViewById<PagerSlidingTabStrip>(Resource.Id.tabs);
            // The strip is bound after the pager has its adapter because it builds its tabs from
            // that adapter's pages.
            tabs.SetViewPager(pager);
          
            btnPaynow.Text = "Pay Now";
            btnPaynow.Click += (sender, e) =>
            {
                Dictionary<string, string> parametersState = new Dictionary<string, string>();
                parametersState.Add("didComeFromConfirmationPage", "NO");
                Intent intent = new Intent(this, typeof(PayNowActivity));
                // The flag travels as a JSON-serialized dictionary in a string extra, under the
                // same key as its single entry.
                intent.PutExtra("didComeFromConfirmationPage", JsonConvert.SerializeObject(parametersState));
                StartActivity(intent);
                btnPaynow.Text = "Pay Now";
            };

            // The result comes back to OnActivityResult with request code 0.
            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent termsconditions = new Intent(this, typeof(TermsConditionActivity));
                termsconditions.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsconditions, 0);
            }
        }

        /// <summary>
        /// Only Canceled is acted on, and requestCode is not checked. Backing out of the terms
        /// screen therefore finishes this activity and every activity below it in the task, and any
        /// other result leaves the screen open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }
            

        /// <summary>
        /// Case 0 does nothing because the user is already on Home. Cases 1 and 2 finish this
        /// screen after starting the next one, so pressing back there will not return here.
        /// </summary>
        private void ListItemClicked(int position)
        {
            switch (position)
            {
                case 0:
                   

                    break;

                case 1:

                    Intent myIntent = new Intent(this, typeof(MyProfileActivity));
                    StartActivity(myIntent);
                    this.Finish();

                    break;

                case 2:

                    Intent changePasscode = new Intent(this, typeof(PasscodeChangeActivity));
                    StartActivity(changePasscode);
                    this.Finish();
                    break;

                case 3:

                    CallLogOut();
                    break;
            }

            // Runs for every position, including after Finish has been requested.
            _mDrawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Navigation is requested before the preferences are cleared. Apply writes them
        /// asynchronously. Resetting TermsConditionsAccepted makes the next login show the terms
        /// again.
        /// </summary>
        private void CallLogOut()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
            this.Finish();
           
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("IsAppInBackground", "False");
            editor.PutString("MemberDetails", string.Empty);
            editor.PutString("Username", string.Empty);
            editor.PutString("Password", string.Empty);
            editor.PutString("IsLogout", "True");
            editor.PutBoolean("TermsConditionsAccepted", false);
            editor.Apply();
        }
       
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            int id = item.ItemId;
            // The toolbar's home button closes the drawer first and then hands the tap to the
            // drawer toggle.
            if (id == Android.Resource.Id.Home)
            {
                _mDrawerLayout.CloseDrawer(_leftDrawer);
                _mDrawerToggle.OnOptionsItemSelected(item);
                return true;
            }
            // The refresh item from the RefreshIcon menu. When a connection is active, it swaps in
            // a new adapter so every page is rebuilt, returns to the first tab and rebinds the tab
            // strip. Either way it stores "YES" or "NO" as a string.
            if (id == Resource.Id.menu_settings)
            {
                 
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                string isConnected = "NO";
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    isConnected = "YES";
                    pager.OffscreenPageLimit = 4;
                    // A new adapter instance, rather than the existing one, is what forces the
                    // pages to be recreated.
                    pager.Adapter = new LandingAdapter(SupportFragmentManager);
                    pager.Adapter.NotifyDataSetChanged();
                    pager.ClearFocus();
                    pager.SetCurrentItem(0, true);
                    tabs.SetViewPager(pager);
                }
                else
                {
                    isConnected = "NO";
                    ShowAlert("", "Network Error. Please try again in a few moments.");
                }
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutString("isAppConnectedToNetwork", isConnected);
                editor.Apply();
                return true;

            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.RefreshIcon, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Called only because of the ConfigurationChanges attribute. The toggle needs the new
        /// configuration to redraw its indicator.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            _mDrawerToggle.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// Back never leaves directly; it asks for confirmation first. "Yes" finishes this
        /// activity, and "No" only dismisses the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            var dialog = new Android.App.AlertDialog.Builder(this).Create();
            dialog.SetMessage("Do you want to exit?");
            dialog.SetCanceledOnTouchOutside(false);
            dialog.SetButton("Yes", (s, ev) =>
            {
                Finish();
            });
            dialog.SetButton2("No", (s, ev) =>
            {
                return;
            });
            dialog.Show();
        }

        /// <summary>
        /// An empty title, as passed from the refresh path, shows the message without a heading.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                var dialog = new Android.App.AlertDialog.Builder(this).Create();
                dialog.SetTitle(title);
                dialog.SetMessage(alertMsg);
                dialog.SetCanceledOnTouchOutside(false);
                dialog.SetButton("OK", (s, ev) =>
                {
                    return;
                });
                dialog.Show();
            }
            catch (Exception ex)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        /// <summary>
        /// The counter drops when this screen stops. When it falls below 1 and the main activity is
        /// not flagged visible, the app is marked as backgrounded. For example, with only this
        /// screen started, the count goes from 1 to 0 and the flag is set. Moving to another screen
        /// that counts itself in OnStart keeps the count at 1 or more, because the next screen's
        /// OnStart runs before this OnStop.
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
        /// The network state is recorded before anything else, and a toast is shown when offline.
        /// </summary>
        protected override void OnResume()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            string isConnected = "NO";
            if ((activeConnection != null) && activeConnection.IsConnected)
            {
                isConnected = "YES";
            }
            else
            {
                isConnected = "NO";
                Toast.MakeText(Application.Context, "Network Error. Please try again in a few moments.", ToastLength.Short).Show();
            }
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("isAppConnectedToNetwork", isConnected);
            editor.Apply();


            base.OnResume();
            // With no passcode stored yet, the user is sent to set one and this screen finishes.
            if (prefs.GetString("IsPasscodeSet", string.Empty) == string.Empty)
            {
                Intent intent = new Intent(this, typeof(SetAppPasscodeActivity));
                StartActivity(intent);
                Finish();
            }
            else
            {
                // Coming back from the background asks for the passcode once, because the flag is
                // cleared right after the sign-in screen starts.
                if (CustomBaseActivity.m_isAppWentToBg)
                {
                    Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                    StartActivity(intent);
                    CustomBaseActivity.m_isAppWentToBg = false;
                }
            }
        }
    }
}
