using System;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ContextUserButton : ContextButton
{
    [SerializeField] private TMP_Text user;

    private void Start() {
        UIUserSelectable.onUserObjectSelected += OnUserUpdated;
    }

    private void OnDestroy() {
        UIUserSelectable.onUserObjectSelected -= OnUserUpdated;
    }

    /// <summary>
    /// Throws if the selected user or its initials are null.
    /// </summary>
    private void OnUserUpdated( UserObject i) {
        user.text = i.initials.ToUpper();
    }

    public void Refresh() {
        OnUserUpdated( Constants.instance.currentSigningUser);
    }

}
