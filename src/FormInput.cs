using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single text field with an inline problem message.
/// </summary>
public class FormInput : FormItem
{
    public TMP_InputField formInput;

    [SerializeField]
    private GameObject problemDetail;

    [SerializeField]
    private TMP_Text problemCopy;

    public override void Set(FormMakeupItem item)
    {
        base.Set(item);

        title.text = item.humanReadable;

        Util.SetPlaceholderValue(formInput, "Enter " + item.humanReadable);
        problemDetail.SetActive(false);
    }

    public override bool GetBoolValue()
    {
        throw new NotSupportedException();
    }

    public override string GetStringValue()
    {
        return formInput.text;
    }

    public override void SetValue(string t)
    {
        formInput.text = t;
    }

    public void SetProblem(string problem)
    {
        problemCopy.text = problem;
        problemDetail.SetActive(true);
    }

    public void SetProblemResolved()
    {
        problemDetail.SetActive(false);
    }

    /// <summary>
    /// An entry counts as problematic for as long as the problem message is shown.
    /// </summary>
    public override bool ProblematicEntry => problemDetail.gameObject.activeSelf;


    public override void SetToRequiredField()
    {
        base.SetToRequiredField();
        // Kills any running tween, so repeated calls restart the fade from the required colour to
        // white over one second.
        formInput.targetGraphic.DOKill();
        formInput.targetGraphic.color = Constants.RequiredFieldColor;
        formInput.targetGraphic.DOColor(Color.white, 1);
    }

    public override void SetValue(Vector2 range, string rangeValue)
    {
        throw new NotSupportedException();
    }

    public override Tuple<Vector2, string> GetRangeValue()
    {
        throw new NotSupportedException();
    }

    public override void SetValue(bool m)
    {
        throw new NotSupportedException();
    }

    public override int GetIntValue()
    {
        // Empty or non-numeric text yields 0.
        int.TryParse(formInput.text, out var result);
        return result;
    }
}
