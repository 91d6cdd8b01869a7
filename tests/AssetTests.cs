// J16-J18: create, edit and delete an instrument through the asset form, from the search panel's
// inspection tag, at the plant ACME › North › P1; and the rules they rest on (the tag clash check, the
// form's read-back per form type).
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ContextOptions.ContextOption;

public class AssetTests : SceneTest
{
    /// <summary>
    /// The form is looked up again on each use, so every step reads the panel as it is at that
    /// moment.
    /// </summary>
    static CreateAssetPanel Form => ContextTarget.GetPanel<CreateAssetPanel>();
    static UIAssetInspectionTag Tag => ContextTarget.GetPanel<SearchPanel>().assetInspectionTag;
    /// <summary>
    /// A fresh list is taken on each read, so a count or search reflects writes made since the last
    /// step.
    /// </summary>
    static List<InstrumentObject> Stored => InspecRealm.instance.CurrentRealm.All<InstrumentObject>().ToList();

    /// <summary>
    /// Every instrument is built at ACME › North and active unless told otherwise, so a test only
    /// has to state how it differs.
    /// </summary>
    static InstrumentObject Instrument(string tag, string plant = "P1", bool active = true) =>
        new InstrumentObject { clientIdentifier = "ACME", siteIdentifier = "North", plantIdentifier = plant, tagIdentifier = tag, isActive = active };

    /// <summary>J1, then plants P1 and P2 made as client creation makes them, the instruments given, and
    /// P1 chosen as the client, site and plant tiles choose it.</summary>
    void StartAtPlant(params InstrumentObject[] instruments)
    {
        StartToSearch();
        // The two "placeholder" instruments make P1 and P2 exist as plants before the test's own
        // instruments are added.
        foreach (var i in new[] { Instrument("placeholder"), Instrument("placeholder", "P2") }.Concat(instruments))
            InspecRealm.instance.AddInstrumentToRealm(i);
        SystemState.OnDomainUpdated("ACME", SystemState.Position.Open);
        SystemState.OnDomainUpdated("North", SystemState.Position.Site);
        // P1 is bound before its plant update is raised, in the order the summary gives for the
        // tiles; the client and site go only through OnDomainUpdated.
        SystemState.boundValues[SystemState.Position.Plant] = "P1";
        SystemState.OnDomainUpdated("P1", SystemState.Position.Plant);
        EngineLoop.RunFrames(3);
    }

    static void Click(Component parent, string name)
    {
        // The first button with this name is clicked and the event data is null; First throws if
        // no button has the name.
        parent.GetComponentsInChildren<Button>().First(b => b.name == name).OnPointerClick(null);
        EngineLoop.RunFrames(3);
    }

    /// <summary>
    /// The toolbar button lives under the option's base object and carries the enum's name.
    /// </summary>
    static void Toolbar(ContextOptions.ContextOption option) => Click(Constants.instance.contextOptions.ContextsOptionsByBase[option], option.ToString());

    /// <summary>
    /// Each row's first text is read in child order, so a test that has more than one row sorts
    /// before comparing.
    /// </summary>
    static IEnumerable<string> Listed() => Constants.instance.searchPanelListAdapter.GetComponentsInChildren<UIAssetSelector>().Select(r => r.GetComponentInChildren<TMP_Text>().text);

    static void Select(string tag)
    {
        // Throws when the tag is not listed, which also shows that an instrument is missing from
        // the panel.
        Constants.instance.searchPanelListAdapter.GetComponentsInChildren<UIAssetSelector>().First(r => r.boundInstrumentObject.tagIdentifier == tag).OnPointerClick(null);
        EngineLoop.RunFrames(3);
    }

