using System;
using System.Collections.Generic;
using MongoDB.Bson;
using Realms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class used for generation of checksheets, provided with a Scriptableobject containing build rules
/// </summary>
public abstract class CheckSheetBuildable
{
    /// <summary>
    /// All child elements of the build point will be retained in the following call to PopulateCheckList
    /// </summary>
    public List<Transform> itemsToRetain = new();

    /// <summary>
    /// The UID of a checksheet currently being worked with, and thus needed at the point of conversion into a Realm Object
    /// </summary>
    public ObjectId currentID;

    /// <summary>
    /// Checklist build point, specifically made for the switch - responding checklist
    /// </summary>
    public Transform inplayCheckListBuildPoint;

    /// <summary>
    /// The containing builder panel
    /// </summary>
    public CreateCheckSheetPanel panel;

    /// <summary>
    /// The scriptableobject holding the build rules of the current checksheet
    /// </summary>
    public CheckSheetScriptable scriptable;

    /// <summary>
    /// Create instance of the specific type that is inheriting from realm object
    /// </summary>
    /// <returns></returns>
    public abstract RealmObject CreateRealmObjectInstance();

    /// <summary>
    /// Populate the scene UI based upon a specified scriptableobject for guideline
    /// </summary>
    /// <param name="panel">the containing builder panel</param>
    /// <param name="instrument">the linked instrument panel that this checksheet was called from</param>
    /// <param name="scriptable">the scriptableobject upon which the base rules are laid out</param>
    public void Build(CreateCheckSheetPanel panel, InstrumentObject instrument, CheckSheetScriptable scriptable)
    {
        //cache
        this.scriptable = scriptable;
        this.panel = panel;

        //clear out 'retain' list
        itemsToRetain.Clear();

        //set reference
        panel.linkedObject = instrument;

        // Existing UI under the build point is cleared before rebuilding, so a second Build call
        // never stacks a new sheet onto an old one.
        Util.DestroyChildren(panel.buildPoint, false);

        //for HA, defined in CheckSheetHazardousArea
        foreach (CheckSheetTableRow row in scriptable.rowSets)
        {
            // Row order in scriptable.rowSets matters: switch, single-set and inspection-group
            // rows write into inplayCheckListBuildPoint, which only exists once a property
            // descriptor row has been built earlier in the list.
            if (row is CheckSheetSigningUser checkSheetSigningUser)
            {
                var parent = GameObject.Instantiate(panel.columnTemplate, panel.buildPoint);

                var cell = GameObject.Instantiate(panel.rowTemplate, parent.transform);
                
                
                // Witness or third-party signing needs the fuller conductee layout; otherwise the
                // plain date-and-person conductee is used.
                if (checkSheetSigningUser.includeWitness ||checkSheetSigningUser.includeThirdParty)
                {
                    var c = GameObject.Instantiate(panel.ckConductee, cell.transform);
                    c.Set(checkSheetSigningUser);
                }
                else
                {
                    var conductee = GameObject.Instantiate(panel.haConductee, cell.transform);
                    conductee.Set(checkSheetSigningUser);    
                }
            }
            else if (row is CheckSheetTable_PropertyDescriptor descriptor)
            {
                // Desktop splits descriptor elements across two columns with the first taking the
                // larger half, e.g. 5 elements gives count 3, so indices 0-2 go left, 3-4 go right
                // and half is true.
                var half = descriptor.elements.Count % 2 != 0;
                var count = Mathf.CeilToInt(descriptor.elements.Count / 2f);

                var parent = GameObject.Instantiate(panel.columnTemplate, panel.buildPoint);
                var column1 = GameObject.Instantiate(panel.rowTemplate, parent.transform);
                VerticalLayoutGroup column2 = null;
                // Mobile builds use a single column, so column2 stays null and must not be touched
                // below when Constants.mobileBuild is set.
                if (!Constants.mobileBuild)
                {
                    column2 = GameObject.Instantiate(panel.rowTemplate, parent.transform);
                }
                
                for (int index = 0; index < descriptor.elements.Count; index++)
                {
                    var element = descriptor.elements[index];
                    var placeholderInputField = GameObject.Instantiate(panel.buildElement, Constants.mobileBuild ? column1.transform : index < count ? column1.transform : column2.transform);
                    //grab reflected value if it exists
                    var property = instrument.GetType().GetProperty(element.ReflectedPropertyName);
                    string value = null;
                    if (property != null)
                    {
                        value = property.GetValue(instrument)?.ToString();
                    }

                    // Date inputs always start at today, overriding any reflected instrument
                    // value.
                    if (element.InputType == CheckSheetScriptable.InputType.Date)
                    {
                        value = DateTime.Now.ToShortDateString();
                    }
                    
                    placeholderInputField.Set(element, value);
                }

                //create an invisible element at the end of it all if there exists an uneven count (and we're not on mobile)
                if (half && !Constants.mobileBuild)
                {
                    // The filler element keeps the two columns the same height when the count is
                    // odd; its children are hidden so nothing shows.
                    var placeholderInputField = GameObject.Instantiate(panel.buildElement, column2.transform);
                    //disable every child element on that input element
                    foreach (Transform child in placeholderInputField.transform)
                    {
                        child.gameObject.SetActive(false);
                    }

                    // Removing the UIBuildableElement keeps the filler out of
                    // GetComponentsInChildren lookups in Populate and ConvertToRealmObject, so it
                    // is neither filled nor saved.
                    GameObject.Destroy(placeholderInputField.GetComponent<UIBuildableElement>());
                }

                //create a structure for subsection content
                inplayCheckListBuildPoint = GameObject.Instantiate(panel.subsectionChecklist, panel.buildPoint.transform);
            }
            else if (row is CheckSheetSwitchSet)
            {
                var builderSwitch = GameObject.Instantiate(panel.haSwitch, inplayCheckListBuildPoint);
                // The switch and header are retained so that later switch presses rebuild only the
                // content below them.
                builderSwitch.onButtonPress += PopulateCheckList;
                itemsToRetain.Add(builderSwitch.transform);

                var header = GameObject.Instantiate(panel.haHeader, inplayCheckListBuildPoint);
                itemsToRetain.Add(header);
                // The checklist starts on ex_I until a switch press or Populate picks another
                // value.
                PopulateCheckList(CheckSheetScriptable.SwitchValue.ex_I);

                //force rebuild all content - UGLY
                LayoutRebuilder.ForceRebuildLayoutImmediate(panel.GetComponentInChildren<RectTransform>());
            }
            else if (row is CheckSheetSingleSet singleSet)
            {
                //populate sub heading and constant elements belonging to it
                var subheader = GameObject.Instantiate(panel.subheading, inplayCheckListBuildPoint.transform);
                subheader.Set(singleSet.title);
                GameObject.Instantiate(panel.haColumnTitles, inplayCheckListBuildPoint.transform);

                foreach (var items in singleSet.elements)
                {
                    var column = GameObject.Instantiate(panel.haColumn, inplayCheckListBuildPoint.transform);
                    column.Set(items);
                }
            }
            else if (row is CheckSheetInspectionGroup group)
            {
                var columnHeader = GameObject.Instantiate(panel.ckColumnHeader ,inplayCheckListBuildPoint.transform);
                columnHeader.Set(group);
                //populate responses
                for (int i = 0; i < group.inspectionGroupElements.Count; i++)
                {
                    var column = GameObject.Instantiate(panel.ckColumnContent, inplayCheckListBuildPoint.transform);
                    column.Set(group.inspectionGroupElements[i], i + 1);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the switch - responding checklist for the given switch value
    /// </summary>
    /// <param name="e">the selected switch value</param>
    public void PopulateCheckList(CheckSheetScriptable.SwitchValue e)
    {
        //cleanup list
        DestroyChildrenExceptRetained(inplayCheckListBuildPoint);
        //get all data for that switch value
        foreach (var switchValue in panel.scriptableBySheet[CreateCheckSheetPanel.CheckSheetTypes.HazardousArea].getSwitchSet.elementsBySwitchSet[e])
        {
            switch (switchValue)
            {
                // This case must stay ahead of the CheckSheetTableRowTitle case, since it derives from
                // that type and the first matching type pattern wins.
                case CheckSheetTable_DetailCloseVisual visual:
                {
                    foreach (var element in visual.elements)
                    {
                        var column = GameObject.Instantiate(panel.haColumn, inplayCheckListBuildPoint.transform);
                        column.Set(element);
                    }
                    break;}
                case CheckSheetTableRowTitle title:
                {
                    var subheader = GameObject.Instantiate(panel.subheading, inplayCheckListBuildPoint.transform);
                    subheader.Set(title.title);
                    break;
                }
                case CheckSheetTableElement element:
                {
                    var column = GameObject.Instantiate(panel.haColumn, inplayCheckListBuildPoint.transform);
                    column.Set(element);
                    break;                    
                }
            }
        }
    }
    
    /// <summary>
    /// deletes every child from the parent element EXCEPT for the retained elements
    /// </summary>
    /// <param name="parent">the parent transform</param>
    public void DestroyChildrenExceptRetained(Transform parent)
    {
        // GameObject.Destroy takes effect at end of frame, so removing children while iterating
        // the transform does not disturb this loop.
        foreach (Transform child in parent)
        {
            if (itemsToRetain.Contains(child) == false)
            {
                child.gameObject.SetActive(false);
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Returns a table with the property name as the key and the UIBuildableElement gameobject as the value
    /// </summary>
    /// <param name="buildableElements"></param>
    /// <returns></returns>
    private Dictionary<string, UIBuildableElement> BuildElementDictionary(UIBuildableElement[] buildableElements)
    {
        Dictionary<string, UIBuildableElement> table = new();

        foreach (var element in buildableElements)
        {
            // Elements sharing a reflected property name overwrite each other, so only the last
            // one is filled on load.
            table[element.property.ReflectedPropertyName] = element;
        }

        return table;
    }

    /// <summary>
    /// Populates the input fields with values from the directed checksheet
    /// </summary>
    /// <param name="checkSheet">Serialized checksheet to de-serialize into the GUI</param>
    public void Populate(ICheckSheetCommonObject checkSheet)
    {
        //cache for overwrite later on
        currentID = checkSheet.ID;
        
        //get all child elements
        var elements = panel.buildPoint.GetComponentsInChildren<UIBuildableElement>();
        var table = BuildElementDictionary(elements);

        //look for any existing builder elements
        var conductee = panel.buildPoint.GetComponentInChildren<BuilderConductee>();
        if (conductee != null)
        {
            conductee.Set(checkSheet.baseData.calibrationConductedBy, checkSheet.Date);
        }

        //look for any single conductee builders
        var conducteeCK = panel.buildPoint.GetComponentInChildren<ChecksheetConductee>();
        
        if (conducteeCK != null)
        {
            conducteeCK.Set(checkSheet);
        }
        
        //in all checksheets
        PopulateBaseDataIntoUI(checkSheet, table);
        switch (checkSheet)
        {
            //populate specific fields if needed, start with ha
            case CheckSheetHazardousArea haSheet:
                //do ha switch value
                panel.buildPoint.GetComponentInChildren<BuilderHASwitch>().ButtonClick(haSheet.checkSheetSwitchValue);
                //do all ha columns
                var haColumns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
                // Columns are matched to saved values by position; if the UI has more columns than
                // columnValues, indexing throws.
                for (int i = 0; i < haColumns.Length; i++)
                {
                    haColumns[i].Set(haSheet.columnValues[i]);
                }

                break;
            //populate each column 
            case CheckSheetLoop loopSheet:
                var loopColumns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();
                for (int i = 0; i < loopColumns.Length; i++)
                {
                    loopColumns[i].Set(loopSheet.columnValues[i]);
                }
                break;
            case CheckSheetWindowPair windowSheet:
            {
                //populate each column
                var cc = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();
                for (int i = 0; i < cc.Length; i++)
                {
                    cc[i].Set(windowSheet.columnValues[i]);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Find all 'base data' packets from a common object and replace them into the checksheet GUI
    /// </summary>
    /// <param name="common">Common sheet</param>
    /// <param name="elementDictionary">Child reference set</param>
    private void PopulateBaseDataIntoUI(ICheckSheetCommonObject common, Dictionary<string, UIBuildableElement> elementDictionary)
    {
        // Only public instance properties on baseData are read; values go to elements whose
        // reflected property name equals the property name, as strings, with null passed through.
        foreach (var property in common.baseData.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
        {
            object value = property.GetValue(common.baseData, null);

            if (elementDictionary.TryGetValue(property.Name, out var element))
            {
                element.Set(element.property, value != null ? value.ToString() : null);
            }
        }
    }
    
    private void PopulateElements(ICheckSheetCommonObject checkSheet, Dictionary<string, UIBuildableElement> elementDictionary)
    {
        foreach (var property in checkSheet.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
        {
            object value = property.GetValue(checkSheet, null);
            Debug.Log($"Property: {property.Name}, Value: {value}");
            // Find the element in the dictionary
            if (elementDictionary.TryGetValue(property.Name, out var element))
            {
                element.Set(element.property, value != null ? value.ToString() : null);
                Debug.LogError("!" + (value != null ? value.ToString() : null));
            }
            else
            {
                Debug.LogError("No match when trying to populate: " + property.Name);
            }
        }
    }
    
    /// <summary>
    /// Generates a Realm object by extracting every value from the checksheet GUI
    /// </summary>
    /// <typeparam name="T">specific child type of realmobject</typeparam>
    /// <returns></returns>
    public virtual T ConvertToRealmObject<T>() where T : RealmObject, new()
    {
        // The cast yields null if the subclass's instance does not implement
        // ICheckSheetCommonObject, and the next line would then throw.
        var instance = CreateRealmObjectInstance() as ICheckSheetCommonObject;
        instance.baseData = new();
        
        var elements = panel.buildPoint.GetComponentsInChildren<UIBuildableElement>();

        // Now is only a fallback date; a conductee further down overwrites it with the date
        // entered on screen.
        instance.baseData.date = DateTimeOffset.Now;
        foreach (var element in elements)
        {
            // Get the corresponding property from the backing data
            var propertyName = element.property.ReflectedPropertyName;
            var propertyInfo = instance.baseData.GetType().GetProperty(propertyName);
            
            if (propertyInfo != null)
            {
                //special case bind to date
                if (element.property.InputType == CheckSheetScriptable.InputType.Date)
                {
                    // Date fields are parsed into DateTimeOffset; every other field is stored as
                    // raw input text, so the target property must accept a string.
                    propertyInfo.SetValue(instance.baseData, Util.ParseOffsetDate(element.inputField.text));
                }
                else
                {
                    propertyInfo.SetValue(instance.baseData, element.inputField.text);
                }
            }
            else
            {
                Debug.LogWarning($"No property named '{propertyName}' found on CheckSheetHazardousArea.");
            }
        }
        
        //special case of having both a date and a person
        var conductee = panel.buildPoint.GetComponentInChildren<BuilderConductee>();
        // When both conductee kinds are present, the ChecksheetConductee below runs last and its
        // person and date win.
        if (conductee != null)
        {
            instance.baseData.calibrationConductedBy = Util.Get(conductee.conducteeDropdown);
            instance.baseData.date = Util.ParseOffsetDate(conductee.timeSet.text);
        }

        //case for person from a signee without formal date
        var ckConductee = panel.buildPoint.GetComponentInChildren<ChecksheetConductee>();

        if (ckConductee != null)
        {
            instance.baseData.calibrationConductedBy = Util.Get(ckConductee.conducteeDropdown);
            instance.baseData.date = Util.ParseOffsetDate(ckConductee.timeSet.text);
        
            //handle null cases
            if (instance is CheckSheetWindowPair windowPairSheet)
            {
                windowPairSheet.signeeWitness = ckConductee.WitnessToRealmObject();
                windowPairSheet.signeeThirdPartyInspector = ckConductee.ThirdPartyToRealmObject();
            }
        }
        
        
        switch (instance)
        {
            case CheckSheetHazardousArea haSheet:
            {
                //specialize to ha checksheet with pager grab
                var pager = panel.buildPoint.GetComponentInChildren<BuilderHASwitch>();
                // The stored switch value is what Populate later replays through ButtonClick to
                // rebuild the same checklist.
                haSheet.checkSheetSwitchValue = pager.currentValue;

                //grab the columns as well
                var columns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();

                // Column order here is the sibling order on screen, which Populate depends on when
                // it indexes columnValues by position.
                foreach (var column in columns)
                {
                    var realmColumnObject = column.ToRealmObject();
                    haSheet.columnValues.Add(realmColumnObject);
                    Debug.Log(realmColumnObject.commentInputField);
                }

                break;
            }
            //specialize to loop checksheet
            case CheckSheetLoop loopSheet:
            {
                //grab the columns as well
                var columns = panel.buildPoint.GetComponentsInChildren<BuilderHAColumn>();

                foreach (var column in columns)
                {
                    var realmColumnObject = column.ToRealmObject();
                    loopSheet.columnValues.Add(realmColumnObject);
                    Debug.Log(realmColumnObject.commentInputField);
                }

                break;
            }
            case CheckSheetWindowPair windowPairSheet:
            {
                var cc = panel.buildPoint.GetComponentsInChildren<ChecksheetColumnContent>();

                foreach (var column in cc)
                {
                    var c = column.ToRealmObject();
                    windowPairSheet.columnValues.Add(c);
                }
                
                windowPairSheet.sheetType = Constants.runtimeWrite;
                break;
            }
        }
        
        // The result is null if T does not match the type the subclass actually created.
        return instance as T;
    }
}

/// <summary>
/// Implementation that has one specific method that builds the UI using a generic for Realm injection
/// </summary>
/// <typeparam name="T"></typeparam>
public class CheckSheetBuildableGeneric<T> : CheckSheetBuildable, ICheckSheet where T : RealmObject, new()
{
    public override RealmObject CreateRealmObjectInstance()
    {
        return new T();
    }
}


/// <summary>
/// Implementation that has one specific method that builds the UI using a reference to a hazard area checksheet realm object
/// </summary>
public class CheckSheetBuildableHazard : CheckSheetBuildable, ICheckSheet
{
    /// <summary>
    /// Create a new instance of a specific memory wrapper object for a certain checksheet
    /// </summary>
    /// <returns></returns>
    public override RealmObject CreateRealmObjectInstance()
    {
        return new CheckSheetHazardousArea();
    }
    
    public string HumanReadableName()
    {
        return "HA SHEET";
    }
}

/// <summary>
/// Implementation that has one specific method that builds the UI using a reference to a loop checksheet realm object
/// </summary>
public class CheckSheetBuildableLoop : CheckSheetBuildable, ICheckSheet
{
    /// <summary>
    /// Create a new instance of a specific memory wrapper object for a certain checksheet
    /// </summary>
    /// <returns></returns>
    public override RealmObject CreateRealmObjectInstance()
    {
        return new CheckSheetLoop();
    }

    public string HumanReadableName()
    {
        return "LOOP SHEET";
    }
}
