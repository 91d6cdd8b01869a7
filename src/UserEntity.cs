using System.Collections.Generic;
using System;

/// <summary>
/// Users for InspecCloud ONLY
/// </summary>
public class UserEntity : TrackedEntity
{
    #region Enums
    public enum UserPrivilege
    {
        User,
        SharedAccount,
        Administrator,
        SuperUser
    }
    #endregion

    #region Privilegelevel
    public UserPrivilege PrivilegeLevel;

    #endregion

    #region Operation
    /// <summary>
    /// Getter only, so callers change the list's contents and never swap the list itself.
    /// </summary>
    public IList<StringUnisaveObject> userGroupIDs { get; } = new List<StringUnisaveObject>();
    public IList<StringUnisaveObject> LastUsedTestGears { get; } = new List<StringUnisaveObject>();

    #endregion

    #region Data



    public string firstName { get; set; }
    public string lastName { get; set; }
    public string email { get; set; }
    public string ResetToken { get; set; }
    public string Privilege { get; set; }
    public bool isActive { get; set; }
    public DateTimeOffset? ResetTokenExpiration { get; set; }
    public UserEntity lastSelectedUser { get; set; }
    public string lastSelectedDateField { get; set; }
    public byte[] signatureData { get; set; }
    /// <summary>
    /// True for any non-null array, even an empty one.
    /// </summary>
    public bool HasSignature => signatureData != null;

    public string useGroupID { get; set; }

    #endregion

    /// <summary>
    /// Requires both an exact token match and an expiry still in the future; a null expiry makes
    /// the comparison false, so the token fails.
    /// </summary>
    public bool IsResetTokenValid(string resetToken)
    {
        return ResetToken == resetToken && ResetTokenExpiration >= DateTimeOffset.UtcNow;
    }

    public string fullName => firstName + " " + lastName;

    /// <summary>
    /// Uses "#" when either name is empty, e.g. "Ann" and "" give "#", while "Ann" and "Lee" give
    /// "AL". A null name throws.
    /// </summary>
    public string initials => firstName.Length > 0 && lastName.Length > 0 ? firstName.Substring(0, 1) + lastName.Substring(0, 1) : "#";
}
