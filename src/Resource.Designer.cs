#pragma warning disable 1591

namespace IxteRel {
	
	
	/// <summary>Marker resource file, used to locate parent directory for resource files.</summary>
	public partial class Resource {
		
		public class Id {
			
			public const int APCancelButton = 2131361978;
			
			public const int APEditButton = 2131361977;
			
			public const int APLastUpdatedLabel = 2131361951;
			
			public const int APNextButton = 2131361950;
			
			public const int APReviewSubmitButton = 2131361935;
			
			public const int APSelectPaymentButton = 2131361962;
			
			public const int APTermsCondition = 2131362448;
			
			public const int AddCardExpandableListDefaultImageView = 2131361999;
			
			public const int AddCardExpandableListImageView = 2131362000;
			
			public const int AddCheckingBankAccountNumber = 2131361888;
			
			public const int AddCheckingBankName = 2131361885;
			
			public const int AddCheckingBankRoutingNumber = 2131361887;
			
			public const int AddCheckingClearButton = 2131361893;
			
			public const int AddCheckingDescription = 2131361889;
			
			public const int AddCheckingNameOnAccount = 2131361886;
			
			public const int AddCheckingSaveButton = 2131361892;
			
			public const int AddNewCard = 2131361910;
			
			public const int AllowedCharges = 2131362126;
			
			public const int AmountDue = 2131362201;
			
			public const int ApproveButton = 2131362396;
			
			public const int BankName = 2131362449;
			
			public const int BenefitPayments = 2131362131;
			
			public const int CancelButton = 2131362355;
			
			public const int CardBillingAddress = 2131361994;
			
			public const int CardExpirtaionDate = 2131361991;
			
			public const int CardLatFourDidgits = 2131361990;
			
			public const int CheckingBankName = 2131362016;
			
			public const int CheckingDataHeader = 2131362026;
			
			public const int CheckingExpandableListDefaultImageView = 2131362027;
			
			public const int CheckingExpandableListImageView = 2131362028;
			
			public const int CheckingExpandableListview = 2131362446;
			
			public const int CheckingLastFourDigits = 2131362013;
			
			public const int CheckingNameOnAccount = 2131362019;
			
			public const int CheckingRoutingNumber = 2131362022;
			
			public const int CheckingtextView3 = 2131362015;
			
			public const int CheckingtextView5 = 2131362018;
			
			public const int CheckingtextView7 = 2131362021;
			
			public const int ClaimNumber = 2131362103;
			
			public const int ClearCardDefaults = 2131361911;
			
			public const int CopayIneligible = 2131362141;
			
			public const int DataHeader = 2131361998;
			
			public const int Delete = 2131362450;
			
			public const int DeleteCard = 2131361996;
			
			public const int DeleteChecking = 2131362025;
			
			public const int DueDate = 2131362199;
			
			public const int EarliestServiceDate = 2131362104;
			
			public const int EditCard = 2131361997;
			
			public const int EnterNewCardInfor = 2131361947;
			
			public const int ExpandableListViewPaymentHistory = 2131362451;
			
			public const int IsHSA = 2131361890;
			
			public const int LinearLayoutCard1 = 2131361895;
			
			public const int NameOnCard = 2131361992;
			
			public const int PatientName = 2131362112;
			
			public const int PayMinimum = 2131362401;
			
			public const int PayNowButton = 2131362452;
			
			public const int PayinFull = 2131362398;
			
			public const int SCROLLER_ID = 2131362453;
			
			public const int SCROLL_ID = 2131362436;
			
			public const int SelectPaymentMethod = 2131361940;
			
			public const int SendStatementButton = 2131362204;
			
			public const int ServiceDate = 2131362118;
			
			public const int SetCardDefault = 2131361995;
			
			public const int SetCheckingDefault = 2131362024;
			
			public const int SubmitButton = 2131362354;
			
			public const int TableRow19 = 2131362454;
			
			public const int ViewStatementButton = 2131362203;
			
			public const int action0 = 2131362294;
			
			public const int action_bar = 2131361865;
			
			public const int action_bar_activity_content = 2131361792;
			
			public const int action_bar_container = 2131361864;
			
			public const int action_bar_root = 2131361860;
			
			public const int action_bar_spinner = 2131361793;
			
			public const int action_bar_subtitle = 2131361831;
			
			public const int action_bar_title = 2131361830;
			
			public const int action_container = 2131362291;
			
			public const int action_context_bar = 2131361866;
			
			public const int action_divider = 2131362298;
			
			public const int action_image = 2131362292;
			
			public const int action_menu_divider = 2131361794;
			
			public const int action_menu_presenter = 2131361795;
			
			public const int action_mode_bar = 2131361862;
			
			public const int action_mode_bar_stub = 2131361861;
			
			public const int action_mode_close_button = 2131361832;
			
			public const int action_refresh = 2131362447;
			
			public const int action_text = 2131362293;
			
			public const int actions = 2131362307;
			
			public const int activity_chooser_view_content = 2131361833;
			
			public const int @add = 2131361816;
			
			public const int add_email_address = 2131362455;
			
			public const int add_email_cancel = 2131362456;
			
			public const int add_email_reset = 2131362457;
			
			public const int add_email_signup_email_IsHSATextView = 2131362458;
			
			public const int add_email_signup_email_saveInfoTextViewBank = 2131362459;
			
			public const int add_email_submit = 2131362460;
			
			public const int add_email_type = 2131362461;
			
			public const int addr1 = 2131362462;
			
			public const int addressTextView = 2131362463;
			
			public const int addressTextView2 = 2131362464;
			
			public const int alertTitle = 2131361853;
			
			public const int always = 2131361821;
			
			public const int backBtn = 2131362465;
			
			public const int backButton = 2131362466;
			
			public const int backButtonToolbar = 2131362467;
			
			public const int badgeImage = 2131362468;
			
			public const int beginning = 2131361818;
			
			public const int bold = 2131361828;
			
			public const int bottom = 2131361826;
			
