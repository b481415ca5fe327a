// Stand-in for the Simplicity web service: sign-in, account access, registration, terms and profile settings.
using System.Text.Json.Nodes;

namespace SimplicityApi;

public static class AccountHandlers
{
    public static void Map(Dictionary<string, (bool Public, Handler Run)> r)
    {
        r["MemberDefault/MemberLoginDetails"] = (true, MemberLoginDetails);
        r["MemberDefault/GetApplicationVersion"] = (true, c => J.Flat(("Successversionnumber", c.Store.ApplicationVersion)));
        r["MemberDefault/ForgotUserDetails"] = (true, ForgotUserDetails);
        r["MemberAccountSettings/ChangePasswordAction"] = (false, ChangePasswordAction);
        r["MemberDefault/PostEligibility"] = (true, PostEligibility);
        r["MemberAccountSettings/PaperlessTerms"] = (true, PaperlessTerms);
        r["MemberDefault/IOSSubmitRegistrationDetails"] = (true, SubmitRegistration);
        r["MemberAccountSettings/ConfirmMobileUser"] = (true, ConfirmMobileUser);
        r["MemberDefault/UpdateUserEmail"] = (true, UpdateUserEmail);
        r["MemberDefault/IOSResendConfirmation"] = (true, ResendConfirmation);
        r["MemberDefault/SelectOptionEnrollment"] = (false, SelectOptionEnrollment);
        r["MemberAccountSettings/ProfileDetails"] = (false, ProfileDetails);
        r["MemberAccountSettings/NotifcationUpdate"] = (false, NotificationUpdate);
    }

    // Keys of the member dictionary the app caches as MemberDetails (every value a string).
    public static readonly string[] MemberKeys =
    {
        "InsuredRid", "MemberID", "Groupnumber", "userName", "Password", "FirstName", "LastName", "emailaddress", "EmployerName",
        "Addressline1", "Addressline2", "City", "State", "Zip", "phoneNumber", "extension", "mobileNumber",
        "isLocked", "IsActive", "ForgotPassword", "CPTermsAgreed", "PayFull", "PlanEnrollmentDate", "PlanModifiedDate",
        "IsAutomaticPay", "ReceiveMode", "NotificationFrequency",
    };

    public static JsonObject MemberDict(JsonObject m, bool withCredentials = true)
    {
        var o = new JsonObject();
        foreach (var k in MemberKeys) o[k] = J.S(m, k) ?? "";
        if (!withCredentials) { o["userName"] = ""; o["Password"] = ""; }
        if (o["CPTermsAgreed"]!.GetValue<string>() != "True") o["CPTermsAgreed"] = "False";
        o["isError"] = "False";
        o["errorBrief"] = "";
        return o;
    }

    static JsonObject ErrorDict(string brief)
    {
        var o = new JsonObject();
        foreach (var k in MemberKeys) o[k] = "";
        o["isLocked"] = "False"; o["IsActive"] = "False"; o["ForgotPassword"] = "False"; o["CPTermsAgreed"] = "False";
        o["isError"] = "True";
        o["errorBrief"] = brief;
        return o;
    }

    // ---- credentials ----
    static bool PasswordMatches(JsonObject m, string plain)
    {
        if (m == null || plain == null || !MemberStore.IsRegistered(m) || J.S(m, "Password") != plain) return false;
        var expires = J.S(m, "TempPasswordExpires");
        return string.IsNullOrEmpty(expires) || !DateTime.TryParse(expires, MemberStore.Inv, System.Globalization.DateTimeStyles.None, out var e) || e > DateTime.Now;
    }

    public static bool IsValidPassword(string p) =>
        p != null && p.Length >= 8 && p.Any(char.IsUpper) && p.Any(char.IsLower) && p.Any(ch => !char.IsLetterOrDigit(ch) && !char.IsWhiteSpace(ch));

