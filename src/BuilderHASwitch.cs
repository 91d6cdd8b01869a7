using UnityEngine;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// Three-way result switch; exactly one button is highlighted at a time.
/// </summary>
public class BuilderHASwitch : MonoBehaviour
{
    public delegate void ButtonPress(CheckSheetScriptable.SwitchValue e);
    /// <summary>
    /// Starts with a no-op handler so that invoking it before anything subscribes cannot hit a null
    /// delegate.
    /// </summary>
    public ButtonPress onButtonPress = (CheckSheetScriptable.SwitchValue a) => { return; };

    public string currentValue = "ex_I";



    [SerializeField] public ProceduralImage b_ex_I;
    [SerializeField] public ProceduralImage b_ex_iD;
    [SerializeField] public ProceduralImage b_ex_nL;
    [SerializeField] public UnityEngine.UI.Button ex_I;
    [SerializeField] public UnityEngine.UI.Button ex_iD;
    [SerializeField] public UnityEngine.UI.Button ex_nL;

    [SerializeField] private Color colorClicked;
    [SerializeField] private Color colorNotClicked;

    void Start()
    {
        // Each button raises the shared delegate rather than calling ButtonClick directly, so
        // outside subscribers hear every press too.
        ex_I.onClick.AddListener(() => { onButtonPress(CheckSheetScriptable.SwitchValue.ex_I); });
        ex_iD.onClick.AddListener(() => { onButtonPress(CheckSheetScriptable.SwitchValue.ex_ID); });
        ex_nL.onClick.AddListener(() => { onButtonPress(CheckSheetScriptable.SwitchValue.ex_NL); });

        // Added after the listeners, but it is called before any click arrives, so the highlight
        // still updates.
        onButtonPress += ButtonClick;
    }

    /// <summary>
    /// Takes names spelled exactly as the enum, e.g. "ex_ID" and not the field spelling "ex_iD";
    /// any other text is only logged.
    /// </summary>
    public void ButtonClick(string e)
    {
        if (e == "ex_I")
        {
            ButtonClick(CheckSheetScriptable.SwitchValue.ex_I);
        }
        else if (e == "ex_ID")
        {
            ButtonClick(CheckSheetScriptable.SwitchValue.ex_ID);
        }
        else if (e == "ex_NL")
        {
            ButtonClick(CheckSheetScriptable.SwitchValue.ex_NL);
        }
        else
        {
            Debug.LogError("NOT ACCOUNTED FOR " + e);
        }
    }

    void ButtonClick(CheckSheetScriptable.SwitchValue e)
    {
        // Stores the enum name, matching the strings that the string overload accepts.
        currentValue = e.ToString();
        // Clears all three first so that only the chosen button stays highlighted.
        ResetAllProceduralImages();
        switch (e)
        {
            case CheckSheetScriptable.SwitchValue.ex_I:
                b_ex_I.color = colorClicked;
                b_ex_I.BorderWidth = 4f;
                break;
            case CheckSheetScriptable.SwitchValue.ex_ID:
                b_ex_iD.color = colorClicked;
                b_ex_iD.BorderWidth = 4f;
                break;
            case CheckSheetScriptable.SwitchValue.ex_NL:
                b_ex_nL.color = colorClicked;
                b_ex_nL.BorderWidth = 4f;
                break;
        }

    }


    void ResetAllProceduralImages()
    {
        b_ex_I.color = colorNotClicked;
        b_ex_iD.color = colorNotClicked;
        b_ex_nL.color = colorNotClicked;
        b_ex_I.BorderWidth = 0f;
        b_ex_iD.BorderWidth = 0f;
        b_ex_nL.BorderWidth = 0f;
    }







}