			public const int btnCancelPasscode = 2131362008;
			
			public const int btnChangePasscode = 2131362007;
			
			public const int btnClaimHistoryClear = 2131362099;
			
			public const int btnClaimHistorySearch = 2131362098;
			
			public const int btnClear = 2131362469;
			
			public const int btnClose = 2131362441;
			
			public const int btnContactSimplicity = 2131362143;
			
			public const int btnContinue = 2131362253;
			
			public const int btnDelete = 2131362470;
			
			public const int btnEdit = 2131362471;
			
			public const int btnEligibility = 2131362220;
			
			public const int btnForgotSubmit = 2131362472;
			
			public const int btnMark = 2131362473;
			
			public const int btnPay = 2131362474;
			
			public const int btnPayNow = 2131362475;
			
			public const int btnPaymentHistoryClear = 2131362165;
			
			public const int btnPaymentHistorySearch = 2131362164;
			
			public const int btnPaynow = 2131362239;
			
			public const int btnRegister = 2131362208;
			
			public const int btnRegisterPageLayout = 2131362476;
			
			public const int btnResend = 2131362271;
			
			public const int btnSave = 2131362477;
			
			public const int btnSaveContact = 2131362040;
			
			public const int btnSaveContactInfo = 2131362478;
			
			public const int btnSaveProfile = 2131362229;
			
			public const int btnSetPasscode = 2131362479;
			
			public const int btnSign = 2131362209;
			
			public const int btnSignIn = 2131362212;
			
			public const int btnSignInPageLayout = 2131362480;
			
			public const int btnSignPasscode = 2131362333;
			
			public const int btnStatementHistoryClear = 2131362195;
			
			public const int btnStatementHistoryDataSendStatement = 2131362481;
			
			public const int btnStatementHistoryDataViewStatement = 2131362482;
			
			public const int btnStatementHistorySearch = 2131362194;
			
			public const int btnSubmit = 2131362048;
			
			public const int btnSubmitButton = 2131362410;
			
			public const int btnSubmitProfile = 2131362483;
			
			public const int btnSummaryViewStatementButton = 2131362088;
			
			public const int btnTotalAccountBalance = 2131362385;
			
			public const int btnUpdEmail = 2131362267;
			
			public const int btnUpdatePWD = 2131362258;
			
			public const int btnVerifyButton = 2131362330;
			
			public const int btnVerifyPasscode = 2131362263;
			
			public const int btnViewEOB = 2131362144;
			
			public const int btnViewStatements = 2131362484;
			
			public const int btn_Close = 2131362485;
			
			public const int btn_Submit = 2131362486;
			
			public const int btn_confirm_payment = 2131362487;
			
			public const int btn_enroll_payment = 2131362488;
			
			public const int buttonAPReviewSubmit = 2131362489;
			
			public const int buttonCancel = 2131362490;
			
			public const int buttonEdit = 2131362491;
			
			public const int buttonPanel = 2131361840;
			
			public const int buttonSelectPayment = 2131362492;
			
			public const int buttonViewPDF = 2131362167;
			
			public const int cancel_action = 2131362295;
			
			public const int cardExpListView = 2131362493;
			
			public const int cardExpandableListview = 2131361989;
			
			public const int checkBackButton = 2131362494;
			
			public const int checkBoxFull = 2131362399;
			
			public const int checkBoxMinimum = 2131362402;
			
			public const int checkBoxOther = 2131362406;
			
			public const int checkbox = 2131361856;
			
			public const int checkingSaveinfo = 2131362495;
			
			public const int checkingtextView1 = 2131362012;
			
			public const int chkCommunication = 2131362437;
			
			public const int chkTila = 2131362439;
			
			public const int chk_TiLa = 2131362496;
			
			public const int chk_communnication = 2131362497;
			
			public const int chronometer = 2131362303;
			
			public const int cityTextView = 2131362498;
			
			public const int collapseActionView = 2131361822;
			
			public const int confirmPasswordTextView = 2131362499;
			
			public const int confirmsAddCheckingBankAccountNumber = 2131362500;
			
			public const int contentPanel = 2131361843;
			
			public const int custom = 2131361850;
			
			public const int customPanel = 2131361849;
			
			public const int decor_content_parent = 2131361863;
			
			public const int defaultTick = 2131362501;
			
			public const int default_activity_button = 2131361836;
			
			public const int disableHome = 2131361804;
			
			public const int disclosurebutton = 2131362427;
			
			public const int docWebView = 2131362041;
			
			public const int drawer = 2131362502;
			
			public const int drawerLayout = 2131362503;
			
			public const int drawer_layout = 2131362002;
			
			public const int edPayOtherEditText = 2131362504;
			
			public const int editDOB_DatePicker = 2131362505;
			
			public const int editGrpNumber = 2131362506;
			
			public const int editMemberId = 2131362507;
			
			public const int editTxtDOB = 2131362219;
			
			public const int editTxtGrpNumber = 2131362217;
			
			public const int editTxtMemberId = 2131362218;
			
			public const int editTxtPassword = 2131362211;
			
			public const int editTxtUserName = 2131362210;
			
			public const int editUserName = 2131362508;
			
			public const int edit_query = 2131361867;
			
			public const int editpassWord = 2131362509;
			
			public const int edtConfirmpwd = 2131362510;
			
			public const int edtFirstName = 2131362511;
			
			public const int edtGrpNumber = 2131362512;
			
			public const int edtLastName = 2131362513;
			
			public const int edtMemberId = 2131362514;
			
			public const int edtNewPassword = 2131362515;
			
			public const int edtTempPassword = 2131362516;
			
			public const int edtUserName = 2131362517;
			
			public const int edtetPassword = 2131362518;
			
			public const int elClaimHistory = 2131362101;
			
			public const int elPaymentHistory = 2131362169;
			
			public const int elStatementHistory = 2131362197;
			
			public const int emailTextView = 2131362519;
			
			public const int email_NextButton = 2131362520;
			
