/*
 * Builds the test gear checklist and inspection toggles for a calibration form.
 * TestGearToggleSetup drives it: Set shows an existing calibration, SetupDefault prepares a blank
 * one, and DataObject reads the toggles back as a CalibrationSubObject. TestGearUI owns the
 * spawned ToggleTestGear instances under toggleBuildPoint and rebuilds them from the saved gear
 * list on each call.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sirenix.OdinInspector;
using System.Linq;
using Realms;
using UnityEngine;
using UnityEngine.UI;

public class TestGearToggleSetup : MonoBehaviour
{
    [SerializeField]
    PrebuiltMenuData menuData;
    [SerializeField]
    Transform testGearParent;
    [SerializeField]
    Transform inspectionStateParent;
    [SerializeField]
    TestGearUI testGearUI;
    [SerializeField]
    CalibrationInspectionUI calibrationUI;
    [SerializeField]
    List<CanvasGroup> buttons;

    public async void Set(TestGearDataObject t, CalibrationInspectionDataObject d)
    {
        foreach (CanvasGroup button in buttons)
        {
            button.EnableCanvasGroup(true);
            // Lets these buttons stay visible and usable even when a parent CanvasGroup hides or
            // disables its children; OnDisable turns this back off.
            button.ignoreParentGroups = true;
        }
        await testGearUI.Set(t.TestGearsSelected());
        calibrationUI.Set(d);
    }

    public void OnDisable()
    {
        foreach (CanvasGroup button in buttons)
        {
            
            button.ignoreParentGroups = false;
        }
    }

    /// <summary>
    /// Builds a new object from the live toggles on every read, so it reflects whatever the user
    /// changed after Set.
    /// </summary>
    public CalibrationSubObject DataObject
    {
        get
        {
            return new CalibrationSubObject(calibrationUI, testGearUI);
        }
    }

    internal async void SetupDefault()
    {
        foreach (Toggle t in testGearParent.GetComponentsInChildren<Toggle>())
        {
            t.isOn=false;
        }

        foreach (Toggle t in inspectionStateParent.GetComponentsInChildren<Toggle>())
        {
            // A blank calibration starts with every inspection check ticked and no test gear
            // selected.
            t.isOn=true;
        }

        foreach (CanvasGroup button in buttons)
        {
            button.EnableCanvasGroup(true);
        }

        testGearUI.toggleBuildPoint.DestroyChildren(false);

        await testGearUI.SetDefault();
    }
}

[System.Serializable]
public class TestGearUI
{
    public List<ToggleTestGear> TestGear;
    
    [SerializeField]
    public ToggleTestGear togglePrefab;
    [SerializeField]
    public Transform toggleBuildPoint;
    
    /// <summary>
    /// Returns the names of ticked toggles in TestGear order, or an empty list if none are on.
    /// </summary>
    public List<string> usedTestGear
    {
        get
        {
            List<string> usedTestGear = new List<string>();
            foreach (ToggleTestGear t in TestGear)
            {
                if (t.isOn)
                {
                    usedTestGear.Add(t.TextValue);
                }
            }
            return usedTestGear;
        }
    }

    public async Task SetDefault()
    {
        TestGear.Clear();
        toggleBuildPoint.DestroyChildren();
        List<string> lastUsedGears = InspecRealm.instance.GetCurrentPlayer().LastUsedTestGears.Select(g => g.value).ToList();
        // Last used gear comes first, then names alphabetically: with last used [B] and gear A, B,
        // C the order is B, A, C.
        foreach (var gear in InstrumentUtil.LoadTestGearListObject(null).SortedTestGearSetDetails.OrderByDescending(g=> lastUsedGears.Contains(g.humanReadable)).ThenBy(g=>g.humanReadable).ToList())
        {
            var t = MonoBehaviour.Instantiate(togglePrefab, toggleBuildPoint);
            t.Set(gear, false);
            TestGear.Add(t);
        }
    }

    internal async Task Set(List<string> calibrationUsedTestGear)
    {

        TestGear.Clear();

        toggleBuildPoint.DestroyChildren();

        ClientTestGearSetObject m_activeTestGearSetObject = InstrumentUtil.LoadTestGearListObject(null);

        if(calibrationUsedTestGear == null)
        {
            calibrationUsedTestGear = new List<string>();
        }
        // Working copy: names matched against the current gear list are removed, leaving only
        // saved names the list no longer holds.
        List<string> calibrationTestGearList = new List<string>(calibrationUsedTestGear);

        foreach (TestGearSetDetail t in m_activeTestGearSetObject.SortedTestGearSetDetails)
        {
            var toggle = MonoBehaviour.Instantiate(togglePrefab, toggleBuildPoint);
            var contained = calibrationUsedTestGear.Contains(t.humanReadable);
            toggle.Set(t, contained);
            TestGear.Add(toggle);

            // Remove drops only one occurrence, so a name saved twice still leaves one extra
            // entry.
            if (contained)
                calibrationTestGearList.Remove(t.humanReadable);
        }
        // Unmatched names still get a ticked toggle after the list; saved [X, Q] with gear [X, Y]
        // gives X on, Y off, then Q on.
        foreach(string t in calibrationTestGearList)
        {
            Debug.Log("not accounted for " + t);
            var toggle = MonoBehaviour.Instantiate(togglePrefab, toggleBuildPoint);
            toggle.Set(t, true);
            TestGear.Add(toggle);
        }
    }
}
