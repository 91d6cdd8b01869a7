using UnityEngine;
using UnityEngine.UI;
using TMPro;
/// <summary>
/// Pass or fail stamp; state is what PullValue stores for the cell.
/// </summary>
public class CalibrationPointShardPassFailStamp : MonoBehaviour
{
    public bool state;
    [SerializeField] TMP_Text passFail;
    [SerializeField] Image passFailBacking;
    [SerializeField] Color passColor;
    [SerializeField] Color failColor;
    public void Set(bool pass)
    {
        state = pass;
        passFail.text = pass ? "Pass" : "Fail";
        passFailBacking.color = pass ? passColor : failColor;
    }
}
