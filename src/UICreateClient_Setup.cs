/*
 * Drives the client setup page, where the user enters a client name, adds sites with their plants
 * and picks a logo. Text edits, the static OnInteractabilityChange event and explicit calls all
 * feed OnInteractabilityUpdate, which enables or hides controls based on name lengths, existence
 * lookups in InspecRealm and whether any site shards exist. For an existing client, Populate
 * builds shards from stored data and writes each shard's instance ID into that data.
 * CollectClientData later reads the same IDs back from the shards, so GenerateChangeSummary can
 * diff the two snapshots by ID. ShowChangesConfirmation shows that diff and, on confirm, hands
 * both snapshots to InspecRealm.
 */
using Sirenix.OdinInspector;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using SFB;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.Resources;

public class UICreateClient_Setup : UICreateClient_Page
{
    /// <summary>
    /// Shown only while the typed client name already exists and the page is creating a new client.
    /// </summary>
    public GameObject clientAlreadyExists;
    public GameObject siteAlreadyExists;

    public TMP_InputField clientNameInput;
    public TMP_InputField siteNameInput;

    public Button addSiteButton;
    public Button insertLogo;
    public Image uploadedLogoImage;
    public string uploadedLogoPath;

    public ClientData initialClientData; //a reference of a client before we save it to see if we need to display edits.

    /// <summary>
    /// Replaced by a fresh snapshot from CollectClientData in ShowChangesConfirmation; Populate
    /// also writes its LogoPath, so it must be non-null before Populate runs with a logo.
    /// </summary>
    public ClientData gotoClient;

    /// <summary>
    /// When false, the site and logo controls are allowed regardless of the client name.
    /// </summary>
    public bool newClient = true;

    [SerializeField]
    private CanvasGroup siteNameCanvas;
    [SerializeField]
    private CanvasGroup logoCanvas;
    [SerializeField]
    private CanvasGroup insertLogoCanvas;
    [SerializeField]
    private CanvasGroup modifyLogoCanvas;
    [SerializeField]
    private CanvasGroup addSiteCanvas;

    [SerializeField]
    private UICPSiteShard siteShard;

    [SerializeField]
    private Transform siteShardBuildPoint;

    public Sprite clientSprite;

    /// <summary>
    /// Starts as an empty lambda so it can be invoked before any page has subscribed; being static,
    /// one invocation updates every subscribed page.
    /// </summary>
    static public InteracabilityChange OnInteractabilityChange = () => { } ;

    public void Start()
    {

        addSiteButton.onClick.AddListener(OnAddSiteClicked);
        insertLogo.onClick.AddListener(OnInsertLogoClicked);

        // The new text is ignored and the whole state is recomputed, so any keystroke can change
        // several controls at once.
        clientNameInput.onValueChanged.AddListener(e => OnInteractabilityUpdate());
        siteNameInput.onValueChanged.AddListener(e => OnInteractabilityUpdate());

        OnInteractabilityChange += OnInteractabilityUpdate;
    }

    /// <summary>
    /// Re-enables the name field that Populate locks, and destroys all site shards so SiteOnline
    /// turns false and the next-step button is disabled by the final update.
    /// </summary>
    public void Clear()
    {
        modifyLogoCanvas.alpha = 0;

        clientNameInput.interactable = true;
        clientSprite = uploadedLogoImage.sprite = null;
        uploadedLogoPath = null;
        clientNameInput.text = siteNameInput.text = "";

        Util.DestroyChildren(siteShardBuildPoint);
        clientAlreadyExists.gameObject.SetActive(false);
        siteAlreadyExists.gameObject.SetActive(false);

        OnInteractabilityUpdate();
    }

    private bool SiteOnline()
    {
        // True when at least one active UICPSiteShard exists anywhere below the build point,
        // including nested children.
        return siteShardBuildPoint.GetComponentsInChildren<UICPSiteShard>() != null && siteShardBuildPoint.GetComponentsInChildren<UICPSiteShard>().Length > 0;
    }

