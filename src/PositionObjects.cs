using UnityEngine;

[System.Serializable]
public class PositionObjects
{
    public UIClientSelector createNewClientObject;
    public UIClientSelector clientSplashObject;
    public UIClientSelector clientResultsObject;
    public UISiteSelector siteSplashObject;
    public UISiteSelector siteResultsObject;
    public UIPlantSelector plantSplashObject;
    public UIPlantSelector plantResultsObject;
    public UIAssetSelector instrumentSplashObject;
    public UIAssetSelector instrumentResultsObject;

    /// <summary>
    /// Every position other than Open, Site and Plant falls back to the instrument objects.
    /// </summary>
    public MonoBehaviour GetBuildObject(bool splash, SystemState.Position p)
    {
        if (p == SystemState.Position.Open)
        {
            return splash ? clientSplashObject : clientResultsObject;
        }
        else if (p == SystemState.Position.Site)
        {
            return splash ? siteSplashObject : siteResultsObject;
        }
        else if (p == SystemState.Position.Plant)
        {
            return splash ? plantSplashObject : plantResultsObject;
        }
        else
        {
            return splash ? instrumentSplashObject : instrumentResultsObject;
        }

    }
}
