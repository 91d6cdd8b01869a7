using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

#if INSPECT_X
using ZXing;
#endif
public class ScanQRPanel : UIPanel
{
    [SerializeField] RectTransform upperPanel;
    [SerializeField] AspectRatioFitter fit;
    [SerializeField] SystemState systemState;
    [SerializeField] ContextSearch contextSearch;
    [SerializeField] RawImage rawImage;
    [SerializeField] Image target;
    WebCamTexture camTexture;
    bool cameraScanning;
    bool permissionGranted;

    public bool takingPhotosMode; 

    public float rotationAngle;
    public override void Start() {
        base.Start();
    }

   void OnDisable()
   {
       Debug.Log("OnDisable: Stopping Camera");
       StopCamera();
   }
 
    public override void Show(bool show = true) {
        base.Show(show);

        if (!show) {
            StopCamera();
        }
        rawImage.gameObject.SetActive(show);
    }
 
    public Texture2D TakeSnapshot()
    {
        if (camTexture == null)
        {
            Debug.LogError("Cannot take snapshot, camera is not initialized");
            return null;
        }
 
        Texture2D snap = new Texture2D(camTexture.width, camTexture.height, TextureFormat.RGB24, false);
        snap.SetPixels(camTexture.GetPixels());
        snap.Apply();
 
        return snap;
    }
    void OnApplicationPause(bool pause)
    {
        if (camTexture == null) return;

        if (pause && camTexture.isPlaying)
        {
            camTexture.Stop();
        }
        else if (!pause)
        {
            camTexture.Play();
        }
    }
 
 
    private Vector2 ScreenToTextureCoordinates(Vector2 screenPoint)
    {
        RectTransform rectTransform = rawImage.rectTransform;
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, null, out localPoint);
        float normalizedX = (localPoint.x + rectTransform.rect.width * 0.5f) / rectTransform.rect.width;
        float normalizedY = (localPoint.y + rectTransform.rect.height * 0.5f) / rectTransform.rect.height;
        float textureX = normalizedX * camTexture.width;
        float textureY = normalizedY * camTexture.height;
        return new Vector2(textureX, textureY);
    }

    private void CheckFramesQRCode() {
        #if INSPECT_X
        BarcodeReader barcodeReader = new BarcodeReader();
    
        barcodeReader.Options = new ZXing.Common.DecodingOptions
        {
            TryHarder = true,
            PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE }
        };

        var source = new Color32LuminanceSource(camTexture.GetPixels32(), camTexture.width, camTexture.height);
        Result result = barcodeReader.Decode(source);

        if (result != null)
        {
            Debug.Log("*****************");
            Debug.Log("DECODED TEXT FROM QR: " + result.Text);
            Debug.Log("*****************");
            InstrumentObject instrument = InstrumentObjectQRLookup.GetInstrumentFromQR(result.Text);

            if (instrument != null)
            {
                SystemStateDerived.currentPosition = SystemState.Position.Asset;

                Debug.Log("Found instrument: " + instrument.ID.ToString());

                systemState.JumpToInstrument(instrument);

                ContextTarget.ShowPanel<SearchPanel>(true); 
                contextSearch.RefreshView();

                StopCamera();
                StartCoroutine(DelayThenJumpToInstrument(instrument));
                Debug.Log("jump attempt");
            }
            else
            {
                Debug.Log("No matching instrument found");
            }
        }        

        #else
        Debug.LogError("Missing ZXing Dependancies!");
        #endif
    }
    IEnumerator DelayThenJumpToInstrument(InstrumentObject i)
    {
        cameraScanning = false;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        SystemState.JumpToInstrumentObject.Invoke(i);
        Constants.instance.searchPanelListAdapter.ScrollToAsset(i.tagIdentifier);
        SystemState.OnInstrumentObjectSelected.Invoke(i);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
    }
    private void FixedUpdate()
    {
        if (!permissionGranted || !cameraScanning) return;

        UpdateCameraView();
        if (!takingPhotosMode) {
            CheckFramesQRCode();
       }
    }
    void UpdateCameraView() {

        float ratio = (float)((1f * camTexture.width) / camTexture.height);
        fit.aspectRatio = ratio;
        float scaleY = camTexture.videoVerticallyMirrored ? -1f : 1f;
        rawImage.rectTransform.localScale = new Vector3(1f, scaleY, 1f);

        int orient = -camTexture.videoRotationAngle;
        rawImage.rectTransform.localEulerAngles = new Vector3(0, 0, orient);
    }
    public override void OnOpen()
    {
        base.OnOpen();
        StartCoroutine(OnOpenSequence());
    }
     IEnumerator OnOpenSequence()
    {
        Debug.Log("OnOpen: Setup Camera");
 
        camTexture = new WebCamTexture();
        rawImage.material.mainTexture = camTexture;
        camTexture.Play();
        
        permissionGranted=true;
        StartCoroutine(PollToQueue());
        cameraScanning = true;
        yield return null;
    }
    IEnumerator PollToQueue()
    {
        for(int i=0;i<5;i++) 
        {        
            rawImage.maskable = !rawImage.maskable;
            yield return new WaitForEndOfFrame();
        }
    }
    public IEnumerator GetPermissions()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
    }
    public void StopCamera()
    {
 
        cameraScanning = false;
        if (camTexture != null)
        {
            Debug.Log("StopCamera: Camera Stopped");
            camTexture.Stop();
            camTexture = null;
            rawImage.texture = null;
        }

        rawImage.material.mainTexture = Texture2D.whiteTexture;
    }
    void Jump() {
        List<InstrumentObject> all = InspecRealm.instance.CurrentRealm.All<InstrumentObject>().ToList<InstrumentObject>();
        var n = all[UnityEngine.Random.Range(0,all.Count)];
        Debug.Log("Jump "+n.clientIdentifier+" "+n.plantIdentifier+" "+n.siteIdentifier+" "+n.tagIdentifier);
        SystemState.JumpToInstrumentObject.Invoke(n);
        SystemStateDerived.currentPosition = SystemState.Position.Asset;
        ContextTarget.ShowPanel<SearchPanel>(true); 
        SystemState.OnInstrumentObjectSelected.Invoke(n);
    }
}