    public void OnInteractabilityUpdate()
    {
        bool clientNameLength = clientNameInput.text.Length > 0;
        // In new-client mode the name must be non-empty and not yet taken; the short-circuit means
        // ClientAlreadyExists, and its warning, is only evaluated in that mode. Example: newClient
        // true and an existing name gives false, so the site canvases fade to alpha 0 and the logo
        // canvas dims to 0.6.
        bool allowSiteCreation = (newClient && !ClientAlreadyExists() && clientNameLength) || !newClient; 
        bool siteNameLength = siteNameInput.text.Length > 0;
        bool allowNextOverview = clientNameLength && SiteOnline();

        UpdateCanvasInteractabilityAndAlpha(siteNameCanvas, allowSiteCreation, 1.0f, 0.0f);
        UpdateCanvasInteractabilityAndAlpha(logoCanvas, allowSiteCreation, 1.0f, 0.6f);
        UpdateCanvasInteractabilityAndAlpha(addSiteCanvas, allowSiteCreation, 1.0f, 0.0f);

        // Evaluated on every update, so the duplicate-site warning refreshes with each keystroke
        // in either field.
        addSiteButton.interactable = !SiteAlreadyExists() && siteNameLength;

        overview.nextStepButton.interactable = allowNextOverview;
        
        Util.EnableCanvasGroup(insertLogoCanvas);
        bool hasLogo = clientSprite != null;

        modifyLogoCanvas.alpha = hasLogo ? 1.0f : 0.0f;
        // The modify-logo overlay is purely visual here; it shows when a sprite is set but never
        // takes input.
        modifyLogoCanvas.blocksRaycasts = modifyLogoCanvas.interactable = false;
    }

    private bool ClientAlreadyExists()
    {
        // Looks the client up by the current text of the name field.
        bool exists = InspecRealm.instance.ClientExists(clientNameInput.text);
        clientAlreadyExists.gameObject.SetActive(exists && newClient);
        return exists;
    }

    private bool SiteAlreadyExists()
    {
        bool exists = InspecRealm.instance.SiteExists(clientNameInput.text, siteNameInput.text);
        siteAlreadyExists.gameObject.SetActive(exists);
        return exists;
    }

    private void UpdateCanvasInteractabilityAndAlpha(CanvasGroup canvasGroup, bool isInteractable, float alphaIfTrue, float alphaIfFalse)
    {
        canvasGroup.interactable = isInteractable;
        canvasGroup.blocksRaycasts = isInteractable;
        canvasGroup.alpha = isInteractable ? alphaIfTrue : alphaIfFalse;
    }

    /// <summary>
    /// Opens a native picker with multiselect enabled but uses only the first path; a cancelled
    /// dialog returns an empty array and changes nothing.
    /// </summary>
    private void OnInsertLogoClicked()
    {
        var extensionList = new[] { new ExtensionFilter("Image Files", "png", "jpg", "jpeg") };
        var path = StandaloneFileBrowser.OpenFilePanel("Select Client Logo", "", extensionList, true);

        if (path.Length != 0)
        {
            StartCoroutine(LoadImage(path[0]));
            // The path is stored as soon as the coroutine starts, before the image has loaded, and
            // it stays stored whether or not the load succeeds.
            uploadedLogoPath = path[0];
        }
    }

    private void OnAddSiteClicked()
    {
        // Re-checks at click time, because the button's state reflects only the last update.
        if (InspecRealm.instance.SiteExists(clientNameInput.text, siteNameInput.text))
        {
            Debug.LogWarning("Site already exists.");
            return;
        }

        // The new shard's instance ID is absent from initialClientData, so GenerateChangeSummary
        // reports it as an added site.
        UICPSiteShard site = Instantiate(siteShard, siteShardBuildPoint);
        site.CreateBasePlant();
        site.siteName.text = siteNameInput.text;
        // Clearing the field fires onValueChanged, which reruns OnInteractabilityUpdate; that
        // update now sees the new shard and can enable the next-step button.
        siteNameInput.text = "";
    }

    /// <summary>
    /// id holds the plant shard's instance ID, not a stored key, so it matches only within one page
    /// session.
    /// </summary>
    [Serializable]
    public class PlantData {
        public int id;
        public string PlantName;
        public string SpreadsheetPath;
    }

    [Serializable]
    public class SiteData {
        public int id;
        public string SiteName;
        public List<PlantData> Plants;
    }

    [Serializable]
    public class ClientData {
        public string ClientName;
        public string LogoPath;
        public Sprite Logo;
        public List<SiteData> Sites;
    }

