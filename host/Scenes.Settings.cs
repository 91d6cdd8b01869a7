// Main scene data for the settings panel (J33-J38): its four subpanels (profile, test gear, equipment
// codes, workgroups) with their dialogs and row prefabs, the user dialog's signature pad, the
// signing-user panel (ChangeUserPanel), the toolbar's Settings and User items, and the subpanel tabs'
// button prefab (the window's subview). SceneFields holds the helpers Scenes.Pdfs.cs shares.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public static partial class Scenes
{
    static partial void Settings()
    {
        var panel = Get<SettingsPanel>();
        panel.ModalTitle = "SETTINGS";
        panel.contextOptions = Options(ContextOptions.ContextOption.Back);
        var profile = SceneFields.Sub<SettingsPanelUserProfile>(panel, "PROFILE");
        var gear = SceneFields.Sub<SettingsPanelClientProfile>(panel, "TEST GEAR");
        var codes = SceneFields.Sub<SettingsPanelEquipmentCodes>(panel, "EQUIPMENT CODES");
        var groups = SceneFields.Sub<SettingsPanelWorkgroup>(panel, "WORKGROUPS");

        // Test gear: the list rows and the create / modify dialog.
        var gearDialog = SceneFields.Dialog<CreateTestAssetDialog>(gear, "create / modify test gear");
        Set(gear, "testGearElement", Prefab<TestGearElement>("TestGearRow"));
        Set(gear, "createDialog", gearDialog);
        Set(gear, "addNewItem", Button(gear, "addNewItem", "ADD TEST GEAR"));

        // Equipment codes: the rows and the dialog, whose calibration-type dropdown lists the modes in
        // enum order (the dialog casts the picked index to CalibrationModesTypes).
        var codeDialog = SceneFields.Dialog<CreateEquipmentDialog>(codes, "create / modify equipment code");
        codeDialog.calibrationType = Child<TMP_Dropdown>(codeDialog, "calibrationType");
        codeDialog.calibrationType.AddOptions(Enum.GetValues(typeof(CalibrationModesTypes)).Cast<Enum>().Select(Util.EnumToReadableName).ToList());
        Set(codes, "equipmentCodeElement", Prefab<EquipmentCodeElement>("EquipmentCodeRow"));
        Set(codes, "createDialog", codeDialog);
        Set(codes, "addNewItem", Button(codes, "addNewItem", "ADD EQUIPMENT CODE"));

        // Workgroups: group, user and shared-login rows, the workgroup dialog and the user dialog.
        var wgDialog = SceneFields.Dialog<CreateWorkgroupDialog>(groups, "create / modify workgroup");
        Set(wgDialog, "canvas", wgDialog.gameObject.AddComponent<CanvasGroup>());
        Set(wgDialog, "users", Prefab<CreateWorkgroupUserItem>("WorkgroupMemberRow"));
        var shared = Child<RectTransform>(wgDialog, "sharedAccountEmailParent");
        Set(wgDialog, "sharedAccountEmailParent", shared.gameObject);
        Set(wgDialog, "workgroupSharedEmail", Child<TMP_InputField>(shared, "workgroupSharedEmail"));
        var noDelete = Text(wgDialog, "ownerNoDeleteLabel", "THIS WORKGROUP CAN'T BE DELETED");
        Set(wgDialog, "ownerNoDeleteLabel", noDelete.gameObject);
        Set(wgDialog, "workgroupUserBuildPoint", Child<RectTransform>(wgDialog, "members"));
        Set(wgDialog, "createWorkgroupText", Label(Set(wgDialog, "createWorkgroup", Button(wgDialog, "createWorkgroup")), "CREATE"));
        Set(wgDialog, "deleteWorkgroupButtonText", Label(Set(wgDialog, "deleteWorkgroup", Button(wgDialog, "deleteWorkgroup")), "DELETE"));

        Set(groups, "group", Prefab<WGGroup>("WorkgroupRow", g =>
        {
            var palette = Child<SelectablePalette>(g, "palette");
            Child<ProceduralImage>(palette, "backing");
            Set(palette, "targetText", Set(g, "mainText", Child<TextMeshProUGUI>(palette, "mainText")));
            Set(palette, "targetTextNonHighlight", new Color(0.2f, 0.2f, 0.2f, 1f)); // the resting colours (the editor's Reset)
            Set(palette, "backNonHighlight", Color.white);
            Set(g, "palette", palette);
            g.edit = Button(g, "edit", "EDIT WORKGROUP");
        }));
        Set(groups, "user", Prefab<WGUser>("UserRow", u =>
        {
            u.edit = Button(u, "edit", "EDIT");
            var active = Child<WGUserSetActive>(u, "userSetActive");
            var available = Set(active, "asAvailable", Child<RectTransform>(active, "asAvailable").gameObject);
            Set(active, "bindAsActive", Button(available.transform, "bindAsActive", "MAKE SIGNING USER"));
            Set(active, "asActive", Text(active, "label", "SIGNING USER").gameObject);
            Set(u, "userSetActive", active);
        }));
        Set(groups, "sharedUser", Prefab<WGSharedUser>("SharedLoginRow"));
        Set(groups, "currentlyTargetedGroup", None(typeof(WGGroup)));
        Set(groups, "addUsers", Button(groups, "addUsers", "ADD USER"));
        Set(groups, "addWorkGroup", Button(groups, "addWorkGroup", "ADD WORKGROUP"));
        Set(groups, "workgroupBuildPoint", Child<RectTransform>(groups, "workgroups"));
        Set(groups, "userBuildPoint", Child<RectTransform>(groups, "users"));
        var userDialog = UserDialog(groups);
        Set(groups, "newUserDialog", userDialog);
        Set(groups, "newWorkGroupDialog", wgDialog);

        Set(panel, "userProfile", profile);
        Set(panel, "createTestAsset", gearDialog.gameObject);
        Set(panel, "createEquipmentDialog", codeDialog.gameObject);
        Set(panel, "createWorkgroupDialog", wgDialog.gameObject);
        Set(panel, "createUserDialog", userDialog.gameObject);

        // The signing-user panel: the group's users as selectable rows, and its own new-user dialog.
        var change = Get<ChangeUserPanel>();
        change.ModalTitle = "SIGNING USER";
        change.contextOptions = Options(ContextOptions.ContextOption.Back);
        Set(change, "userSelectable", Prefab<UIUserSelectable>("SelectableUserRow", u =>
        {
            u.gameObject.AddComponent<Button>(); // the row is clicked to pick the user
            Set(u, "title", Child<TextMeshProUGUI>(u, "title"));
            u.modify = Button(u, "modify", "MODIFY");
            Set(u, "selectedTextColor", Color.white);
            Set(u, "nonSelectedTextColor", new Color(0.2f, 0.2f, 0.2f, 1f));
            Set(u, "selectedBackingColor", new Color(0.03f, 0.13f, 0.17f, 1f));
            Set(u, "nonSelectedBackingColor", Color.white);
        }));
        var changeDialog = Set(change, "newUserDialog", UserDialog(change));
        changeDialog.gameObject.SetActive(false); // opened by NEW USER or a row's MODIFY
        Set(change, "createNewUserButton", Button(change, "createNewUserButton", "NEW USER"));

        // The subpanel tabs (the window's subview), which these panels' subpanels need: a tab is a
        // clickable label (a Button too, so the host clicks it by its title).
        var window = Get<ContextFramingWindow>();
        if (window.subview == null)
        {
            window.subview = Child<SystemStateSubview>(window, "subview");
            window.subview.gameObject.AddComponent<CanvasGroup>();
            Set(window.subview, "selectableViewButton", SceneManager.CreatePrefab("SubviewTab", tab =>
            {
                tab.AddComponent<Button>();
                new GameObject("title").AddComponent<TextMeshProUGUI>().transform.SetParent(tab.transform, false);
                new GameObject("backing").AddComponent<ProceduralImage>().transform.SetParent(tab.transform, false);
            }));
        }

        // The toolbar's Settings and User items open these panels from the search panel.
        SceneFields.Toolbar(ContextOptions.ContextOption.SettingsPanel, panel);
        SceneFields.Toolbar(ContextOptions.ContextOption.User, change);
    }

    /// <summary>A new-or-modify user dialog under parent, with its signature view and drawing pad.</summary>
    static CreateUserDialog UserDialog(Component parent)
    {
        var d = SceneFields.Dialog<CreateUserDialog>(parent, "create / modify user");
        Set(d, "canvas", d.gameObject.AddComponent<CanvasGroup>());
        d.privledgeLevel = Child<TMP_Dropdown>(d, "privledgeLevel");
        d.privledgeLevel.AddOptions(Enum.GetNames(typeof(UserObject.UserPrivilege)).ToList());

        var noSignature = Child<CanvasGroup>(d, "noSignatureOnFile");
        Text(noSignature, "text", "NO SIGNATURE ON FILE");
        Set(d, "noSignatureOnFile", noSignature);
        var view = Set(d, "signatureView", Child<CanvasGroup>(d, "signatureView"));
        var editCanvas = Set(d, "editSignatureCanvas", Child<CanvasGroup>(d, "editSignatureCanvas"));
        Set(d, "addOrEditSignature", Label(Set(d, "editSignatureButton", Button(editCanvas, "editSignatureButton")), "ADD SIGNATURE"));
        var editing = Set(d, "editInProgressButtons", Child<CanvasGroup>(d, "editInProgressButtons"));
        var clear = Set(d, "clearSignatureButton", Button(editing, "clearSignatureButton", "CLEAR"));
        Set(d, "discardSignatureChangesButton", Button(editing, "discardSignatureChangesButton", "DISCARD"));
        Set(d, "saveSignatureChangesButton", Button(editing, "saveSignatureChangesButton", "SAVE SIGNATURE"));

        var area = new GameObject("signaturePad").AddComponent<RectTransform>();
        area.sizeDelta = new Vector2(300, 100);
        area.SetParent(view.transform, false);
        area.localPosition = new Vector3(640, 200, 0); // where the pad sits on the screen
        var pad = area.gameObject.AddComponent<SignaturePad>();
        pad.drawingArea = area;
        pad.signatureImage = Child<RawImage>(pad, "signatureImage");
        Set(pad, "resetSignature", clear);
        Set(d, "signaturePad", pad);
        Set(d, "showSignatureAsEditable", Child<ProceduralImage>(view, "showSignatureAsEditable"));
        return d;
    }
}

