// Stand-in for the Simplicity web service: decryption of the app's AES fields, card and routing number checks.
using System.Security.Cryptography;
using System.Text;

namespace SimplicityApi;

public static class Crypto
{
    // Passphrase literals the app's screens use (see the contract).
    public const string SignIn = "YOUR_SECRET_KEY";
    public const string ProfileRelogin = "<secret-key>";
    public const string PasswordsAndPayNowCard = "YOUR_ENCRYPTION_KEY";
    public const string AddNewCard = "YOUR_ENCRYPTION_PASSPHRASE";

    public static string HashSha256(string text, int length)
    {
        var hex = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        return hex.Substring(0, Math.Min(length, hex.Length));
    }

    // Base64(IV(16) || AES-256-CBC-PKCS7(UTF-8 text)), key = UTF-8(getHashSha256(passphrase, 31)) in a zeroed 32-byte array.
    // Returns null when the value is not a cipher text made with this passphrase.
    public static string Decrypt(string cipherText, string passphrase)
    {
        if (string.IsNullOrEmpty(cipherText)) return null;
        byte[] all;
        try { all = Convert.FromBase64String(cipherText.Trim()); } catch (FormatException) { return null; }
        if (all.Length < 32 || (all.Length - 16) % 16 != 0) return null;
        var key = new byte[32];
        var kb = Encoding.UTF8.GetBytes(HashSha256(passphrase, 31));
        Array.Copy(kb, key, Math.Min(32, kb.Length));
        try
        {
            using var aes = Aes.Create();
            aes.Key = key;
            var plain = aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16), PaddingMode.PKCS7);
            return new UTF8Encoding(false, true).GetString(plain);
        }
        catch (CryptographicException) { return null; }
        catch (ArgumentException) { return null; }
    }

    // Tries each passphrase in turn and keeps the first whose padding (and UTF-8) is valid.
    public static string Decrypt(string cipherText, params string[] passphrases)
    {
        foreach (var p in passphrases)
        {
            var s = Decrypt(cipherText, p);
            if (s != null) return s;
        }
        return null;
    }

    // The matching encryption, used only to check the scheme.
    public static string Encrypt(string plainText, string passphrase, string iv)
    {
        var key = new byte[32];
        var kb = Encoding.UTF8.GetBytes(HashSha256(passphrase, 31));
        Array.Copy(kb, key, Math.Min(32, kb.Length));
        var ivb = new byte[16];
        var ib = Encoding.UTF8.GetBytes(iv);
        Array.Copy(ib, ivb, Math.Min(16, ib.Length));
        using var aes = Aes.Create();
        aes.Key = key;
        var c = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), ivb, PaddingMode.PKCS7);
        return Convert.ToBase64String(ivb.Concat(c).ToArray());
    }

    public static bool Luhn(string number)
    {
        if (string.IsNullOrEmpty(number) || number.Length < 12 || number.Length > 19 || !number.All(char.IsDigit)) return false;
        int sum = 0;
        for (int i = 0; i < number.Length; i++)
        {
            int d = number[number.Length - 1 - i] - '0';
            if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
            sum += d;
        }
        return sum % 10 == 0;
    }

    // ABA routing number: 9 digits, 3(d1+d4+d7) + 7(d2+d5+d8) + (d3+d6+d9) divisible by 10.
    public static bool RoutingNumber(string r)
    {
        if (r == null || r.Length != 9 || !r.All(char.IsDigit)) return false;
        int d(int i) => r[i] - '0';
        int sum = 3 * (d(0) + d(3) + d(6)) + 7 * (d(1) + d(4) + d(7)) + (d(2) + d(5) + d(8));
        return sum % 10 == 0;
    }

    public static string Fingerprint(string cardNumber) => "fp_" + HashSha256("card:" + cardNumber, 16);

    public static string RandomToken(int bytes = 24) =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).Replace('+', 'x').Replace('/', 'y').TrimEnd('=');

    public static string RandomDigits(int n)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < n; i++) sb.Append((char)('0' + RandomNumberGenerator.GetInt32(10)));
        return sb.ToString();
    }

    // A temporary password that passes the app's check: 8+ characters, upper, lower, a special character.
    public static string TempPassword()
    {
        const string up = "ABCDEFGHJKLMNPQRSTUVWXYZ", lo = "abcdefghijkmnpqrstuvwxyz";
        var sb = new StringBuilder("Tmp");
        for (int i = 0; i < 2; i++) sb.Append(up[RandomNumberGenerator.GetInt32(up.Length)]);
        for (int i = 0; i < 2; i++) sb.Append(lo[RandomNumberGenerator.GetInt32(lo.Length)]);
        sb.Append('#').Append(RandomDigits(3));
        return sb.ToString();
    }
}
