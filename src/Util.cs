using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
using System.Collections.Generic;
using TMPro;
using System.Globalization;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Networking;
using System.Net.NetworkInformation;
using UnityEngine.UI;
using Realms;
using System.Collections;
using System.Security.Principal;
using MongoDB.Bson;
using System.Diagnostics;
using System.Reflection;
using Debug = UnityEngine.Debug;




public static class Util
{
    /// <summary>
    /// Builds an opaque paging cursor. Ticks are written with the invariant culture so that
    /// UnpackCursor3 can parse them on any machine. For example, ticks 100, id "a1" and window end
    /// 200 give Base64 of "100|a1|200".
    /// </summary>
    public static string PackCursor(long cursorTicks, string cursorId, long windowEndTicks)
    {
        // Format: "<cursorTicks>|<cursorId>|<windowEndTicks>"
        var raw = $"{cursorTicks.ToString(System.Globalization.CultureInfo.InvariantCulture)}" +
                  $"|{cursorId}" +
                  $"|{windowEndTicks.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(raw));
    }

    /// <summary>
    /// The reverse of PackCursor. Malformed Base64 throws FormatException, and a missing or
    /// misplaced separator or non-numeric ticks throws Exception.
    /// </summary>
    public static (long cursorTicks, string cursorId, long windowEndTicks) UnpackCursor3(string cursor)
    {
        string raw = Encoding.UTF8.GetString(Convert.FromBase64String(cursor));
        int p1 = raw.IndexOf('|');
        // Rejects a cursor with no separator or with an empty ticks field.
        if (p1 <= 0) throw new Exception("Bad cursor.");
        int p2 = raw.IndexOf('|', p1 + 1);
        // Rejects a cursor with an empty id or with no second separator. The id is read only up to
        // the second '|', so an id that itself contains '|' would break parsing.
        if (p2 <= p1 + 1) throw new Exception("Bad cursor.");

        string cts = raw.Substring(0, p1);
        string cid = raw.Substring(p1 + 1, p2 - (p1 + 1));
        // Everything after the second separator is taken as the window end, so any extra '|' there
        // makes the tick parse fail.
        string wts = raw.Substring(p2 + 1);

        if (!long.TryParse(cts, System.Globalization.NumberStyles.Integer,
                           System.Globalization.CultureInfo.InvariantCulture, out long cursorTicks))
            throw new Exception("Bad cursor ticks.");

        if (!long.TryParse(wts, System.Globalization.NumberStyles.Integer,
                           System.Globalization.CultureInfo.InvariantCulture, out long windowEndTicks))
            throw new Exception("Bad window ticks.");

        return (cursorTicks, cid, windowEndTicks);
    }

    public static void EnableCanvasGroup(this CanvasGroup c,bool b = true)
    {
        c.blocksRaycasts = c.interactable = b;
        
        if(b)
        {
            c.alpha = 1f;
            return;
        }
        c.alpha = 0;
    }

    public static string GetRandomCharacters(int length = 6)
    {
        System.Random random = new System.Random();
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        char[] randomChars = new char[length];

        for (int i = 0; i < length; i++)
        {
            randomChars[i] = chars[random.Next(chars.Length)];
        }

        return new string(randomChars);
    }

    /// <summary>
    /// Puts a space before every capital letter and every digit, so "tagNo2" gives "Tag No 2". An
    /// empty string throws.
    /// </summary>
    public static string ConvertToHumanReadable(string propertyName)
    {
        StringBuilder humanReadableName = new StringBuilder();
        humanReadableName.Append(char.ToUpper(propertyName[0]));

        for (int i = 1; i < propertyName.Length; i++)
        {
            if (char.IsUpper(propertyName[i]) || char.IsDigit(propertyName[i]))
            {
                humanReadableName.Append(' ');
            }
            humanReadableName.Append(propertyName[i]);
        }

        return humanReadableName.ToString();
    }
    public static string GetComputerID()
    {
        string machineName = Environment.MachineName;
        string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
        string fullMachineId = machineName + "-" + deviceUniqueIdentifier;
        return fullMachineId;
    }

   
    public static string s3FriendlyString(this string s){
        return System.Text.RegularExpressions.Regex.Replace(s, "[ ()]", "");
    }

    public static string csvFriendlyString(this string s){
        return s?.Replace(",","-");
    }

