using System.Collections.Generic;
using System.Linq;
using System;

public static class CheckSheetScriptableEx
{
    /// <summary>
    /// Extension method that fills the sheet from switch values to row lists. Which list is in use
    /// depends on the ex_I, ex_ID or ex_NL switch value, not on a section title.
    /// </summary>
    public static void BuildForHazard(this CheckSheetScriptable s)
    {
        // Each local builder returns a new list on every call, so the three switch values never
        // share element objects. All three lists hold the same nine texts in the same order and
        // differ only in which inspection grades apply. Change a text or add an item in all three
        // together to keep them parallel.
        List<CheckSheetTableElement> GenerateDataFor_ex_I()
        {
            return new List<CheckSheetTableElement>
            {
                new CheckSheetTableElement()
                {
                    // The first argument marks whether the item applies to that inspection grade;
                    // the second is false in every entry in this file. For ex_I the grades are
                    // mixed per item, unlike the two lists below.
                    value="Circuit and/or equipment documentation is appropriate to the EPL zone requirements of the location",
                    detailed=new(true,false),
                    close=new(true,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Equipment installed is that specified in the documentation — Fixed equipment only",
                    detailed=new(true,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {

                    value="Circuit and/or equipment category and group correct",
                    detailed=new(true,false),
                    close=new(false,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Equipment temperature class is correct",
                    detailed=new(true,false),
                    close=new(false,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Installation is clearly labelled",
                    detailed=new(true,false),
                    close=new(false,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Enclosure, glass parts and glass-to-metal sealing gaskets and/or compounds are satisfactory",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment="Resin"
                },
                new CheckSheetTableElement()
                {
                    value="There is no damage or unauthorized modifications",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="There is no evidence of unauthorized modifications",
                    detailed=new(true,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Safety barrier units, relays and other energy limiting devices are of the approved type, installed in accordance with the certification",
                    detailed=new(true,false),
                    close=new(true,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                }




            };
        }
        List<CheckSheetTableElement> GenerateDataFor_ex_ID()
        {
            return new List<CheckSheetTableElement>
            {
                new CheckSheetTableElement()
                {
                    // In ex_ID every item applies to close inspection only. Detailed and visual
                    // are false throughout.
                    value="Circuit and/or equipment documentation is appropriate to the EPL zone requirements of the location",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Equipment installed is that specified in the documentation — Fixed equipment only",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {

                    value="Circuit and/or equipment category and group correct",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Equipment temperature class is correct",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Installation is clearly labelled",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Enclosure, glass parts and glass-to-metal sealing gaskets and/or compounds are satisfactory",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment="Resin"
                },
                new CheckSheetTableElement()
                {
                    value="There is no damage or unauthorized modifications",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="There is no evidence of unauthorized modifications",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Safety barrier units, relays and other energy limiting devices are of the approved type, installed in accordance with the certification",
                    detailed=new(false,false),
                    close=new(true,false),
                    visual=new(false,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                }
            };
        }
        List<CheckSheetTableElement> GenerateDataFor_ex_NL()
        {
            return new List<CheckSheetTableElement>
            {
                new CheckSheetTableElement()
                {
                    // In ex_NL every item applies to visual inspection only. Detailed and close
                    // are false throughout.
                    value="Circuit and/or equipment documentation is appropriate to the EPL zone requirements of the location",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Equipment installed is that specified in the documentation — Fixed equipment only",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {

                    value="Circuit and/or equipment category and group correct",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Equipment temperature class is correct",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Installation is clearly labelled",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Enclosure, glass parts and glass-to-metal sealing gaskets and/or compounds are satisfactory",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment="Resin"
                },
                new CheckSheetTableElement()
                {
                    value="There is no damage or unauthorized modifications",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="There is no evidence of unauthorized modifications",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                },
                new CheckSheetTableElement()
                {
                    value="Safety barrier units, relays and other energy limiting devices are of the approved type, installed in accordance with the certification",
                    detailed=new(false,false),
                    close=new(false,false),
                    visual=new(true,false),
                    switchState=DefaultSwitchState(),
                    comment=""
                }
            };
        }

        var set = new CheckSheetSwitchSet();
        // The set goes into rowSets before its dictionary is filled. The list holds the same
        // object, so the three assignments below still show through it. rowSets must already
        // exist, since this method never creates it. Each call adds one more set and keeps the
        // ones already there.
        s.rowSets.Add(set);
        // Enumerable.Cast does only reference and unboxing conversions, never user-defined ones,
        // so every CheckSheetTableElement must already be a CheckSheetTableRow or this throws
        // InvalidCastException. ToList runs the cast at once, so a bad element fails here while
        // the sheet is built rather than later when the rows are read.
        set.elementsBySwitchSet[CheckSheetScriptable.SwitchValue.ex_I] = GenerateDataFor_ex_I().Cast<CheckSheetTableRow>().ToList();
        // Each switch value gets its own list, so assigning by key replaces any list already
        // stored under that value in this new set.
        set.elementsBySwitchSet[CheckSheetScriptable.SwitchValue.ex_ID] = GenerateDataFor_ex_ID().Cast<CheckSheetTableRow>().ToList();
        set.elementsBySwitchSet[CheckSheetScriptable.SwitchValue.ex_NL] = GenerateDataFor_ex_NL().Cast<CheckSheetTableRow>().ToList();

    }
    /// <summary>
    /// Extension method that fills the sheet as three fixed titled sections instead of switch-keyed
    /// lists. Each section holds its elements in the order they are added.
    /// </summary>
    public static void BuildForLoop(this CheckSheetScriptable s)
    {
        // The string given to the constructor is the section title. The elements are added one by
        // one, so their order here is the order of the section.
        var equip = new CheckSheetSingleSet("EQUIPMENT");
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Equipment is appropriate to the EPL/Zone requirements of the location",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Equipment group is correct",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Equipment temperature class is correct",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Equipment circuit identification is correct",
            detailed = new(true, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        // This item is marked for all three inspection grades.
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Equipment circuit identification is available",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Enclosure, glass parts and glass-to-metal seating gaskets and/or seals are satisfactory",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "There is no damage or unauthorized modifications",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        // This item applies to detailed inspection only, while the similar "no damage" item above
        // applies to both detailed and close.
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "There is no evidence of unauthorized modifications",
            detailed = new(true, false),
            close = new(false, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        // This item is marked for all three inspection grades.
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Bolts, cable entry devices (direct and indirect) and blanking elements are of the correct type and are complete and tight",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        // "(Exd Only)" and "(Exn Only)" exist only in the item text. No field marks them, so
        // anything that filters by protection type has to read the text.
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Flange faces are clean and undamaged and gaskets, if any, are satisfactory (Exd Only)",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Flange gaps are not damaged and are installed correctly (Exd Only)",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Lamp rating, type and position are correct",
            detailed = new(true, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        // This item applies to detailed inspection only.
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Electrical connections are tight",
            detailed = new(true, false),
            close = new(false, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Condition of enclosure gaskets is satisfactory",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Enclosed-break and hermetically sealed devices are undamaged (Exn Only)",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Restricted breathing enclosure is satisfactory (Exn Only)",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Motor fans have sufficient clearance to enclosure and/or covers",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });
        equip.elements.Add(new CheckSheetTableElement()
        {
            value = "Breathing and draining devices are satisfactory",
            detailed = new(true, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState()
        });

        // No installation item applies to detailed inspection. Detailed is false in every entry of
        // this section.
        var install = new CheckSheetSingleSet("INSTALLATION");
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Type of cable is appropriate",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "The cables are adequately supported and there is no obvious damage",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Sealing of trunking, ducts, pipes and/or conduits is satisfactory",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Stopper/box and cable boxes are correctly filled (Exd Only)",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Integrity of conduit system and interface with mixed system maintained",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Earthing connections, including any supplementary earthing bonding connections are satisfactory (for example connections are tight and conductors are of sufficient cross section)",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        // This item and the next apply to close inspection only.
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "There is no evident damage or degradation that indicates the fault loop impedance (TN systems) or earthing resistance (IT systems) is not satisfactory",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "There is no evident damage or degradation that indicates the insulation resistance is not satisfactory",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Automatic electrical protective devices operate within permitted limits",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Specific condition of use (if applicable) are complied with",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Cables not in use are correctly terminated",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Obstructions adjacent to flameproof joints are in accordance with AS/NZS60079:14 (Exd Only)",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        // This item applies to close inspection only.
        install.elements.Add(new CheckSheetTableElement()
        {
            value = "Variable voltage/frequency installation in accordance with documentation",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(false, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });

        // The environment items are added last and become the final section after the assignment
        // below.
        var enviro = new CheckSheetSingleSet("ENVIRONMENT");
        enviro.elements.Add(new CheckSheetTableElement()
        {
            value = "Equipment is adequately protected against corrosion, weather, vibration and other adverse factors",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        enviro.elements.Add(new CheckSheetTableElement()
        {
            value = "No undue external accumulation of dust and dirt",
            detailed = new(false, false),
            close = new(true, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
            comment = ""
        });
        enviro.elements.Add(new CheckSheetTableElement()
        {
            value = "All equipment housings are clean and dry",
            detailed = new(false, false),
            close = new(false, false),
            visual = new(true, false),
            switchState = DefaultSwitchState(),
        });
        // This replaces rowSets with a new list, so any sets already on the sheet are dropped. The
        // Add order below (equipment, installation, environment) is the order the sections are
        // stored in.
        s.rowSets = new();
         s.rowSets.Add(equip);
        s.rowSets.Add(install);
       s.rowSets.Add(enviro);

    }
    /// <summary>
    /// A new list and new entries are built on every call, so rows never share switch-state objects
    /// and editing one row's options leaves the others alone. The options come in the order Pass,
    /// Fail, N/A, so a position in this list always means the same option. Each colour is given as
    /// three float channels in the 0 to 1 range.
    /// </summary>
    public static List<UIBuildableSwitchButton.SwitchState> DefaultSwitchState()
    {
        return new()
        {
            new()
            {
                // The label text is what the button shows, so renaming it changes every sheet
                // built from here.
                value="Pass",
                color=new(0.61f,0.72f,0.23f)
            },
            new()
            {
                value="Fail",
                color=new(0.85f,0.52f,0.18f)
            },
            new()
            {
                value="N/A",
                color=new(0.01f,0.1f,0.21f)
            },

        };
    }
}
