using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row in the equipment code list.
/// </summary>
public class EquipmentCodeElement : MonoBehaviour {
    [SerializeField] TMP_Text equipmentCode, description, calibrationTemplate, defaultCalibrationCount; 
    public Button modifyButton;

    public void Set(EquipmentCodeDetailObject detail) {
        equipmentCode.text = detail.equipmentCode;
        description.text = detail.description;
        defaultCalibrationCount.text = detail.defaultCalibrationCount.ToString();
        // Unknown calibration text is shown as transmitter because of the enum fallback.
        calibrationTemplate.text = Util.EnumToReadableName(detail.CalibrationTypeEnum);
    }
}
