/*
 * A clickable option that broadcasts itself through one static event shared by every radio. Each
 * enabled radio with the same family ID reacts to that event. In a single-select family each radio
 * ticks itself only if it was the one clicked, while in a multi-select family only the clicked
 * radio toggles. Whether the tick icon is enabled is the selection state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.UI.ProceduralImage;

public class PrintStickerRadio : MonoBehaviour, IPointerClickHandler
{
    public delegate void OnRadioClicked(PrintStickerRadio e);
    /// <summary>
    /// Starting from an empty delegate lets Invoke run even when no radio is subscribed.
    /// </summary>
    public static OnRadioClicked RadioClickEvent = (PrintStickerRadio a) => { }; //initalize empty. 

    public string familyID;
    [SerializeField] private FreeModifier backing;
    [SerializeField] private Image tickIcon;
    [SerializeField] public TMP_Text content;
    [SerializeField] private Sprite tick;
    [SerializeField] private Sprite circle;
    public bool singleSelect = true;

    public string Value
    {
        get
        {
            return content?.text;
        }
    }
   
    public void UpdateRadioButton(bool select)
    {
        // Single-select radios get a round backing with 35-unit corners and a circle mark.
        // Multi-select radios get square corners and a tick.
        backing.Radius = singleSelect ? new Vector4(35, 35, 35, 35) : new Vector4(0, 0, 0, 0); 
        tickIcon.sprite = singleSelect ? circle : tick;
        tickIcon.enabled = select;
    }
    private void OnEnable()
    {
        RadioClickEvent += OnButtonSelected;
    }
    private void OnDisable()
    {
        RadioClickEvent -= OnButtonSelected;
    }
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        RadioClickEvent.Invoke(this);
    }
    private void OnButtonSelected(PrintStickerRadio e)
    {
        if (e.familyID == familyID)
        {
            if (singleSelect)
                Select(e == this);          
            else
            {
                if (e == this)
                    Select(!tickIcon.enabled);
            }
        }
    }
    public void Select(bool v)
    {
        tickIcon.enabled = v;
    }
    public bool Selected => tickIcon.enabled;
}