    /// <summary>
    /// The cast throws if the key holds a different kind of form item.
    /// </summary>
    static T Item<T>(string key) where T : FormItem => (T)Form.inplayFormItems[key];
    static void Type(string key, string text) => Item<FormInput>(key).formInput.text = text;
    /// <summary>
    /// An option that is not in the list gives index -1.
    /// </summary>
    static void Pick(TMP_Dropdown dropdown, string option) => dropdown.value = dropdown.options.FindIndex(o => o.text == option);

    [Fact]
    public void J16_NewAssetIsSavedUnderTheBoundPlantAndListed()
    {
        StartAtPlant(Instrument("PT-100"));
        Click(Tag, "addNewAsset");
        Type("tagIdentifier", "PT-101");
        var code = Item<FormDerived>("equipmentCode");
        // The text filters the derived field's options, and the frames let them refill before one
        // is picked.
        code.GetComponentInChildren<TMP_InputField>().text = "pressure";
        EngineLoop.RunFrames(3);
        Pick(code.GetComponentInChildren<TMP_Dropdown>(), "[PT] Pressure Transmitter");
        // Picking the code fills in the description and the calibration points.
        Assert.Equal(("Pressure Transmitter", "5"), (Item<FormInput>("description").GetStringValue(), Item<FormInput>("calibrationPoints").GetStringValue()));
        var range = Item<FormRange>("range");
        range.formMin.text = "0";
        range.formMax.text = "250";
        Pick(range.valueIndicator, "kPa");
        Pick(Item<FormDropdown>("manufacturer").dropDownItem, "Rosemount");
        Type("model", "3051");
        Toolbar(SaveChanges);

        var saved = Stored.Single(i => i.tagIdentifier == "PT-101");
        Assert.Equal(("ACME", "North", "P1", true), (saved.clientIdentifier, saved.siteIdentifier, saved.plantIdentifier, saved.isActive));
        // The code is stored as its description, not as the "[PT] …" option text, and min and max
        // become one Vector2.
        Assert.Equal(("Pressure Transmitter", 5, new Vector2(0, 250), "kPa", "Rosemount", "3051"),
            (saved.equipmentCode, saved.calibrationPoints, saved.range, saved.rangeValue, saved.manufacturer, saved.model));
        Assert.False(Form.Showing);
        Assert.Equal(new[] { "PT-100", "PT-101" }, Listed().OrderBy(t => t));
        Assert.Contains("\"New asset created\"", HostScreen.Render());
    }

    [Fact]
    public void J17_ModifySavesOntoTheSameInstrumentAndDiscardLeavesIt()
    {
        var pt = Instrument("PT-100");
        pt.model = "3051";
        StartAtPlant(pt, Instrument("LT-200"));
        Select("PT-100");
        Click(Tag, "modifyAsset");
        Assert.Equal("3051", Item<FormInput>("model").GetStringValue());
        var save = Constants.instance.contextOptions.ContextsOptionsByBase[SaveChanges].GetComponent<ContextSave>().button;
        foreach (var (tag, clash) in new[] { ("LT-200", true), ("PT-100", false) }) // the asset's own tag clears the clash
        {
            Type("tagIdentifier", tag);
            Assert.Equal((clash, !clash), (Item<FormInput>("tagIdentifier").ProblematicEntry, save.interactable));
        }
        Type("model", "3051S");
        Toolbar(SaveChanges);
        // Four records: the two placeholders, PT-100 and LT-200. A modify adds none.
        Assert.Equal(4, Stored.Count);
        // Looked up by ID, so the edit must land on the same record rather than on a copy.
        Assert.Equal("3051S", Stored.Single(i => i.ID == pt.ID).model);
        Assert.Contains("\"Asset modified\"", HostScreen.Render());

        // PT-100 is still selected after the save, so the form reopens on it.
        Click(Tag, "modifyAsset");
        Type("model", "EJA110");
        Toolbar(DiscardChanges);
        Assert.False(Form.Showing);
        Assert.Equal("3051S", Stored.Single(i => i.ID == pt.ID).model);
    }

