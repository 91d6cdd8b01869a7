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
        SceneFields.Set(gear, "testGearElement", Prefab<TestGearElement>("TestGearRow"));
        SceneFields.Set(gear, "createDialog", gearDialog);
        SceneFields.Set(gear, "addNewItem", SceneFields.Button(gear, "addNewItem", "ADD TEST GEAR"));

        // Equipment codes: the rows and the dialog, whose calibration-type dropdown lists the modes in
        // enum order (the dialog casts the picked index to CalibrationModesTypes).
        var codeDialog = SceneFields.Dialog<CreateEquipmentDialog>(codes, "create / modify equipment code");
        codeDialog.calibrationType = Child<TMP_Dropdown>(codeDialog, "calibrationType");
        codeDialog.calibrationType.AddOptions(Enum.GetValues(typeof(CalibrationModesTypes)).Cast<Enum>().Select(Util.EnumToReadableName).ToList());
        SceneFields.Set(codes, "equipmentCodeElement", Prefab<EquipmentCodeElement>("EquipmentCodeRow"));
        SceneFields.Set(codes, "createDialog", codeDialog);
        SceneFields.Set(codes, "addNewItem", SceneFields.Button(codes, "addNewItem", "ADD EQUIPMENT CODE"));

        // Workgroups: group, user and shared-login rows, the workgroup dialog and the user dialog.
        var wgDialog = SceneFields.Dialog<CreateWorkgroupDialog>(groups, "create / modify workgroup");
        SceneFields.Set(wgDialog, "canvas", wgDialog.gameObject.AddComponent<CanvasGroup>());
        SceneFields.Set(wgDialog, "users", Prefab<CreateWorkgroupUserItem>("WorkgroupMemberRow"));
        var shared = Child<RectTransform>(wgDialog, "sharedAccountEmailParent");
        SceneFields.Set(wgDialog, "sharedAccountEmailParent", shared.gameObject);
        SceneFields.Set(wgDialog, "workgroupSharedEmail", Child<TMP_InputField>(shared, "workgroupSharedEmail"));
        var noDelete = Child<TextMeshProUGUI>(wgDialog, "ownerNoDeleteLabel");
        noDelete.text = "THIS WORKGROUP CAN'T BE DELETED";
        SceneFields.Set(wgDialog, "ownerNoDeleteLabel", noDelete.gameObject);
        SceneFields.Set(wgDialog, "workgroupUserBuildPoint", Child<RectTransform>(wgDialog, "members"));
        SceneFields.Set(wgDialog, "createWorkgroupText", SceneFields.Label(SceneFields.Set(wgDialog, "createWorkgroup", SceneFields.Button(wgDialog, "createWorkgroup")), "CREATE"));
        SceneFields.Set(wgDialog, "deleteWorkgroupButtonText", SceneFields.Label(SceneFields.Set(wgDialog, "deleteWorkgroup", SceneFields.Button(wgDialog, "deleteWorkgroup")), "DELETE"));

        SceneFields.Set(groups, "group", Prefab<WGGroup>("WorkgroupRow", g =>
        {
            var palette = Child<SelectablePalette>(g, "palette");
            Child<ProceduralImage>(palette, "backing");
            SceneFields.Set(palette, "targetText", SceneFields.Set(g, "mainText", Child<TextMeshProUGUI>(palette, "mainText")));
            SceneFields.Set(palette, "targetTextNonHighlight", new Color(0.2f, 0.2f, 0.2f, 1f)); // the resting colours (the editor's Reset)
            SceneFields.Set(palette, "backNonHighlight", Color.white);
            SceneFields.Set(g, "palette", palette);
            g.edit = SceneFields.Button(g, "edit", "EDIT WORKGROUP");
        }));
        SceneFields.Set(groups, "user", Prefab<WGUser>("UserRow", u =>
        {
            u.edit = SceneFields.Button(u, "edit", "EDIT");
            var active = Child<WGUserSetActive>(u, "userSetActive");
            var available = SceneFields.Set(active, "asAvailable", Child<RectTransform>(active, "asAvailable").gameObject);
            SceneFields.Set(active, "bindAsActive", SceneFields.Button(available.transform, "bindAsActive", "MAKE SIGNING USER"));
            SceneFields.Set(active, "asActive", SceneFields.Label(active, "SIGNING USER").gameObject);
            SceneFields.Set(u, "userSetActive", active);
        }));
        SceneFields.Set(groups, "sharedUser", Prefab<WGSharedUser>("SharedLoginRow"));
        SceneFields.Set(groups, "currentlyTargetedGroup", SceneFields.Missing<WGGroup>());
        SceneFields.Set(groups, "addUsers", SceneFields.Button(groups, "addUsers", "ADD USER"));
        SceneFields.Set(groups, "addWorkGroup", SceneFields.Button(groups, "addWorkGroup", "ADD WORKGROUP"));
        SceneFields.Set(groups, "workgroupBuildPoint", Child<RectTransform>(groups, "workgroups"));
        SceneFields.Set(groups, "userBuildPoint", Child<RectTransform>(groups, "users"));
        var userDialog = UserDialog(groups);
        SceneFields.Set(groups, "newUserDialog", userDialog);
        SceneFields.Set(groups, "newWorkGroupDialog", wgDialog);

        SceneFields.Set(panel, "userProfile", profile);
        SceneFields.Set(panel, "createTestAsset", gearDialog.gameObject);
        SceneFields.Set(panel, "createEquipmentDialog", codeDialog.gameObject);
        SceneFields.Set(panel, "createWorkgroupDialog", wgDialog.gameObject);
        SceneFields.Set(panel, "createUserDialog", userDialog.gameObject);

        // The signing-user panel: the group's users as selectable rows, and its own new-user dialog.
        var change = Get<ChangeUserPanel>();
        change.ModalTitle = "SIGNING USER";
        change.contextOptions = Options(ContextOptions.ContextOption.Back);
        SceneFields.Set(change, "userSelectable", Prefab<UIUserSelectable>("SelectableUserRow", u =>
        {
            u.gameObject.AddComponent<Button>(); // the row is clicked to pick the user
            SceneFields.Set(u, "title", Child<TextMeshProUGUI>(u, "title"));
            u.modify = SceneFields.Button(u, "modify", "MODIFY");
            SceneFields.Set(u, "selectedTextColor", Color.white);
            SceneFields.Set(u, "nonSelectedTextColor", new Color(0.2f, 0.2f, 0.2f, 1f));
            SceneFields.Set(u, "selectedBackingColor", new Color(0.03f, 0.13f, 0.17f, 1f));
            SceneFields.Set(u, "nonSelectedBackingColor", Color.white);
        }));
        var changeDialog = SceneFields.Set(change, "newUserDialog", UserDialog(change));
        changeDialog.gameObject.SetActive(false); // opened by NEW USER or a row's MODIFY
        SceneFields.Set(change, "createNewUserButton", SceneFields.Button(change, "createNewUserButton", "NEW USER"));

        // The subpanel tabs (the window's subview), which these panels' subpanels need: a tab is a
        // clickable label (a Button too, so the host clicks it by its title).
        var window = Get<ContextFramingWindow>();
        if (window.subview == null)
        {
            window.subview = Child<SystemStateSubview>(window, "subview");
            window.subview.gameObject.AddComponent<CanvasGroup>();
            SceneFields.Set(window.subview, "selectableViewButton", SceneManager.CreatePrefab("SubviewTab", tab =>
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
        SceneFields.Set(d, "canvas", d.gameObject.AddComponent<CanvasGroup>());
        d.privledgeLevel = Child<TMP_Dropdown>(d, "privledgeLevel");
        d.privledgeLevel.AddOptions(Enum.GetNames(typeof(UserObject.UserPrivilege)).ToList());

        var noSignature = Child<CanvasGroup>(d, "noSignatureOnFile");
        Child<TextMeshProUGUI>(noSignature, "text").text = "NO SIGNATURE ON FILE";
        SceneFields.Set(d, "noSignatureOnFile", noSignature);
        var view = SceneFields.Set(d, "signatureView", Child<CanvasGroup>(d, "signatureView"));
        var editCanvas = SceneFields.Set(d, "editSignatureCanvas", Child<CanvasGroup>(d, "editSignatureCanvas"));
        SceneFields.Set(d, "addOrEditSignature", SceneFields.Label(SceneFields.Set(d, "editSignatureButton", SceneFields.Button(editCanvas, "editSignatureButton")), "ADD SIGNATURE"));
        var editing = SceneFields.Set(d, "editInProgressButtons", Child<CanvasGroup>(d, "editInProgressButtons"));
        var clear = SceneFields.Set(d, "clearSignatureButton", SceneFields.Button(editing, "clearSignatureButton", "CLEAR"));
        SceneFields.Set(d, "discardSignatureChangesButton", SceneFields.Button(editing, "discardSignatureChangesButton", "DISCARD"));
        SceneFields.Set(d, "saveSignatureChangesButton", SceneFields.Button(editing, "saveSignatureChangesButton", "SAVE SIGNATURE"));

        var area = new GameObject("signaturePad").AddComponent<RectTransform>();
        area.sizeDelta = new Vector2(300, 100);
        area.SetParent(view.transform, false);
        area.localPosition = new Vector3(640, 200, 0); // where the pad sits on the screen
        var pad = area.gameObject.AddComponent<SignaturePad>();
        pad.drawingArea = area;
        pad.signatureImage = Child<RawImage>(pad, "signatureImage");
        SceneFields.Set(pad, "resetSignature", clear);
        SceneFields.Set(d, "signaturePad", pad);
        SceneFields.Set(d, "showSignatureAsEditable", Child<ProceduralImage>(view, "showSignatureAsEditable"));
        return d;
    }
}

/// <summary>Scene-data helpers for the PDF and settings areas (Scenes.Pdfs.cs, Scenes.Settings.cs).</summary>
internal static class SceneFields
{
    /// <summary>Sets the (private) serialized field of o, as the inspector would; returns the value.</summary>
    public static T Set<T>(object o, string field, T value)
    {
        var t = o.GetType();
        System.Reflection.FieldInfo f = null;
        for (; f == null && t != null; t = t.BaseType)
            f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        (f ?? throw new MissingFieldException(o.GetType().Name, field)).SetValue(o, value);
        return value;
    }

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
        Set(d, "title", Scenes.Child<TextMeshProUGUI>(d, "title"));
        if (d.GetType().GetField("createButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
        {
            Set(d, "createSave", Label(Set(d, "createButton", Button(d, "createButton")), "CREATE"));
            Set(d, "deleteButtonText", Label(Set(d, "deleteButton", Button(d, "deleteButton")), "DELETE"));
        }
        return d;
    }

    public static Button Button(Component parent, string name, string label = null)
    {
        var b = Scenes.Child<Button>(parent, name);
        if (label != null) Label(b, label);
        return b;
    }

    public static TMP_Text Label(Component button, string text)
    {
        var t = Scenes.Child<TextMeshProUGUI>(button, "label");
        t.text = text;
        return t;
    }

    /// <summary>A reference the scene leaves empty ("None" in the inspector): a destroyed object, which
    /// reads as null, so the scene loader leaves the field as it is.</summary>
    public static T Missing<T>() where T : Component
    {
        var c = new GameObject("missing").AddComponent<T>();
        UnityEngine.Object.DestroyImmediate(c.gameObject);
        return c;
    }
}