    public static PropertyInfo FindProperty(Type type, string fieldName)
    {
        while (type != null)
        {
            var prop =  type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);
            if (prop != null) return prop;
            type = type.BaseType;
        }
        return null;
    }

    /// <summary>
    /// Maps an incoming entity onto its managed Realm object, updating it in place when the key
    /// already exists and adding a new one otherwise. A null entity yields null and writes nothing.
    /// </summary>
    public static TRealm ResolveOrCreate<TRealm, TEntity>(TEntity entity)
    where TRealm   : RealmObject, ITracked, IEntityMapper<TEntity>, new()
    where TEntity  : TrackedEntity
{
    if (entity == null)           // ← nothing to map
        return null;

    var realm = InspecRealm.instance.CurrentRealm;
    // FindByPk returns null when no object has this key; that null is what routes the entity into
    // the create branch below.
    var managed = FindByPk<TRealm>(realm, entity.id);   // <-- returns null if not found

    if (managed != null)
    {
        WriteSafe(realm, () => managed.MapFromEntity(entity));
        return managed;
    }

    // create if missing
    var newObj = new TRealm();
    newObj.MapFromEntity(entity); 
    // update: true makes Add overwrite any object that shares the primary key instead of throwing.
    WriteSafe(realm, () => realm.Add(newObj, update: true));

   
    return newObj;

    // helper
    void WriteSafe(Realm r, Action action)
    {
        if (r.IsInTransaction) action();
        else                  r.Write(action);
    }
}

    /// <summary>
    /// Finds an object by a string id whatever the key type is. The [PrimaryKey] property wins;
    /// failing that, a property named "ID" or "key" is used; when none exists the method throws.
    /// </summary>
    public static TRealm FindByPk<TRealm>(Realm realm, string id)
    where TRealm : RealmObject
{
    // 1. Find the primary‑key property.
    var pkProp = typeof(TRealm).GetProperties()
                  .FirstOrDefault(p => Attribute.IsDefined(p, typeof(PrimaryKeyAttribute)));

    if (pkProp == null)        // fallback: look for ID or key completely dynamically
        pkProp = typeof(TRealm).GetProperty("ID") ??
                 typeof(TRealm).GetProperty("key");

    if (pkProp == null)
        throw new InvalidOperationException(
            $"Could not locate a primary‑key property on {typeof(TRealm).Name}.");

    var pkType = pkProp.PropertyType;

    // 2. Create an instance of the proper type and try to parse the string.
    if (pkType == typeof(ObjectId) && ObjectId.TryParse(id, out var oid))
        return realm.Find<TRealm>(oid);

    if (pkType == typeof(Guid) && Guid.TryParse(id, out var guid))
        return realm.Find<TRealm>(guid);

    // 3. Default: primary key is already a string.
    return realm.Find<TRealm>(id);
}

   public static string ToLocalDate(this DateTimeOffset t, bool toAWSFormat = false){
        if (!toAWSFormat){
            return t.LocalDateTime.ToShortDateString();
        }else{
            string formattedDate = t.LocalDateTime.ToString("dd-MM-yyyy");
            return formattedDate;
        }
   }

   public static bool IsRunningAsAdmin() => 
   new WindowsPrincipal(WindowsIdentity.GetCurrent())
                  .IsInRole(WindowsBuiltInRole.Administrator);

    /// <summary>
    /// Returns the atlas texture itself when the sprite spans its full width; otherwise it copies
    /// the pixels into a new texture, which needs the source to be readable.
    /// </summary>
    public static Texture2D TextureFromSprite(Sprite sprite)
    {
        if(sprite.rect.width != sprite.texture.width){
            Texture2D newText = new Texture2D((int)sprite.rect.width,(int)sprite.rect.height);
            Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x, 
                                                        (int)sprite.textureRect.y, 
                                                        (int)sprite.textureRect.width, 
                                                        (int)sprite.textureRect.height );
            newText.SetPixels( newColors );
            newText.Apply();

            return newText;
        } else
            return sprite.texture;
    }

    /// <summary>
    /// Rebuilds the options from every enum value when forced or when there are none. Otherwise a
    /// count mismatch is only logged and nothing is rebuilt.
    /// </summary>
    public static void BuildContexts(this UIPanel.OverrideContext context, bool force = true)
    {
        var values = GetValues<ContextOptions.ContextOption>();

        if (context.availableOptions == null || context.availableOptions.Count == 0 || force)
        {
            var availableOptions = new List<ContextOptions.ContextOptionAvailablility>();
                foreach (var option in values)
                {
                    availableOptions.Add(new ContextOptions.ContextOptionAvailablility(option));
                }
            context.availableOptions = availableOptions;
        }
        else
        {
            if (context.availableOptions.Count() != values.Count())
            {
                Debug.LogWarning("Rebuild required");
            }
        }
    }

    public static List<string> TaskStatusOptions()
{
    return new List<string> { 
        "Unassigned", 
        "Assigned - Urgent", 
        "Assigned", 
        "Completed" 
    };
}

    /// <summary>
    /// Day-first parsing in the invariant culture, accepting '\', '/' or '.' separators and two- or
    /// four-digit years. Input that parses with none of these formats gives the current time rather
    /// than an error, so callers cannot tell a failure apart from today.
    /// </summary>
    public static DateTime ParseDate(string dateString)
    {
         string[] formats = {
    "dd\\\\MM\\\\yy",
    "dd\\\\MM\\\\yyyy",
    "dd/MM/yyyy",
    "dd.MM.yy",
    "dd/MM/yy",
    "dd.MM.yyyy",
    "d\\\\MM\\\\yy",
    "d\\\\MM\\\\yyyy",
    "d/MM/yyyy",
    "d.MM.yy",
    "d/MM/yy",
    "d.MM.yyyy",
    "dd\\\\M\\\\yy",
    "dd\\\\M\\\\yyyy",
    "dd/M/yyyy",
    "dd.M.yy",
    "dd/M/yy",
    "dd.M.yyyy",
    "d\\\\M\\\\yy",
    "d\\\\M\\\\yyyy",
    "d/M/yyyy",
    "d.M.yy",
    "d/M/yy",
    "d.M.yyyy"
    };

        if (DateTime.TryParseExact(dateString, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime outputDate)){
            
            return outputDate;
        }

        Debug.Log("Date time parse failed from " + dateString);
        return DateTime.Now;
    }

    /// <summary>
    /// The same formats as ParseDate. The parsed date has Unspecified kind, so the offset comes
    /// from the local time zone.
    /// </summary>
    public static DateTimeOffset ParseOffsetDate(string dateString)
    {
        string[] formats = {
    "dd\\\\MM\\\\yy",
    "dd\\\\MM\\\\yyyy",
    "dd/MM/yyyy",
    "dd.MM.yy",
    "dd/MM/yy",
    "dd.MM.yyyy",
    "d\\\\MM\\\\yy",
    "d\\\\MM\\\\yyyy",
    "d/MM/yyyy",
    "d.MM.yy",
    "d/MM/yy",
    "d.MM.yyyy",
    "dd\\\\M\\\\yy",
    "dd\\\\M\\\\yyyy",
    "dd/M/yyyy",
    "dd.M.yy",
    "dd/M/yy",
    "dd.M.yyyy",
    "d\\\\M\\\\yy",
    "d\\\\M\\\\yyyy",
    "d/M/yyyy",
    "d.M.yy",
    "d/M/yy",
    "d.M.yyyy"
    };

        if (DateTime.TryParseExact(dateString, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime outputDate)){
            
            return new DateTimeOffset(outputDate);
        }

        Debug.Log("Date time parse failed from " + dateString);
        return DateTimeOffset.Now;
    }

     public static string EnumToReadableName(Enum enumValue)
    {
        // Insert spaces before each capital letter (excluding the first letter)
        string readableName = System.Text.RegularExpressions.Regex.Replace(enumValue.ToString(), "([a-z])([A-Z])", "$1 $2");

        // Ensure the first letter is capitalized
        if (!string.IsNullOrEmpty(readableName))
        {
            readableName = char.ToUpper(readableName[0]) + readableName.Substring(1);
        }

        return readableName;
    }

    public static Texture2D SpriteToTexture2D (Sprite sprite)
    {   

        Debug.Log("sprite: " + sprite.textureRect.height.ToString() + " " + sprite.textureRect.width.ToString() );
        Texture2D texture2D = new Texture2D((int)sprite.textureRect.width, (int)sprite.textureRect.height, TextureFormat.RGBA32, false);
        texture2D.SetPixels(sprite.texture.GetPixels((int)sprite.textureRect.x,
                                                    (int)sprite.textureRect.y,
                                                    (int)sprite.textureRect.width,
                                                    (int)sprite.textureRect.height));
        texture2D.Apply();
        return texture2D;
    }

     /// <summary>
     /// Returns the following enum value, wrapping from the last back to the first. Aliased values
     /// resolve to the first index that matches them.
     /// </summary>
     public static T Next<T>(this T src) where T : Enum {
        T[] Arr = (T[])Enum.GetValues(src.GetType());   
        int j = Array.IndexOf<T>(Arr, src) + 1;
        
       

        return (Arr.Length==j) ? Arr[0] : Arr[j];
    }

    public static bool CopiedFolderExists(string destinationFolderPath)
    {
       return System.IO.Directory.Exists(destinationFolderPath);
    }


    /// <summary>
    /// Empty or null data gives a transparent 2x2 sprite rather than null. LoadImage resizes the
    /// 2x2 texture to match the decoded image.
    /// </summary>
    public static Sprite ToSprite(this byte[] imageData)
    {
         
        // Check if the imageData array is null or empty to avoid errors.
        if (imageData == null || imageData.Length == 0)
        {
            Debug.LogWarning("Image data is null or empty. Returning a default Sprite.");
            // Return a placeholder Sprite: a 2x2 texture with a clear background.
            Texture2D defaultTexture = new Texture2D(2, 2);
            Color[] defaultPixels = new Color[]
            {
                Color.clear, Color.clear,
                Color.clear, Color.clear
            };
            defaultTexture.SetPixels(defaultPixels);
            defaultTexture.Apply();
            return Sprite.Create(defaultTexture,
                                 new Rect(0, 0, defaultTexture.width, defaultTexture.height),
                                 new Vector2(0.5f, 0.5f));
        }

        Texture2D texture = new Texture2D(2, 2);
        ImageConversion.LoadImage(texture, imageData);

        Rect rect = new Rect(0, 0, texture.width, texture.height);
        Vector2 pivot = new Vector2(0.5f, 0.5f);

        return Sprite.Create(texture, rect, pivot);
    }

    


     public static List<string> GetMapToPropertyNames<T>()
    {
        // Get the type of the generic class T
        System.Type type = typeof(T);

        // Get all properties decorated with the MapTo attribute
        return type.GetProperties()
                   .Where(prop => System.Attribute.IsDefined(prop, typeof(MapToAttribute)))
                   .Select(prop => prop.Name) // Select the property name directly
                   .ToList();
    }

    /// <summary>
    /// Copies recursively and overwrites existing files. A failure on one file or subfolder is
    /// logged and the copy goes on, so the result may be partial.
    /// </summary>
    public static void CopyFolder(string sourceFolder, string destFolder)
    {   
        Debug.Log("Starting copy from source: " + sourceFolder + " to destination: " + destFolder);
        // Check if the source folder exists
        if (!Directory.Exists(sourceFolder))
        {
            Debug.LogError("Source folder does not exist: " + sourceFolder);
            return;
        }

        // Create the destination folder if it doesn't exist
        if (!Directory.Exists(destFolder))
        {
            Directory.CreateDirectory(destFolder);
            Debug.Log("Created directory: " + destFolder);
        }

        // Copy all the files in the source folder to the destination folder
        foreach (string file in Directory.GetFiles(sourceFolder))
        {
            string fileName = Path.GetFileName(file);
            string destFile = Path.Combine(destFolder, fileName);

            try
            {
                // Copy the file, overwriting if it already exists
                File.Copy(file, destFile, true);
                Debug.Log("Copied file: " + file + " to " + destFile);
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to copy file: " + file + " to " + destFile + ". Exception: " + ex.Message);
            }
        }

        // Recursively copy all the subdirectories in the source folder to the destination folder
        foreach (string subfolder in Directory.GetDirectories(sourceFolder))
        {
            string subfolderName = Path.GetFileName(subfolder);
            string destSubfolder = Path.Combine(destFolder, subfolderName);

            try
            {
                // Recursively copy the subdirectory
                CopyFolder(subfolder, destSubfolder);
                Debug.Log("Copied directory: " + subfolder + " to " + destSubfolder);
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to copy directory: " + subfolder + " to " + destSubfolder + ". Exception: " + ex.Message);
            }
        }

        Debug.Log("Completed copy from source: " + sourceFolder + " to destination: " + destFolder);
    }



    /// <summary>
    /// Fills the dropdown with users' full names and selects the one matching selected. A selected
    /// user missing from the list is appended to the caller's list, so the list passed in is
    /// modified.
    /// </summary>
    public static void Set(TMP_Dropdown dropdown, List<UserObject> users, UserObject selected = null)
    {
        Debug.Log(selected != null ? selected.fullName : "Selected was null");
        if (!users.Contains(selected) && selected != null)
        {
            users.Add(selected);
        }

        dropdown.ClearOptions();
        
        for(int i = 0; i < users.Count; i++)
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData(users[i].fullName));

            // Matching is by full name, so when several users share a name the last of them
            // becomes selected.
            if (selected != null && users[i].fullName == selected.fullName)
            {
                Debug.Log(users[i].fullName + " - vs -  " + selected.fullName);
                dropdown.value = i;
            }
            
        }
        dropdown.RefreshShownValue();
    }

    /// <summary>
    /// Resolves the chosen full name back to a user, first among the group's current users and then
    /// among its inactive ones. The result is null when no options exist or when nothing matches.
    /// </summary>
    public static UserObject Get(TMP_Dropdown dropdown)
    {
        if(dropdown.options.Count == 0){
            Debug.LogWarning("No users setup on this dropdwon");
            return null;
        }

        string fullName = dropdown.options[dropdown.value].text;
        
        foreach (var user in InspecRealm.instance.GetUsersBelongingToUserGroup())
        {
            if (user.fullName == fullName)
            {
                return user;
            }
        }

        UserGroup group  = InspecRealm.instance.GetUser().GetUserGroup();
        if(group != null){
            foreach (var user in group.inactiveUsers)
            {
                if (user.fullName == fullName)
                {
                    Debug.Log("Match on deleted user" + user.fullName);
                    return user;
                }
            }
        }
        

        Debug.Log("no match with " + fullName);
        return null;
     

    }

    /// <summary>
    /// The result is always false, because index is never changed from 0. Callers cannot rely on it
    /// to know whether a match happened.
    /// </summary>
    public static bool Set(this TMP_Dropdown dropdown, List<string> values, string currentlySelected)
    {
        int index = 0;
        dropdown.ClearOptions();

        for (int i = 0; i < values.Count; i++)
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData(values[i]));

            if (values[i] == currentlySelected)
            {
                dropdown.value = i;
            }
        }

        dropdown.RefreshShownValue();
        return (index == 0) ? false : true; 
    }


    /// <summary>
    /// When the text is not among the options, it is added as a new option and selected, so this
    /// always returns true.
    /// </summary>
    public static bool SetDropdownValue(this TMP_Dropdown dropdown, string currentlySelected)
    {
        
        for (int i = 0; i < dropdown.options.Count; i++)
        {

            if (dropdown.options[i].text == currentlySelected)
            {
                dropdown.value = i;
                dropdown.RefreshShownValue();
                return true;
            }
        }
        
        TMP_Dropdown.OptionData newData = new TMP_Dropdown.OptionData(currentlySelected);
        dropdown.options.Add(newData);
        dropdown.value = dropdown.options.Count - 1; // Select the last added option
        dropdown.RefreshShownValue();
        
        return true;

    }

    public static void ResetDropdownValue(this TMP_Dropdown dropdown)
    {
        dropdown.value = 0;
        dropdown.RefreshShownValue();
    }


    public static bool Set<T>(this TMP_Dropdown dropdown, T currentlySelected) where T : System.Enum
    {
        List<string> values = new List<string>(Enum.GetNames(typeof(T)));
        string currentVal = Enum.GetName(typeof(T), currentlySelected);
        dropdown.RefreshShownValue();
        return dropdown.Set(values, currentVal);

    }


    public static List<string> SetToStringList(this List<UserObject> u)
    {
        List<string> outputList = new List<string>();
        foreach (var user in u)
        {
            outputList.Add(user.fullName);
        }

        return outputList;
    }

    public static void DeleteFolder(string path)
    {
        if (System.IO.Directory.Exists(path))
        {
            System.IO.Directory.Delete(path, true);
        }
        else
        {
            Debug.Log("Directory does not exist: " + path);
        }
    }

    



   public static void OpenFile(string path)
{
    if (!File.Exists(path))
    {
        UnityEngine.Debug.LogWarning($"Cannot find file at: {path}");
        return;
    }
        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
   
}