    /// <summary>The token call: the password arrives encrypted with the sign-in passphrase.</summary>
    public static string IssueToken(MemberStore store, string user, string cipher)
    {
        var m = store.FindByUsername(user);
        if (m == null) return null;
        var plain = Crypto.Decrypt(cipher, Crypto.SignIn);
        return PasswordMatches(m, plain) ? store.IssueToken(m) : null;
    }

    static JsonNode MemberLoginDetails(Call c)
    {
        var m = c.Store.FindByUsername(c.S("UserName"));
        var plain = Crypto.Decrypt(c.S("UserPassword"), Crypto.SignIn, Crypto.ProfileRelogin);
        if (!PasswordMatches(m, plain)) return ErrorDict("The User Name or Password you entered does not match our records.");
        return MemberDict(m);
    }

    // ---- account access ----
    static JsonNode ForgotUserDetails(Call c)
    {
        var m = c.Store.FindByIds(c.S("GroupNumber"), c.S("memberID"));
        if (m == null || !MemberStore.IsRegistered(m) || string.IsNullOrEmpty(J.S(m, "emailaddress")))
            return J.Flat(("Success", "False"), ("errorBrief", "No account matches that member id and group number."));
        var name = $"{J.S(m, "FirstName")} {J.S(m, "LastName")}";
        if (!string.IsNullOrEmpty(c.S("isUserNamechecked")))
            c.Store.Mail(J.S(m, "emailaddress"), "Your SIMPLICITY username",
                $"Dear {name},\n\nYour SIMPLICITY username is: {J.S(m, "userName")}\n");
        if (!string.IsNullOrEmpty(c.S("isPasswordchecked")))
        {
            var temp = Crypto.TempPassword();
            m["Password"] = temp;
            m["ForgotPassword"] = "True";
            m["TempPasswordExpires"] = DateTime.Now.AddHours(24).ToString("MM/dd/yyyy HH:mm:ss", MemberStore.Inv);
            c.Store.Mail(J.S(m, "emailaddress"), "Your SIMPLICITY temporary password",
                $"Dear {name},\n\nYour temporary password is: {temp}\nIt remains active for 24 hours. Sign in with it and choose a new password.\n");
        }
        return J.Flat(("Success", "True"), ("errorBrief", ""));
    }

    static JsonNode ChangePasswordAction(Call c)
    {
        var m = c.Member;
        var user = c.S("userName");
        if (!string.IsNullOrEmpty(user) && !string.Equals(user, J.S(m, "userName"), StringComparison.OrdinalIgnoreCase))
            return J.Flat(("Success", "False"), ("errorBrief", "Wrong user."));
        if (!PasswordMatches(m, c.S("CurrentPassword")))
            return J.Flat(("Success", "False"), ("errorBrief", "Current password is not correct."));
        var next = Crypto.Decrypt(c.S("NewPassword"), Crypto.PasswordsAndPayNowCard);
        if (!IsValidPassword(next))
            return J.Flat(("Success", "False"), ("errorBrief", "Password must be at least 8 characters and contain an uppercase, lowercase and special character."));
        m["Password"] = next;
        m["ForgotPassword"] = "False";
        m["TempPasswordExpires"] = "";
        return J.Flat(("Success", "True"), ("errorBrief", ""));
    }

    // ---- registration ----
    static JsonNode PostEligibility(Call c)
    {
        var m = c.Store.FindByIds(c.S("Groupnumber"), c.S("MemberID"), c.S("DateOfBirth") ?? "");
        if (m == null) return ErrorDict("The information you entered does not match our records.");
        var o = MemberDict(m, withCredentials: false);
        o["IsActive"] = MemberStore.IsRegistered(m) && J.S(m, "IsActive") == "True" ? "True" : "False";
        o["ForgotPassword"] = "False";
        return o;
    }

