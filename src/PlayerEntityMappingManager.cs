using System.Collections.Generic;
using System.Text;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Maps lowercased staff emails to signature sprites, falling back to noSignature.
/// </summary>
public class PlayerEntityMappingManager : SerializedMonoBehaviour
{
    [SerializeField]
    Sprite noSignature;
    [SerializeField]
    Dictionary<string, Sprite> signaturesByEmail;
    public static PlayerEntityMappingManager instance;

    public void GenerateSignatures(List<Sprite> sprites)
    {
        foreach (var sprite in sprites)
        {
            string email = GetEmailByFileName(sprite.name);
            // Keys are lowercased; a duplicate email keeps the first sprite and logs the skip.
            if (!signaturesByEmail.ContainsKey(email.ToLower()))
            {
                signaturesByEmail.Add(email.ToLower(), sprite);
            }
            else
            {
                Debug.LogWarning("skipped " + sprite.name);
            }
        }
    }
    public void GenerateSignaturesByFilename(List<Sprite> sprites)
    {
        // Replaces the whole map, keyed by file name; Add throws on duplicate names.
        signaturesByEmail = new Dictionary<string, Sprite>();
        foreach (var sprite in sprites)
        {
            string key = sprite.name.ToLower();
            signaturesByEmail.Add(key, sprite);
        }
    }
    // Takes the file name up to the first capital letter after the first character and appends the mail domain
    public static string GetEmailByFileName(string input)
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];
            if (char.IsUpper(c) && i > 0)
            {
                break;
            }
            builder.Append(c);
        }
        builder.Append("@bridefen.nz");
        return builder.ToString();
    }
    public Sprite GetSignature(string s)
    {
        // Lookups are lowercased to match the stored keys.
        s = s.ToLower();
        if (SignatureOnFile(s))
        {
            return signaturesByEmail[s];
        }
        Debug.LogError("No signature on file for " + s);
        return noSignature;
    }
    public bool SignatureOnFile(string s)
    {
        s = s.ToLower();
        return signaturesByEmail.ContainsKey(s);
    }
    /// <summary>
    /// The first instance is kept; any later one destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            return;
        }
        Destroy(gameObject);
    }
}
