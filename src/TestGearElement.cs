using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TestGearElement : MonoBehaviour
{
    [SerializeField] TMP_Text asset;
    [SerializeField] TMP_Text serial;
    [SerializeField] TMP_Text calibrationExpiry;

    public Button modifyButton;

    /// <summary>
    /// Calibration expiry is shown as the raw stored string, with no date parsing or formatting.
    /// </summary>
    public void Set(TestGearSetDetail t)
    {
        asset.text = t.humanReadable;
        serial.text = t.serial;
        calibrationExpiry.text = t.calibrationExpiry;
    }
}