    [Fact]
    public void J18_DeleteAfterConfirmRemovesTheInstrumentAndCancelKeepsIt()
    {
        StartAtPlant(Instrument("PT-100"), Instrument("LT-200"));
        var modal = Object.FindObjectOfType<ModalPanel>();
        Select("PT-100");
        Click(Tag, "removeAsset");
        Assert.Contains("\"Are you sure you want to delete the asset: PT-100\"", HostScreen.Render());
        // rightButton cancels and the instrument stays; leftButton below confirms the delete.
        Click(modal, "rightButton");
        Assert.Contains(Stored, i => i.tagIdentifier == "PT-100");

        Click(Tag, "removeAsset");
        Click(modal, "leftButton");
        Assert.DoesNotContain(Stored, i => i.tagIdentifier == "PT-100");
        // The placeholders are stored but never listed.
        Assert.Equal(new[] { "LT-200" }, Listed());

        // The same from the asset form's own Delete.
        Select("LT-200");
        Click(Tag, "modifyAsset");
        Toolbar(Delete);
        Click(modal, "leftButton");
        Assert.DoesNotContain(Stored, i => i.tagIdentifier == "LT-200");
        Assert.Empty(Listed());
        Assert.False(Form.Showing);
    }

    [Fact]
    public void ATagHeldByAnActiveInstrumentOfTheSamePlantBlocksSave()
    {
        StartAtPlant(Instrument("PT-100"), Instrument("PT-200", "P2"), Instrument("PT-300", active: false));
        Click(Tag, "addNewAsset");
        var save = Constants.instance.contextOptions.ContextsOptionsByBase[SaveChanges].GetComponent<ContextSave>().button;
        // The check ignores case, and neither another plant's tag nor an inactive instrument's tag
        // clashes.
        foreach (var (tag, clash) in new[] { ("pt-100", true), ("PT-200", false), ("PT-300", false), ("PT-100", true) })
        {
            Type("tagIdentifier", tag);
            Assert.Equal((clash, !clash), (Item<FormInput>("tagIdentifier").ProblematicEntry, save.interactable));
        }
        Toolbar(SaveChanges);
        // A save while the tag clashes stores nothing: there is still one PT-100.
        Assert.Single(Stored, i => i.tagIdentifier == "PT-100");

        Toolbar(DiscardChanges);
        Select("PT-100");
        Click(Tag, "modifyAsset");
        // The asset's own tag, even in another case, is not a clash.
        Type("tagIdentifier", "pt-100");
        Assert.False(Item<FormInput>("tagIdentifier").ProblematicEntry);
    }

    [Theory]
    [InlineData("Rosemount", "kPa", true)]
    [InlineData("Acme Gauges", "furlongs", false)]
    public void AnUnchangedFormSavesBackEveryValue(string manufacturer, string unit, bool spare)
    {
        var pt = Instrument("PT-100");
        (pt.manufacturer, pt.rangeValue, pt.range, pt.spareRequired) = (manufacturer, unit, new Vector2(-1, 99.5f), spare.ToString());
        (pt.equipmentCode, pt.calibrationPoints, pt.calibrationDueEveryXMonthes, pt.servicesNotes) = ("Level Transmitter", 3, 12, "yearly");
        StartAtPlant(pt);
        Select("PT-100");
        Click(Tag, "modifyAsset");
        // Saved without a single field being touched, so anything stored must come from the form's
        // own read-back.
        Toolbar(SaveChanges);

        var saved = Stored.Single(i => i.tagIdentifier == "PT-100");
        Assert.Equal((manufacturer, unit, new Vector2(-1, 99.5f), spare.ToString()), (saved.manufacturer, saved.rangeValue, saved.range, saved.spareRequired));
        Assert.Equal(("Level Transmitter", 3, 12, "yearly"), (saved.equipmentCode, saved.calibrationPoints, saved.calibrationDueEveryXMonthes, saved.servicesNotes));
    }
}