public static void SetPlaceholderValue(this TMP_InputField inputField, string value){
    inputField.placeholder.GetComponentInChildren<TMP_Text>().text = value;
}

       /// <summary>
       /// A case-insensitive, trimmed match. When nothing matches, the result is true only for an
       /// empty string, so an empty value counts as success.
       /// </summary>
       public static bool MatchIndexToTextStringValue(this TMP_Dropdown dropdownField, string stringValue){
        
        bool success = false;
        if(dropdownField == null || stringValue == null)
        {
            return false;
        }

        for (int i = 0; i < dropdownField.options.Count; i++){
            if(dropdownField.options[i].text.Trim().ToUpper() == stringValue.Trim().ToUpper()){
                dropdownField.value = i;
                success = true;
                return true;
            }
        }
        if(!success){
            Debug.LogWarning("No match found for " + dropdownField.name + " trying to find string value " + stringValue);
        }
        return (stringValue == null || stringValue.Length == 0) ;
    }


    public static IEnumerable<T> GetValues<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }

    public static string CleanFileName(string fileName){
        char[] invalidChars = Path.GetInvalidFileNameChars();
        return new string(fileName.Where(ch => !invalidChars.Contains(ch)).ToArray());
    }

    public static UnityEngine.Transform SearchChildren(this UnityEngine.Transform aParent, string aName)
    {
        if (aParent.name.Equals(aName))
        {
            return aParent;
        }
        
        for (int i = 0; i < aParent.childCount; i++)
        {
            UnityEngine.Transform child = SearchChildren(aParent.GetChild(i), aName);
            if (child != null)
            {
                return child;
            }
        }

        return null;
    }


    /// <summary>
    /// Assumes a PanelController exists in the scene, and a SystemStateSubview too, which may be
    /// inactive, when the menu is updated as well.
    /// </summary>
    public static void BlockPanelInteractivity(bool block, bool updateMenuSelectWithBlock = false)
    {
        PanelController panelController = (PanelController)UnityEngine.Object.FindObjectOfType(typeof(PanelController));
        panelController.canvasGroup.interactable = !block;
        if(updateMenuSelectWithBlock){
            SystemStateSubview systemSubview = (SystemStateSubview)UnityEngine.Object.FindObjectOfType(typeof(SystemStateSubview), true);
            systemSubview.SetButtonsAsInteractable(!block);
        }
    }

    public static string ToAWSFormat(this DateTime d){
        string formattedDate = d.ToString("dd-MM-yyyy");
        return formattedDate;
    }

    public static string ToAWSFormat(this DateTimeOffset d){
        return d.ToLocalDate(true);
    }

    public static string SanitizeFileName(string fileName)
    {
        return System.Text.RegularExpressions.Regex.Replace(
            fileName, @"[^a-zA-Z0-9.]", "_");
    }

    public enum OutputFormats{
        YYYYMMDD,
        DDMMYYYY,
        tag,
        owner,
        plant,
        site
    }
    
    /// <summary>
    /// Moves the payload folder into a new numbered backup folder. The number is the count of
    /// existing backups plus one, e.g. 3 existing folders give "4_&lt;month dd, yyyy&gt;".
    /// </summary>
    public static void BackupPayload()
    {
        Debug.LogError("calling backup");
       
        Directory.CreateDirectory(Constants.backupLocation);
        Debug.Log("Creating directory at " + Constants.backupLocation);

        int fileNumber = System.IO.Directory.GetDirectories(Constants.backupLocation).Length;
        fileNumber++;
        string target = Constants.backupLocation + "/" + fileNumber.ToString() + "_" + System.DateTime.Now.ToString("MMMM dd, yyyy");
        MoveDirectory(Constants.payloadLocation, GetPlatformPath(target));

    }