			public const int end = 2131361819;
			
			public const int end_padder = 2131362313;
			
			public const int enrollButton = 2131362369;
			
			public const int etAddCardCVC = 2131362521;
			
			public const int etAddCardNumber = 2131362522;
			
			public const int etBillingAddressLine1 = 2131361901;
			
			public const int etBillingAddressLine2 = 2131361902;
			
			public const int etCVC = 2131362523;
			
			public const int etCardCVC = 2131361898;
			
			public const int etCardDescription = 2131362524;
			
			public const int etCardNumber = 2131361897;
			
			public const int etCity = 2131361903;
			
			public const int etClaimHistoryDOSFrom = 2131362095;
			
			public const int etClaimHistoryDOSTo = 2131362096;
			
			public const int etClaimHistoryPatientName = 2131362092;
			
			public const int etClaimHistoryPrepaid = 2131362094;
			
			public const int etClaimHistoryProviderName = 2131362093;
			
			public const int etClaimHistoryStatus = 2131362181;
			
			public const int etConfirmEmail = 2131362525;
			
			public const int etConfirmEmailTextView = 2131362526;
			
			public const int etConfirmPasscode = 2131362005;
			
			public const int etConfirmPassword = 2131362257;
			
			public const int etConfirmemail = 2131362034;
			
			public const int etConirmPassword = 2131362228;
			
			public const int etCurrentPasscode = 2131362003;
			
			public const int etDescription = 2131361906;
			
			public const int etEmail = 2131362032;
			
			public const int etExpirationDate = 2131361899;
			
			public const int etExtension = 2131362244;
			
			public const int etFirstName = 2131362223;
			
			public const int etGrpNumber = 2131362046;
			
			public const int etIsHSA = 2131361907;
			
			public const int etLastName = 2131362224;
			
			public const int etMemberID = 2131362329;
			
			public const int etMemberId = 2131362047;
			
			public const int etMobile = 2131362039;
			
			public const int etNameOnCard = 2131361900;
			
			public const int etNewEmail = 2131362266;
			
			public const int etNewPasscode = 2131362004;
			
			public const int etNewPassword = 2131362227;
			
			public const int etNewemail = 2131362033;
			
			public const int etPasscode = 2131362262;
			
			public const int etPasscodeSign = 2131362331;
			
			public const int etPassword = 2131362226;
			
			public const int etPaymentHistorDateTo = 2131362162;
			
			public const int etPaymentHistoryDateFrom = 2131362161;
			
			public const int etPaymentHistoryFrom = 2131362183;
			
			public const int etPaymentHistoryMethod = 2131362182;
			
			public const int etPaymentHistoryPaymentMethod = 2131362160;
			
			public const int etPaymentHistoryPaymentStatus = 2131362159;
			
			public const int etPaymentmHistoryTo = 2131362184;
			
			public const int etPhone = 2131362038;
			
			public const int etPostalCode = 2131362037;
			
			public const int etSaveInfo = 2131361908;
			
			public const int etSetpasscode = 2131362409;
			
			public const int etState = 2131361904;
			
			public const int etStateSpinner = 2131362527;
			
			public const int etStatementHistorDateTo = 2131362193;
			
			public const int etStatementHistoryDateFrom = 2131362192;
			
			public const int etStreetAddress1 = 2131362035;
			
			public const int etStreetAddress2 = 2131362036;
			
			public const int etTempPassword = 2131362256;
			
			public const int etUserName = 2131362225;
			
			public const int etZIP = 2131362528;
			
			public const int etZip = 2131361905;
			
			public const int etemail = 2131362245;
			
			public const int expDate = 2131362529;
			
			public const int expandCheckingListView = 2131362530;
			
			public const int expand_activities_button = 2131361834;
			
			public const int expandableListView1 = 2131362531;
			
			public const int expanded_menu = 2131361855;
			
			public const int extensionTextView = 2131362532;
			
			public const int firstName = 2131362533;
			
			public const int headerTitle = 2131362418;
			
			public const int headerTitleNewCharge = 2131362411;
			
			public const int home = 2131361796;
			
			public const int homeAsUp = 2131361805;
			
			public const int icon = 2131361838;
			
			public const int icon_group = 2131362308;
			
			public const int ifRoom = 2131361823;
			
			public const int image = 2131361835;
			
			public const int imageView1 = 2131362284;
			
			public const int imgDefaultCard = 2131362534;
			
			public const int imgLogo = 2131362206;
			
			public const int imgStatementDetailsExpandArrow = 2131362535;
			
			public const int info = 2131362304;
			
			public const int ischeckHSA = 2131362536;
			
			public const int italic = 2131361829;
			
			public const int ivAPBack = 2131362537;
			
			public const int ivAutoPaymentBack = 2131361952;
			
			public const int ivBack = 2131361925;
			
			public const int ivBack1 = 2131361926;
			
			public const int ivBackButton = 2131361936;
			
			public const int ivBackPayment = 2131362334;
			
			public const int ivCancel = 2131361937;
			
			public const int ivCardCancel = 2131361896;
			
			public const int ivCardInfo = 2131362337;
			
			public const int ivCheckInfo = 2131362339;
			
			public const int ivClaimHistory = 2131362105;
			
			public const int ivContact = 2131362277;
			
			public const int ivInfo = 2131362538;
			
			public const int ivMyInfo = 2131362274;
			
			public const int ivNewCard = 2131361948;
			
			public const int ivPaymentHistory = 2131362171;
			
			public const int ivProfileBack = 2131362539;
			
			public const int ivSelectPaymentMethod = 2131361941;
			
			public const int ivStatementDF = 2131362281;
			
			public const int ivStatementHistory = 2131362188;
			
			public const int ivStatementPreference = 2131362540;
			
			public const int ivUseCardAccountEndingIn = 2131361945;
			
			public const int ivUserInfo = 2131362279;
			
			public const int ivback = 2131362541;
			
			public const int ivtxtNewCharges = 2131362432;
			
