/*
 * Shows a payment summary built from a JSON dictionary passed in the starting Intent, and on
 * Approve posts the payment to the server and reports the result in a dialog. Check payments are
 * sent with a single POST from the click handler. Card payments go through
 * makeStripePaymentAPICall: a new card is posted and its reply is then posted to
 * MakeOnetimePayment, while a stored card is posted and, on Success, its reply is handed to
 * makeSimplicityPaymentAPICall. Each path opens a ProgressDialog, closes it with StopProgress
 * before any alert, maps the returned Status to ShowAlert or ShowSuccessAlert, and sends HTTP 401
 * to NavigateToLoginScreen. The latest payment reply is kept in apiResponse, which the "View PDF"
 * button of ShowSuccessAlert reads, so it must be set before that dialog appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using IxteRel.Helper;
using Android.Text;
using System.IO;
using Android.Graphics;
using Android.Telephony;

namespace IxteRel
{
    [Activity(Label = "PayNowConfirmationActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PayNowConfirmationActivity : CustomBaseActivity
    {
        /// <summary>
        /// Filled once in OnCreate from confirmationDictionary; nothing updates them after the
        /// payment call.
        /// </summary>
        TextView tvPaymentFrom, tvPaymentAmount, tvPaymentDate, tvDueDate, tvPayConfirmFooter;
		Button ApproveButton;
		ImageView ivBack;
		/// <summary>
		/// Set when "View PDF" is pressed, so that OnResume finishes this screen when the document
		/// viewer returns to it.
		/// </summary>
		bool isViewBackFromDoc;
		/// <summary>
		/// Keys read from it: isCardOrAccount, CardAccountDetails, Amount, DueDate, JsonCall and
		/// isNewCard; a missing key throws KeyNotFoundException at the indexer.
		/// </summary>
		Dictionary<string, string> confirmationDictionary;
		/// <summary>
		/// Shared by all payment paths and ShowSuccessAlert; overwritten by whichever call last got
		/// a 200 reply with a non-null body.
		/// </summary>
		Dictionary<string, string> apiResponse;



		//  Overrode OnResume to check, If App was Minimized before resuming Navigate to PasscodeSignInActivity




		protected override void OnResume()
		{
			// The flag is not declared in this class; it is cleared after starting the passcode
			// screen so that later resumes do not open it again.
			if (m_isAppWentToBg)
			{
				Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
				StartActivity(intent);
				m_isAppWentToBg = false;
			}

			base.OnResume();

			// Runs after base.OnResume, and also when the passcode screen was just started above.
			if (isViewBackFromDoc)
			{
				Finish();
			}
		}




		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Create your application here
			SetContentView(Resource.Layout.payment_confirmation);

			// The extra must hold a JSON object whose values are all strings, because it is read
			// as Dictionary<string, string>.
			confirmationDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Intent.GetStringExtra("ConfirmationDictionary"));

            // Subscribes the empty handler below to the runtime's unhandled-exception event; every
            // OnCreate adds one more subscription.
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentUnhandledExceptionRaiser;
			ivBack = FindViewById<ImageView>(Resource.Id.ivback);
			// Back starts PayNowActivity again with the whole dictionary under the
			// "didComeFromConfirmationPage" extra. The key is added as "NO" only if absent,
			// because Dictionary.Add throws on a duplicate key.
			ivBack.Click += (sender, e) =>
			{
				var intent = new Intent(this, typeof(PayNowActivity));
				if (!confirmationDictionary.ContainsKey("didComeFromConfirmationPage")) {
					confirmationDictionary.Add("didComeFromConfirmationPage", "NO");
				}
				intent.PutExtra("didComeFromConfirmationPage", JsonConvert.SerializeObject(confirmationDictionary));
				StartActivity(intent);
				Finish();
			};

			tvPaymentFrom = FindViewById<TextView>(Resource.Id.tv_pay_confirm_from);
			tvPaymentAmount = FindViewById<TextView>(Resource.Id.tv_pay_confirm_amount);
			tvPaymentDate = FindViewById<TextView>(Resource.Id.tv_pay_confirm_date);
			tvDueDate = FindViewById<TextView>(Resource.Id.tv_pay_confirm_due_date);
			tvPayConfirmFooter = FindViewById<TextView>(Resource.Id.tv_pay_confirm_footer);
			// String.Format with no arguments returns the text unchanged; Html.FromHtml renders
			// the <i> tags as italics.
			tvPayConfirmFooter.TextFormatted = Html.FromHtml(String.Format("By clicking 'Approve', I authorize <i>" + "BRIGHTPAY" + "</i> to make a one-time debit from my account as indicated above."));
			// Any isCardOrAccount value other than exactly "Card Payment" (case-sensitive) gets
			// the check wording; e.g. "Card Payment" with "1234" shows "Card ending in 1234".
			tvPaymentFrom.Text = String.Format("{0}", confirmationDictionary["isCardOrAccount"] == "Card Payment" ? "Card ending in " + confirmationDictionary["CardAccountDetails"] : "Check ending in " + confirmationDictionary["CardAccountDetails"]);
			tvPaymentAmount.Text = String.Format("${0:n}", Convert.ToDouble(confirmationDictionary["Amount"]));
			// The "/" in a custom format is the culture's date separator, which can be "-"; the
			// next line forces "/".
			tvPaymentDate.Text = DateTime.Now.Date.ToString("MM/dd/yyyy");
			tvPaymentDate.Text = tvPaymentDate.Text.Replace('-', '/');
			tvDueDate.Text = confirmationDictionary["DueDate"];
			tvDueDate.Text = tvDueDate.Text.Replace('-', '/');
			// The slash-normalised due date is replaced by whatever DataHelper.checkForMinimumDate
			// returns for it.
			tvDueDate.Text = DataHelper.checkForMinimumDate(tvDueDate.Text);

			ApproveButton = FindViewById<Button>(Resource.Id.btn_confirm_payment);
            ApproveButton.Click += async (sender, e) =>
            {
                ProgressDialog progressDialog = null;
                try
                {

					// The card path calls an async void method that is not awaited; it closes its own
					// dialog and shows the error itself, so only the check path reaches this catch.
					if (confirmationDictionary["isCardOrAccount"] == "Card Payment")
					{
						makeStripePaymentAPICall();
					}
					else
					{

						// Only the check path opens a dialog here; the card methods open and close
						// their own.
						progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
						// The JsonCall value is itself a JSON string; it is turned into a
						// dictionary and posted as the request body.
						HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(JsonConvert.DeserializeObject<Dictionary<string, string>>(confirmationDictionary["JsonCall"]), "https://view.healthportal.example/brightpayapi/api/Payment/MakePayment");
						string responseData = string.Empty;
						if (response.StatusCode == System.Net.HttpStatusCode.OK)
						{
							// The request is already awaited; .Result then blocks until the body
							// has been read.
							responseData = response.Content.ReadAsStringAsync().Result;
							apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseData);
							if (apiResponse != null)
							{
								string accountNumber = apiResponse["AccountNumber"];
								// Keeps the last four characters, e.g. "000123456" becomes "3456";
								// values of four characters or fewer are kept whole.
								accountNumber = accountNumber.Length > 4 ? accountNumber.Substring(accountNumber.Length - 4) : accountNumber;
								var date = DateTime.Now.Date.ToString("MM/dd/yyyy");
								date = date.Replace('-', '/');
								accountNumber = String.Format("{0}", accountNumber);

								// Success and Pending both get the success dialog with the same
								// text, and Failed gets a decline alert. A missing key in the
								// reply throws and lands in the catch below, which closes the
								// dialog and shows the network error.
								if (apiResponse["Status"].Equals("Success", StringComparison.OrdinalIgnoreCase))
								{
									StopProgress(progressDialog);
									string fromAccount = "Check ending in ";
									var amount = String.Format("${0:n}", Convert.ToDouble(apiResponse["Amount"]));
									var alertMsgs = "Email Confirmation has been sent to: \r\n" + apiResponse["emailAddress"] + "\r\nPayment Amount: " + amount + "\r\nPayment Date: " + date + "\r\nPayment received from : " + fromAccount + accountNumber + "\r\nPayment Confirmation Number: " + apiResponse["PaymentConfirmationNumber"] + "\r\nThis transaction will appear as Brightpay on your credit card or bank statement";
									ShowSuccessAlert("Thank you for your Payment", alertMsgs);
									return;
								}
								else if (apiResponse["Status"].Equals("Pending", StringComparison.OrdinalIgnoreCase))
								{
									StopProgress(progressDialog);
									string fromAccount = "Check ending in ";
									var amount = String.Format("${0:n}", Convert.ToDouble(apiResponse["Amount"]));
									var alertMsgs = "Email Confirmation has been sent to: \r\n" + apiResponse["emailAddress"] + "\r\nPayment Amount: " + amount + "\r\nPayment Date: " + date + "\r\nPayment received from : " + fromAccount + accountNumber + "\r\nPayment Confirmation Number: " + apiResponse["PaymentConfirmationNumber"] + "\r\nThis transaction will appear as Brightpay on your credit card or bank statement";
									ShowSuccessAlert("Thank you for your Payment", alertMsgs);
									return;
								}
								else if (apiResponse["Status"].Equals("Failed", StringComparison.OrdinalIgnoreCase))
								{
									StopProgress(progressDialog);
									ShowAlert("Error", "Your payment has been declined");
									return;
								}
								// Any other status is shown raw, e.g. "Voided" gives "Your payment
								// was rejected,Voided".
								StopProgress(progressDialog);
								string alertMsg = string.Format("Your payment was rejected,{0}", apiResponse["Status"]);
								ShowAlert("Error", alertMsg);
							}
							else
							{
								StopProgress(progressDialog);
								ShowAlert("Error!", "Network Error, Please try again in a few moments.");
							}
						}
						else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							StopProgress(progressDialog);
							// A 401 reply clears the stored session through NavigateToLoginScreen
							// instead of showing an alert.
							NavigateToLoginScreen();
						}
						else
						{
							StopProgress(progressDialog);
							ShowAlert("Error!", "Network Error, Please try again in a few moments.");
						}
					}
				}
				catch (Exception)
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
			};
		}


		/// <summary>
		/// Leaves e.Handled unset, so the runtime's default handling for the exception still runs.
		/// </summary>
		void AndroidEnvironmentUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
		{
		}


		/// <summary>
		/// An isNewCard value of "True" (any case) takes the two-step new-card path; any other
		/// value uses the stored-card endpoint. Being async void, it runs unawaited and reports
		/// every outcome itself, including exceptions through its own catch.
		/// </summary>
		private async void makeStripePaymentAPICall()
		{
			Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
			ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
			try
			{
				if (confirmationDictionary["isNewCard"].Equals("True", StringComparison.OrdinalIgnoreCase))
				{
					HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(JsonConvert.DeserializeObject<Dictionary<string, string>>(confirmationDictionary["JsonCall"]), "https://brightpay.example/paymentgateway/api/Payment/StripePayment");


					if (response.StatusCode == System.Net.HttpStatusCode.OK)
					{
						dataDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
						if (dataDictionary != null)
						{
							// The indexer setter adds "CVC" if it is absent, so the reply posted
							// below always carries that key with a null value.
							dataDictionary["CVC"] = null;
							// A null Status becomes "", but a missing Status key throws into the
							// catch.
							var status = dataDictionary["Status"] != null ? dataDictionary["Status"] : "";
							// Contains is case-sensitive; any status containing "Declined" stops
							// the flow and is shown as the alert text.
							if (status.Contains("Declined"))
							{
								StopProgress(progressDialog);
								ShowAlert("Error!", status);

								return;
							}
							else
							{
								// The first reply, with CVC cleared, is posted as the body of the
								// one-time payment.
								HttpResponseMessage makePaymentResponse = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.healthportal.example/brightpayapi/api/Payment/MakeOnetimePayment");

								string apiResponseData = string.Empty;
								if (makePaymentResponse.StatusCode == System.Net.HttpStatusCode.OK)
								{
									apiResponseData = makePaymentResponse.Content.ReadAsStringAsync().Result;
									apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(apiResponseData);
									if (apiResponse != null)
									{
										// Shows CardNumber unless it is null or empty, then
										// AccountNumber; unlike the check path, the number is not
										// cut to four characters.
										string accountNumber = string.IsNullOrEmpty(apiResponse["CardNumber"]) ? apiResponse["AccountNumber"] : apiResponse["CardNumber"];

										accountNumber = String.Format("{0}", accountNumber);

										if (apiResponse["Status"].Equals("Success", StringComparison.OrdinalIgnoreCase))
										{
											StopProgress(progressDialog);
											var date = DateTime.Now.Date.ToString("MM/dd/yyyy");
											date = date.Replace('-', '/');

											// This method is reached only when isCardOrAccount is
											// "Card Payment", so the card wording is the one
											// chosen here.
											string fromAccount = confirmationDictionary["isCardOrAccount"] == "Card Payment" ? "Card ending in " : "Check ending in ";
											var amount = String.Format("${0:n}", Convert.ToDouble(apiResponse["Amount"]));
											string alertMsgs = "Email Confirmation has been sent to: \r\n" + apiResponse["emailAddress"] + "\r\nPayment Amount: " + amount + "\r\nPayment Date: " + date + "\r\nPayment received from: " + fromAccount + accountNumber + "\r\nPayment Confirmation Number: " + apiResponse["PaymentConfirmationNumber"] + "\r\nThis transaction will appear as Brightpay on your credit card or bank statement";
											ShowSuccessAlert("Thank you for your Payment", alertMsgs);
										}
										else if (apiResponse["Status"].Equals("Pending", StringComparison.OrdinalIgnoreCase))
										{
											StopProgress(progressDialog);
											// Unlike the check path, Pending here gives a plain
											// alert, with no PDF button.
											ShowAlert("Payment Status", "Your Payment is pending");
										}
										else if (apiResponse["Status"].Equals("Failed", StringComparison.OrdinalIgnoreCase))
										{
											StopProgress(progressDialog);
											ShowAlert("Error", "Your payment has been declined");
										}
										else
										{
											StopProgress(progressDialog);
											string alertMsg = string.Format("Your payment was rejected,{0}", apiResponse["Status"]);
											ShowAlert("Error", alertMsg);
										}
									}
									else
									{
										StopProgress(progressDialog);
										ShowAlert("Error!", "Network Error, Please try again in a few moments.");
									}
								}
								else if (makePaymentResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
								{
									StopProgress(progressDialog);
									NavigateToLoginScreen();
								}
								else
								{
									StopProgress(progressDialog);
									ShowAlert("Error!", "Network Error, Please try again in a few moments.");
								}

							}
						}
						else
						{
							StopProgress(progressDialog);
							ShowAlert("Error!", "Network Error, Please try again in a few moments.");
						}
					}
					else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
					{
						StopProgress(progressDialog);
						NavigateToLoginScreen();
					}
					else
					{
						StopProgress(progressDialog);
						ShowAlert("Error!", "Network Error, Please try again in a few moments.");
					}
				}
				else
				{
					// For a stored card, the same JsonCall body goes to a different endpoint, and
					// only a Success reply continues to a second call.
					HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(JsonConvert.DeserializeObject<Dictionary<string, string>>(confirmationDictionary["JsonCall"]), "https://brightpay.example/paymentgateway/api/Payment/MakePaymentThruStripe");
					if (response.StatusCode == System.Net.HttpStatusCode.OK)
					{
						dataDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
						if (dataDictionary != null)
						{
							if (dataDictionary["Status"].Equals("Success", StringComparison.OrdinalIgnoreCase))
							{
								// Closes this dialog before makeSimplicityPaymentAPICall opens its
								// own; that call is not awaited, so this method returns at once.
								StopProgress(progressDialog);
								makeSimplicityPaymentAPICall(dataDictionary);
							}
							else if (dataDictionary["Status"].Equals("Pending", StringComparison.OrdinalIgnoreCase))
							{
								StopProgress(progressDialog);
								ShowAlert("Payment Status", "Your Payment is pending");
							}
							else if (dataDictionary["Status"].Equals("Failed", StringComparison.OrdinalIgnoreCase))
							{
								StopProgress(progressDialog);
								ShowAlert("Error", "Your payment has been declined");
							}
							else
							{
								StopProgress(progressDialog);
								string alertMsg = string.Format("Your payment was rejected,{0}", dataDictionary["Status"]);
								ShowAlert("Error", alertMsg);
							}
						}
						else
						{
							StopProgress(progressDialog);
							ShowAlert("Error!", "Network Error, Please try again in a few moments.");
						}
					}
					else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
					{
						StopProgress(progressDialog);
						NavigateToLoginScreen();
					}
					else
					{
						StopProgress(progressDialog);
						ShowAlert("Error!", "Network Error, Please try again in a few moments.");
					}
				}
			}
			catch (Exception)
			{
				StopProgress(progressDialog);
				ShowAlert("Error!", "Network Error, Please try again in a few moments.");
			}
		}


		/// <summary>
		/// Posts the stored-card reply to MakePayment unchanged and maps its Status like the
		/// new-card path does. It uses its own dialog and catch, so its errors never reach
		/// makeStripePaymentAPICall.
		/// </summary>
		private async void makeSimplicityPaymentAPICall(Dictionary<string, string> dataDictionary)
		{
			ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
			try
			{
				HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.healthportal.example/brightpayapi/api/Payment/MakePayment");
				string responseData = string.Empty;
				if (response.StatusCode == System.Net.HttpStatusCode.OK)
				{
					responseData = response.Content.ReadAsStringAsync().Result;
					apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseData);
					if (apiResponse != null)
					{
						// Same rule as the new-card path: CardNumber if present, otherwise
						// AccountNumber.
						string accountNumber = string.IsNullOrEmpty(apiResponse["CardNumber"]) ? apiResponse["AccountNumber"] : apiResponse["CardNumber"];

						accountNumber = String.Format("{0}", accountNumber);

						if (apiResponse["Status"].Equals("Success", StringComparison.OrdinalIgnoreCase))
						{
							StopProgress(progressDialog);
							var date = DateTime.Now.Date.ToString("MM/dd/yyyy");
							date = date.Replace('-', '/');
							string fromAccount = confirmationDictionary["isCardOrAccount"] == "Card Payment" ? "Card ending in " : "Check ending in ";
							var amount = String.Format("${0:n}", Convert.ToDouble(apiResponse["Amount"]));
							string alertMsgs = "Email Confirmation has been sent to: \r\n" + apiResponse["emailAddress"] + "\r\nPayment Amount: " + amount + "\r\nPayment Date: " + date + "\r\nPayment received from: " + fromAccount + accountNumber + "\r\nPayment Confirmation Number: " + apiResponse["PaymentConfirmationNumber"] + "\r\nThis transaction will appear as Brightpay on your credit card or bank statement";
							ShowSuccessAlert("Thank you for your Payment", alertMsgs);
						}
						else if (apiResponse["Status"].Equals("Pending", StringComparison.OrdinalIgnoreCase))
						{
							StopProgress(progressDialog);
							ShowAlert("Payment Status", "Your Payment is pending");
						}
						else if (apiResponse["Status"].Equals("Failed", StringComparison.OrdinalIgnoreCase))
						{
							StopProgress(progressDialog);
							ShowAlert("Error", "Your payment has been declined");
						}
						else
						{
							StopProgress(progressDialog);
							string alertMsg = string.Format("Your payment was rejected,{0}", apiResponse["Status"]);
							ShowAlert("Error", alertMsg);
						}
					}
					else
					{
						StopProgress(progressDialog);
						ShowAlert("Error!", "Network Error, Please try again in a few moments.");
					}
				}
				else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					StopProgress(progressDialog);
					NavigateToLoginScreen();
				}
				else
				{
					StopProgress(progressDialog);
					ShowAlert("Error!", "Network Error, Please try again in a few moments.");
				}
			}
			catch (Exception)
			{
				StopProgress(progressDialog);
				ShowAlert("Error!", "Network Error, Please try again in a few moments.");
			}
		}


		/// <summary>
		/// Callers must pass the dialog they opened, because a null argument throws
		/// NullReferenceException at Hide.
		/// </summary>
		private static void StopProgress(ProgressDialog progressDialog)
		{
			progressDialog.Hide();
			progressDialog.Dismiss();
		}


		/// <summary>
		/// Shows the error.
		/// </summary>
		/// <param name="title">Title.</param>
		/// <param name="alertMsg">Alert MSG.</param>
		private void ShowAlert(String title, String alertMsg)
		{
			// The OK button finishes the screen, so each error or pending alert ends the
			// confirmation step. Touching outside does not close the dialog, but the back key
			// still cancels it without finishing.
			try
			{
				var alert = new AlertDialog.Builder(this).Create();

				alert.SetTitle(title);
				alert.SetMessage(alertMsg);
				alert.SetCanceledOnTouchOutside(false);
				alert.SetButton("OK", (s, ev) =>
				{
					Finish();
				});
				alert.Show();
			}
			catch (Exception)
			{
				// Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
			}
		}


		/// <summary>
		/// "View PDF" posts selected fields of apiResponse to ViewPaymentDetailPDF and opens
		/// DocumentViewerActivity with the returned URL; OK finishes the screen.
		/// </summary>
		private void ShowSuccessAlert(String title, String alertMsg)
		{
			try
			{
				var alert = new AlertDialog.Builder(this).Create();
				alert.SetTitle(title);
				alert.SetMessage(alertMsg);
				alert.SetCanceledOnTouchOutside(false);
				alert.SetButton("View PDF", async (sender, e) =>
				{
					// Set before the request, so it stays set even if the request fails; in that
					// case ShowAlert's OK finishes the screen anyway.
					isViewBackFromDoc = true;
					Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
					// Each key must be present in apiResponse; these lookups run before the try
					// below, so its catch does not cover them.
					dataDictionary.Add("FirstName", apiResponse["FirstName"]);
					dataDictionary.Add("LastName", apiResponse["LastName"]);
					dataDictionary.Add("Amount", apiResponse["Amount"]);
					dataDictionary.Add("CardNumber", apiResponse["CardNumber"]);
					dataDictionary.Add("AccountNumber", apiResponse["AccountNumber"]);
					dataDictionary.Add("Status", apiResponse["Status"]);
					dataDictionary.Add("PaymentConfirmationNumber", apiResponse["PaymentConfirmationNumber"]);

					ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
					try
					{
						HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.healthportal.example/brightpayapi/api/Payment/ViewPaymentDetailPDF");
						if (response.StatusCode == System.Net.HttpStatusCode.OK)
						{
							Dictionary<string, string> pdfResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
							// The dialog is closed before the body is checked; a null body brings
							// no alert, and the screen stays open.
							StopProgress(progressDialog);
							if (pdfResponse != null)
							{
								if (!String.IsNullOrEmpty(pdfResponse["SuccessPaymentPDFUrl"]))
								{
									var intent = new Intent(this, typeof(DocumentViewerActivity));
									intent.PutExtra("PDF_PATH", pdfResponse["SuccessPaymentPDFUrl"]);
									this.StartActivity(intent);
								}
								else
								{
									ShowAlert("Error!", "Unable to load Data");
								}
							}
						}
						else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
						{
							StopProgress(progressDialog);
							NavigateToLoginScreen();
						}
						else
						{
							StopProgress(progressDialog);
							ShowAlert("Error!", "Network Error, Please try again in a few moments.");
						}
					}
					catch (Exception)
					{
						StopProgress(progressDialog);
						ShowAlert("Error!", "Network Error, Please try again in a few moments.");
					}
				});
				alert.SetButton2("OK", (s, ev) =>
				{
					Finish();


				});
				alert.Show();
			}
			catch (Exception)
			{
				// If building or showing the success dialog throws, the generic error alert is
				// shown instead.
				ShowAlert("Error!", "Network Error, Please try again in a few moments.");
			}
		}



		/// <summary>
		/// Called when the activity is no longer visible.
		/// </summary>
		protected override void OnStop()
		{

			// Paired with the increment in OnStart, so the shared counter goes up by one for each
			// started, not yet stopped, instance of this screen.
			s_activitycounter--;
			base.OnStop();
		}
		protected override void OnStart()
		{
			s_activitycounter++;
			base.OnStart();
		}

		/// <summary>
		/// Starts HomeActivity, finishes this screen, and then clears the stored login state in
		/// "User_Info": credentials, member details and token are emptied and IsLogout becomes
		/// "True".
		/// </summary>
		public void NavigateToLoginScreen()
		{
			// Uses the application context, so the preferences can still be edited after Finish
			// below.
			ISharedPreferences sharedPreferences = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
			Intent intent = new Intent(this, typeof(HomeActivity));
			StartActivity(intent);
			Finish();
			ISharedPreferencesEditor editor = sharedPreferences.Edit();
			editor.PutString("IsAppInBackground", "False");
			editor.PutString("MemberDetails", string.Empty);
			editor.PutString("Username", string.Empty);
			editor.PutString("Password", string.Empty);
			editor.PutString("IsLogout", "True");
			editor.PutString("AuthToken", string.Empty);
			// Apply updates the in-memory preferences at once and writes them to disk in the
			// background.
			editor.Apply();
		}

	}
}
