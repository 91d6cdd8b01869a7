using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using MongoDB.Bson;

[Serializable]
[RealmTracked(false)]
public class UserObject : RealmObject, IEntityMapper<UserEntity>, ITracked
{

    public enum UserPrivilege
    {
        User = 0,
        SharedAccount = 1,
        Administrator = 2,
        SuperUser = 3
    }


    #region Persistent Properties

    [Preserve]
    public UserObject()
    {
        // New users start active; the constructors that skip this one set the flag themselves.
        isActive = true;
    }

    [PrimaryKey]
    [MapTo("_id")]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();


    string ITracked.id
    {
        get { return ID.ToString(); }
        // The id always comes from ID, so assignments through this interface are ignored.
        set { }
    }


    [MapTo("userGroupIdentifiers")]
    public IList<StringRealmObject> userGroupIDs { get; }

    /// <summary>
    /// Get the user group that contains this user
    /// </summary>
    /// <returns></returns>
    public UserGroup GetUserGroup()
    {
        // Returns null when no group lists this user; with several groups the first match wins.
        return InspecRealm.instance.CurrentRealm.All<UserGroup>().Filter("ANY " +
            "users._id == $0", ID).FirstOrDefault();
    }





    [MapTo("firstName")]
    public string firstName { get; set; }


    [MapTo("lastName")]
    public string lastName { get; set; }

    [MapTo("originator"), PropertyChanged.DoNotNotify]
    public string orginator { get; set; }



    [MapTo("isSynced"), PropertyChanged.DoNotNotify]
    public bool isSynced { get; set; }

