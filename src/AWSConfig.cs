using UnityEngine;

/// <summary>
/// Holds bucket settings, with the access and secret keys kept in their encrypted form.
/// </summary>
[System.Serializable]
public class AWSConfig
{
    // You may go with simple strings like here, you may
    // also use secured strings.

    public string accessKey;   
    public string secretKey;

    public string version;     

    // Sets region to the where your bucket is created.
    public string region; 
    
    public string bucketID;

    public void TestEncryption(string s)
    {
        string firstEncrypt = ZPlayerPrefs.Encrypt(s, version);
        // This decrypts the original input rather than firstEncrypt, so the two results are not a
        // round trip.
        string firstDecrypt = ZPlayerPrefs.Decrypt(s, version);
    }
    
    private void Test(string accessKey, string pass)
    {
        // Encrypts both keys under the client identifier, the same key the getters below decrypt
        // with.
        ZPlayerPrefs.Initialize(Constants.ClosedClientIdentifier, "YOUR_SALT_HERE");
        
        this.accessKey = ZPlayerPrefs.Encrypt(accessKey, Constants.ClosedClientIdentifier);
        secretKey = ZPlayerPrefs.Encrypt(pass, Constants.ClosedClientIdentifier);
    }

    private void TestDecrypt()
    {
        string accessKey = ZPlayerPrefs.Decrypt(this.accessKey, Constants.ClosedClientIdentifier);
        string secreKey = ZPlayerPrefs.Decrypt(this.secretKey, Constants.ClosedClientIdentifier);
        Debug.Log("Access key decrypted: " + !string.IsNullOrEmpty(accessKey));
        Debug.Log("Secret key decrypted: " + !string.IsNullOrEmpty(secreKey));
    }

    /// <summary>
    /// Decrypts on every read, giving the plain access key despite the name.
    /// </summary>
    public string encryptedAccessKey => ZPlayerPrefs.Decrypt(accessKey, Constants.ClosedClientIdentifier);
    public string encryptedSecretKey => ZPlayerPrefs.Decrypt(secretKey, Constants.ClosedClientIdentifier);
    
}