			public const int ivtxtPaperLessSettings = 2131362429;
			
			public const int landingtoolbar = 2131362542;
			
			public const int lastName = 2131362543;
			
			public const int leftDrawer = 2131362544;
			
			public const int left_drawer = 2131362009;
			
			public const int lin_all = 2131362205;
			
			public const int line1 = 2131362309;
			
			public const int line3 = 2131362311;
			
			public const int linearLayout1 = 2131361915;
			
			public const int linearLayout2 = 2131362145;
			
			public const int linearLayout3 = 2131361927;
			
			public const int listMode = 2131361801;
			
			public const int list_item = 2131361837;
			
			public const int lvClaimHistory = 2131362545;
			
			public const int lvStates = 2131362186;
			
			public const int maskedAccntNum = 2131362546;
			
			public const int media_actions = 2131362297;
			
			public const int menu_settings = 2131362547;
			
			public const int middle = 2131361820;
			
			public const int mobileTextView = 2131362548;
			
			public const int multiply = 2131361811;
			
			public const int nameOnAcc = 2131362549;
			
			public const int never = 2131361824;
			
			public const int none = 2131361806;
			
			public const int normal = 2131361802;
			
			public const int notification_background = 2131362306;
			
			public const int notification_main_column = 2131362300;
			
			public const int notification_main_column_container = 2131362299;
			
			public const int onlineCheckBox = 2131362421;
			
			public const int onlineMailCheckBox = 2131362423;
			
			public const int onlineMailcheck = 2131362550;
			
			public const int onlinecheck = 2131362551;
			
			public const int pageEnrollmentPayment = 2131362552;
			
			public const int pageViewSummaryPayment = 2131362553;
			
			public const int pager = 2131362241;
			
			public const int parentPanel = 2131361842;
			
			public const int passcode_button0 = 2131362327;
			
			public const int passcode_button1 = 2131362317;
			
			public const int passcode_button2 = 2131362318;
			
			public const int passcode_button3 = 2131362319;
			
			public const int passcode_button4 = 2131362320;
			
			public const int passcode_button5 = 2131362321;
			
			public const int passcode_button6 = 2131362322;
			
			public const int passcode_button7 = 2131362323;
			
			public const int passcode_button8 = 2131362324;
			
			public const int passcode_button9 = 2131362325;
			
			public const int passcode_cancel = 2131362328;
			
			public const int passcode_clear = 2131362326;
			
			public const int passcode_container = 2131362314;
			
			public const int passcode_header = 2131362315;
			
			public const int passcode_toplayout = 2131362316;
			
			public const int passwordTextView = 2131362554;
			
			public const int payHistexpListView = 2131362555;
			
			public const int payMinimumRelativeLayout = 2131362400;
			
			public const int payNowButton = 2131361894;
			
			public const int payOtherEditText = 2131362405;
			
			public const int payments_listView = 2131362556;
			
			public const int phoneTextView = 2131362557;
			
			public const int post_writing_ViewPager = 2131362558;
			
			public const int progress_circular = 2131361797;
			
			public const int progress_horizontal = 2131361798;
			
			public const int psts_tab_title = 2131362407;
			
			public const int radio = 2131361858;
			
			public const int raltivelayout2 = 2131362559;
			
			public const int regProceed = 2131362560;
			
			public const int regcontinue = 2131362561;
			
			public const int relRegister = 2131362562;
			
			public const int relSign = 2131362563;
			
			public const int relativeLayoutRegister = 2131362216;
			
			public const int relativeLayoutSignIn = 2131362044;
			
			public const int relativeLayoutTemp = 2131362255;
			
			public const int right_icon = 2131362305;
			
			public const int right_side = 2131362301;
			
			public const int rlAutoPayNonSetup = 2131361954;
			
			public const int rlAutoPaySetup = 2131361963;
			
			public const int rlClaimSearch = 2131362091;
			
			public const int rlClaimSearchlst = 2131362100;
			
			public const int rlContactInfo = 2131362031;
			
			public const int rlMemRegCredential = 2131362243;
			
			public const int rlMyInfo = 2131361884;
			
			public const int rlPPEnroll = 2131362363;
			
			public const int rlPPSummary = 2131362370;
			
			public const int rlPaymentSearch = 2131362158;
			
			public const int rlPaymentlst = 2131362168;
			
			public const int rlStatementSearch = 2131362191;
			
			public const int rlStatementlst = 2131362196;
			
			public const int save = 2131362564;
			
			public const int saveButton = 2131362417;
			
			public const int saveInfo = 2131361891;
			
			public const int screen = 2131361812;
			
			public const int scrollHome = 2131362089;
			
			public const int scrollIndicatorDown = 2131361848;
			
			public const int scrollIndicatorUp = 2131361844;
			
			public const int scrollPayment = 2131362156;
			
			public const int scrollStatementHistory = 2131362189;
			
			public const int scrollView = 2131361845;
			
			public const int scrollView1 = 2131361883;
			
			public const int search_badge = 2131361869;
			
			public const int search_bar = 2131361868;
			
			public const int search_button = 2131361870;
			
			public const int search_close_btn = 2131361875;
			
			public const int search_edit_frame = 2131361871;
			
			public const int search_go_btn = 2131361877;
			
			public const int search_mag_icon = 2131361872;
			
			public const int search_plate = 2131361873;
			
			public const int search_src_text = 2131361874;
			
			public const int search_voice_btn = 2131361878;
			
			public const int select_dialog_listview = 2131361879;
			
			public const int separator = 2131362268;
			
			public const int separator1 = 2131362264;
			
			public const int separator2 = 2131362269;
			
			public const int separator3 = 2131362270;
			
			public const int separator4 = 2131362287;
			
			public const int separator5 = 2131362290;
			
			public const int setDefault = 2131362565;
			
			public const int shortcut = 2131361857;
			
			public const int showCustom = 2131361807;
			
			public const int showHome = 2131361808;
			
			public const int showTitle = 2131361809;
			
