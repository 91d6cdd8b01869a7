using System.Collections.Generic;

/// <summary>
/// Work Group for InspecCloud ONLY
/// </summary>
public class UserGroupEntity : TrackedEntity
{
    #region Operation
    /// <summary>
    /// Both lists start empty rather than null, so they can be added to at once.
    /// </summary>
    public List<UserEntity> users { get; set; } = new List<UserEntity>();
    public List<UserEntity> inactiveUsers { get; set; } = new List<UserEntity>();
    #endregion

    #region Data
    public string workgroupName { get; set; }
    /// <summary>
    /// The single shared login for this work group, if it has one.
    /// </summary>
    public UserEntity sharedAccount { get; set; }
    public bool isActive { get; set; }
    #endregion
}