/// <summary>
/// Moves every file under source to the same relative place under target, overwriting files already
/// there, and then deletes source along with any empty subfolders. Folders that hold no files are
/// not recreated.
/// </summary>
public static void MoveDirectory(string source, string target)
{

    var sourcePath = source.TrimEnd('\\', ' ');
    var targetPath = target.TrimEnd('\\', ' ');
    
    var files =  Directory.EnumerateFiles(sourcePath, "*", SearchOption.AllDirectories)
      .GroupBy(s => Path.GetDirectoryName(s));

     foreach (var folder in files)
    {
        // Replace swaps every occurrence of sourcePath in the folder path, not only the leading
        // prefix.
        var targetFolder = folder.Key.Replace(sourcePath, targetPath);
        Directory.CreateDirectory(targetFolder);
        foreach (var file in folder)
        {
            var targetFile = Path.Combine(targetFolder, Path.GetFileName(file));
            if (File.Exists(targetFile)) File.Delete(targetFile);
            File.Move(file, targetFile);
        }
    }
    Directory.Delete(source, true);
}

public  static string StripPath(string path)
    {
        // Replace backslashes with forward slashes for consistency
        path = path.Replace('\\', '/');
        // Split the path on forward slash
        string[] parts = path.Split('/');
        // Return the last part (the file name)
        return parts[parts.Length - 1];
    }
    

 public static void DestroyChildrenExcept(this GameObject g, GameObject exceptChild, bool destroyImmediate = false) {
       DestroyChildrenExcept(g, new List<GameObject>() { exceptChild }, destroyImmediate);
    }

    /// <summary>
    /// Iterates backwards so that removing a child by DestroyImmediate does not shift the children
    /// still to be visited. Outside play mode Destroy is not allowed, so DestroyImmediate is used
    /// there.
    /// </summary>
    public static void DestroyChildrenExcept(this GameObject g, IEnumerable<GameObject> exceptChildren = null, bool destroyImmediate = false) {
        HashSet<GameObject> childrenToKeep = new HashSet<GameObject>();
        if (exceptChildren != null) {
            childrenToKeep.UnionWith(exceptChildren);
        }
        if (Application.isPlaying && !destroyImmediate) {
            for (int i = g.transform.childCount - 1; i >= 0; --i) {
                GameObject child = g.transform.GetChild(i).gameObject;
                if (childrenToKeep.Contains(child) == false) {
                    UnityEngine.Object.Destroy(child);
                }
            }
        } else {
            for (int i = g.transform.childCount - 1; i >= 0; --i) {
                GameObject child = g.transform.GetChild(i).gameObject;
                if (childrenToKeep.Contains(child) == false) {
                    UnityEngine.Object.DestroyImmediate(child);
                }
            }
        }
    }


    public static void DestroyChildren(this Transform t, bool destroyImmediate = false) {
        DestroyChildren(t.gameObject, destroyImmediate);
    }

    public static void DestroyChildren(this GameObject g, bool destroyImmediate = false) {

        // The object named AssetBuildPoint is never cleared by this method.
        if(g.name == "AssetBuildPoint"){
            Debug.LogWarning("Destroy children was called > aborting " + g.gameObject.name);
            return;
        }


        if (Application.isPlaying && !destroyImmediate) {
            for (int i = g.transform.childCount - 1; i >= 0; --i) {
                UnityEngine.Object.Destroy(g.transform.GetChild(i).gameObject);
            }
        } else {
            for (int i = g.transform.childCount - 1; i >= 0; --i) {
                UnityEngine.Object.DestroyImmediate(g.transform.GetChild(i).gameObject);
            }
        }
    }

