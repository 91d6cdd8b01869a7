// Main scene data for the assets (J16-J18): the asset form's template, its item prefabs by form type
// and the layouts it builds into, its toolbar options, the inspection tag's new/modify/delete buttons
// and modify options, the confirm dialog's layout and the asset toasts.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ContextOptions.ContextOption;
using static FormMakeupItem.FormType;

public static partial class Scenes
{
    static partial void Assets()
    {
        var form = Get<CreateAssetPanel>();
        form.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(1200, 800);
        form.ModalTitle = "NEW ASSET";
        form.contextOptions = Options(SaveChanges, DiscardChanges);
        var derived = Prefab<FormDerived>("FormDerived", i => AssetScene.Item(i, 60));
        var dropdown = Prefab<FormDropdown>("FormDropdown", i => AssetScene.Item(i, 60));
        dropdown.transform.Find("inputField").gameObject.SetActive(false); // shown only in manual mode
        form.makeupPrefabsByType = new()
        {
            [inputSmall] = Prefab<FormInput>("FormInput", i => AssetScene.Input(i, 60)),
            [inputLarge] = Prefab<FormInput>("FormInputLarge", i => AssetScene.Input(i, 120)),
            [FormMakeupItem.FormType.dropdown] = dropdown,
            [boolean] = Prefab<FormBoolean>("FormBoolean", i => AssetScene.Item(i, 60)),
            [range] = Prefab<FormRange>("FormRange", i => AssetScene.Item(i, 60)),
            [FormMakeupItem.FormType.derived] = derived,
        };
        Set(form, "contentPanel", Prefab<UIFillableContent>("FormColumn", c => AssetScene.Height(c, 800)));
        Set(form, "scrollView", Prefab<UIFillableContentScrollview>("FormScrollView"));
        Set(form, "buildPoint", Child<RectTransform>(form, "buildPoint"));
        Set(form, "baseFormTemplate", Resources.Load<FormMakeup>("FormMakeup"));
        Set(form, "equipmentCode", derived); // a field the code never reads: the prefab, so no stray item

        // The inspection tag sits beside the asset list, in the search panel's split layout.
        var search = Get<SearchPanel>();
        var split = search.contextSearch.searchPanel.panelsByFormatType[PanelLayout.Format.Split].onOffParent;
        var tag = search.assetInspectionTag ??= Child<UIAssetInspectionTag>(split.transform, "assetInspectionTag");
        Set(tag, "modifyPanelOverrideContext", new UIPanel.OverrideContext { overrideTitle = "MODIFY ASSET", availableOptions = Options(SaveChanges, DiscardChanges, Delete) });
        // NEW ASSET stays on the tag; the selected instrument's actions and texts lie under its canvas group,
        // hidden until an instrument is selected.
        var group = Child<CanvasGroup>(tag, "canvasGroup");
        tag.canvasGroup = group;
        var labels = new Dictionary<string, string> { ["addNewAsset"] = "NEW ASSET", ["modifyAsset"] = "MODIFY ASSET", ["removeAsset"] = "DELETE ASSET" };
        foreach (var f in typeof(UIAssetInspectionTag).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (f.FieldType == typeof(Button)) f.SetValue(tag, Button(f.Name == "addNewAsset" ? tag : group, f.Name, labels.GetValueOrDefault(f.Name, "")));
            else if (f.FieldType == typeof(TMP_Text)) f.SetValue(tag, Child<TextMeshProUGUI>(group, f.Name));

        // The confirm dialog: its text and buttons lie under its canvas group, each label on its button.
        var modal = Get<ModalPanel>();
        Set(modal, "canvas", modal.gameObject.AddComponent<CanvasGroup>());
        Set(modal, "mainContent", Child<TextMeshProUGUI>(modal, "mainContent"));
        foreach (var side in new[] { "left", "right" })
        {
            var button = Button(modal, side + "Button", "");
            Set(modal, side + "Button", button);
            Set(modal, side + "Box", button.GetComponentInChildren<TMP_Text>());
        }

        // The toast: its text under its canvas group; the admin prompt's buttons under the prompt's own group.
        var toasts = Get<ToastPanel>();
        var toast = Child<CanvasGroup>(toasts, "toastGroup");
        Set(toasts, "canvasGroup", toast);
        Set(toasts, "toast", Child<TextMeshProUGUI>(toast, "toast"));
        var admin = Child<CanvasGroup>(toasts, "adminPanel");
        Set(toasts, "adminPanel", admin);
        Set(toasts, "closeAdminWindow", Button(admin, "closeAdminWindow", "CLOSE"));
        Set(toasts, "quitAppFromAdmin", Button(admin, "quitAppFromAdmin", "QUIT"));
        toasts.toastContentByType[ToastPanel.ToastType.NewAssetCreated] = new ToastContent { content = "New asset created" };
        toasts.toastContentByType[ToastPanel.ToastType.AssetModified] = new ToastContent { content = "Asset modified" };
    }

    static class AssetScene
    {
        public static void Height(Component c, float height) => c.GetComponent<RectTransform>().sizeDelta = new Vector2(400, height);

        /// <summary>A form item's size, with its title above its controls.</summary>
        public static void Item(FormItem item, float height)
        {
            item.title = Child<TextMeshProUGUI>(item, "title");
            Height(item, height);
        }

        /// <summary>A text item: its problem message lies on the problem line, shown and hidden with it.</summary>
        public static void Input(FormInput item, float height)
        {
            Item(item, height);
            item.formInput = Child<TMP_InputField>(item, "formInput");
            var problem = Child<RectTransform>(item, "problemDetail");
            Set(item, "problemDetail", problem.gameObject);
            Set(item, "problemCopy", Child<TextMeshProUGUI>(problem, "problemCopy"));
        }
    }
}