/// <summary>Scene-data helpers for the PDF and settings areas (Scenes.Pdfs.cs, Scenes.Settings.cs); Toolbar serves Backend and Tasks too.</summary>
internal static class SceneFields
{
    /// <summary>The toolbar option opens panel, and the search panel (at every level) offers it.</summary>
    public static void Toolbar(ContextOptions.ContextOption option, UIPanel panel)
    {
        var target = Scenes.Get<ContextTarget>();
        (target.panelByButtons ??= new())[option] = panel;
        var search = Scenes.Get<SearchPanel>();
        (search.contextOptions ??= new()).AddRange(Scenes.Options(option));
        (search.nestedContext ??= new()).AddRange(Scenes.Options(option));
    }

    /// <summary>A subpanel of panel (its button in the subview shows the name) with its own canvas group.</summary>
    public static T Sub<T>(Component panel, string title) where T : SubPanel
    {
        var s = Scenes.Child<T>(panel, title);
        s.canvasGroup = s.gameObject.AddComponent<CanvasGroup>();
        return s;
    }

    /// <summary>A dialog under parent with the create/save and delete buttons' labels its code sets.</summary>
    public static T Dialog<T>(Component parent, string name) where T : Component
    {
        var d = Scenes.Child<T>(parent, name);
        Scenes.Set(d, "title", Scenes.Child<TextMeshProUGUI>(d, "title"));
        if (d.GetType().GetField("createButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
        {
            Scenes.Set(d, "createSave", Scenes.Label(Scenes.Set(d, "createButton", Scenes.Button(d, "createButton")), "CREATE"));
            Scenes.Set(d, "deleteButtonText", Scenes.Label(Scenes.Set(d, "deleteButton", Scenes.Button(d, "deleteButton")), "DELETE"));
        }
        return d;
    }
}
