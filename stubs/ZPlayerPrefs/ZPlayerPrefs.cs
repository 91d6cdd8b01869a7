// Stand-in for the ZPlayerPrefs asset (encrypted PlayerPrefs). Plain: it hides nothing and decodes
// nothing; Encrypt and Decrypt give back exactly what they are given.
public static class ZPlayerPrefs
{
    public static void Initialize(string password, string salt) { }

    public static string Encrypt(string value, string password) => value;

    public static string Decrypt(string value, string password) => value;
}