public static string GetStringValue(this TMP_Dropdown dropdown)
    {
        return dropdown.options[dropdown.value].text;
    }

     /// <summary>
     /// Normalises separators to the platform's own: backslashes on Windows and forward slashes
     /// elsewhere.
     /// </summary>
     public static string GetPlatformPath(string path)
    {
        if((Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor )){
            return path.Replace('/', Path.DirectorySeparatorChar);
        }
        else{
            return path.Replace('\\','/');
        }
    }

     /// <summary>
     /// Parses with the current culture and returns 0 for text that is invalid.
     /// </summary>
     public static float ParseFloat(this TMP_InputField input)
    {
        if(!float.TryParse(input.text, out float floatValue)){
            return 0;
        }
        return floatValue;
    }

    /// <summary>
    /// Keeps only ASCII letters, digits and the listed punctuation. Everything else, including
    /// accented letters and newlines, is dropped.
    /// </summary>
    public static string SanitizeInput(string input)
    {
        if (string.IsNullOrEmpty(input))
            return input;

        // Define a safe whitelist of characters
        string whitelist = 
            "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789" +
            " .,-_()[]{}!@#$%^&*+=;:'\"\\/?<>|`~"; 
            

        StringBuilder sanitized = new StringBuilder();

        foreach (char ch in input)
        {
            if (whitelist.Contains(ch))
                sanitized.Append(ch);
        }

        return sanitized.ToString();
    }

    

    private static string GetFilePath(string filename)
    {
        return Application.persistentDataPath + "/" + filename;
    }

    /// <summary>
    /// Takes the first non-space character of each space-separated word, so "John Smith" gives
    /// "JS".
    /// </summary>
    public static string GetIntials(string content){

        return new string(content    
        .Where((ch, index) => ch != ' ' && (index == 0 || content[index - 1] == ' '))
        .ToArray());
    }

    /// <summary>
    /// Builds an abbreviation from capitals and digits. When there are none, an input of up to 3
    /// characters is returned unchanged, otherwise the first letter of each word is used, or else
    /// the first 3 characters, e.g. "pump station" gives "ps".
    /// </summary>
    public static string GetCapitalLettersAndNumbers(string input)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char ch in input)
        {
            if (char.IsUpper(ch) || char.IsDigit(ch))
            {
                sb.Append(ch);
            }
        }

        if (sb.Length == 0)
        {
            if (input.Length <= 3)
            {
                return input;
            }

            if (input.Contains(" "))
            {
                foreach (string word in input.Split(' '))
                {
                    if (!string.IsNullOrEmpty(word))
                    {
                        sb.Append(word[0]);
                    }
                }
            }
            if (sb.Length == 0)
            {
                return input.Substring(0, Math.Min(3, input.Length));
            }
        }

        return sb.ToString();
    }


    /// <summary>
    /// When there is no match the dropdown value is left as it was, and 0 is returned.
    /// </summary>
    public static int SetDropdownMenuValue(TMP_Dropdown dropdown, string value)
    {
        for(int i = 0; i < dropdown.options.Count; i ++)
        {
            if (dropdown.options[i].text == value)
            {
                dropdown.value = i;
                return i;
            }
        }
        Debug.LogWarning("Error: was unable to find value " + value + " in dropdown " + dropdown.gameObject.name + " setting to default value");
        return 0;
    }

     public static string GetDropdownValue( TMP_Dropdown dropdown)
    {
        return dropdown.options[dropdown.value].text;
    }

    


    /// <summary>
    /// Levenshtein edit distance, in which insert, delete and substitute each cost 1. For example,
    /// "kitten" and "sitting" give 3.
    /// </summary>
    public static int ComputeLDistance(string s, string t)
    {
        int n = s.Length;
        int m = t.Length;
        int[,] d = new int[n + 1, m + 1];
        if (n == 0)
        {
            return m;
        }
        if (m == 0)
        {
            return n;
        }
        // The first column holds the cost of deleting i characters; the empty loop body is
        // intentional, since the assignment happens in the iterator.
        for (int i2 = 0; i2 <= n; d[i2, 0] = i2++)
        {
        }
        for (int j = 0; j <= m; d[0, j] = j++)
        {
        }
        for (int i = 1; i <= n; i++)
        {
            for (int j = 1; j <= m; j++)
            {
                int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                d[i, j] = Math.Min(
                             Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                             d[i - 1, j - 1] + cost);
            }
        }
        return d[n, m];
    }

    /// <summary>
    /// The first dimension is treated as rows, so a column gathers matrix[x, columnNumber] across
    /// dimension 0.
    /// </summary>
    public static InputTablePresetValues[] GetColumn(InputTablePresetValues[,] matrix, int columnNumber)
    {   
        Debug.LogError("height " + matrix.GetLength(1).ToString() + "width:" + matrix.GetLength(0).ToString() + "requested: " + columnNumber.ToString());
        return Enumerable.Range(0, matrix.GetLength(0))
                .Select(x => matrix[x, columnNumber])
                .ToArray();
    }
    
    public static InputTablePresetValues[] GetRow(InputTablePresetValues[,] matrix, int rowNumber)
    {
        return Enumerable.Range(0, matrix.GetLength(1))
                .Select(x => matrix[rowNumber, x])
                .ToArray();
    }

    /// <summary>
    /// Scans in x-major order and returns the first match, or (-1,-1) when none is found. A null
    /// element throws on Equals.
    /// </summary>
    public static Tuple<int, int> CoordinatesOf<T>(this T[,] matrix, T value)
    {
        int w = matrix.GetLength(0); // width
        int h = matrix.GetLength(1); // height

        for (int x = 0; x < w; ++x)
        {
            for (int y = 0; y < h; ++y)
            {
                if (matrix[x, y].Equals(value))
                    return Tuple.Create(x, y);
            }
        }

        return Tuple.Create(-1, -1);
    }

        
