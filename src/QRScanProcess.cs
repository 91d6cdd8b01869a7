using UnityEngine;

/// <summary>
/// Adds no members; all behaviour comes from MA_Page.
/// </summary>
public class QRScanProcess : MA_Page
{

}
