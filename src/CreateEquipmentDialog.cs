/*
 * Drives a dialog for creating, editing and deleting equipment codes stored in Realm. Set() opens
 * it empty in create mode. Set(t, index) opens it filled from an existing code and remembers that
 * code's position in the list sorted by equipment code. Create writes either a new entry or the
 * edited fields, and deletion needs two presses of the delete button. Each completed action hides
 * the dialog and refreshes the equipment code settings list.
 */
using System.Linq;
using MongoDB.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreateEquipmentDialog : MonoBehaviour {
    [SerializeField] TMP_Text title;
    [SerializeField] TMP_Text createSave;
    [SerializeField] TMP_Text deleteButtonText;

    [SerializeField] public TMP_InputField equipmentCode;
    [SerializeField] public TMP_InputField itemDescription;
    [SerializeField] public TMP_InputField calibrationCount;
    public TMP_Dropdown calibrationType;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button createButton;
    [SerializeField] private Button deleteButton;
    [SerializeField] private Button cancelDeleteButton;
    private bool creating;

    [SerializeField] private SettingsPanelEquipmentCodes equipmentCodes;
    private bool deleteFirstClick;
    void Start()
    {
        // Listeners are added once here, so reopening the dialog through Set does not add
        // duplicates.
        cancelButton.onClick.AddListener(() => Cancel());
        createButton.onClick.AddListener(() => Create());
        deleteButton.onClick.AddListener(() => DeletePressed());
        cancelDeleteButton.onClick.AddListener(() => CancelDelete());
    }

    private void Create()
    {
        // The dialog is hidden first; the rest of the method still runs on the inactive object.
        gameObject.SetActive(false);
        // gets null if this shouldn't exist by default
        // we want a default thing here, we can kind of retrofit
        // equipment codes afterwards
        EquipmentCodeObjects samples = InstrumentUtil
            .LoadEquipmentObject(Constants.clientIdentifier);

        // A count that does not parse falls back to 5: "12" gives 12, while "" or "abc" gives 5.
        int calibrationCountConverted, tryIntParse;
        tryIntParse = int.TryParse(calibrationCount.text,
            out calibrationCountConverted)
                ? calibrationCountConverted
                : 5;

        // Creating an equipment code
        if (creating) {
            EquipmentCodeDetailObject newItem =
                new EquipmentCodeDetailObject() {
                    description = itemDescription.text,
                    CalibrationTypeEnum = (CalibrationModesTypes)calibrationType.value,
                    defaultCalibrationCount = tryIntParse,
                    equipmentCode = equipmentCode.text
                };
            // Adds the new code to the loaded collection, then calls Add with update set to true,
            // which upserts the collection instead of failing on an existing key.
            InspecRealm
                .instance
                .CurrentRealm.Write(() => {
                    samples.items.Add(newItem);
                    InspecRealm
                        .instance
                        .CurrentRealm
                        .Add(samples, true);
                });
        }
        // Modifying an equipment code
        else {
            // index refers to the list sorted by equipment code
            using (Realms.Transaction transaction =
                InspecRealm.instance.CurrentRealm.BeginWrite()) {
                // currentIndex must come from Set(t, index) and still point at the same entry in
                // the sorted list.
                EquipmentCodeDetailObject currentModifing
                            = samples.sortedByEquipmentCode[this.currentIndex];
                currentModifing.description = itemDescription.text;
                currentModifing.CalibrationTypeEnum =
                    (CalibrationModesTypes)calibrationType.value;
                currentModifing.defaultCalibrationCount = tryIntParse;
                currentModifing.equipmentCode = equipmentCode.text;
                // Nothing is saved unless Commit runs before the transaction is disposed.
                transaction.Commit();
            }
        }
        equipmentCodes.RefreshList();
    }

    /// <summary>
    /// Returns the delete button to its first-press state.
    /// </summary>
    private void CancelDelete()
    {
        deleteFirstClick = false;
        cancelDeleteButton.gameObject.SetActive(false);
        deleteButtonText.text = "DELETE";
    }
    private void DeletePressed()
    {
        // The first press only arms deletion and shows the cancel button; the second press
        // deletes.
        if (!deleteFirstClick) {
            deleteFirstClick = true;
            cancelDeleteButton.gameObject.SetActive(true);
            deleteButtonText.text = "CONFIRM DELETE";
            return;
        }
        deleteFirstClick = false;
        cancelDeleteButton.gameObject.SetActive(false);
        // Delete an equipment code
        EquipmentCodeObjects samples = InstrumentUtil.LoadEquipmentObject(null);
        // The ID at the remembered index is resolved back to its item, and that item is then
        // removed from the items list inside a write.
        ObjectId itemId = samples.sortedByEquipmentCode[this.currentIndex].ID;
        EquipmentCodeDetailObject itemToDelete =
            samples.sortedByEquipmentCode.FirstOrDefault(item =>
                item.ID == itemId);
        if (itemToDelete != null) {
            // Write the changes to the Realm database to delete item
            InspecRealm.instance.CurrentRealm.Write(() => {
                samples.items.Remove(itemToDelete);
            });
        }
        gameObject.SetActive(false);
        deleteButtonText.text = "DELETE";
        equipmentCodes.RefreshList();
    }
    private void Cancel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Create mode clears every field, hides the delete buttons and resets the dropdown to its
    /// first calibration type.
    /// </summary>
    public void Set()
    {
        creating = true;
        gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(false);
        cancelDeleteButton.gameObject.SetActive(false);
        title.text = "Create Equipment Code";
        createSave.text = "CREATE";
        equipmentCode.text = itemDescription.text = calibrationCount.text = "";
        calibrationType.value = 0;
    }

    /// <summary>
    /// Position in sortedByEquipmentCode, set by Set(t, index) and used by both save and delete in
    /// modify mode.
    /// </summary>
    public int currentIndex = -1;

    /// <summary>
    /// Modify mode also resets any half-finished delete confirmation left from an earlier opening.
    /// </summary>
    public void Set(EquipmentCodeDetailObject t, int index)
    {
        creating = false;
        Debug.Log("Index opned at " + index);
        this.currentIndex = index;
        gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(true);
        cancelDeleteButton.gameObject.SetActive(false);
        deleteFirstClick = false;
        deleteButtonText.text = "DELETE";
        title.text = "Modify Equipment Code";
        createSave.text = "SAVE";

        equipmentCode.text = t.equipmentCode;
        itemDescription.text = t.description;
        calibrationCount.text = t.defaultCalibrationCount.ToString();
        // The dropdown index mirrors the enum's integer value, the reverse of the cast Create
        // uses.
        calibrationType.value = (int)t.CalibrationTypeEnum;
    }
}
