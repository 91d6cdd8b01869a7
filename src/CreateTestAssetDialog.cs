using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Realms;
using MongoDB.Bson;
using System.Linq;

/// <summary>
/// Modal dialog that either appends a new test gear entry to the client's list or edits the entry
/// at currentIndex, chosen by which Set overload opened it.
/// </summary>
public class CreateTestAssetDialog : MonoBehaviour
{
    [SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text createSave;
    [SerializeField] private TMP_Text deleteButtonText;

    [SerializeField] public TMP_InputField assetValue;
    [SerializeField] public TMP_InputField serialNumber;
    [SerializeField] public TMP_InputField calibrationExpiry;

    [SerializeField] private Button cancelButton, createButton, deleteButton, cancelDeleteButton;

    private bool creating;
    [SerializeField] private SettingsPanelClientProfile profilePanel;

    private bool deleteFirstClick = false;

    void Start()
    {
        cancelButton.onClick.AddListener(() => Cancel());
        createButton.onClick.AddListener(() => Create());
        deleteButton.onClick.AddListener(() => DeletePressed());
        cancelDeleteButton.onClick.AddListener(() => CancelDelete());
    }

    private void Create()
    {
        // The dialog hides before the write, so it closes whether or not the write below succeeds.
        this.gameObject.SetActive(false);

        ClientTestGearSetObject testGearListObject = InstrumentUtil.LoadTestGearListObject(Constants.clientIdentifier);

        // creating is set only by the Set overloads; the parameterless one means a new entry, the
        // others mean edit.
        if (creating)
        {
            TestGearSetDetail newTestGear = new TestGearSetDetail(assetValue.text, serialNumber.text, calibrationExpiry.text);

            InspecRealm.instance.CurrentRealm.Write(() =>
            {
                testGearListObject.testGearSetDetails.Add(newTestGear);
                // Adding with update: true upserts the list object, so the same call works whether
                // it is already stored or not.
                InspecRealm.instance.CurrentRealm.Add(testGearListObject, update: true);
            });
        }
        else
        {
            using (var trans = InspecRealm.instance.CurrentRealm.BeginWrite())
            {
                // currentIndex indexes the sorted view, so it must be the index the list was drawn
                // with; an unsorted index would edit the wrong entry.
                var gearSet = testGearListObject.SortedTestGearSetDetails[currentIndex];
                gearSet.calibrationExpiry = calibrationExpiry.text;
                gearSet.serial = serialNumber.text;
                gearSet.humanReadable = assetValue.text;
                trans.Commit();
            }
        }
        profilePanel.RefreshList();
    }

    private void CancelDelete()
    {
        deleteFirstClick = false;
        cancelDeleteButton.gameObject.SetActive(false);
        deleteButtonText.text = "DELETE";
    }

    private void DeletePressed()
    {
        // Delete takes two presses: the first only arms it and shows the cancel button, the second
        // deletes.
        if (!deleteFirstClick)
        {
            deleteFirstClick = true;
            cancelDeleteButton.gameObject.SetActive(true);
            deleteButtonText.text = "CONFIRM DELETE";
            return;
        }

        deleteFirstClick = false;
        cancelDeleteButton.gameObject.SetActive(false);

        // The entry is resolved by ID against the underlying list, because the index only holds
        // for the sorted view.
        var testGearList = InstrumentUtil.LoadTestGearListObject(null);

        //get the object
        ObjectId currentObjectId = testGearList.SortedTestGearSetDetails[currentIndex].ID;

        //get reference to instance
        TestGearSetDetail toDelete = testGearList.testGearSetDetails.FirstOrDefault(item => item.ID == currentObjectId);

        //make sure it exists in current realm
        if (toDelete != null)
        {
            //delete the thing
            InspecRealm.instance.CurrentRealm.Write(() =>
            {
                testGearList.testGearSetDetails.Remove(toDelete);
            });
        }

        this.gameObject.SetActive(false);
        deleteButtonText.text = "DELETE";
        profilePanel.RefreshList();


    }

    private void Cancel() => this.gameObject.SetActive(false);


    /// <summary>
    /// Stays -1 until an edit Set runs; Create in edit mode or a delete with -1 would index out of
    /// range.
    /// </summary>
    public int currentIndex = -1;

    public void Set()
    {
        creating = true;

        this.gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(false);
        cancelDeleteButton.gameObject.SetActive(false);
        title.text = "Create New Testing Asset";
        createSave.text = "CREATE";
        assetValue.text = serialNumber.text = calibrationExpiry.text = "";
    }

    /// <summary>
    /// Fills the dialog from a TestGearDetail, but saving still writes into the sorted set list at
    /// index, so the index must match that list.
    /// </summary>
    public void Set(TestGearDetail t, int index)
    {
        creating = false;
        Debug.Log(t.humanReadable +" " + index);
        deleteFirstClick = false;
        deleteButtonText.text = "DELETE";
        currentIndex = index;
        this.gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(true);
        cancelDeleteButton.gameObject.SetActive(false);
        title.text = "Modify Existing Asset";
        createSave.text = "SAVE";

        assetValue.text = t.humanReadable;
        serialNumber.text = t.serial;
        calibrationExpiry.text = t.calibrationExpiry; 
    }

    public void Set(TestGearSetDetail t, int index)
    {
        creating = false;
        deleteFirstClick = false;
        deleteButtonText.text = "DELETE";
        currentIndex = index;
        this.gameObject.SetActive(true);
        deleteButton.gameObject.SetActive(true);
        cancelDeleteButton.gameObject.SetActive(false);
        title.text = "Modify Existing Asset";
        createSave.text = "SAVE";

        assetValue.text = t.humanReadable;
        serialNumber.text = t.serial;
        calibrationExpiry.text = t.calibrationExpiry;
    }

}
