using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PDFDetailState : MonoBehaviour
{
    public enum State
    {
        added,
        processing,
        awaitingReview,
        reviewed,
        uploading,
        uploaded

    }
    [SerializeField] TMP_Text fileName;
    [SerializeField] Image icon;
    public Dictionary<State, PDFDetailStateData> detailDataByState;

    public void GotoState(State e)
    {
        // Throws KeyNotFoundException if the state has no entry, and fails on null if the
        // dictionary was never assigned.
        var data = detailDataByState[e];

        fileName.text = data.title;
        icon.sprite = data.icon;
        // Any running spin is killed and the rotation reset first, so entering a non-rotor state
        // leaves the icon upright and repeated calls never stack tweens.
        DOTween.Kill(icon);
        DOTween.Kill(icon.transform);
        icon.transform.localRotation = Quaternion.identity;
        if (data.Tween == PDFDetailStateData.TweenSet.rotor)
        {
            // Adds a full turn every 2 seconds and loops forever until the next GotoState kills
            // it.
            icon.transform.DORotate(new Vector3(0, 0, 360), 2, RotateMode.LocalAxisAdd).SetLoops(-1);
        }

    }

}
[System.Serializable]
public class PDFDetailStateData
{

    public enum TweenSet
    {
        rotor, off
    }
    public string title;
    public Sprite icon;
    public TweenSet Tween;
}
