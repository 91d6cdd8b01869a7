using UnityEngine;

/// <summary>
/// Container instantiated for each preview row; Set holds no logic.
/// </summary>
public class UIClientImportRow : MonoBehaviour
{

    public void Set()
    {

    }


}
