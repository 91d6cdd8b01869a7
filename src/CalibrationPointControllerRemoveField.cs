using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two-click delete for one calibration row: the first click turns the row to the confirm colours
/// and shows cancel, the second deletes.
/// </summary>
public class CalibrationPointControllerRemoveField : MonoBehaviour
{
    CalibrationPointController controller;

    [SerializeField] Button deleteQuery;
    [SerializeField] Button deleteCancel;

    bool clicked;
    [SerializeField] Image backing;
    [SerializeField] Image deleteButton;
    [SerializeField] Color normalColor;
    [SerializeField] Color confirmDeletionColor;
    [SerializeField] Color buttonNormalColor;
    [SerializeField] Color buttonConfirmDeletion;

    public void Set(CalibrationPointController c)
    {
        controller = c;
        deleteQuery.gameObject.SetActive(true);
        deleteCancel.gameObject.SetActive(false);
    }


    private void OnEnable()
    {
        deleteCancel.onClick.AddListener(CancelDelete);
        deleteQuery.onClick.AddListener(QueryDelete);
        CalibrationInputSet.onRowUpdate += QueryDeleteAvailability;
    }

    private void OnDisable()
    {
        deleteCancel.onClick.RemoveListener(CancelDelete);
        deleteQuery.onClick.RemoveListener(QueryDelete);
        CalibrationInputSet.onRowUpdate -= QueryDeleteAvailability;
    }

    private void CancelDelete()
    {
        clicked = false;
        backing.DOColor(normalColor, .2f);
        deleteButton.DOColor(buttonNormalColor, .1f);
        deleteCancel.gameObject.SetActive(false);
    }

    void QueryDeleteAvailability(bool b, int i)
    {
        StartCoroutine(CheckForSiblings());
    }

    /// <summary>
    /// Waits to the end of the frame so a row added or removed this frame is counted. The last
    /// remaining row can't be deleted.
    /// </summary>
    IEnumerator CheckForSiblings()
    {
        yield return new WaitForEndOfFrame();
        deleteQuery.interactable = transform.parent.childCount > 1;
    }

    public void QueryDelete()
    {
        Debug.LogError("!" + transform.GetSiblingIndex());
        if (!clicked)
        {
            clicked = true;
            backing.DOColor(confirmDeletionColor, .2f);
            deleteButton.DOColor(buttonConfirmDeletion, .1f);
            deleteCancel.gameObject.SetActive(true);
        }
        else controller.DeleteRow(transform.GetSiblingIndex());
    }




}
