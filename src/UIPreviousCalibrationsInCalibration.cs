using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using DG.Tweening;

public class UIPreviousCalibrationsInCalibration : MonoBehaviour
{
    [SerializeField] Button openCalibration;
    [SerializeField] RectTransform rect;
    [SerializeField] RectTransform rectArrow;
    
    /// <summary>
    /// Starts true, so the first click moves the panel to endX with the arrow at 0 degrees.
    /// </summary>
    bool toggleState = true;

    public float startX;

    public float endX;

    Tween moveTween;

    Tween rotateTween;

    void Start()
    {
        openCalibration.onClick.AddListener(Toggle);
    }

    void Toggle()
    {
        // Killing running tweens lets a quick second click reverse from the current position
        // instead of fighting the old tween.
        moveTween?.Kill();
        rotateTween?.Kill();

        toggleState = ! toggleState;

        moveTween = rect.DOAnchorPos(new Vector2(toggleState ? startX : endX, rect.anchoredPosition.y),.5f);
        rotateTween = rectArrow.DORotate(new Vector3(0, 0, toggleState ? 180 : 0), .5f);
        moveTween.SetEase(Ease.InOutCubic);
        rotateTween.SetEase(Ease.InOutCubic);
    }
}
