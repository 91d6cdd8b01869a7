using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using TMPro;
using PdfSharp.Pdf;
using Realms;
using Environment = System.Environment;
using MongoDB.Bson;
using System.Linq;
using System.Security.Principal;

/// <summary>
/// Step-by-step printer troubleshooting; each panel records the chosen answer and unlocks the next,
/// and the results can be saved as a report.
/// </summary>
public class PrinterDiagnostic : MonoBehaviour
{

    [SerializeField]
    PrintStickerJob printerSticker;

    [SerializeField]
    string webURL = "https://support.brother.com/g/b/productsearch.aspx?c=nz&lang=en&content=dl";

    [SerializeField]
    Sprite diagnosticButton;
    [SerializeField]
    Sprite closeButton;
    [SerializeField]
    Color openedButtonColor;
    [SerializeField]
    Color closedButtonColor;
    [SerializeField]
    ProceduralImage openDiagnosticsPane;
    [SerializeField]
    Image openDiagnosticsIcon;
    [SerializeField]
    TMP_InputField reportComment;
    public Button openDiagonistics;
    public Button downloadBpacEditor;
    public Button sendDiagnosticReport;
    [SerializeField]
    Transform startPoint;

    public List<DiagnosticPanel> panels;
    /// <summary>
    /// Rebuilds panels from CanvasGroups under startPoint in hierarchy order; every button in a
    /// group becomes a panel answer, and key stays empty.
    /// </summary>
    void Populate()
    {
        var canvases = startPoint.GetComponentsInChildren<CanvasGroup>();
        panels.Clear();
        foreach (var item in canvases)
        {
            Debug.Log(item.name);
            DiagnosticPanel newPanel = new DiagnosticPanel();
            panels.Add(newPanel);
            newPanel.canvas = item;
            var buttons = item.GetComponentsInChildren<Button>();
            newPanel.openNextButton = new List<Button>();
            foreach (var button in buttons)
            {
                newPanel.openNextButton.Add(button);
            }

        }

    }
    [System.Serializable]
    public class DiagnosticPanel
    {
        public string key;
        public string value;
        public List<Button> openNextButton;
        public CanvasGroup canvas;
    }
    /// <summary>
    /// Adds listeners each time it is called, so calling it twice doubles each handler.
    /// </summary>
    public void Initalize()
    {
        Debug.Log("Initalise!");

        openDiagonistics.onClick.AddListener(ToggleDiagnosticWindow);
        downloadBpacEditor.onClick.AddListener(DownloadBPAC);
        sendDiagnosticReport.onClick.AddListener(SendReport);
        RegisterButtonListeners();
        InitializePanels();
        Debug.Log("initalized");
    }
    private void SendReport()
    {
        string signingUser = Constants.instance.currentSigningUser.fullName;
        // Object creation and Add must both run inside the Realm write transaction.
        InspecRealm.instance.CurrentRealm.Write(() =>
        {
            PrintingDiagnosticObject report = new PrintingDiagnosticObject();

            foreach (var panel in panels)
            {
                // The panel keyed "Report" stores the typed comment instead of a chosen answer.
                var reportEntry = new StringRealmObject { value = panel.key + " -  " + ((panel.key == "Report") ? reportComment.text : panel.value) };
                report.diagnosticStatus.Add(reportEntry);
                Debug.Log(reportEntry.value) ;
            }

            var computerInfo = new List<StringRealmObject> {
                new StringRealmObject { value = "Computer Name - " + System.Environment.MachineName },
                new StringRealmObject { value = "Realm Username - " + InspecRealm.instance.CurrentUserEmail },
                new StringRealmObject { value = "Signing user - " + signingUser },
                new StringRealmObject { value = string.Format("Operating System - {0}",                     Environment.OSVersion) },
                new StringRealmObject { value = "OS User Name - " + System.Environment.UserName },
                new StringRealmObject { value = "System Directory - "  + System.Environment.SystemDirectory },
                new StringRealmObject { value = string.Format("Admin Privileges - {0}",                     IsUserAdministrator()) }
            };

            // Printer process state is captured at send time.
            computerInfo.Add(new StringRealmObject { value = "Print Process Running - " + printerSticker.QueryIfPrintProcessRunning });

            foreach (var info in computerInfo)
            {
                report.computerInfomation.Add(info);
                Debug.Log("*" + info.value);
            }


            InspecRealm.instance.CurrentRealm.Add(report);
        });
    }