			public const int spacer = 2131361841;
			
			public const int split_action_bar = 2131361799;
			
			public const int src_atop = 2131361813;
			
			public const int src_in = 2131361814;
			
			public const int src_over = 2131361815;
			
			public const int statements_listView = 2131362566;
			
			public const int status_bar_latest_event_content = 2131362296;
			
			public const int submenuarrow = 2131361859;
			
			public const int submitButtonTapped = 2131362155;
			
			public const int submit_area = 2131361876;
			
			public const int svAccount1 = 2131362049;
			
			public const int svClaimHistory = 2131362106;
			
			public const int svMyInfo = 2131362222;
			
			public const int svPaymentPlan = 2131362362;
			
			public const int svPaymentPlanAuth = 2131362341;
			
			public const int svPlanConfirmation = 2131361914;
			
			public const int svUserInfo = 2131362030;
			
			public const int tNCErrorTextView = 2131362567;
			
			public const int tNCErrorTextView2 = 2131362568;
			
			public const int tabMode = 2131361803;
			
			public const int tableLayout1 = 2131362102;
			
			public const int tableRow1 = 2131361880;
			
			public const int tableRow12 = 2131361909;
			
			public const int tableRow2 = 2131361982;
			
			public const int tableRow3 = 2131361938;
			
			public const int tableRow4 = 2131362153;
			
			public const int tableRowWarning = 2131362442;
			
			public const int tableRowsubmitPin = 2131362006;
			
			public const int tabs = 2131362240;
			
			public const int tblClaimHistory = 2131362416;
			
			public const int tblClaimHistory13 = 2131362142;
			
			public const int tblClaimHistorySearch = 2131362097;
			
			public const int tblPaymentHistorySearch = 2131362163;
			
			public const int tblPaymentHistoryViewPDF = 2131362166;
			
			public const int tblStatementHistory = 2131362202;
			
			public const int terms18 = 2131362433;
			
			public const int termsConditions = 2131362424;
			
			public const int text = 2131362312;
			
			public const int text2 = 2131362310;
			
			public const int textSpacerNoButtons = 2131361847;
			
			public const int textSpacerNoTitle = 2131361846;
			
			public const int textView1 = 2131361928;
			
			public const int textView10 = 2131362198;
			
			public const int textView12 = 2131362200;
			
			public const int textView15 = 2131361939;
			
			public const int textView17 = 2131361942;
			
			public const int textView18 = 2131361946;
			
			public const int textView19 = 2131361949;
			
			public const int textView2 = 2131361913;
			
			public const int textView20 = 2131362404;
			
			public const int textView3 = 2131361930;
			
			public const int textView4 = 2131361984;
			
			public const int textView5 = 2131361932;
			
			public const int textView51 = 2131362140;
			
			public const int textView53 = 2131362135;
			
			public const int textView55 = 2131362130;
			
			public const int textView59 = 2131362125;
			
			public const int textView7 = 2131361993;
			
			public const int textViewAPLastUpdatedLabel = 2131362569;
			
			public const int textViewAPNonSetup1 = 2131362570;
			
			public const int textViewAPNonSetup2 = 2131362571;
			
			public const int textViewAPPaymentMethod = 2131362572;
			
			public const int textViewAPSummaryHeaderName = 2131362573;
			
			public const int textViewAPTermsConditions = 2131362574;
			
			public const int textViewAutoPayAmountDue = 2131362575;
			
			public const int textViewAutoPayScheduledfor = 2131362576;
			
			public const int textViewAutoPayTNC = 2131362577;
			
			public const int textViewAutopayNonSetupInfo = 2131362578;
			
			public const int textViewDueCardDetails = 2131362579;
			
			public const int textViewDueDate = 2131362580;
			
			public const int textViewPhoneNumber = 2131362581;
			
			public const int textViewTermsConditions = 2131362582;
			
			public const int time = 2131362302;
			
			public const int title = 2131361839;
			
			public const int titleDividerNoCustom = 2131361854;
			
			public const int titleUseCardEnding = 2131361943;
			
			public const int title_template = 2131361852;
			
			public const int tlAutoPayNonSetup = 2131361955;
			
			public const int tlAutoPaySetup = 2131361964;
			
			public const int tlAutoPaySetupTNC = 2131361981;
			
			public const int tlCRow1 = 2131362011;
			
			public const int tlCRow2 = 2131362014;
			
			public const int tlCRow3 = 2131362017;
			
			public const int tlCRow4 = 2131362020;
			
			public const int tlCRow5 = 2131362023;
			
			public const int tlCheckList = 2131362010;
			
			public const int tlClaimHistory = 2131362107;
			
			public const int tlLanding = 2131362230;
			
			public const int tlPayment = 2131362172;
			
			public const int tlPaymentPlanAuthSetup = 2131362342;
			
			public const int tlPaymentPlanNonSetup = 2131362364;
			
			public const int tlPaymentPlanSetup = 2131362371;
			
			public const int tlPlanConfirmation = 2131361916;
			
			public const int tlRegister = 2131362246;
			
			public const int tlRegister1 = 2131362249;
			
			public const int tlStatement = 2131362050;
			
			public const int toolBar = 2131362001;
			
			public const int toolbar = 2131362583;
			
			public const int top = 2131361827;
			
			public const int topPanel = 2131361851;
			
			public const int tr1 = 2131362419;
			
			public const int trAccountSummary10 = 2131362078;
			
			public const int trAccountSummary11 = 2131362081;
			
			public const int trAccountSummary12 = 2131362083;
			
			public const int trAccountSummary7 = 2131362070;
			
			public const int trAccountSummary8 = 2131362072;
			
			public const int trAutoPayConfirmation3 = 2131361923;
			
			public const int trAutoPayConfirmation4 = 2131362360;
			
			public const int trAutoPayNonSetup0 = 2131361956;
			
			public const int trAutoPayNonSetup1 = 2131361958;
			
			public const int trAutoPayNonSetup2 = 2131361960;
			
