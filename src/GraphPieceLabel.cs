using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class GraphPieceLabel : MonoBehaviour
{
    [FormerlySerializedAs("label")]
    public TMP_Text value;

    /// <summary>
    /// Shows "Pass" or "Fail". parsedAsBool reads back only an exact "Pass" as true.
    /// </summary>
    public void Set(bool b)
    {
        value.text = b ? "Pass" : "Fail";
    }

    public void Set(string s)
    {
        value.text = s;
    }

    public void Set(float f)
    {
        value.text = f.ToString();
    }

    public float parsed
    {
        get
        {
            var result = 0f;
            // Non-numeric text reads as 0.
            float.TryParse(value.text, out result);
            return result;
        }
    }

    public bool parsedAsBool
    {
        get { return value.text == "Pass"; }
    }
}