    /// <summary>
    /// Loads an existing client into the page; initialClientData and gotoClient must already be
    /// non-null if the client has a logo.
    /// </summary>
    public void Populate(string clientID) {
        var clientInfo = ClientEx.GetClientInfomation(clientID);

        Util.EnableCanvasGroup(logoCanvas);
        Util.EnableCanvasGroup(insertLogoCanvas);

        if (clientInfo.hasLogo) {
            modifyLogoCanvas.alpha = 1;
            
            this.clientSprite = uploadedLogoImage.sprite = clientInfo.companyLogo;
            uploadedLogoImage.color = Color.white;
            
            this.uploadedLogoPath = initialClientData.LogoPath = gotoClient.LogoPath = ClientEx.GetLocalLogoPath(clientID);
            Debug.LogError("Logo path just was " + initialClientData.LogoPath);
        }
        // Setting the text triggers an update through onValueChanged; the field is then locked
        // because the name is the lookup key for this client.
        clientNameInput.text = clientID;
        clientNameInput.interactable = false;
        //I will look this up by its local ID.
        var clientData = InspecRealm.instance.GetClientData(clientID);


        foreach (var site in clientData.Sites) {
            UICPSiteShard siteShard = Instantiate(this.siteShard, siteShardBuildPoint);
            siteShard.siteName.text = site.SiteName;
            // Overwrites the stored id with the shard's instance ID so it matches the id
            // CollectClientData reads back from the same shard.
            site.id = siteShard.GetInstanceID();
            foreach (var plant in site.Plants) {
                var plantShard = siteShard.AddPlantShard(plant.PlantName);
                plant.id = plantShard.GetInstanceID();
            }
            // An extra shard with no name passed in; if its name stays empty, CollectClientData
            // skips it, so it is not reported as an added plant.
            siteShard.AddPlantShard();
        }

        //allow the user to press go next
        OnInteractabilityUpdate();

        //Store the initial values so we can show the save the summary of changes
        this.initialClientData = clientData;
    }

