using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Editable grid cell; submitting moves focus to the field below.
/// </summary>
public class GraphPiece : MonoBehaviour
{
    [SerializeField] public TMP_InputField @value;

    public float parsed
    {
        get
        {
            // Unparseable text reads as 0.
            var result = 0f;
            float.TryParse(@value.text, out result);
            return result;
        }
    }

    private void Map()
    {
        @value = GetComponentInChildren<TMP_InputField>();
    }

    public void Set(float f)
    {
        @value.text = f.ToString();
    }

    private void Start()
    {
        @value.onSubmit.AddListener(MoveDown);
    }

    private void MoveDown(string arg0)
    {
        // Navigates from whatever is currently selected. If the selectable below is not an input
        // field, focus does not move.
        var next = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>()
            .FindSelectableOnDown();

        if (next)
        {
            var result = next.GetComponent<TMP_InputField>();

            if (result != null)
            {
                result.ActivateInputField();
            }
        }
    }
}