    public void LogAllReports()
    {
        var reports = InspecRealm.instance.CurrentRealm.All<PrintingDiagnosticObject>();

        int count = 1;
        foreach (var report in reports)
        {
            Debug.Log(string.Format("=== Report {0} ===", count));

            // Log diagnostic status
            Debug.Log("Diagnostic Status:");
            if (report.diagnosticStatus != null && report.diagnosticStatus.Count > 0)
            {
                foreach (var statusEntry in report.diagnosticStatus)
                {
                    Debug.Log("- " + statusEntry.value);
                }
            }
            else
            {
                Debug.Log("- No diagnostic status available.");
            }

            // Log computer information
            Debug.Log("Computer Information:");
            if (report.computerInfomation != null && report.computerInfomation.Count > 0)
            {
                foreach (var infoEntry in report.computerInfomation)
                {
                    Debug.Log("- " + infoEntry.value);
                }
            }
            else
            {
                Debug.Log("- No computer information available.");
            }

            Debug.Log("==============================");
            count++;
        }

        // count starts at 1, so the total is count minus 1.
        Debug.Log(string.Format("Total Reports: {0}", count - 1));
    }
    /// <summary>
    /// Any failure in the check is logged and treated as not administrator.
    /// </summary>
    private bool IsUserAdministrator()
    {
        try
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Error checking admin privileges: " + ex.Message);
            return false;
        }
    }
    /// <summary>
    /// All panels are fully visible, but only the first accepts input until answered.
    /// </summary>
    void InitializePanels()
    {
        for (int i = 0; i < panels.Count; i++)
        {
            bool isActive = i == 0;
            panels[i].canvas.interactable = isActive;
            panels[i].canvas.blocksRaycasts = isActive;
            panels[i].canvas.alpha = 1f;
        }
    }

    void RegisterButtonListeners()
    {
        for (int i = 0; i < panels.Count; i++)
        {
            // Copied so each closure keeps its own index rather than the final loop value.
            int currentIndex = i; // Capture current index for the closure
            foreach (var button in panels[currentIndex].openNextButton)
            {
                // Label text is read once here; later changes to the label are not recorded.
                string buttonText = button.GetComponentInChildren<TMP_Text>().text; // Include TMP_Text as part of the lambda
                button.onClick.AddListener(() => OnOpenNextButtonPressed(buttonText, currentIndex));
            }
        }
    }

    /// <summary>
    /// Answering again overwrites the value; the last panel unlocks nothing further.
    /// </summary>
    void OnOpenNextButtonPressed(string value, int currentPanelIndex)
    {
        panels[currentPanelIndex].value = value;

        // Open the next panel
        if (currentPanelIndex + 1 < panels.Count)
        {
            panels[currentPanelIndex + 1].canvas.interactable = true;
            panels[currentPanelIndex + 1].canvas.blocksRaycasts = true;
            panels[currentPanelIndex + 1].canvas.alpha = 1f;
        }
    }


    void DownloadBPAC()
    {
        Application.OpenURL(webURL);
    }
    /// <summary>
    /// Hides this whole object, so the toggle button must sit outside it to reopen it.
    /// </summary>
    void ToggleDiagnosticWindow()
    {
        bool isActive = gameObject.activeSelf;
        isActive = !isActive;
        gameObject.SetActive(isActive);
        Debug.Log("Press");
        openDiagnosticsPane.color = isActive ? openedButtonColor : closedButtonColor;
        openDiagnosticsIcon.sprite = isActive ? closeButton : diagnosticButton;


    }
}