/// <summary>
/// Needs both an active network interface and a successful ping. Any exception, including a blocked
/// ICMP request, counts as offline, and the call blocks while the ping runs.
/// </summary>
public static bool IsInternetAvailable()
{   
    if (NetworkInterface.GetIsNetworkAvailable())
    {
        try
        {
            using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
            {
                PingReply reply = ping.Send(Environment.GetEnvironmentVariable("INSPEC_PING_HOST") ?? "www.google.com");
                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }
            }
        }
        catch {
            
            }
    }
    return false;
}

    public static void UpdateGroupButtonState(ProceduralImage image, TMP_Text title, bool selected){
       var inControlFill = new Color(255f / 255, 255f / 255, 255f / 255);
                var outControlFill = new Color(8f / 255, 33f / 255, 44f / 255);

        image.BorderWidth =  selected ? 3 : 0;
         title.color  = selected ? inControlFill : outControlFill;
    }

    /// <summary>
    /// Replaces the attachment list with the panel's photos. Passing a realm deletes the old file
    /// objects and adds the new ones to it; the caller has to have a write transaction open.
    /// Without a realm, only the list itself is changed.
    /// </summary>
    public static void HandleAttachedFiles(IHasAttachedFiles hasAttachedFiles, AttachPanel attachPanel, Realm realm = null){
        // The list is iterated over a ToList snapshot because items are removed from it inside the
        // loop.
        foreach (var file in hasAttachedFiles.attachedFileObjects.ToList())
        {
            
            hasAttachedFiles.attachedFileObjects.Remove(file);
            if (realm != null){
                realm.Remove(file);
            }
        }

       
        foreach(var newData in attachPanel.photoDatas){
            AttachedFileObject newFile = new AttachedFileObject
                {
                    urlLink = newData.s3Path,
                    rotation = newData.rotation,
                    comment = newData.photographComment
                };
                if (realm != null){
                    realm.Add(newFile);
                }
                
    
        hasAttachedFiles.attachedFileObjects.Add(newFile);
        }
    }

    /// <summary>
    /// Copies every readable, non-indexed public property onto a writable property of the same name
    /// on dst. The primary key is skipped because Realm does not allow a managed object's key to
    /// change. When dst is managed, the call has to run inside a write transaction.
    /// </summary>
    public static void RealmSafeCopyProperties(object src, object dst)
{
    // copy/overwrite everything you already have …
    BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
    foreach (var prop in src.GetType().GetProperties(flags))
    {
        if (!prop.CanRead || prop.GetIndexParameters().Length > 0) continue;
        if (prop.Name == "ID") continue;                 // never touch PK
        var pk = prop.GetCustomAttributes(typeof(PrimaryKeyAttribute), true);
        if (pk.Length > 0) continue;                     // skip all [PrimaryKey]

        var destProp = dst.GetType().GetProperty(prop.Name, flags);
        if (destProp == null || !destProp.CanWrite) continue;

        // This copies references, not contents: lists and related objects end up shared between
        // src and dst.
        destProp.SetValue(dst, prop.GetValue(src));      // copy other fields
    }
}


}
