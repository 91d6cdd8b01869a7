using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RadioMenu : MonoBehaviour
{
    public string currentValue = "";
    public List<Button> associatedOptions;
    [SerializeField] private Color clicked;
    [SerializeField] private Color unclicked;
    public RadioMenuType MenuType;
    
    public enum RadioMenuType{
        Normal,
        Fail
    }

    // Start is called before the first frame update
    void Start()
    {
        foreach (Button button in associatedOptions)
        {
            // The foreach variable is fresh per iteration, so each listener passes its own button.
            button.onClick.AddListener(delegate { ValueClicked(button); });
        }

        if (associatedOptions.Count > 0){
            // The first option is selected at start, which also writes Constants.readWrite and
            // triggers a UI refresh.
            ValueClicked(associatedOptions[0]);
        }
    }

    void OnDestroy()
    {
        foreach (Button button in associatedOptions)
        {
            // This also strips listeners other code added to these buttons.
            button.onClick.RemoveAllListeners();
        }
    }

    void ValueClicked(Button item)
    {
        foreach (Button button in associatedOptions)
        {
            button.GetComponent<Image>().color = button == item ? clicked : unclicked;
        }

        string text = item.GetComponentInChildren<TMP_Text>().text;
        currentValue = text;

        if (MenuType == RadioMenuType.Normal){
            // In a Normal menu, any label other than "N/O" sets NC.
            if (text == "N/O"){
                Constants.readWrite.digitalSwitchNormalState = UIAddCalibrationReadWrite.DigitalSwitchNormalState.NO;
            } else{
                Constants.readWrite.digitalSwitchNormalState = UIAddCalibrationReadWrite.DigitalSwitchNormalState.NC;
            }
        } else if (MenuType == RadioMenuType.Fail){
            // In a Fail menu, an unmatched label leaves the fail state unchanged.
            if (text == "OPEN"){
                Constants.readWrite.digitalSwitchFailState = UIAddCalibrationReadWrite.DigitalSwitchFailState.Open;
            } else if (text == "CLOSED"){
                Constants.readWrite.digitalSwitchFailState = UIAddCalibrationReadWrite.DigitalSwitchFailState.Closed;
            } else if (text == "HOLD LAST"){
                Constants.readWrite.digitalSwitchFailState = UIAddCalibrationReadWrite.DigitalSwitchFailState.HoldLast;
            }
        }


        Constants.onUIRefresh();
    }

    internal void Set(string state)
    {
        foreach (Button button in associatedOptions)
        {
            // Needs an exact label match; with no match, nothing changes.
            if (button.GetComponentInChildren<TMP_Text>().text == state){
                ValueClicked(button);
                break;
            }
        }

    }

    /// <summary>
    /// Only colours and currentValue reset; Constants.readWrite keeps its last state.
    /// </summary>
    public void DeselectAll(){
        foreach (Button button in associatedOptions)
        {
            button.GetComponent<Image>().color = unclicked;
        }

        currentValue = "";
    }

}