    static JsonNode SubmitRegistration(Call c)
    {
        var m = c.Store.FindByRid(c.S("InsuredRid"));
        if (m == null || !string.Equals(J.S(m, "MemberID"), c.S("MemberID"), StringComparison.OrdinalIgnoreCase)
            || !string.Equals(J.S(m, "Groupnumber"), c.S("Groupnumber"), StringComparison.OrdinalIgnoreCase))
            return J.Flat(("Success", "False"), ("errorBrief", "Member not found."));
        if (MemberStore.IsRegistered(m) && J.S(m, "IsActive") == "True")
            return J.Flat(("Success", "False"), ("errorBrief", "You already have a registered account."));
        var user = c.S("userName")?.Trim();
        var other = c.Store.FindByUsername(user);
        if (string.IsNullOrEmpty(user) || (other != null && other != m))
            return J.Flat(("Success", "False"), ("errorBrief", "That username is already taken."));
        var password = c.S("Password");
        var email = c.S("emailaddress")?.Trim();
        if (!IsValidPassword(password) || string.IsNullOrEmpty(email) || !email.Contains('@'))
            return J.Flat(("Success", "False"), ("errorBrief", "Password or email address not valid."));

        m["userName"] = user;
        m["Password"] = password;
        m["emailaddress"] = email;
        m["phoneNumber"] = c.S("phoneNumber") ?? "";
        m["extension"] = c.S("extension") ?? "";
        m["mobileNumber"] = c.S("mobileNumber") ?? "";
        if (J.True(c.Body, "isAddressModified")) CopyAddress(c.Body, m);
        m["IsActive"] = "False";
        m["CPTermsAgreed"] = "False";
        m["ForgotPassword"] = "False";
        m["TempPasswordExpires"] = "";
        m["RegisteredFrom"] = c.S("RegisteredFrom") ?? "App";
        SendPasscode(c.Store, m);
        return J.Flat(("Success", "True"), ("errorBrief", ""));
    }

    static void CopyAddress(JsonObject from, JsonObject m)
    {
        m["Addressline1"] = J.S(from, "Addressline1") ?? "";
        m["Addressline2"] = J.S(from, "Addressline2") ?? "";
        m["City"] = J.S(from, "City") ?? "";
        var st = (J.S(from, "State") ?? "").Trim();
        m["State"] = (st.Length > 2 ? st[..2] : st).ToUpperInvariant();
        m["Zip"] = J.S(from, "Zip") ?? "";
    }

    static void SendPasscode(MemberStore store, JsonObject m)
    {
        var code = Crypto.RandomDigits(6);
        m["Passcode"] = code;
        store.Mail(J.S(m, "emailaddress"), "Your SIMPLICITY registration passcode",
            $"Dear {J.S(m, "FirstName")} {J.S(m, "LastName")},\n\nThank you for registering with SIMPLICITY (username {J.S(m, "userName")}).\n" +
            $"Your confirmation passcode is: {code}\nEnter it in the app to activate your account.\n");
    }

    static JsonObject PendingAccount(Call c, string userKey)
    {
        var m = c.Store.FindByUsername(c.S(userKey));
        return m != null && J.S(m, "IsActive") != "True" ? m : null;
    }

    static JsonNode ConfirmMobileUser(Call c)
    {
        var m = PendingAccount(c, "UserName");
        var code = c.S("UserPassword")?.Trim();
        // The reply is the request model with the outcome filled in.
        if (m == null || string.IsNullOrEmpty(code) || J.S(m, "Passcode") != code)
            return J.Flat(("UserName", c.S("UserName")), ("UserPassword", code), ("IsActive", "False"), ("isError", "True"), ("errorBrief", "Unable to verify your passcode."));
        m["IsActive"] = "True";
        m["Passcode"] = "";
        return J.Flat(("UserName", c.S("UserName")), ("UserPassword", code), ("IsActive", "True"), ("isError", "False"), ("errorBrief", ""));
    }

    static JsonNode UpdateUserEmail(Call c)
    {
        var m = PendingAccount(c, "username");
        var email = c.S("emailaddress")?.Trim();
        if (m == null || string.IsNullOrEmpty(email) || !email.Contains('@')) return new JsonObject(); // {} is the app's failure
        m["emailaddress"] = email;
        SendPasscode(c.Store, m);
        return J.Flat(("Success", "True"), ("emailaddress", email));
    }

