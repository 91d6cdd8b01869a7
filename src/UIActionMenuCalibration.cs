using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOTweenModuleUI;

/// <summary>
/// One entry in the list of previous calibrations and check sheets; it can hold several linked PDFs
/// or jobs and page through them.
/// </summary>
public class UIActionMenuCalibration : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField]
    private Button deleteButton;
	[SerializeField]
	public TMP_Text titleObject, date, pdfTitle;
    [SerializeField]
    private Button checksheetButton,rawDataButton, pdfButton, leftButtonPDF, rightButtonPDF ;
	[SerializeField]
	private Image fileStateIcon, loaderIcon;

    [Header("Assets")]
    [SerializeField]
	private Sprite pdfSprite;
	[SerializeField]
	private Sprite cloudSprite,downloadFailed, existsAsJob;

    [SerializeField]
    private Transform buttonBase;
    [Header("Data")]
    [SerializeField]
    private InstrumentObject instrumentObject;
    [SerializeField]
    public ICalibrationDataObject calibrationDataObject;
    [SerializeField]
    public ICheckSheetCommonObject checkSheetCommonObject;
    private bool downloaded;
    
    private IDataObject linkedDataObject;
    
    /// <summary>
    /// Keeps every object passed to SetDataObject; currentPDFIndex always points into this list
    /// after SetDataObject runs.
    /// </summary>
    private List<IDataObject> linkedDataObjects = new List<IDataObject>();
    private int currentPDFIndex;
	
    void Start()
    {
        SetupListeners();
        InitializeUI();
    }

    private void SetupListeners()
    {
        rawDataButton.onClick.AddListener(ShowRawData);
        pdfButton.onClick.AddListener(PDFClick);
		// The delete button is optional, so it is only wired and hidden when it is assigned.
		deleteButton?.onClick.AddListener(Delete);
		leftButtonPDF.onClick.AddListener(() => NavigatePDF(false));
        rightButtonPDF.onClick.AddListener(() => NavigatePDF(true));
    }

    private void InitializeUI()
    {
        if (deleteButton)
        {
            deleteButton.gameObject.SetActive(false);
        }
        UpdateButtonsVisibility();
    }

    private void UpdateButtonsVisibility()
    {
        // The page buttons only appear when there is more than one linked item to step through.
        bool multipleLinkedDataObjects = linkedDataObjects != null && linkedDataObjects.Count > 1;
        
        if (buttonBase)
        {
            buttonBase.gameObject.SetActive(multipleLinkedDataObjects);
        }
    }

    /// <summary>
    /// Steps are clamped to the list; moving past either end does nothing.
    /// </summary>
    private void NavigatePDF(bool forward)
    {
        int direction = forward ? 1 : -1;
        int newIndex = currentPDFIndex + direction;

        if (newIndex >= 0 && newIndex < linkedDataObjects.Count)
        {
            currentPDFIndex = newIndex;
            UpdateCurrentPDFUI();
        }
    }

    /// <summary>
    /// Requires currentPDFIndex to be in range of linkedDataObjects, which SetDataObject and
    /// NavigatePDF ensure.
    /// </summary>
    private void UpdateCurrentPDFUI()
    {
        linkedDataObject = linkedDataObjects[currentPDFIndex];
        SetStatus(linkedDataObject);
        buttonBase.gameObject.SetActive(linkedDataObjects.Count > 1);
        bool showIndexText = linkedDataObjects.Count > 1;
        // Example: the second of three items gives the prefix "2/3 - ".
        string indexText = showIndexText ? $"{currentPDFIndex + 1}/{linkedDataObjects.Count} - " : "";
        if (linkedDataObject != null)
        {
            if (linkedDataObject is JobPDFObject jobObject)
            {
                pdfTitle.text = indexText + "Job - " + jobObject.status;
            }
            else if (linkedDataObject is PDFCalibrationDataObject pdfObject)
            {
                pdfTitle.text = indexText + "PDF";
            }
            else
            {
                pdfTitle.text = indexText + "Item";
            }
        }
        else
        {
            pdfTitle.text = "";
        }
        
        
        // With one item both page buttons are disabled; otherwise they disable at the first and
        // last index.
        leftButtonPDF.interactable = showIndexText && currentPDFIndex > 0;
        rightButtonPDF.interactable = showIndexText && currentPDFIndex < linkedDataObjects.Count - 1;
    }

    private void PDFClick()
    {
        if (linkedDataObject is PDFCalibrationDataObject pdfObject)
        {
	        Debug.Log("PDF CLICK" + downloaded.ToString());
            // downloaded reflects the item last passed to SetStatus, which is the current page.
            if (downloaded)
            {
                OpenDownloadedPDF();
            }
            else
            {
                StartPDFDownload(pdfObject);
            }
        }
        else if (linkedDataObject is JobPDFObject jobObject)
        {
            Debug.Log("Job event clicked, nothing to do?");
        }
    }

    private void OpenDownloadedPDF()
    {
        if (linkedDataObject is PDFCalibrationDataObject pdfObject)
        {
            ViewPDFPanel viewPDFPanel = (ViewPDFPanel)ContextTarget.ShowPanel(typeof(ViewPDFPanel));
            viewPDFPanel.OpenPDF(pdfObject.localPath);
        }
        else
        {
            Debug.LogError("linked data object is " + linkedDataObject.GetType()?.ToString());
        }
    }

    /// <summary>
    /// The button stays disabled until the completion callback runs, so a second download cannot
    /// start meanwhile.
    /// </summary>
    private void StartPDFDownload(PDFCalibrationDataObject pdfObject)
    {
        // UI Feedback Setup
        pdfButton.interactable = false;

        // Actual download logic
        AWSBucket.instance.DownloadPDFObject(pdfObject, progress =>
        {
            Debug.Log($"Download progress: {progress}");
            // Update UI with progress
            if (loaderIcon)
            {
                // Progress is used directly as fillAmount, which Unity clamps to 0..1.
                loaderIcon.fillAmount = progress;
            }
        }, HandleDownloadCompletion);
    }

    private void HandleDownloadCompletion(bool success, Exception exception)
    {
        if (success)
        {
			loaderIcon.fillAmount=1;
			// After the shrink tween, SetStatus refreshes the icons and downloaded flag from the
			// file now on disk, so the next click opens the PDF.
			loaderIcon.transform.DOScale(Vector3.zero, 0.15f).SetEase(Ease.OutBack).OnComplete(()=>SetStatus(linkedDataObject));
			
            Debug.Log("Download completed successfully.");
        }
        else
        {
            
            loaderIcon.fillAmount = 0;
            Debug.LogError($"Download failed with exception: {exception}");
        }

        // Re-enabled on both outcomes so a failed download can be retried.
        pdfButton.interactable = true;
    }

    private void Delete()
    {
	    Debug.LogError("Spicey functionality - please review");

        if (calibrationDataObject != null)
        {
                InspecRealm.instance.DeleteFromRealm(calibrationDataObject);
        }

        // The domain update is raised even when there is nothing to delete, so the asset view
        // refreshes either way.
        SystemState.OnDomainUpdated.Invoke(instrumentObject.tagIdentifier, SystemState.Position.Asset);
    }

    private void ShowRawData()
    {
        CreateCalibrationPanel calibrationPanel = ContextTarget.GetPanel<CreateCalibrationPanel>();

        calibrationPanel.Set(instrumentObject, calibrationDataObject);
        ContextTarget.ShowPanel(typeof(CreateCalibrationPanel),calibrationPanel.revisitCalibrationContext);
    }

    public void Set(PDFCalibrationDataObject e)
    {
        SetDataObject(e);
		pdfButton.gameObject.SetActive(true);
	}
	
    /// <summary>
    /// A PDF calibration shows the PDF button; any other calibration shows the raw data button
    /// instead.
    /// </summary>
    internal void Set(InstrumentObject i, ICalibrationDataObject c)
    {
	    checksheetButton.gameObject.SetActive(false);
	    titleObject.text = "CALIBRATION";
		instrumentObject = i;
        calibrationDataObject = c;
        Debug.Log("Calibration data objet has just been set > num attached file objects; "+ calibrationDataObject.baseObject.attachedFileObjects.Count);
		date.text = Util.ToLocalDate(c.Date, false);
        if (c is PDFCalibrationDataObject PDF)
        {
            titleObject.text = "IMPORTED CALIBRATION";
            SetDataObject(PDF);
            rawDataButton.gameObject.SetActive(false);
            pdfButton.gameObject.SetActive(true);
        }
        else
        {
	        titleObject.text = "CALIBRATION";
            rawDataButton.gameObject.SetActive(true);
            pdfButton.gameObject.SetActive(false);
        }
    }

    internal void Set(InstrumentObject i, ICheckSheetCommonObject c)
	{
		checkSheetCommonObject = c;
		date.text = Util.ToLocalDate(c.Date, false);
        rawDataButton.gameObject.SetActive(false);
        checksheetButton.gameObject.SetActive(true);
        pdfButton.gameObject.SetActive(false);
        instrumentObject = i;
		if(c is CheckSheetLoop loop)
		{
            titleObject.text = "LOOP CHECKSHEET";
		}
		else if (c is CheckSheetHazardousArea ha)
        {
            titleObject.text = "HA CHECKSHEET";
        }
        // Checked separately from the two types above, so a window pair title replaces theirs; a
        // null sheet type falls back to "CHECKSHEET".
        if(c is CheckSheetWindowPair w)
        {
            if (w.sheetType != null)
            {
                titleObject.text = w.sheetType.ToUpper();
            }
            else { titleObject.text = "CHECKSHEET";  }
            // Each call adds another click listener, so setting this row again makes one click
            // open the sheet more than once.
            checksheetButton.onClick.AddListener(()=> ShowCheckSheet(i, w, c));
        }
        else
        {
            checksheetButton.onClick.AddListener(() => ShowCheckSheet(i, c));
        }

	}
	void ShowCheckSheet(InstrumentObject i, ICheckSheetCommonObject c)
    {
        ContextTarget.ShowPanel<CreateCheckSheetPanel>().CreateCheckSheetWithExistingData(i, c);
    }

    void ShowCheckSheet(InstrumentObject i, CheckSheetWindowPair w, ICheckSheetCommonObject c)
    {
        ContextTarget.ShowPanel<CreateCheckSheetPanel>().CreateCheckSheetWithExistingData(i, c,w);
    }

    /// <summary>
    /// Adding an object already in the list only moves to it, so the same item is never listed
    /// twice.
    /// </summary>
    private void SetDataObject(IDataObject p)
    {
        if (linkedDataObjects.Contains(p))
        {
            currentPDFIndex = linkedDataObjects.IndexOf(p);
        }
        else
        {
            linkedDataObjects.Add(p);
            currentPDFIndex = linkedDataObjects.Count - 1;
        }

        UpdateCurrentPDFUI();
    }

    internal void Set(InstrumentObject i, JobPDFObject jobObject)
    {
	    date.text = Util.ToLocalDate(jobObject.Date, false);
	    Debug.Log("Set");
    }

	/// <summary>
	/// For a PDF, the icon, loader and title fade follow whether the file is already stored
	/// locally; a job only shows the job icon.
	/// </summary>
	void SetStatus(IDataObject o)
	{
        if (o is PDFCalibrationDataObject pdfObject)
        {
            downloaded = pdfObject.fileExistsLocally;
            loaderIcon.transform.localScale = Vector3.one;
            if (downloaded)
            {
                fileStateIcon.sprite = pdfSprite;
                loaderIcon.enabled = false;
                // A zero-duration fade sets the alpha at once: full for local files, 0.75 for
                // files still in cloud storage.
                pdfTitle.DOFade(1, 0);
            }
            else
            {
                fileStateIcon.sprite = cloudSprite;
                loaderIcon.enabled = true;
                loaderIcon.fillAmount = 0f;
                pdfTitle.DOFade(0.75f, 0);
            }
        }
        else if(o is JobPDFObject jobPDFObject)
        {
            loaderIcon.enabled = false;
                fileStateIcon.sprite = existsAsJob;
            Debug.Log("Set");
        }
    }

    internal void Set(JobPDFObject o)
    {
        pdfButton.gameObject.SetActive(true);
	    SetDataObject(o);
	    Debug.Log("Set");
    }
}