			public const int trAutoPaySetup0 = 2131361965;
			
			public const int trAutoPaySetup1 = 2131361967;
			
			public const int trAutoPaySetup2 = 2131361972;
			
			public const int trAutoPaySetup3 = 2131361974;
			
			public const int trAutoPaySetup4 = 2131361969;
			
			public const int trAutoPaySetup5 = 2131361979;
			
			public const int trAutoPayment = 2131362285;
			
			public const int trClaimHitory0 = 2131362108;
			
			public const int trClaimHitory1 = 2131362110;
			
			public const int trClaimHitory10 = 2131362134;
			
			public const int trClaimHitory11 = 2131362137;
			
			public const int trClaimHitory12 = 2131362139;
			
			public const int trClaimHitory2 = 2131362113;
			
			public const int trClaimHitory3 = 2131362116;
			
			public const int trClaimHitory4 = 2131362119;
			
			public const int trClaimHitory5 = 2131362121;
			
			public const int trClaimHitory6 = 2131362124;
			
			public const int trClaimHitory7 = 2131362127;
			
			public const int trClaimHitory8 = 2131362129;
			
			public const int trClaimHitory9 = 2131362132;
			
			public const int trContactInfo = 2131362275;
			
			public const int trHome = 2131362207;
			
			public const int trMyInfo = 2131362272;
			
			public const int trNewCharges = 2131362430;
			
			public const int trPaperLessSettings = 2131362425;
			
			public const int trPaymentPlanAuth0 = 2131362343;
			
			public const int trPaymentPlanAuth1 = 2131362345;
			
			public const int trPaymentPlanAuth2 = 2131362347;
			
			public const int trPaymentPlanAuth4 = 2131362353;
			
			public const int trPaymentPlanEnrollment = 2131362288;
			
			public const int trPaymentPlanNonSetup0 = 2131362365;
			
			public const int trPaymentPlanNonSetup1 = 2131362367;
			
			public const int trPaymentPlanSetup0 = 2131362372;
			
			public const int trPaymentPlanSetup1 = 2131362374;
			
			public const int trPaymentPlanSetup2 = 2131362376;
			
			public const int trPaymentPlanSetup3 = 2131362379;
			
			public const int trPaymentPlanSetup4 = 2131362384;
			
			public const int trPaymentPlanSetup5 = 2131362386;
			
			public const int trPaymentReceived = 2131362075;
			
			public const int trPlanConfirmation0 = 2131361917;
			
			public const int trPlanConfirmation1 = 2131361919;
			
			public const int trPlanConfirmation2 = 2131361921;
			
			public const int trSavedPayment = 2131362282;
			
			public const int trStatementSummary0 = 2131362051;
			
			public const int trStatementSummary1 = 2131362053;
			
			public const int trStatementSummary13 = 2131362085;
			
			public const int trStatementSummary2 = 2131362056;
			
			public const int trStatementSummary3 = 2131362059;
			
			public const int trStatementSummary4 = 2131362062;
			
			public const int trStatementSummary5 = 2131362065;
			
			public const int trStatementSummary6 = 2131362067;
			
			public const int trUserInfo = 2131362278;
			
			public const int tv12 = 2131362233;
			
			public const int tv221 = 2131362236;
			
			public const int tvAPHeader2 = 2131361920;
			
			public const int tvAPHeaderName = 2131361918;
			
			public const int tvAPLastUpdatedLabel = 2131361968;
			
			public const int tvAPPaymentMethod = 2131361971;
			
			public const int tvAPSummaryHeaderName = 2131361966;
			
			public const int tvAPSummaryTermsConditions = 2131361983;
			
			public const int tvAPTermsCommTxt = 2131362438;
			
			public const int tvAPTermsConditions = 2131361934;
			
			public const int tvAPTermsConditionsLabel = 2131361933;
			
			public const int tvAPTermsTILATxt = 2131362440;
			
			public const int tvAPcardDetails = 2131361922;
			
			public const int tvAcceptMinimum = 2131362434;
			
			public const int tvAcceptMinimumAmount = 2131362584;
			
			public const int tvAccountNickName = 2131362585;
			
			public const int tvAccountNumber = 2131362586;
			
			public const int tvAccountSummaryText = 2131362066;
			
			public const int tvAddCard = 2131361987;
			
			public const int tvAdjustedBalance = 2131362080;
			
			public const int tvAmountDueText = 2131362234;
			
			public const int tvAmountPaid = 2131362174;
			
			public const int tvAmountPaidBy = 2131362061;
			
			public const int tvAmountPaidByTitle = 2131362060;
			
			public const int tvAmountPaidText = 2131362173;
			
			public const int tvAmountYouOweForSPText = 2131362063;
			
			public const int tvAutoPayAmountDue = 2131361973;
			
			public const int tvAutoPayAmountDueText = 2131361970;
			
			public const int tvAutoPayClose = 2131362587;
			
			public const int tvAutoPayNonSetup1 = 2131361959;
			
			public const int tvAutoPayNonSetup2 = 2131361961;
			
			public const int tvAutoPayNonSetupInfo = 2131361957;
			
			public const int tvAutoPayPhoneNumber = 2131361924;
			
			public const int tvAutoPayScheduledfor = 2131361976;
			
			public const int tvAutoPayment = 2131361953;
			
			public const int tvBilledCharges = 2131362123;
			
			public const int tvBilledText = 2131362122;
			
			public const int tvCancel = 2131362042;
			
			public const int tvCancel1 = 2131362260;
			
			public const int tvCardCancel = 2131361985;
			
			public const int tvCardDetails = 2131361929;
			
			public const int tvCardList = 2131361986;
			
			public const int tvCardNoRecord = 2131361988;
			
			public const int tvChargesText = 2131362120;
			
			public const int tvCheckList = 2131362443;
			
			public const int tvCheckNoRecord = 2131362445;
			
			public const int tvClaimHistoryChildBilledCharges = 2131362588;
			
