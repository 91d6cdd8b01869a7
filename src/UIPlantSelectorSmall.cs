using UnityEngine;

/// <summary>
/// Same behaviour as UIPlantSelector; a separate type so a smaller prefab can be referenced.
/// </summary>
public class UIPlantSelectorSmall : UIPlantSelector
{

}