    [MapTo("lastModifiedOffset"), PropertyChanged.DoNotNotify]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        // The value is stored with a zero offset; a local-kind DateTime is converted to UTC first.
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }

    [MapTo("email")]
    public string email { get; set; }

    [MapTo("resetToken")]
    public string ResetToken { get; set; }

    [MapTo("privilege")]
    public string Privilege { get; set; }


    [MapTo("lastUsedTestGears")]
    public IList<StringRealmObject> LastUsedTestGears { get; }

    // Convenience property for managing user privilege level
    public UserPrivilege PrivilegeLevel
    {
        // An unset, unknown or case-mismatched privilege string reads as User, so a missing value
        // never grants extra rights here.
        get
        {
            return Enum.TryParse(Privilege, out UserPrivilege privilege) ? privilege : UserPrivilege.User;
        }
        set
        {

            // Realm rejects a nested Write inside an open transaction, so the setter writes
            // directly when a caller already holds one and opens its own otherwise.
            if (InspecRealm.instance.CurrentRealm.IsInTransaction)
            {
                Privilege = value.ToString();
            }
            else
            {
                InspecRealm.instance.CurrentRealm.Write(() => Privilege = value.ToString());
            }
        }
    }



    [MapTo("isActive")]
    public bool isActive { get; set; }

    [MapTo("resetTokenExpiration"), PropertyChanged.DoNotNotify]
    public DateTimeOffset? ResetTokenExpiration { get; set; }

    [MapTo("lastSelectedUser"), PropertyChanged.DoNotNotify]
    public UserObject lastSelectedUser { get; set; }

    [MapTo("lastSelectedDateField"), PropertyChanged.DoNotNotify]
    public string lastSelectedDateField { get; set; }


    [MapTo("signature"), PropertyChanged.DoNotNotify]
    public byte[] signatureData { get; set; }

    #endregion

    #region Conversion

    public UserObject(UserEntity remoteEntity) : this()
    {
        MapFromEntity(remoteEntity);
    }

    public void MapFromEntity(UserEntity remoteEntity)
    {
        // Parse the user's ID
        if (ObjectId.TryParse(remoteEntity.id, out ObjectId userID))
        {
            ID = userID;
        }
        else
        {
            throw new Exception("Invalid remote entity ID.");
        }

        // Do field copy here form entity model    

        firstName = remoteEntity.firstName;
        lastName = remoteEntity.lastName;
        email = remoteEntity.email;
        ResetToken = remoteEntity.ResetToken;
        isActive = remoteEntity.isActive;
        ResetTokenExpiration = remoteEntity.ResetTokenExpiration;
        lastSelectedDateField = remoteEntity.lastSelectedDateField;
        signatureData = remoteEntity.signatureData;
        lastModified = remoteEntity.lastModified;
        orginator = remoteEntity.orginator;
        isSynced = remoteEntity.isSynced;
        signatureData = remoteEntity.signatureData;
        Privilege = remoteEntity.Privilege;


        if (!string.IsNullOrEmpty(remoteEntity.useGroupID))
        {
            Debug.Log("Use groups manual at present");
        }

        //Realm uses nested objects so we need to convert to a type they will understand
        userGroupIDs.Clear();
        if (remoteEntity.userGroupIDs != null)
        {
            foreach (var arrayItem in remoteEntity.userGroupIDs)
            {
                if (ObjectId.TryParse(arrayItem.key, out ObjectId localID))
                {
                    userGroupIDs.Add(new StringRealmObject { key = localID, value = arrayItem.value });
                }
            }
        }

        //Realm uses nested objects so we need to convert to a type they will understand
        LastUsedTestGears.Clear();
        if (remoteEntity.LastUsedTestGears != null)
        {
            foreach (var arrayItem in remoteEntity.LastUsedTestGears)
            {
                if (ObjectId.TryParse(arrayItem.key, out ObjectId localID))
                {
                    LastUsedTestGears.Add(new StringRealmObject { key = localID, value = arrayItem.value });
                }
            }
        }         
    }


    public bool HasSignature { get => signatureData != null; }

    public bool IsResetTokenValid(string resetToken)
    {
        // The token is accepted only while the expiration is set and not yet past; a null
        // expiration makes the comparison false.
        return ResetToken == resetToken && ResetTokenExpiration >= DateTimeOffset.UtcNow;
    }

    public string fullName
    {
        get { return firstName + " " + lastName; }
    }

    public string initials
    {
        get
        {
            // Both names must be non-empty for two initials; otherwise "#" is returned. A null
            // name throws here.
            if (firstName.Length > 0 && lastName.Length > 0)
            {
                return firstName.Substring(0, 1) + lastName.Substring(0, 1);
            }
            return "#";
        }
    }

    /// <summary>
    /// Updates the list of last used test equipment items.
    /// </summary>
    /// <param name="equipment">The list of equipment items.</param>
    public void UpdateTestEquipment(IList<StringRealmObject> equipment)
    {
        Debug.LogError("on update test equipment --- ! is in transaction" + InspecRealm.instance.CurrentRealm.IsInTransaction);
        UpdateList(equipment);
    }

    /// <summary>
    /// Updates the list of last used test equipment items.
    /// </summary>
    /// <param name="equipmentList">The list of equipment items.</param>
    private void UpdateList(IList<StringRealmObject> equipmentList)
    {
        // Null or empty input leaves the list untouched.
        if ((equipmentList == null) || (equipmentList.Count == 0))
        {
            Debug.LogError("NO changes");
            return;
        }

        // Insert the last used equipment first.
        foreach (var equipment in equipmentList)
        {
            // The match uses reference equality on the list entries, not their keys, so an equal
            // but separate object is not treated as a duplicate.
            var duplicate = LastUsedTestGears.FirstOrDefault(g => g == equipment);
            if (duplicate != null)
            {
                LastUsedTestGears.Remove(duplicate);

            }
            else while (LastUsedTestGears.Count >= 5)
            {
                //Remove last element
                LastUsedTestGears.RemoveAt(LastUsedTestGears.Count - 1);
            }

            // Each item goes to index 0, so the last item in equipmentList ends up first in the
            // list.
            LastUsedTestGears.Insert(0, equipment);
        }

        var built = string.Join(", ", LastUsedTestGears.Select(g => g.value));


        InspecRealm.instance.QueryUsersSet();

    }



    #endregion

    public UserObject(string firstName, string lastName)
    {
        this.firstName = firstName;
        this.lastName = lastName;
        isActive = true;
    }

    public UserObject(string firstName, string lastName, string email)
    {
        this.firstName = firstName;
        this.lastName = lastName;
        this.email = email;
        isActive = true;
    }

    public UserObject(string firstName, string lastName, string email, ObjectId id)
    {
        this.firstName = firstName;
        this.lastName = lastName;
        this.email = email;
        this.isActive = true;
        this.ID = id;
    }



    static public UserObject GetUserData(TMP_Dropdown dropdown)
    {

        // The dropdown entry is matched by full name, so two users with the same first and last
        // name resolve to whichever the group query returns first.
        string currUser = dropdown.options[dropdown.value].text;
        foreach (UserObject user in InspecRealm.instance.GetUsersBelongingToUserGroup())
        {
            if (user.fullName == currUser)
            {
                return user;
            }
        }
        return null;
    }


    public UserEntity ToEntity()
    {
        UserEntity userEntity = new UserEntity();
        userEntity.lastModified = lastModified;
        userEntity.id = ID.ToString();
        userEntity.firstName = firstName;
        userEntity.lastName = lastName;
        userEntity.email = email;
        userEntity.ResetToken = ResetToken;
        userEntity.Privilege = Privilege;
        userEntity.isActive = isActive;
        // The expiration is always sent as null, whatever the local value is.
        userEntity.ResetTokenExpiration = null;
        userEntity.lastSelectedDateField = lastSelectedDateField;
        userEntity.signatureData = signatureData;

        // The lists are only filled when UserEntity already created them; otherwise the entity
        // carries none of the group or equipment entries.
        if (userEntity.userGroupIDs != null)
        {
            userEntity.userGroupIDs.Clear();
            foreach (var arrayItem in userGroupIDs)
            {
                // The ObjectId key is turned into its string form for the sync record;
                // MapFromEntity parses it back.
                userEntity.userGroupIDs.Add(new StringUnisaveObject { key = "" + arrayItem.key, value = arrayItem.value });
            }
        }

        if (userEntity.LastUsedTestGears != null)
        {
            userEntity.LastUsedTestGears.Clear();
            foreach (var arrayItem in LastUsedTestGears)
            {
                userEntity.LastUsedTestGears.Add(new StringUnisaveObject { key = "" + arrayItem.key, value = arrayItem.value });
            }
        }
        return userEntity;
    }
}
