using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the calibration table. Define picks which child widget is visible and the backing
/// colour. Value and Set read or write the input field or the label according to shardType.
/// </summary>
public class CalibrationPointShard : MonoBehaviour
{
    [SerializeField] Color titleColor;
    [SerializeField] Color subtitleColor;
    [SerializeField] Color inputColor;
    [SerializeField] Image backing;
    [SerializeField] LayoutElement element;
    [SerializeField] TMP_Text title;
    [SerializeField] TMP_Text subtitle;
    [SerializeField] TMP_Text toggleTitle;
    [SerializeField] TMP_Text label;
    [SerializeField] public TMP_InputField inputField;
    [SerializeField] GameObject toggleParent;

    [SerializeField] Toggle toggle;

    [SerializeField] CalibrationPointShardPassFailStamp passFailStamp;

    public InputTablePresetValues definedValue;

    public ShardType shardType;
    public ColumnType columnType;

    public enum ColumnType
    {
        inputPercentage,
        inputUnits,
        idealOutput,
        outputAsFoundPercentage,
        outputAsFoundError,
        outputAsFoundPassFail,
        outputAsLeftPosition,
        outputAsLeftError,
        outputAsLeftPassFail,
       
    }

    public enum ShardType
    {
        title,
        subtitle,
        inputField,
        toggle,
        passFail,
       labelField
    }

    public void SetPassFail(bool pass)
    {
        passFailStamp.Set(pass);
    }

    private void OnEnable()
    {
        Constants.controlUIUpdate += OnUIUpdate;
    }

    private void OnDestroy()
    {
        Constants.controlUIUpdate -= OnUIUpdate;
    }

    public void Set(ColumnType c)
    {
        columnType = c;

        if (c == ColumnType.inputPercentage)
        {
            Define(ShardType.inputField);
        }
    }

    internal void SetVisible(bool state)
    {
        gameObject.SetActive(state);
    }

    public float Value
    {
        get
        {
            float f = 0;
            if (shardType == ShardType.inputField)
                float.TryParse(Regex.Replace(inputField.text, @"[^-.0-9]", ""), out f);

            else
                float.TryParse(Regex.Replace(label.text, @"[^-.0-9]", ""), out f);

            return f;
        }
    }

    public void Set(float f)
    {
        Debug.LogError(columnType + " " + f);
        if (shardType == ShardType.inputField) { inputField.text = f.ToString("F2"); return; }

        // Error columns show a percent sign, for example 3.456 becomes "3.46%". Value strips it
        // again on read.
        if (columnType == ColumnType.outputAsFoundError || columnType == ColumnType.outputAsLeftError)
        {
            label.text = f.ToString("F2") + "%";
            return;
        }
        label.text = f.ToString("F2");
    }

    void Define(ShardType t)
    {
        shardType = t;

        toggleTitle.gameObject.SetActive(t == ShardType.toggle);
        subtitle.gameObject.SetActive(t == ShardType.subtitle);
        inputField.gameObject.SetActive(t == ShardType.inputField);
        title.gameObject.SetActive(t == ShardType.title);
        toggleParent.gameObject.SetActive(t == ShardType.toggle);
        passFailStamp.gameObject.SetActive(t == ShardType.passFail);
        label.gameObject.SetActive(t == ShardType.labelField);

        // Title returns early; every type other than title or subtitle gets the input colour.
        if (t == ShardType.title)
        {
            backing.color = titleColor;
            return;

        }
       else if (t == ShardType.subtitle)
            backing.color = subtitleColor;

        else backing.color = inputColor;
    }

    public void SetLabel(string s)
    {
        label.text = s; 
    }

    public void Set(string title, int weighting)
    {
        Define(ShardType.title);
        this.title.text = title;
        element.flexibleWidth = weighting;
    }

    public void Set(ShardType type)
    {
        Define(type);
    }

    public void Set(string textValue)
    {
        
        Debug.LogError( "setting " + textValue +" "+shardType);

        if(shardType == ShardType.inputField)
        {
            inputField.text = textValue;
            return;
        }
        Debug.LogError(subtitle.text);

        subtitle.text = textValue;
        element.flexibleWidth = 1;
    }

    private void OnUIUpdate()
    {
        Debug.LogError(subtitle.text);
        // These checks run in order, so for "HMI" the SightGauge state overrides LoopCheck and
        // only the last matching check decides visibility.
        if (subtitle.text == "HMI")
        {
            gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.LoopCheck]);

        }

        if (subtitle.text == "HMI")
        {
            gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);

        }
        if (subtitle.text == "Units")
        {
            gameObject.SetActive(Constants.uiStateByKey[Constants.UIUpdateOptions.SightGauge]);

        }
    }

    internal void Set(InputTablePresetValues e)
    {
        if (e.type == InputTablePresetValues.Type.inputField)
        {

            Define(ShardType.inputField);
            inputField.text = e.value + "";
            return;
        }

        else if(e.type == InputTablePresetValues.Type.passFailLabel)
        {
            Define(ShardType.labelField);
            label.text = e.value+"";
        }
    }

    internal void Set(string subtitleValue, InputTablePresetValues inputTablePresetValues)
    {
        if(inputTablePresetValues == null)
        {
            Debug.LogError( "input preset is null?");
            Define(ShardType.inputField);
            inputField.placeholder.GetComponent<TMP_Text>().text = subtitle == null ? "" : subtitleValue;

            
            return;
        }
        // Keeps a copy of the preset so that GetAsInputValue writes the cell's value into the copy
        // rather than into the caller's preset.
        definedValue = new InputTablePresetValues(inputTablePresetValues);

        // A pass/fail stamp falls through without returning; no branch after it runs, so the
        // effect is the same.
        if (inputTablePresetValues.type == InputTablePresetValues.Type.passFailStamp) Define(ShardType.passFail);
        else if (inputTablePresetValues.type == InputTablePresetValues.Type.toggleButton) { Define(ShardType.toggle); if (bool.TryParse(inputTablePresetValues.value, out bool on)) toggle.isOn = on; return; }
        else if (inputTablePresetValues.type == InputTablePresetValues.Type.passFailLabel) { Define(ShardType.labelField); return; }
        else
        {
            Define(ShardType.inputField);
            inputField.placeholder.GetComponent<TMP_Text>().text = subtitle == null ? "" : subtitleValue;
            inputField.text = inputTablePresetValues.value;
        }
    }

    internal InputTablePresetValues GetAsInputValue()
    {
        // Only valid after the preset overload of Set has filled definedValue. Label cells return
        // an empty string.
        definedValue.value = PullValue(definedValue.type);
        return definedValue;
    }

    string PullValue(InputTablePresetValues.Type type)
    {
        if (type == InputTablePresetValues.Type.inputField) return inputField.text;
        if (type == InputTablePresetValues.Type.passFailStamp) return passFailStamp.state + "";
        if (type == InputTablePresetValues.Type.toggleButton) return toggle.isOn + "";

        return "";
    }

    internal void Set(string subtitleValue, string textValue)
    {
        Define(ShardType.inputField);
        inputField.placeholder.GetComponent<TMP_Text>().text = subtitle == null ? "" : subtitleValue;
        inputField.text = textValue;

        Debug.LogError("set 3");
    }
}
