// Stand-in for TextMesh Pro's TMP_InputField: the Unity engine can't be had here.
// Holds its text and raises its events as TMP's does. Whoever plays the user sets `text` (typing) and
// then calls SimulateEndEdit() (Enter, or focus leaving the field).
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
    {
        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }
        [System.Serializable] public class SelectionEvent : UnityEvent<string> { }
        [System.Serializable] public class TextSelectionEvent : UnityEvent<string, int, int> { }

        string content = "";
        bool focused;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public TextSelectionEvent onEndTextSelection { get; set; } = new TextSelectionEvent();

        Graphic placeholderGraphic;

        /// <summary>A field made without scene data gets the Placeholder text child TMP's default field has.</summary>
        public Graphic placeholder
        {
            get
            {
                if (placeholderGraphic == null)
                {
                    var go = new UnityEngine.GameObject("Placeholder");
                    go.transform.SetParent(transform, false);
                    placeholderGraphic = go.AddComponent<TextMeshProUGUI>();
                }
                return placeholderGraphic;
            }
            set => placeholderGraphic = value;
        }
        /// <summary>The text object that shows what is typed: it gets the field's text.</summary>
        public TMP_Text textComponent { get; set; }
        public bool onFocusSelectAll { get; set; } = true;
        public int caretPosition { get; set; }

        /// <summary>Setting a different text raises onValueChanged (not onEndEdit), as in TMP.</summary>
        public string text
        {
            get => content;
            set { value ??= ""; if (value == content) return; content = value; Show(); onValueChanged.Invoke(value); }
        }

        public void SetTextWithoutNotify(string value) { content = value ?? ""; Show(); }

        void Show() { if (textComponent != null) textComponent.text = content; }

        /// <summary>Focuses the field for typing (selects it in the event system).</summary>
        public void ActivateInputField() { Select(); }

        public virtual void OnSelect(BaseEventData eventData) { focused = true; onSelect.Invoke(content); }

        /// <summary>Focus leaving the field ends the edit, as in TMP.</summary>
        public virtual void OnDeselect(BaseEventData eventData) { EndEdit(false); }

        /// <summary>Stand-in only: the user finishes typing. With submit (Enter) onSubmit is raised first;
        /// then onEndEdit, as TMP does.</summary>
        public void SimulateEndEdit(bool submit = true) { focused = true; EndEdit(submit); }

        void EndEdit(bool submit)
        {
            if (!focused) return;
            focused = false;
            if (submit) onSubmit.Invoke(content);
            onEndEdit.Invoke(content);
        }
    }
}
