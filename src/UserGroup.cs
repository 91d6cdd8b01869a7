using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using PropertyChanged;
using Realms;
using UnityEngine;

[Serializable]
[RealmTracked]
public class UserGroup : RealmObject, ITracked, IEntityMapper<UserGroupEntity>
{
    [MapTo("originator")]
    [DoNotNotify]
    public string orginator { get; set; }

    [MapTo("isSynced")]
    [DoNotNotify]
    public bool isSynced { get; set; }
    

    [MapTo("lastModifiedOffset")]
    [DoNotNotify]
    public DateTimeOffset lastModifiedOffset { get; set; }

    [Ignored]
    public DateTime lastModified
    {
        get { return lastModifiedOffset.UtcDateTime; }
        // Realm stores DateTimeOffset, not DateTime, so this wrapper converts. Reading back always
        // gives UTC.
        set { lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero); }
    }
    
    
    
    [PrimaryKey]
    [MapTo("_id")]
    [DoNotNotify]
    public string identifier { get; set; }

    string ITracked.id
    {
        get { return identifier; }
        // The primary key cannot be changed once the object is managed, so writes through the
        // interface are ignored.
        set { } // ignore coz id of realm not able to write to--> doNotNotify
    }

    [MapTo("workgroupName")]
    [DoNotNotify]
    public string workgroupName { get; set; }

    [MapTo("sharedAccount")]
    [DoNotNotify]
    public UserObject sharedAccount { get; set; }

    [MapTo("users")]
    public IList<UserObject> users { get;}

    [MapTo("inactiveUsers")]
    public IList<UserObject> inactiveUsers { get;}

    [MapTo("isActive")]
    [DoNotNotify]
    public bool isActive { get; set; }

    /// <summary>
    /// Filters on each user's own flag, not on membership in inactiveUsers, so it is computed on
    /// every read and is not stored.
    /// </summary>
    [Ignored]
    public IEnumerable<UserObject> ActiveUsers {
        get {
            return users.Where((user) => {
                return user.isActive;
            });
        }
    }

    public UserGroup(string identifier, string wgName)
    {
        this.identifier = identifier;
        workgroupName = wgName;
        isActive = true;
    }

    /// <summary>
    /// Calls the parameterless constructor first so isActive defaults to true before the mapping
    /// overwrites it.
    /// </summary>
    public UserGroup(UserGroupEntity remoteEntity):this()
    {   
        MapFromEntity(remoteEntity);
    }

    /// <summary>
    /// Realm needs a parameterless constructor to build objects when it reads them. Preserve stops
    /// Unity's stripping from removing it.
    /// </summary>
    [Preserve]
    public UserGroup()
    {
        isActive = true;
    }

    /// <summary>
    /// Builds the sync record from the live object. sharedAccount is left unset when null, and
    /// lastModified, originator and isSynced are not copied here.
    /// </summary>
    public UserGroupEntity ToEntity()
    {
        Debug.Log("Usergroup to entity called.");
        UserGroupEntity entity = new UserGroupEntity();
        entity.id = this.identifier;
        entity.workgroupName = this.workgroupName;
        entity.isActive = this.isActive;
        if(this.sharedAccount != null){
            entity.sharedAccount = this.sharedAccount.ToEntity();
        }            
        if(this.users != null) {
            foreach (UserObject acc in this.users) {
                Debug.Log(acc.fullName+" "+acc.lastModified.ToString()+" "+acc.ID.ToString());
                entity.users.Add(acc.ToEntity());
            }
        }
        Debug.Log("Realm Usergroup Count ->" + this.users.Count.ToString());
        Debug.Log("Enity Usergroup Count ->" + entity.users.Count.ToString());
        if(this.inactiveUsers != null) {
            foreach (UserObject acc in this.inactiveUsers) {
                entity.inactiveUsers.Add(acc.ToEntity());
            }
        }
        return entity;
    }

    public void MapFromEntity(UserGroupEntity remoteEntity)
    {
        this.identifier = remoteEntity.id;
        this.workgroupName = remoteEntity.workgroupName;
        this.isActive = remoteEntity.isActive;
        
        // The setter stores the value as a DateTimeOffset with zero offset, so the DateTime is
        // treated as UTC whatever its Kind says.
        this.lastModified = remoteEntity.lastModified;
        this.orginator = remoteEntity.orginator;
        this.isSynced = remoteEntity.isSynced;

        Realm realm = InspecRealm.instance.CurrentRealm;
        if(remoteEntity.sharedAccount!=null){
            ObjectId id;
            // Accounts whose id does not parse as an ObjectId are skipped silently, so the local
            // lists can end up shorter than the remote ones.
            if(ObjectId.TryParse(remoteEntity.sharedAccount.id,out id)){
                // Reuses the stored account when one exists, so several groups share one
                // UserObject instead of holding duplicates. Realm writes here need an open write
                // transaction.
                UserObject newUserObj = realm.Find<UserObject>(id);
                if (newUserObj == null) {
                    newUserObj = new UserObject(remoteEntity.sharedAccount);
                    realm.Add(newUserObj);
                    Debug.Log("Added shared");
                    
                } else {
                    newUserObj.MapFromEntity(remoteEntity.sharedAccount);
                    
                }
                this.sharedAccount = newUserObj;
            }
            
            
        }
        
        // Clearing first makes the list an exact copy of the remote one. Clearing only removes the
        // links; the UserObject rows stay in the database.
        this.users.Clear();
        if(remoteEntity.users!=null){
            foreach(UserEntity accEntity in remoteEntity.users){
                ObjectId id;
                if(ObjectId.TryParse(accEntity.id,out id)){
                    UserObject newUserObj = realm.Find<UserObject>(id);
                    if (newUserObj == null) {
                        newUserObj = new UserObject(accEntity);
                        realm.Add(newUserObj);
                    }
                    else {
                        newUserObj.MapFromEntity(accEntity);
                    }
                    this.users.Add(newUserObj);
                }
            }
            
        }


        this.inactiveUsers.Clear();
        if(remoteEntity.inactiveUsers!=null){
            foreach(UserEntity accEntity in remoteEntity.inactiveUsers){
                ObjectId id;
                if(ObjectId.TryParse(accEntity.id,out id)){
                    UserObject newUserObj = realm.Find<UserObject>(id);
                    if (newUserObj == null) {
                        newUserObj = new UserObject(accEntity);
                        realm.Add(newUserObj);
                    }
                    else {
                        newUserObj.MapFromEntity(accEntity);
                    }
                    this.inactiveUsers.Add(newUserObj);
                }
            } 
        }
       
        Debug.Log("Mapping finished");
    }
}