    static JsonNode ResendConfirmation(Call c)
    {
        var m = PendingAccount(c, "username");
        if (m == null) return new JsonObject();
        SendPasscode(c.Store, m);
        return J.Flat(("Success", "True"), ("emailaddress", J.S(m, "emailaddress")));
    }

    static JsonNode SelectOptionEnrollment(Call c)
    {
        if (!J.True(c.Body, "IsTCAccepted")) return J.Flat(("Success", "False"));
        // The same call enrols in the payment plan (PaymentPlanAuthActivity: ForEnrollment true, terms "Payment Plan").
        if (J.True(c.Body, "ForEnrollment") || string.Equals(c.S("TermsAndConditions"), "Payment Plan", StringComparison.OrdinalIgnoreCase))
        {
            var line = PaymentHandlers.EnrollPlan(c.Store, c.Member);
            c.Store.Mail(J.S(c.Member, "emailaddress"), "Your SIMPLICITY payment plan", $"Dear {J.S(c.Member, "FirstName")},\n\n{line}\n");
        }
        else c.Member["CPTermsAgreed"] = "True";
        J.ArrayOf(c.Member, "Enrollments").Add(new JsonObject
        {
            ["TermsAndConditions"] = c.S("TermsAndConditions"),
            ["EnrollmentStartDate"] = c.S("EnrollmentStartDate"),
            ["EnrolledBy"] = c.S("EnrolledBy"),
            ["IPAddress"] = c.S("IPAddress"),
            ["RecordedOn"] = MemberStore.Today,
        });
        return J.Flat(("Success", "True"));
    }

    // ---- terms documents ----
    static readonly Dictionary<string, string> Terms = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Registration"] = "E-Sign Terms and Conditions",
        ["Payment Plan"] = "Payment Plan Terms and Conditions",
        ["Automatic Payment"] = "Automatic Payment Terms and Conditions",
        ["Paperless Terms And Conditions"] = "Paperless Terms and Conditions",
    };

    static string Slug(string fileName) => new string(fileName.Where(char.IsLetterOrDigit).ToArray());

    public static string TermsTitle(string slug) => Terms.Where(t => Slug(t.Key) == slug).Select(t => t.Value).FirstOrDefault();

    public static List<string> TermsLines(string title) => new()
    {
        "SIMPLICITY - " + title,
        "",
        "These terms govern your use of the SIMPLICITY member services.",
        "By continuing you agree to receive documents and notices electronically",
        "and to the conditions described for this service.",
        "",
        "Questions: 1-800-555-0100",
    };

    static JsonNode PaperlessTerms(Call c)
    {
        var name = c.S("FileName") ?? "";
        return J.Flat(("SuccessPaperlessPDFUrl", Terms.ContainsKey(name) ? $"{c.BaseUrl}/docs/terms/{Slug(name)}.pdf" : null));
    }

    // ---- profile ----
    static JsonNode ProfileDetails(Call c)
    {
        var m = c.Member;
        var newEmail = c.S("newEmailaddress")?.Trim();
        if (!string.IsNullOrEmpty(newEmail) && !newEmail.Contains('@')) return J.Flat(("Success", "False"), ("errorBrief", "Email address not valid."));
        CopyAddress(c.Body, m);
        m["phoneNumber"] = c.S("phoneNumber") ?? "";
        m["mobileNumber"] = c.S("mobileNumber") ?? "";
        if (!string.IsNullOrEmpty(newEmail)) m["emailaddress"] = newEmail;
        return J.Flat(("Success", "True"), ("errorBrief", ""));
    }

    static JsonNode NotificationUpdate(Call c)
    {
        var freq = c.S("NotificationFrequency");
        var mode = c.S("ReceiveMode");
        if (freq != "1" && freq != "2") return J.Flat(("Success", "False"));
        if (mode != "Online Only" && mode != "Online and Mail") return J.Flat(("Success", "False"));
        c.Member["NotificationFrequency"] = freq;
        c.Member["ReceiveMode"] = mode;
        return J.Flat(("Success", "True"));
    }
}
