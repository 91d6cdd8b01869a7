/*
 * Singleton panel that plays a short animated toast for a ToastType and also hosts an admin panel
 * with close and quit buttons. Start registers the instance and the admin-permission handler, so
 * Toast throws if called before Start has run. Each toast looks up its text and icon by type,
 * snaps the panel to its resting spot, then plays a fade-in, slide-out and fade-out sequence.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class ToastPanel : SerializedMonoBehaviour
{
    [SerializeField]
    CanvasGroup canvasGroup;

    [SerializeField]
    CanvasGroup adminPanel;

    [SerializeField]
    Image backing;
    
    [SerializeField]
    Image icon;
    
    [SerializeField]
    TMP_Text toast;

    [SerializeField]
    Button closeAdminWindow;

    [SerializeField]
    Button quitAppFromAdmin;

    public static ToastPanel instance;  
    
    /// <summary>
    /// Filled in the Inspector; every ToastType passed to ShowToast needs an entry, or the indexer
    /// throws KeyNotFoundException.
    /// </summary>
    public Dictionary<ToastType, ToastContent> toastContentByType = new Dictionary<ToastType, ToastContent>();

    [SerializeField]
    Transform target;

    [SerializeField]
    Transform onScreenResting;

    [SerializeField]
    Transform offScreenGoto;
    Sequence currentSequence;

    public enum ToastType
    {
        NewAssetCreated,
        NewCalibrationAdded,
        AssetModified,
        LocalDatabaseUpdated,
        PayloadSent,
        PlayerUpdated,
        PDFAdded,
        NotAdminWarning,
        ChecksheetAdded,
        ClientLogoUploaded, 
        ClientCreated
    }

    void Start()
    {
        // Anything raising Constants.RequestAdminPermission reveals the admin panel.
        Constants.RequestAdminPermission += () => RequestAdmin();
    
        closeAdminWindow.onClick.AddListener(() => 
        {
            CloseAdminPanel();
        });
        
        quitAppFromAdmin.onClick.AddListener(() =>
        {
            CloseApp();
        });

        instance = this;
        adminPanel.EnableCanvasGroup(false);
    }

    void CloseAdminPanel()
    {
        adminPanel.EnableCanvasGroup(false);
    }

    void CloseApp()
    {
        Application.Quit();
    }

    public void Awake()
    {
        // Keeps the toast invisible until the first one fades it in.
        canvasGroup.alpha = 0;
    }

    void RequestAdmin()
    {
        adminPanel.EnableCanvasGroup(true);
    }

    public static void Toast(ToastType t)
    {
        instance.ShowToast(t);
    }

    public void ShowToast(ToastType t)
    {
        ToastContent content = toastContentByType[t];
        toast.text = content.content;
        icon.sprite = content.icon;
        target.position = onScreenResting.position;
        // A toast shown while another is still animating kills the old sequence, so the two don't
        // fight over position and alpha.
        if (currentSequence != null)
        {
            currentSequence.Kill();
        }
        currentSequence = DOTween.Sequence();
        currentSequence.Append(canvasGroup.DOFade(1, 0.2f)).Append(target.DOMove(offScreenGoto.transform.position, 0.5f, false).SetEase(Ease.InBack).SetDelay(2.5f));
        currentSequence.Insert(2.5f, canvasGroup.DOFade(0, 1));

    }
}

[System.Serializable]
public class ToastContent
{ 
    public Sprite icon;
    public string content;
}
