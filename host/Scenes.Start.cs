// Main scene data for the start, log-in and log-out (J1-J3): the starting panel, the path asset and
// the log-in panel's two platform control sets.
using UnityEngine;

public static partial class Scenes
{
    static partial void Start()
    {
        var constants = Get<Constants>();
        constants._scriptablePersistantDataPath = (StoredPersistantDataPath)Resources.Load("StoredPersistantDataPath");

        var login = Get<LoginPanel>();
        // One shared target, created at run time and starting at the log-in panel;
        // GetComponentsInChildren(true) also reaches inactive panels, so hidden panels get it too.
        var target = ScriptableObject.CreateInstance<UIPanelTarget>();
        target.currentPanel = login;
        foreach (var panel in Get<ContextTarget>().GetComponentsInChildren<UIPanel>(true)) panel.panelTarget = target;

        var search = Get<SearchPanel>();
        login.realmSunset = new GameObject("realmSunset");
        login.realmSunset.transform.SetParent(login.transform, false);
        // false builds the desktop set first, then true builds the mobile one, each from the child
        // of that name.
        foreach (var mobile in new[] { false, true })
        {
            var set = Child<RectTransform>(login, mobile ? "mobile" : "desktop");
            var e = Holder(new LoginPanel.LoginElements { baseObject = set, onLoginGoto = search, mobile = mobile }, set);
            e.group = Holder(new LoginPanel.LoginTypeSelect(), Child<RectTransform>(set, "group"));
            e.indivudal = Holder(new LoginPanel.LoginTypeSelect(), Child<RectTransform>(set, "individual"));
            e.group.button.name = "groupTab";
            e.indivudal.button.name = "individualTab";
            if (mobile) login.mobile = e; else login.desktop = e;
        }
    }
}
