using TMPro;
using UnityEngine;

public class CSVExportUsedFields : MonoBehaviour
{
    public TMP_Text title;
    public Transform buildPoint;
    public CSVExportOptionToggle exportValue;
    public bool CSVLHS;
    // Start is called before the first frame update
    void Start()
    {
        // CSVLHS chooses the used heading when true and the unused heading when false.
        title.text = CSVLHS ? "USED CSV FIELDS" : "UNUSED CSV FIELDS";
    }

}