    /// <summary>
    /// Loads the file through a file URI with UnityWebRequestTexture, then wraps the whole texture
    /// in a centre-pivoted sprite; any failure is only logged and leaves the current sprite in
    /// place.
    /// </summary>
    private IEnumerator LoadImage(string filePath)
    {
        Debug.Log("Load " + filePath);

        if (!File.Exists(filePath))
        {
            Debug.LogError("Logo not found at path: " + filePath);
            yield break;
        }

        Uri uri = new Uri(filePath);

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(uri))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Logo load failed: " + www.error);
            }
            else
            {
                var texture = DownloadHandlerTexture.GetContent(www);
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                this.clientSprite = sprite;
                modifyLogoCanvas.alpha = 1;
                uploadedLogoImage.sprite = sprite;
                uploadedLogoImage.color = Color.white; // Optional, to ensure visibility
            }
        }
    }


    /// <summary>
    /// The confirm and cancel callbacks both close the panel, but only confirm pushes changes to
    /// InspecRealm; an empty summary closes the panel without showing a dialog.
    /// </summary>
    public void ShowChangesConfirmation()
    {
        Debug.Log("PRE " + gotoClient.LogoPath + initialClientData.LogoPath);

        gotoClient = CollectClientData();

        Debug.Log("POST " + gotoClient.LogoPath);

        // Check if there are any changes
        string changes = GenerateChangeSummary(gotoClient);
        if (!string.IsNullOrEmpty(changes))
        {
            UIModalDialog.Show(changes, () => {
                //On confirm
                InspecRealm.instance.UpdateInstrumentObjectsBasedOnClientChanges(initialClientData, gotoClient);
                overview.panel.ClosePanel();
            }, () => {
                //On cancel
                overview.panel.ClosePanel();
            });
        }
        else
        {
            Debug.LogError("No changes");
            overview.panel.ClosePanel();
        }
    }


    /// <summary>
    /// Diffs by id in this order: sites added, sites removed, sites renamed, then plant changes per
    /// surviving site, then the logo. ToDictionary throws if two sites share an id. Example:
    /// initial {101:"North"} against current {101:"North Yard", 205:"East"} yields "Added site:
    /// East" and then "Renamed site from 'North' to 'North Yard'".
    /// </summary>
    private string GenerateChangeSummary(ClientData currentClientData)
    {
        var changesList = new List<string>();

        var initialSites = initialClientData.Sites.ToDictionary(s => s.id, s => s.SiteName);
        var currentSites = currentClientData.Sites.ToDictionary(s => s.id, s => s.SiteName);

        // Detect new sites
        var newSiteIDs = currentSites.Keys.Except(initialSites.Keys);
        foreach (var newSiteID in newSiteIDs)
        {
            changesList.Add("Added site: " + currentSites[newSiteID]);
        }

        // Detect deleted sites
        var deletedSiteIDs = initialSites.Keys.Except(currentSites.Keys);
        foreach (var deletedSiteID in deletedSiteIDs)
        {
            changesList.Add("Removed site: " + initialSites[deletedSiteID]);
        }

        // Detect renamed sites
        var commonSiteIDs = initialSites.Keys.Intersect(currentSites.Keys);
        foreach (var siteID in commonSiteIDs)
        {
            if (initialSites[siteID] != currentSites[siteID])
            {
                changesList.Add($"Renamed site from '{initialSites[siteID]}' to '{currentSites[siteID]}'");
            }
        }

        // Plants are compared only for sites present in both snapshots, so plants of added or
        // removed sites are not listed one by one.
        foreach (var siteID in commonSiteIDs)
        {
            // Check for changes in this site's plants
            var initialPlants = initialClientData.Sites.First(s => s.id == siteID).Plants.ToDictionary(p => p.id, p => p.PlantName);
            var currentPlants = currentClientData.Sites.First(s => s.id == siteID).Plants.ToDictionary(p => p.id, p => p.PlantName);

            // Detect new plants
            var newPlantIDs = currentPlants.Keys.Except(initialPlants.Keys);
            foreach (var newPlantID in newPlantIDs)
            {
                changesList.Add($"Added plant '{currentPlants[newPlantID]}' to site '{currentSites[siteID]}'");
            }
            // Detect deleted plants
            var deletedPlantIDs = initialPlants.Keys.Except(currentPlants.Keys);
            foreach (var deletedPlantID in deletedPlantIDs)
            {
                changesList.Add($"Removed plant '{initialPlants[deletedPlantID]}' from site '{initialSites[siteID]}'");
            }
            // Detect renamed plants
            var commonPlantIDs = initialPlants.Keys.Intersect(currentPlants.Keys);
            foreach (var plantID in commonPlantIDs)
            {
                if (initialPlants[plantID] != currentPlants[plantID])
                {
                    changesList.Add($"Renamed plant from '{initialPlants[plantID]}' to '{currentPlants[plantID]}' in site '{currentSites[siteID]}'");
                }
            }
        }

        Debug.Log(initialClientData.LogoPath + " vs " + gotoClient.LogoPath);

        // Check for logo update
        if (initialClientData.LogoPath != currentClientData.LogoPath && clientSprite != null)
        {
            changesList.Add("Logo has been updated.");
        }

        // Newline-joined, so no changes gives an empty string, which the caller treats as nothing
        // to confirm.
        return string.Join("\n", changesList);
    }



    /// <summary>
    /// Builds a snapshot from the live UI: sites follow the shards' hierarchy order, ids are
    /// instance IDs, and plants whose name text is empty are left out.
    /// </summary>
    public ClientData CollectClientData() {
        ClientData clientData = new ClientData {
            ClientName = clientNameInput.text,
            Logo = uploadedLogoImage.sprite,
            LogoPath = uploadedLogoPath,
            Sites = new List<SiteData>()
        };

        var siteShards = siteShardBuildPoint.GetComponentsInChildren<UICPSiteShard>();

        foreach (var siteShard in siteShards) {
            SiteData siteData = new SiteData {
                id = siteShard.GetInstanceID(),
                SiteName = siteShard.siteName.text,
                Plants = new List<PlantData>()
            };

            foreach (var plantShard in siteShard.plantShards) {
                if (plantShard.plantName.text.Length > 0) {
                    PlantData plantData = new PlantData {
                        id = plantShard.GetInstanceID(),
                        PlantName = plantShard.plantName.text
                    };

                    siteData.Plants.Add(plantData);
                }
            }

            clientData.Sites.Add(siteData);
        }

        Debug.Log(clientData.LogoPath);

        return clientData;
    }

    public delegate void InteracabilityChange();

    /// <summary>
    /// A cursor over every plant of every site in list order; currentPlantIndex starts at -1 so the
    /// first NextSiteAndPlant lands on plant 0.
    /// </summary>
    public class ClientDataIterator
    {
        public ClientData clientData;
        private int currentSiteIndex = 0;
        private int currentPlantIndex = -1;

        public ClientDataIterator(ClientData clientData)
        {
            this.clientData = clientData;
        }

        /// <summary>
        /// When the start site is found, the cursor sits on the start plant, so the next call
        /// returns the plant after it. If the plant is missing or empty, the index stays at -1 and
        /// the site's first plant comes next. If the site is missing, iteration starts from the
        /// beginning.
        /// </summary>
        public ClientDataIterator(ClientData clientData, string startSite, string startPlant)
        {
            this.clientData = clientData;
            if (!string.IsNullOrEmpty(startSite))
            {
                SetStartPosition(startSite, startPlant);
            }
        }
        private void SetStartPosition(string startSite, string startPlant)
        {
            for (int siteIndex = 0; siteIndex < clientData.Sites.Count; siteIndex++)
            {
                if (clientData.Sites[siteIndex].SiteName.Equals(startSite, StringComparison.OrdinalIgnoreCase))
                {
                    this.currentSiteIndex = siteIndex;
                    if (!string.IsNullOrEmpty(startPlant))
                    {
                        var plants = clientData.Sites[siteIndex].Plants;
                        for (int plantIndex = 0; plantIndex < plants.Count; plantIndex++)
                        {
                            if (plants[plantIndex].PlantName.Equals(startPlant, StringComparison.OrdinalIgnoreCase))
                            {
                                this.currentPlantIndex = plantIndex;
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Advances one plant and skips sites with no plants. Example: sites A{p1,p2}, B{}, C{p3}
        /// positioned at A/p2: the index becomes 2, which is at least 2, so it moves to B, whose
        /// index 0 is at least 0, so it moves to C and returns (C, p3). The next call runs past the
        /// last site and returns null, leaving currentSiteIndex equal to the site count, so IsDone
        /// turns true; callers should stop there.
        /// </summary>
        public Tuple<string, string> NextSiteAndPlant()
        {
            if (clientData == null || clientData.Sites.Count == 0)
                return null;

            currentPlantIndex++;

            while (currentPlantIndex >= clientData.Sites[currentSiteIndex].Plants.Count)
            {
                currentSiteIndex++;
                currentPlantIndex = 0;
                if (currentSiteIndex >= clientData.Sites.Count)
                    return null;
            }

            string siteName = clientData.Sites[currentSiteIndex].SiteName;
            string plantName = clientData.Sites[currentSiteIndex].Plants[currentPlantIndex].PlantName;
            return new Tuple<string, string>(siteName, plantName);
        }

        public Tuple<string, string> GetCurrentSiteAndPlant()
        {
            // Returns null before the first advance, while the plant index is still -1.
            if (clientData == null || clientData.Sites.Count <= currentSiteIndex)
                return null;

            if (currentPlantIndex < 0 || currentPlantIndex >= clientData.Sites[currentSiteIndex].Plants.Count)
                return null;

            string siteName = clientData.Sites[currentSiteIndex].SiteName;
            string plantName = clientData.Sites[currentSiteIndex].Plants[currentPlantIndex].PlantName;
            return new Tuple<string, string>(siteName, plantName);
        }


        /// <summary>
        /// Writes into the shared ClientData object in place, so whoever holds that object sees the
        /// spreadsheet path.
        /// </summary>
        public void AttachSpreadsheetToCurrentPlant(string spreadsheetPath)
        {
            if (clientData != null && currentSiteIndex < clientData.Sites.Count && currentPlantIndex < clientData.Sites[currentSiteIndex].Plants.Count)
            {
                clientData.Sites[currentSiteIndex].Plants[currentPlantIndex].SpreadsheetPath = spreadsheetPath;
            }
        }

        public bool IsDone()
        {
            return clientData == null || currentSiteIndex >= clientData.Sites.Count;
        }
    }
}
