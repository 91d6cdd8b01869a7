// Stand-in for TextMesh Pro's TMP_Dropdown: the Unity engine can't be had here.
// Holds its options and value and raises onValueChanged as TMP's does; whoever plays the user sets `value`.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [System.Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> optionList = new List<OptionData>();
        int selected;
        GameObject openList;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public RectTransform template { get; set; }
        /// <summary>Shows the selected option's text.</summary>
        public TMP_Text captionText { get; set; }
        public TMP_Text itemText { get; set; }

        public List<OptionData> options { get => optionList; set { optionList = value ?? new List<OptionData>(); RefreshShownValue(); } }

        /// <summary>The selected index; a new value is clamped to the options and, when it differs, raises
        /// onValueChanged. With no options it stays unchanged, as in TMP.</summary>
        public int value { get => selected; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool notify)
        {
            if (optionList.Count == 0) return;
            input = Mathf.Clamp(input, 0, optionList.Count - 1);
            if (input == selected) return;
            selected = input;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(selected);
        }

        public void AddOptions(List<string> texts)
        {
            foreach (var t in texts) optionList.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            optionList.Clear();
            selected = 0;
            RefreshShownValue();
        }

        /// <summary>Puts the selected option's text into captionText.</summary>
        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = selected < optionList.Count ? optionList[selected].text ?? "" : "";
        }

        public bool IsExpanded => openList != null;

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        /// <summary>Opens the list (nothing is drawn; the list object is made as TMP does).</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || openList != null) return;
            openList = CreateDropdownList(template != null ? template.gameObject : null);
        }

        public void Hide()
        {
            if (openList == null) return;
            var list = openList;
            openList = null;
            DestroyDropdownList(list);
        }

        protected virtual GameObject CreateDropdownList(GameObject template)
        {
            var list = template != null ? Instantiate(template, transform) : new GameObject("Dropdown List");
            list.SetActive(true);
            return list;
        }

        protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }
    }
}
