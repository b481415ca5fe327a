#pragma warning disable 1591

namespace IxteRel {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        public partial class Integer {
            
            static Integer() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Integer() {
            }
        }
        
        public class Drawable {
            
            // aapt resource value: 0x7f020000
            public const int collapse = 2130837504;
            
            // aapt resource value: 0x7f020001
            public const int down_collapse_arrow = 2130837505;
            
            // aapt resource value: 0x7f020002
            public const int expand = 2130837506;
            
            // aapt resource value: 0x7f020003
            public const int Greybutton = 2130837507;
            
            // aapt resource value: 0x7f020004
            public const int ic_action_action_close = 2130837508;
            
            // aapt resource value: 0x7f020005
            public const int ic_action_action_search = 2130837509;
            
            // aapt resource value: 0x7f020006
            public const int ic_arrow_down = 2130837510;
            
            // aapt resource value: 0x7f020007
            public const int ic_arrow_up = 2130837511;
            
            // aapt resource value: 0x7f020008
            public const int minus = 2130837512;
            
            // aapt resource value: 0x7f020009
            public const int plus = 2130837513;
            
            // aapt resource value: 0x7f02000a
            public const int right_collapse_arrow = 2130837514;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public class Layout {
            
            // aapt resource value: 0x7f030000
            public const int abc_action_bar_title_item = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int abc_action_bar_up_container = 2130903041;
            
            // aapt resource value: 0x7f030002
            public const int abc_action_bar_view_list_nav_layout = 2130903042;
            
            // aapt resource value: 0x7f030003
            public const int abc_action_menu_item_layout = 2130903043;
            
            // aapt resource value: 0x7f030004
            public const int abc_action_menu_layout = 2130903044;
            
            // aapt resource value: 0x7f030005
            public const int abc_action_mode_bar = 2130903045;
            
            // aapt resource value: 0x7f030006
            public const int abc_action_mode_close_item_material = 2130903046;
            
            // aapt resource value: 0x7f030007
            public const int abc_activity_chooser_view = 2130903047;
            
            // aapt resource value: 0x7f030008
            public const int abc_activity_chooser_view_list_item = 2130903048;
            
            // aapt resource value: 0x7f030009
            public const int abc_alert_dialog_button_bar_material = 2130903049;
            
            // aapt resource value: 0x7f03000a
            public const int abc_alert_dialog_material = 2130903050;
            
            // aapt resource value: 0x7f03000b
            public const int abc_alert_dialog_title_material = 2130903051;
            
            // aapt resource value: 0x7f03000c
            public const int abc_dialog_title_material = 2130903052;
            
            // aapt resource value: 0x7f03000d
            public const int abc_expanded_menu_layout = 2130903053;
            
            // aapt resource value: 0x7f03000e
            public const int abc_list_menu_item_checkbox = 2130903054;
            
            // aapt resource value: 0x7f03000f
            public const int abc_list_menu_item_icon = 2130903055;
            
            // aapt resource value: 0x7f030010
            public const int abc_list_menu_item_layout = 2130903056;
            
            // aapt resource value: 0x7f030011
            public const int abc_list_menu_item_radio = 2130903057;
            
            // aapt resource value: 0x7f030012
            public const int abc_popup_menu_header_item_layout = 2130903058;
            
            // aapt resource value: 0x7f030013
            public const int abc_popup_menu_item_layout = 2130903059;
            
            // aapt resource value: 0x7f030014
            public const int abc_screen_content_include = 2130903060;
            
            // aapt resource value: 0x7f030015
            public const int abc_screen_simple = 2130903061;
            
            // aapt resource value: 0x7f030016
            public const int abc_screen_simple_overlay_action_mode = 2130903062;
            
            // aapt resource value: 0x7f030017
            public const int abc_screen_toolbar = 2130903063;
            
            // aapt resource value: 0x7f030018
            public const int abc_search_dropdown_item_icons_2line = 2130903064;
            
            // aapt resource value: 0x7f030019
            public const int abc_search_view = 2130903065;
            
            // aapt resource value: 0x7f03001a
            public const int abc_select_dialog_material = 2130903066;
            
            // aapt resource value: 0x7f030066
            public const int accountterms = 2130903142;
            
            // aapt resource value: 0x7f030067
            public const int activity_document_viewer = 2130903143;
            
            // aapt resource value: 0x7f030068
            public const int activity_paynowAddCard = 2130903144;
            
            // aapt resource value: 0x7f030069
            public const int ActivityForgotPassCode = 2130903145;
            
            // aapt resource value: 0x7f03006a
            public const int ActivityForgotRecovery = 2130903146;
            
            // aapt resource value: 0x7f03001b
            public const int AddChecking = 2130903067;
            
            // aapt resource value: 0x7f03001c
            public const int AddNewCard = 2130903068;
            
            // aapt resource value: 0x7f03006b
            public const int AlertCustomLayout = 2130903147;
            
            // aapt resource value: 0x7f03006c
            public const int APSelectPaymentMethod = 2130903148;
            
            // aapt resource value: 0x7f03001d
            public const int AutomaticPaymentConfirmation = 2130903069;
            
            // aapt resource value: 0x7f03001e
            public const int AutomaticPaymentReviewDetails = 2130903070;
            
            // aapt resource value: 0x7f03006d
            public const int AutomaticPaymentReviewPage = 2130903149;
            
            // aapt resource value: 0x7f03001f
            public const int AutomaticPaymentSelectPayment = 2130903071;
            
            // aapt resource value: 0x7f030020
            public const int AutomaticPaymentSetup = 2130903072;
            
            // aapt resource value: 0x7f03006e
            public const int AutomaticPaymentSetUpPage = 2130903150;
            
            // aapt resource value: 0x7f030021
            public const int CardList = 2130903073;
            
            // aapt resource value: 0x7f03006f
            public const int CardListChildRow = 2130903151;
            
            // aapt resource value: 0x7f030022
            public const int CardListDetails = 2130903074;
            
            // aapt resource value: 0x7f030023
            public const int CardListGroup = 2130903075;
            
            // aapt resource value: 0x7f030070
            public const int CardListHeaderRow = 2130903152;
            
            // aapt resource value: 0x7f030024
            public const int ChangePasscode = 2130903076;
            
            // aapt resource value: 0x7f030025
            public const int CheckingDetailItem = 2130903077;
            
            // aapt resource value: 0x7f030071
            public const int CheckingList = 2130903153;
            
            // aapt resource value: 0x7f030026
            public const int CheckingListGroup = 2130903078;
            
            // aapt resource value: 0x7f030072
            public const int ClaimHistoryPanel = 2130903154;
            
            // aapt resource value: 0x7f030073
            public const int ClaimsHistoryChildRow = 2130903155;
            
            // aapt resource value: 0x7f030074
            public const int ClaimsHistoryRow = 2130903156;
            
            // aapt resource value: 0x7f030027
            public const int ContactInformation = 2130903079;
            
            // aapt resource value: 0x7f030028
            public const int DocumentViewer = 2130903080;
            
            // aapt resource value: 0x7f030075
            public const int ExpandableGroupRow = 2130903157;
            
            // aapt resource value: 0x7f030029
            public const int ForgotMemberCredentials = 2130903081;
            
            // aapt resource value: 0x7f03002a
            public const int fragment_AccountSummary = 2130903082;
            
            // aapt resource value: 0x7f03002b
            public const int fragment_ClaimHistory = 2130903083;
            
            // aapt resource value: 0x7f03002c
            public const int fragment_ClaimHistoryHeader = 2130903084;
            
            // aapt resource value: 0x7f03002d
            public const int fragment_ClaimHistoryList = 2130903085;
            
            // aapt resource value: 0x7f03002e
            public const int fragment_ClaimHistorySearch = 2130903086;
            
            // aapt resource value: 0x7f03002f
            public const int fragment_ContactSimplicity = 2130903087;
            
            // aapt resource value: 0x7f030076
            public const int fragment_payment_history = 2130903158;
            
            // aapt resource value: 0x7f030030
            public const int fragment_PaymentHistory = 2130903088;
            
            // aapt resource value: 0x7f030031
            public const int fragment_PaymentHistoryHeader = 2130903089;
            
            // aapt resource value: 0x7f030032
            public const int fragment_PaymentHistoryList = 2130903090;
            
            // aapt resource value: 0x7f030033
            public const int fragment_PaymentHistorySearch = 2130903091;
            
            // aapt resource value: 0x7f030034
            public const int fragment_ReceivedPayment = 2130903092;
            
            // aapt resource value: 0x7f030035
            public const int fragment_StateDetails = 2130903093;
            
            // aapt resource value: 0x7f030077
            public const int fragment_statement_history = 2130903159;
            
            // aapt resource value: 0x7f030036
            public const int fragment_StatementHeader = 2130903094;
            
            // aapt resource value: 0x7f030037
            public const int fragment_StatementHistory = 2130903095;
            
            // aapt resource value: 0x7f030038
            public const int fragment_StatementList = 2130903096;
            
            // aapt resource value: 0x7f030039
            public const int Home = 2130903097;
            
            // aapt resource value: 0x7f03003a
            public const int InformationDetails = 2130903098;
            
            // aapt resource value: 0x7f03003b
            public const int Landing = 2130903099;
            
            // aapt resource value: 0x7f030078
            public const int Login = 2130903160;
            
            // aapt resource value: 0x7f030079
            public const int MemberContactDetailsLayout = 2130903161;
            
            // aapt resource value: 0x7f03003c
            public const int MemberCredentialInfo = 2130903100;
            
            // aapt resource value: 0x7f03003d
            public const int MemberProfileInfo = 2130903101;
            
            // aapt resource value: 0x7f03007a
            public const int MemberTempInfo = 2130903162;
            
            // aapt resource value: 0x7f03003e
            public const int MemberTempPasswordChange = 2130903102;
            
            // aapt resource value: 0x7f03003f
            public const int MemberVerification = 2130903103;
            
            // aapt resource value: 0x7f03007b
            public const int Menulayout = 2130903163;
            
            // aapt resource value: 0x7f03007c
            public const int MyInfo = 2130903164;
            
            // aapt resource value: 0x7f030040
            public const int MyInformation = 2130903104;
            
            // aapt resource value: 0x7f03007d
            public const int MyInfoView = 2130903165;
            
            // aapt resource value: 0x7f03007e
            public const int myPopupMenu = 2130903166;
            
            // aapt resource value: 0x7f030041
            public const int MyProfile = 2130903105;
            
            // aapt resource value: 0x7f03007f
            public const int MyProfileLayout = 2130903167;
            
            // aapt resource value: 0x7f030042
            public const int notification_action = 2130903106;
            
            // aapt resource value: 0x7f030043
            public const int notification_action_tombstone = 2130903107;
            
            // aapt resource value: 0x7f030044
            public const int notification_media_action = 2130903108;
            
            // aapt resource value: 0x7f030045
            public const int notification_media_cancel_action = 2130903109;
            
            // aapt resource value: 0x7f030046
            public const int notification_template_big_media = 2130903110;
            
            // aapt resource value: 0x7f030047
            public const int notification_template_big_media_custom = 2130903111;
            
            // aapt resource value: 0x7f030048
            public const int notification_template_big_media_narrow = 2130903112;
            
            // aapt resource value: 0x7f030049
            public const int notification_template_big_media_narrow_custom = 2130903113;
            
            // aapt resource value: 0x7f03004a
            public const int notification_template_custom_big = 2130903114;
            
            // aapt resource value: 0x7f03004b
            public const int notification_template_icon_group = 2130903115;
            
            // aapt resource value: 0x7f03004c
            public const int notification_template_lines_media = 2130903116;
            
            // aapt resource value: 0x7f03004d
            public const int notification_template_media = 2130903117;
            
            // aapt resource value: 0x7f03004e
            public const int notification_template_media_custom = 2130903118;
            
            // aapt resource value: 0x7f03004f
            public const int notification_template_part_chronometer = 2130903119;
            
            // aapt resource value: 0x7f030050
            public const int notification_template_part_time = 2130903120;
            
            // aapt resource value: 0x7f030051
            public const int passcode_main = 2130903121;
            
            // aapt resource value: 0x7f030080
            public const int PasscodeChangeLayout = 2130903168;
            
            // aapt resource value: 0x7f030052
            public const int PasscodeForgot = 2130903122;
            
            // aapt resource value: 0x7f030053
            public const int PasscodeSignIn = 2130903123;
            
            // aapt resource value: 0x7f030081
            public const int payment_confirmation = 2130903169;
            
            // aapt resource value: 0x7f030082
            public const int payment_received_summary = 2130903170;
            
            // aapt resource value: 0x7f030083
            public const int PaymentHistoryChildRow = 2130903171;
            
            // aapt resource value: 0x7f030084
            public const int PaymentHistoryDataRow = 2130903172;
            
            // aapt resource value: 0x7f030085
            public const int PaymentHistoryRow = 2130903173;
            
            // aapt resource value: 0x7f030086
            public const int PaymentInfo = 2130903174;
            
            // aapt resource value: 0x7f030054
            public const int PaymentInformation = 2130903124;
            
            // aapt resource value: 0x7f030087
            public const int PaymentMethodRow = 2130903175;
            
            // aapt resource value: 0x7f030055
            public const int PaymentPlanAuthorization = 2130903125;
            
            // aapt resource value: 0x7f030056
            public const int PaymentPlanConfirmation = 2130903126;
            
            // aapt resource value: 0x7f030057
            public const int PaymentPlanEnrollment = 2130903127;
            
            // aapt resource value: 0x7f030088
            public const int PaymentSettingsCheckingChildRow = 2130903176;
            
            // aapt resource value: 0x7f030089
            public const int PayNow = 2130903177;
            
            // aapt resource value: 0x7f03008a
            public const int PayNowAddCheckingLayout = 2130903178;
            
            // aapt resource value: 0x7f030058
            public const int PayNowConfirmation = 2130903128;
            
            // aapt resource value: 0x7f030059
            public const int PayNowDynamic = 2130903129;
            
            // aapt resource value: 0x7f03005a
            public const int psts_tab = 2130903130;
            
            // aapt resource value: 0x7f03008b
            public const int reg_profile_info_layout = 2130903179;
            
            // aapt resource value: 0x7f03008c
            public const int reg_profile_member_credential_layout = 2130903180;
            
            // aapt resource value: 0x7f03008d
            public const int regDocViewer = 2130903181;
            
            // aapt resource value: 0x7f03008e
            public const int RegMemberVerification = 2130903182;
            
            // aapt resource value: 0x7f03008f
            public const int sd_new_charges_screen_layout = 2130903183;
            
            // aapt resource value: 0x7f030090
            public const int SDPaperlessSettingsLayout = 2130903184;
            
            // aapt resource value: 0x7f03005b
            public const int select_dialog_item_material = 2130903131;
            
            // aapt resource value: 0x7f03005c
            public const int select_dialog_multichoice_material = 2130903132;
            
            // aapt resource value: 0x7f03005d
            public const int select_dialog_singlechoice_material = 2130903133;
            
            // aapt resource value: 0x7f03005e
            public const int SetAppPasscode = 2130903134;
            
            // aapt resource value: 0x7f030091
            public const int SetPasscodeLayout = 2130903185;
            
            // aapt resource value: 0x7f03005f
            public const int StatementDeliveryNewCharges = 2130903135;
            
            // aapt resource value: 0x7f030060
            public const int StatementDeliveryPaperless = 2130903136;
            
            // aapt resource value: 0x7f030061
            public const int StatementDeliveryPreferences = 2130903137;
            
            // aapt resource value: 0x7f030092
            public const int StatementDetailsFragment = 2130903186;
            
            // aapt resource value: 0x7f030062
            public const int support_simple_spinner_dropdown_item = 2130903138;
            
            // aapt resource value: 0x7f030093
            public const int tabs = 2130903187;
            
            // aapt resource value: 0x7f030063
            public const int TermsCondition = 2130903139;
            
            // aapt resource value: 0x7f030064
            public const int Test = 2130903140;
            
            // aapt resource value: 0x7f030065
            public const int ViewChecking = 2130903141;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public class Menu {
            
            // aapt resource value: 0x7f0d0002
            public const int action_items = 2131558402;
            
            // aapt resource value: 0x7f0d0000
            public const int activity_main_actions = 2131558400;
            
            // aapt resource value: 0x7f0d0003
            public const int example_popup = 2131558403;
            
            // aapt resource value: 0x7f0d0004
            public const int main_menu = 2131558404;
            
            // aapt resource value: 0x7f0d0005
            public const int pop_menu = 2131558405;
            
            // aapt resource value: 0x7f0d0006
            public const int popup_menu = 2131558406;
            
            // aapt resource value: 0x7f0d0007
            public const int RefreshIcon = 2131558407;
            
            // aapt resource value: 0x7f0d0001
            public const int CustomPopupMenu = 2131558401;
            
            static Menu() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        public class String {
            
            // aapt resource value: 0x7f050000
            public const int abc_action_bar_home_description = 2131034112;
            
            // aapt resource value: 0x7f050001
            public const int abc_action_bar_home_description_format = 2131034113;
            
            // aapt resource value: 0x7f050002
            public const int abc_action_bar_home_subtitle_description_format = 2131034114;
            
            // aapt resource value: 0x7f050003
            public const int abc_action_bar_up_description = 2131034115;
            
            // aapt resource value: 0x7f050004
            public const int abc_action_menu_overflow_description = 2131034116;
            
            // aapt resource value: 0x7f050005
            public const int abc_action_mode_done = 2131034117;
            
            // aapt resource value: 0x7f050006
            public const int abc_activity_chooser_view_see_all = 2131034118;
            
            // aapt resource value: 0x7f050007
            public const int abc_activitychooserview_choose_application = 2131034119;
            
            // aapt resource value: 0x7f050008
            public const int abc_capital_off = 2131034120;
            
            // aapt resource value: 0x7f050009
            public const int abc_capital_on = 2131034121;
            
            // aapt resource value: 0x7f050015
            public const int abc_font_family_body_1_material = 2131034133;
            
            // aapt resource value: 0x7f050016
            public const int abc_font_family_body_2_material = 2131034134;
            
            // aapt resource value: 0x7f050017
            public const int abc_font_family_button_material = 2131034135;
            
            // aapt resource value: 0x7f050018
            public const int abc_font_family_caption_material = 2131034136;
            
            // aapt resource value: 0x7f050019
            public const int abc_font_family_display_1_material = 2131034137;
            
            // aapt resource value: 0x7f05001a
            public const int abc_font_family_display_2_material = 2131034138;
            
            // aapt resource value: 0x7f05001b
            public const int abc_font_family_display_3_material = 2131034139;
            
            // aapt resource value: 0x7f05001c
            public const int abc_font_family_display_4_material = 2131034140;
            
            // aapt resource value: 0x7f05001d
            public const int abc_font_family_headline_material = 2131034141;
            
            // aapt resource value: 0x7f05001e
            public const int abc_font_family_menu_material = 2131034142;
            
            // aapt resource value: 0x7f05001f
            public const int abc_font_family_subhead_material = 2131034143;
            
            // aapt resource value: 0x7f050020
            public const int abc_font_family_title_material = 2131034144;
            
            // aapt resource value: 0x7f05000a
            public const int abc_search_hint = 2131034122;
            
            // aapt resource value: 0x7f05000b
            public const int abc_searchview_description_clear = 2131034123;
            
            // aapt resource value: 0x7f05000c
            public const int abc_searchview_description_query = 2131034124;
            
            // aapt resource value: 0x7f05000d
            public const int abc_searchview_description_search = 2131034125;
            
            // aapt resource value: 0x7f05000e
            public const int abc_searchview_description_submit = 2131034126;
            
            // aapt resource value: 0x7f05000f
            public const int abc_searchview_description_voice = 2131034127;
            
            // aapt resource value: 0x7f050010
            public const int abc_shareactionprovider_share_with = 2131034128;
            
            // aapt resource value: 0x7f050011
            public const int abc_shareactionprovider_share_with_application = 2131034129;
            
            // aapt resource value: 0x7f050012
            public const int abc_toolbar_collapse_description = 2131034130;
            
            // aapt resource value: 0x7f050027
            public const int action_edit = 2131034151;
            
            // aapt resource value: 0x7f050028
            public const int action_refresh = 2131034152;
            
            // aapt resource value: 0x7f050026
            public const int ApplicationName = 2131034150;
            
            // aapt resource value: 0x7f05002e
            public const int APTermsConditions = 2131034158;
            
            // aapt resource value: 0x7f05002f
            public const int close_drawer = 2131034159;
            
            // aapt resource value: 0x7f05002a
            public const int closeDrawer = 2131034154;
            
            // aapt resource value: 0x7f050025
            public const int Hello = 2131034149;
            
            // aapt resource value: 0x7f050021
            public const int library_name = 2131034145;
            
            // aapt resource value: 0x7f050030
            public const int open_drawer = 2131034160;
            
            // aapt resource value: 0x7f050029
            public const int openDrawer = 2131034153;
            
            // aapt resource value: 0x7f050022
            public const int PasscodeHeader = 2131034146;
            
            // aapt resource value: 0x7f050024
            public const int passcode_cancel = 2131034148;
            
            // aapt resource value: 0x7f050023
            public const int passcode_clear = 2131034147;
            
            // aapt resource value: 0x7f050013
            public const int search_menu_title = 2131034131;
            
            // aapt resource value: 0x7f050014
            public const int status_bar_notification_info_overflow = 2131034132;
            
            // aapt resource value: 0x7f05002d
            public const int TermsDetails = 2131034157;
            
            // aapt resource value: 0x7f05002c
            public const int TermsMsg = 2131034156;
            
            // aapt resource value: 0x7f05002b
            public const int TermsTxt = 2131034155;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
