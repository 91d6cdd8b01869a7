using Realms;
using UnityEngine;

/// <summary>
/// Subclasses share InspecRealm's single instance realm instead of opening their own.
/// </summary>
public class InspecRealmBase {
    public Realm CurrentRealm
    {
        get
        {
            return InspecRealm.instance.CurrentRealm;
        }
    }
}