			public const int tvClaimHistoryChildConsideredCharges = 2131362589;
			
			public const int tvClaimHistoryChildMemberResponsibility = 2131362590;
			
			public const int tvClaimHistoryChildNotPayable = 2131362591;
			
			public const int tvClaimHistoryChildPatientName = 2131362592;
			
			public const int tvClaimHistoryChildPlanPaid = 2131362593;
			
			public const int tvClaimHistoryChildProviderName = 2131362594;
			
			public const int tvClaimHistoryChildServiceDate = 2131362595;
			
			public const int tvClaimHistoryRowDate = 2131362596;
			
			public const int tvClaimHistoryRowTitle = 2131362597;
			
			public const int tvClaimHistorySearch = 2131362090;
			
			public const int tvClaimNumberText = 2131362149;
			
			public const int tvClaimNumberValue = 2131362150;
			
			public const int tvClose = 2131361912;
			
			public const int tvCloseRegMemberCredentials = 2131362598;
			
			public const int tvCommUnication = 2131362599;
			
			public const int tvComments = 2131362154;
			
			public const int tvCreditAdjustment = 2131362074;
			
			public const int tvCreditAdjustmentText = 2131362079;
			
			public const int tvCurrentBalance = 2131362232;
			
			public const int tvCurrentBalanceText = 2131362231;
			
			public const int tvDateDetails = 2131361931;
			
			public const int tvDedCoins = 2131362136;
			
			public const int tvDueDate = 2131362394;
			
			public const int tvDueDateText = 2131362237;
			
			public const int tvEdit = 2131362029;
			
			public const int tvExpirationDate = 2131362600;
			
			public const int tvForgotPasscode = 2131362332;
			
			public const int tvForgotType = 2131362043;
			
			public const int tvIsHSA = 2131362601;
			
			public const int tvLastStatementBalance = 2131362069;
			
			public const int tvLateChargeAmount = 2131362602;
			
			public const int tvLatefee = 2131362071;
			
			public const int tvMedicalCharges = 2131362603;
			
			public const int tvMedicalChargesIncurred = 2131362058;
			
			public const int tvMedicalTitle = 2131362057;
			
			public const int tvMemberCredential = 2131362242;
			
			public const int tvMemberDueDate = 2131362238;
			
			public const int tvMinimumPaymentText = 2131362380;
			
			public const int tvNameOnAccount = 2131362604;
			
			public const int tvNewChargeText = 2131362068;
			
			public const int tvNewCharges = 2131362082;
			
			public const int tvNewChargesYouOwe = 2131362064;
			
			public const int tvNextPaymentDueText = 2131362382;
			
			public const int tvOweproviderText = 2131362138;
			
			public const int tvPPAmountDate = 2131362358;
			
			public const int tvPPAuthTermsConditions = 2131362350;
			
			public const int tvPPAuthTermsConditions1 = 2131362349;
			
			public const int tvPPAuthTermsConditions2 = 2131362351;
			
			public const int tvPPAuthTermsConditions3 = 2131362352;
			
			public const int tvPPHeader2 = 2131362357;
			
			public const int tvPPHeaderName = 2131362356;
			
			public const int tvPPNotes = 2131362361;
			
			public const int tvPPPhoneNumber = 2131362359;
			
			public const int tvPPSummaryTermsConditions = 2131362389;
			
			public const int tvPPSummaryTermsConditions1 = 2131362388;
			
			public const int tvPPSummaryTermsConditions3 = 2131362390;
			
			public const int tvPatientNameText = 2131362111;
			
			public const int tvPayConfirmFooter = 2131362395;
			
			public const int tvPayMinimum = 2131362605;
			
			public const int tvPayNowHeader = 2131362397;
			
			public const int tvPayamountSeparator = 2131362403;
			
			public const int tvPayinFull = 2131362606;
			
			public const int tvPaymentAccount = 2131362178;
			
			public const int tvPaymentAccountText = 2131362177;
			
			public const int tvPaymentAmount = 2131362392;
			
			public const int tvPaymentDate = 2131362393;
			
			public const int tvPaymentFrom = 2131362391;
			
			public const int tvPaymentHistoryChildAccountNumberValue = 2131362607;
			
			public const int tvPaymentHistoryChildBalanceValue = 2131362608;
			
			public const int tvPaymentHistoryChildPaymentMethodValue = 2131362609;
			
			public const int tvPaymentHistoryChildStatusValue = 2131362610;
			
			public const int tvPaymentHistoryRowTitle = 2131362170;
			
			public const int tvPaymentHistorySearch = 2131362157;
			
			public const int tvPaymentInfo = 2131362335;
			
			public const int tvPaymentMethod = 2131362176;
			
			public const int tvPaymentMethodRowTitle = 2131362611;
			
			public const int tvPaymentMethodText = 2131362175;
			
			public const int tvPaymentPlanAuthorization = 2131362340;
			
			public const int tvPaymentPlanEnrollment = 2131362289;
			
			public const int tvPaymentPlanSetup1 = 2131362368;
			
			public const int tvPaymentReceived = 2131362077;
			
			public const int tvPaymentReceivedAmount = 2131362185;
			
			public const int tvPaymentReceivedText = 2131362076;
			
			public const int tvPaymentsText = 2131362128;
			
			public const int tvPhoneNumber = 2131361980;
			
			public const int tvPlanEnrollmentDateText = 2131362377;
			
			public const int tvPreviousBalanceText = 2131362073;
			
			public const int tvProviderName = 2131362115;
			
			public const int tvProviderNameText = 2131362114;
			
			public const int tvReasonText = 2131362151;
			
			public const int tvReasonValue = 2131362152;
			
			public const int tvRegisterTNC = 2131362248;
			
			public const int tvRegisterTNC1 = 2131362247;
			
			public const int tvRegisterTNC2 = 2131362250;
			
			public const int tvRoutingNumber = 2131362612;
			
			public const int tvSaveInfo = 2131362613;
			
