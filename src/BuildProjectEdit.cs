using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using Realms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildProjectEdit : BuildProjectMenu
{
    [SerializeField] List<InstrumentObject> instruments = new();

    [SerializeField] private TMP_InputField projectName;
    [SerializeField] private TMP_InputField tagInsert;
    [SerializeField] private RectTransform tagInsertRect;

    [SerializeField] private ProjectTagItem tagItem;
    [SerializeField] private Transform buildPoint;

    [SerializeField] TMP_Text processingText;

    [SerializeField] CanvasGroup processingInputTextCanvas;

    Coroutine debounceCoroutine;

    [SerializeField] private SubViewInsetTarget target;
    [SerializeField] private BuildProjectDefineCSV defineCSV;
    [SerializeField] private BuildProjectDefinePrinter definePrinter;

    [SerializeField] Button clearAll;
    [SerializeField] Button deleteProject;

    [SerializeField] Button saveProject;
    [SerializeField] Button saveRunProject;

    [SerializeField] TMP_Text summaryOutline;

    private ProjectObject existingProject;

    void Start()
    {
        clearAll.onClick.AddListener(ClearAll);
        defineCSV.Initalize();
        Util.DestroyChildren(buildPoint);
        projectName.onFocusSelectAll = false;
        projectName.onValueChanged.AddListener(e => ProjectUpdated());
        saveProject.onClick.AddListener(() => SaveProject());


        saveRunProject.onClick.AddListener(SaveRunProject);
        deleteProject.onClick.AddListener(DeleteProject);
    }

    public override void OnOpen()
    {
        // Cleared first so a new project is never saved over the last one edited.
        existingProject = null;
        ClearAll();
        tagInsert.Select();
        instruments.Clear();
        target.OnTargetSelected("CSV");
        Util.EnableCanvasGroup(processingInputTextCanvas, false);
        // Removing before adding keeps the handler from being attached again on every open.
        tagInsert.onValueChanged.RemoveAllListeners();
        tagInsert.onValueChanged.AddListener(OnTextChanged);
        UpdateSummaryView();

        // Setting the tag text raises OnTextChanged, which starts a debounce that finds no tags
        // and shows the no-identifiers message.
        projectName.text = tagInsert.text = "";
        projectName.Select();
    }

    void DeleteProject()
    {
        UIModalDialog.Show("Are you sure you want to delete this project '" + projectName.text + "'?", () =>
        {
            if (existingProject != null)
            {
                Realm r = InspecRealm.instance.CurrentRealm;
                r.Write(() =>
                {
                    r.Remove(existingProject);
                });
                existingProject = null;
                projectHome.ShowMenu(null);
            }
        }, () => { });
    }

    void SaveRunProject()
    {
        ProjectObject p = SaveProject();
        // Opens the run view with the ID of the project just saved.
        BuildProjectSubpanel.actionProject(p.ID);
    }

    public ProjectObject SaveProject()
    {
        Realm realm = InspecRealm.instance.CurrentRealm;
        ProjectObject project = null;
        Debug.Log("Calling save");
        // Everything below happens in one realm write transaction, so a project never ends up
        // saved with half its definitions.
        realm.Write(() =>
        {
            if (existingProject != null)
            {
                project = existingProject;
                project.projectName = projectName.text;
            }
            else
            {
                project = new ProjectObject()
                {
                    projectName = this.projectName.text
                };
                // A new project is added before definitions attach, so the definitions link to a
                // managed object.
                realm.Add<ProjectObject>(project);
            }

            // Initialize project definitions
            ProjectDefinitionObject[] projectSetups = new[]
            {
                defineCSV.SaveSetupAsRealmObject(),
                definePrinter.SaveSetupAsRealmObject()
            };

            foreach (var setup in projectSetups)
            {
                // Look for a project definition of the same type
                var existingSetup = project.definitionObjects.FirstOrDefault(d => d.definitionType == setup.definitionType);

                if (existingSetup == null)
                {
                    // If it doesn't exist, add it to the realm
                    realm.Add(setup);
                    project.definitionObjects.Add(setup);
                }
                else
                {
                    // Clear the existing items
                    existingSetup.items.Clear();
                    // Add new items to the existing setup
                    foreach (var item in setup.items)
                    {
                        existingSetup.items.Add(new ProjectDefinitionItem
                        {
                            name = item.name,
                            value = item.value
                        });
                        Debug.Log(item.name + " " + item.value);
                    }
                }
            }

            // The tag list is fully rewritten from the current on-screen list, so removed tags
            // drop out.
            project.includedInstruments.Clear();
            Debug.Log("Saw instruments count: " + instruments.Count);
            // Add included instruments
            foreach (var i in instruments)
            {
                project.includedInstruments.Add(i.ID);
            }
        });
        Debug.Log("Project saved successfully.");
        projectHome.ShowMenu(null);
        return project;
    }

    void ProjectUpdated()
    {
        saveRunProject.interactable = saveProject.interactable = projectName.text.Length > 0;
        deleteProject.interactable = existingProject != null;
    }

    public void Set(ObjectId o)
    {
        StartCoroutine(SetSequence(o));
    }

    /// <summary>
    /// Runs as a coroutine so the destroyed tag views are gone, after one frame, before new ones
    /// are built.
    /// </summary>
    IEnumerator SetSequence(ObjectId objectID)
    {

        var project = ProjectObject.GetProjectObject(objectID);

        if (project == null)
        {
            Debug.LogError("Empty project");
            yield break;
        }

        existingProject = project;
        deleteProject.interactable = true;
        instruments.Clear();
        Util.DestroyChildren(buildPoint);
        // Waits one frame so Destroy has finished and the old children don't mix with the new ones
        // in layout.
        yield return null;

        Debug.Log(project.includedInstruments.Count);

        foreach (var id in project.includedInstruments)
        {
            var o = InspecRealm.instance.CurrentRealm.Find<InstrumentObject>(id);
            // Instruments deleted since saving are skipped and dropped from the project on the
            // next save.
            if (o != null)
            {
                CreateNewInstrumentViewable(o);
            }
            else
            {
                Debug.LogWarning($"Instrument with ID {id} not found in Realm.");
            }
        }

        projectName.text = project.projectName;
        ProjectUpdated();

        UpdateSummaryView();

        foreach (var set in project.definitionObjects)
        {
            if (set.definitionType == "CSV")
            {
                defineCSV.ReadAndSetFromRealmObject(set);

            }
            else if (set.definitionType == "Printer")
            {
                definePrinter.ReadAndSetFromRealmObject(set);
            }
        }

        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
        projectName.Select();
    }

    //STAGE 1: Clear all data
    void ClearAll()
    {
        tagInsert.text = "";
        Util.DestroyChildren(buildPoint);
        instruments.Clear();
        UpdateSummaryView();
        Debug.Log("calling clear, calling delete");
    }

    void UpdateSummaryView()
    {
        string contents = "";
        clearAll.gameObject.SetActive(instruments.Count > 0);
        if (instruments.Count > 0)
        {
            // Counts distinct identifiers, e.g. 5 instruments on plants A, A, B, B, C gives "5
            // instruments over 3 plants".
            int plantCount = instruments.Select(i => i.plantIdentifier).Distinct().Count();
            int locationCount = instruments.Select(i => i.siteIdentifier).Distinct().Count();

            string instrumentWord = instruments.Count == 1 ? "instrument" : "instruments";
            string plantWord = plantCount == 1 ? "plant" : "plants";
            string locationWord = locationCount == 1 ? "location" : "locations";

            contents = $"{instruments.Count} {instrumentWord} over {plantCount} {plantWord} at {locationCount} {locationWord}.";
        }
        else
        {
            contents = "Insert tags on the left to populate the contents of the project.";
        }

        summaryOutline.text = contents;
    }

    void OnTextChanged(string currentText)
    {
        // Stop the previous coroutine if it exists
        if (debounceCoroutine != null)
        {
            StopCoroutine(debounceCoroutine);
        }

        // Start a new debounce coroutine
        debounceCoroutine = StartCoroutine(DebounceProcess());
    }

    IEnumerator DebounceProcess()
    {
        // Wait for 0.1 seconds to ensure typing has stopped
        yield return new WaitForSeconds(0.1f);

        // Unsubscribe from the event to avoid triggering Process during validation
        tagInsert.onValueChanged.RemoveListener(OnTextChanged);

        // Locked so typing during processing doesn't get overwritten by the result text.
        tagInsert.interactable = false;
        yield return StartCoroutine(Process(tagInsert.text));  // Wait for the async task to finish
        tagInsert.interactable = true;

        // Resubscribe to the event
        tagInsert.onValueChanged.AddListener(OnTextChanged);

        LayoutRebuilder.ForceRebuildLayoutImmediate(tagInsertRect);
        tagInsert.Select();
    }

    IEnumerator Process(string inputText)
    {
        List<InstrumentObject> foundInstruments = new();
        List<string> nonProcessedIdentifiers = new();

        // Split input text by both commas and newlines into a list of tag identifiers
        List<string> tagIdentifiers = inputText
            .Split(new[] { ',', '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(tag => tag.Replace("<color=red>", "").Replace("</color>", "")
                .Replace(" (duplicate)", "").Replace(" (inactive instrument)", "").Replace(" (no match)", "")
                .Trim()) // Drop red markup and reason text, then trim whitespace around each tag
            .ToList();

        if (tagIdentifiers.Count == 0)
        {
            Debug.LogWarning("No valid tag identifiers found in the input.");
            processingText.text = "No valid tag identifiers found.";
            yield break;
        }

        processingText.text = "Starting process...";

        for (int i = 0; i < tagIdentifiers.Count; i++)
        {
            var tagIdentifier = tagIdentifiers[i];

            // Update progress in the text box
            processingText.text = $"Processing {i + 1}/{tagIdentifiers.Count}...";

            List<InstrumentObject> instrumentsWithTag = InspecRealm.instance.CurrentRealm
                .All<InstrumentObject>()
                .Where(t => t.tagIdentifier == tagIdentifier)
                .ToList();

            if (instrumentsWithTag.Count > 0)
            {
                // Only an active instrument is taken; if all with the tag are inactive, the tag is
                // reported, not added.
                InstrumentObject instrument = instrumentsWithTag.Where(t => t.isActive).FirstOrDefault();
                if (instrument != null)
                {
                    // Checks only instruments already in the project, so the same tag twice in one
                    // paste passes here and is caught in the display loop below.
                    if (!instruments.Contains(instrument))
                    {
                        foundInstruments.Add(instrument);
                    }
                    else
                    {
                        nonProcessedIdentifiers.Add(tagIdentifier + " (duplicate)");
                    }
                }
                else
                {
                    nonProcessedIdentifiers.Add(tagIdentifier + " (inactive instrument)");
                }
            }
            else
            {
                nonProcessedIdentifiers.Add(tagIdentifier + " (no match)");
            }

            // Yield occasionally to prevent blocking the main thread
            if (i % 10 == 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (foundInstruments.Count > 0)
        {
            processingText.text = $"Found {foundInstruments.Count} instruments. Displaying them...";

            int batchSize = 10;
            for (int i = 0; i < foundInstruments.Count; i++)
            {
                if (!instruments.Contains(foundInstruments[i]))
                {
                    CreateNewInstrumentViewable(foundInstruments[i]);
                }
                else
                {
                    nonProcessedIdentifiers.Add(foundInstruments[i].tagIdentifier + " (duplicate)");
                }

                processingText.text = $"Displaying instrument {i + 1}/{foundInstruments.Count}...";

                if (i % batchSize == 0)
                {
                    yield return null; // Yield to allow UI update
                }
            }
        }

        if (nonProcessedIdentifiers.Count > 0)
        {
            string coloredText = string.Join("\n", nonProcessedIdentifiers.Select(id => $"<color=red>{id}</color>"));

            // Failed tags stay in the field in red for correction; the listener is still detached,
            // so this doesn't start processing again.
            tagInsert.text = coloredText;
            Debug.Log("!" + coloredText);
            processingText.text = $"Some identifiers could not be processed.";
        }
        else
        {
            tagInsert.text = string.Empty;
            processingText.text = "All identifiers processed successfully.";
        }

        // Update summary and wait for UI updates
        UpdateSummaryView();
        yield return new WaitForSeconds(0.1f);
    }

    Coroutine fadeCanvas;

    void UpdateProcessingTextValue(string s)
    {
        this.processingText.text = s;
        Util.EnableCanvasGroup(processingInputTextCanvas, true);
        // fadeCanvas is never set anywhere, so this check is always false and the fade never
        // starts.
        if (fadeCanvas != null)
        {
            fadeCanvas = StartCoroutine(FadeOutProcessingTextValue());
        }
    }

    IEnumerator FadeOutProcessingTextValue()
    {
        yield return new WaitForSeconds(1.5f);

        float duration = 1.5f;
        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            processingInputTextCanvas.alpha = Mathf.Lerp(1f, 0f, elapsedTime / duration);
            yield return null;
        }

        processingInputTextCanvas.blocksRaycasts = processingInputTextCanvas.interactable = false;
    }

    void CreateNewInstrumentViewable(InstrumentObject o)
    {
        instruments.Add(o);
        ProjectTagItem p = UnityEngine.Object.Instantiate(tagItem, buildPoint);
        // Clicking a tag removes it from both the list and the view.
        p.Set(o).onClick.AddListener(() => RemoveItem(o, p));
    }

    void RemoveItem(InstrumentObject o, ProjectTagItem p)
    {
        instruments.Remove(o);
        GameObject.Destroy(p.gameObject);
        UpdateSummaryView();
    }


}
