/*
 * Animates a spinner image while something loads. StartLoader(true) starts an endless linear spin
 * and a coroutine that sweeps the fill back and forth between 1 and 0.2. StartLoader(false) kills
 * the transform's tweens, stops the coroutine and empties the fill.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LoginLoader : MonoBehaviour
{
    public float fillTime = 1f;
    [SerializeField] private float rototeSpeed = 0.575f; 
    public Image loaderIcon;
    private Coroutine loaderCoroutine;

    private void Start()
    {
        loaderIcon.fillAmount = 0f;
    }
    public void StartLoader(bool start)
    {
        if (start)
        {
            loaderIcon.transform.DORotate(new Vector3(0, 0, 360), rototeSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            // Stopping any earlier sequence keeps two coroutines from writing fillAmount at once
            // when the loader is started twice.
            if (loaderCoroutine != null) StopCoroutine(loaderCoroutine);
            loaderCoroutine = StartCoroutine(LoaderSequence());
            return;
        }
        if(loaderIcon) DOTween.Kill(loaderIcon.transform);
        if (loaderCoroutine != null) StopCoroutine(loaderCoroutine);
        loaderIcon.fillAmount = 0f;
    }

    private IEnumerator LoaderSequence()
    {
        while (true)
        {
            yield return FillAmountTo(1f, fillTime);
            yield return FillAmountTo(0.2f, fillTime);
        }
    }
    private IEnumerator FillAmountTo(float target, float duration)
    {
        float startFill = loaderIcon.fillAmount;
        float time = 0f;

        while (time < duration)
        {
            time += Time.deltaTime;
            // On the last frame, time/duration passes 1; Mathf.Lerp clamps it, so the fill ends
            // exactly on target.
            loaderIcon.fillAmount = Mathf.Lerp(startFill, target, time / duration);
            yield return null;
        }
    }
}