			public const int tvScheduledforText = 2131361975;
			
			public const int tvServiceDateText = 2131362117;
			
			public const int tvServiceText = 2131362109;
			
			public const int tvSimpleRewards = 2131362435;
			
			public const int tvIxteRelText = 2131362133;
			
			public const int tvState = 2131362614;
			
			public const int tvStatement = 2131362052;
			
			public const int tvStatementBalance = 2131362084;
			
			public const int tvStatementHistoryDataAmountDue = 2131362615;
			
			public const int tvStatementHistoryDataDeliveredDate = 2131362616;
			
			public const int tvStatementHistoryRowTitle = 2131362187;
			
			public const int tvStatementHistorySearch = 2131362190;
			
			public const int tvStatementPeriod = 2131362055;
			
			public const int tvStatementPeriodText = 2131362054;
			
			public const int tvStatus = 2131362180;
			
			public const int tvStatusText = 2131362179;
			
			public const int tvSummaryHeader1 = 2131362373;
			
			public const int tvSummaryLastUpdatedLabel = 2131362375;
			
			public const int tvSummaryMinimumPayment = 2131362381;
			
			public const int tvSummaryNextPaymentDue = 2131362383;
			
			public const int tvSummaryPlanEnrollment = 2131362378;
			
			public const int tvTempPassword = 2131362254;
			
			public const int tvTiLaTerms = 2131362617;
			
			public const int tvTotalAccountBalance = 2131362387;
			
			public const int tvTotalAmountDue = 2131362087;
			
			public const int tvTotalAmountDueMain = 2131362618;
			
			public const int tvTotalAmountDueTitle = 2131362086;
			
			public const int tvTotalAmountDue_Main = 2131362235;
			
			public const int tvUserInfo = 2131361882;
			
			public const int tvVerification = 2131362259;
			
			public const int tvVerifyMsg = 2131362261;
			
			public const int tvVersionNumberLabel = 2131362221;
			
			public const int tv_Terms_Conditions_simplicity_payment = 2131362619;
			
			public const int tv_Terms_Conditions_summary_payment = 2131362620;
			
			public const int tv_lastUpdated_payment = 2131362621;
			
			public const int tv_min_payment = 2131362622;
			
			public const int tv_nextPaymentDue_payment = 2131362623;
			
			public const int tv_pay_confirm_amount = 2131362624;
			
			public const int tv_pay_confirm_date = 2131362625;
			
			public const int tv_pay_confirm_due_date = 2131362626;
			
			public const int tv_pay_confirm_footer = 2131362627;
			
			public const int tv_pay_confirm_from = 2131362628;
			
			public const int tv_planEnrollment_payment = 2131362629;
			
			public const int tv_plansetup_1_payment = 2131362630;
			
			public const int tv_status = 2131362631;
			
			public const int tv_summary_header_1_payment = 2131362632;
			
			public const int tv_totalBalance_payment = 2131362633;
			
			public const int txtAddCheck = 2131362444;
			
			public const int txtAppPIN = 2131362408;
			
			public const int txtAutoPayment = 2131362286;
			
			public const int txtCardInfo = 2131362336;
			
			public const int txtChangeEmail = 2131362265;
			
			public const int txtCheckCancel = 2131361881;
			
			public const int txtCheckInfo = 2131362338;
			
			public const int txtContact = 2131362276;
			
			public const int txtContactMsg = 2131362148;
			
			public const int txtDoNOtModify = 2131362414;
			
			public const int txtDoNOtModifyCheckBox = 2131362415;
			
			public const int txtForgotMsg = 2131362045;
			
			public const int txtForgotPassword = 2131362634;
			
			public const int txtNewCharges = 2131362431;
			
			public const int txtOnline = 2131362420;
			
			public const int txtOnlineMail = 2131362422;
			
			public const int txtPaperLessSettings = 2131362428;
			
			public const int txtPaymentPlanAuthInfo = 2131362344;
			
			public const int txtPaymentPlanAuthTNC = 2131362346;
			
			public const int txtPaymentPlanAuthTNCmsg = 2131362348;
			
			public const int txtPaymentPlanNonSetupInfo = 2131362366;
			
			public const int txtPersonalInfo = 2131362252;
			
			public const int txtSave = 2131362635;
			
			public const int txtSavedPayment = 2131362283;
			
			public const int txtSimplicity = 2131362147;
			
			public const int txtStatementDF = 2131362280;
			
			public const int txtStatementPreference = 2131362636;
			
			public const int txtTermsConditions = 2131362637;
			
			public const int txtUserInfo = 2131362273;
			
			public const int txtUsernam = 2131362638;
			
			public const int txtViewCancel = 2131362146;
			
			public const int txtViewForgot = 2131362213;
			
			public const int txtViewForgotType = 2131362251;
			
			public const int txtViewPassword = 2131362215;
			
			public const int txtViewUserName = 2131362214;
			
			public const int txtYesEmailMe = 2131362412;
			
			public const int txtYesEmailMeCheckBox = 2131362413;
			
			public const int txt_paymentplan_nonsetup_enroll_payment = 2131362639;
			
			public const int txttermsConditions = 2131362426;
			
			public const int txtuserInfo = 2131362640;
			
			public const int up = 2131361800;
			
			public const int useCardAccountEndingIn = 2131361944;
			
			public const int useLogo = 2131361810;
			
			public const int usernameTextView = 2131362641;
			
			public const int versionNumberlbl = 2131362642;
			
			public const int webView1 = 2131362643;
			
			public const int webview = 2131362644;
			
			public const int withText = 2131361825;
			
			public const int zipTextView = 2131362645;
			
			public const int wrap_content = 2131361817;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Integer {
			
			public const int abc_config_activityDefaultDur = 2131427328;
			
			public const int abc_config_activityShortDur = 2131427329;
			
			public const int cancel_button_image_alpha = 2131427330;
			
			public const int status_bar_notification_info_maxnum = 2131427331;
		}
	}
}
#pragma warning restore 1591
