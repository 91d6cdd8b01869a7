using SFB;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel listing attached photographs for the current record and adding new ones from disk.
/// </summary>
public class AttachPanel : UIPanel
{
    public Button attachPhotograph;

    [SerializeField] private UIAttachedPhotograph photograph;
    [SerializeField] private Transform photographBuildPoint;
    [SerializeField] private ScrollRect scrollView;

    private InstrumentObject instrumentObject;
    private BaseCalibrationDataObject baseCalibrationDataObject;

    public List<UIAttachedPhotograph.PhotographData> photoDatas;
    private string pathKey = "attachFileDirectory";


    public override void Start()
    {
        base.Start();
        Util.DestroyChildren(photographBuildPoint);
    }

    private string outputPath
    {
        // Falls back to the user profile folder until a directory is stored; nothing in this panel
        // stores one.
        get => PlayerPrefs.GetString(pathKey, System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
        set => PlayerPrefs.SetString(pathKey, value);
    }
    public void Set(InstrumentObject o, ICalibrationDataObject c)
    {
        // Old rows are cleared before rebuilding so photos from the previous record never linger.
        Util.DestroyChildren(photographBuildPoint, true);
        var realm = InspecRealm.instance.CurrentRealm;
        if (c.baseObject != null)
            if (c.baseObject.attachedFileObjects != null)
                foreach (var afo in c.baseObject.attachedFileObjects)
                {
                    Instantiate(photograph, photographBuildPoint).Set(afo, o);
                }


        // Listeners are replaced so the button only targets the latest instrument and linking id.
        attachPhotograph.onClick.RemoveAllListeners();
        attachPhotograph.onClick.AddListener(() => { AttachPhotograph(o, c.linkingID); });
        UpdatePhotoData();
    }

    internal void Set(InstrumentObject o, ICheckSheetCommonObject b)
    {
        Util.DestroyChildren(photographBuildPoint, true);
        if (b.baseData != null)
            if (b.baseData.attachedFileObjects != null)
                foreach (var afo in b.baseData.attachedFileObjects)
                {
                    Instantiate(photograph, photographBuildPoint).Set(afo, o);
                }


        attachPhotograph.onClick.RemoveAllListeners();
        attachPhotograph.onClick.AddListener(() => { AttachPhotograph(o, b.linkingID); });
        UpdatePhotoData();
    }

    public void Set(InstrumentObject o, string linkingID)
    {
        Util.DestroyChildren(photographBuildPoint, true);
        attachPhotograph.onClick.RemoveAllListeners();
        attachPhotograph.onClick.AddListener(() => { AttachPhotograph(o, linkingID); });
        UpdatePhotoData();
    }

    public void UpdatePhotoData()
    {
        //Update data model
        UIAttachedPhotograph[] photoDatas = photographBuildPoint.GetComponentsInChildren<UIAttachedPhotograph>(true);
        this.photoDatas.Clear();
        foreach (UIAttachedPhotograph uiPhoto in photoDatas)
        {
            this.photoDatas.Add(uiPhoto.photoData);
        }

        //Update UI Attached Photo Count
        controller.UpdateContextButtonWithCustomParameter(ContextOptions.ContextOption.Attach, this.photoDatas.Count);
    }

    void AttachPhotograph(InstrumentObject o, string linkingID = null)
    {
        // Multi-select; cancelling yields an empty list and nothing is added.
        var paths = StandaloneFileBrowser.OpenFilePanel("Attach Image Files", outputPath, new[]
            {
                new ExtensionFilter("Image Files", "jpg", "jpeg", "png", "bmp" )
            },
            true).ToList();

        foreach (var pth in paths)
        {
            Debug.Log(linkingID);
            Instantiate(photograph, photographBuildPoint).Set(pth, o, linkingID);
        }

        ScrollToBottom();
    }

    void ScrollToBottom()
    {
        // Forces layout first so scrolling to the bottom accounts for rows just added.
        Canvas.ForceUpdateCanvases();
        scrollView.verticalNormalizedPosition = 0f;
    }

    public override void SendAction(ContextOptions.ContextOption option)
    {
        switch (option)
        {
            case ContextOptions.ContextOption.ClearLinkingID:
            case ContextOptions.ContextOption.Back:
                UpdatePhotoData();
                break;
            default:
                break;
        }
        base.SendAction(option);
    }
}
