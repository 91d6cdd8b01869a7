// Stand-in for UnityEngine.UI's selectable controls (Selectable, Button, Toggle, legacy InputField): the Unity engine can't be had here.
// Controls keep their values and raise their events as Unity's do; whoever plays the user calls
// onClick.Invoke(), sets isOn, or calls the pointer handlers.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        static readonly List<Selectable> enabledSelectables = new List<Selectable>();

        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        protected virtual void OnEnable() { enabledSelectables.Add(this); }
        protected virtual void OnDisable() { enabledSelectables.Remove(this); }

        /// <summary>Interactable, and no enclosing CanvasGroup blocks interaction (as in Unity).</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }

        public Selectable FindSelectableOnUp() => FindSelectable(Vector3.up);
        public Selectable FindSelectableOnDown() => FindSelectable(Vector3.down);

        /// <summary>Automatic navigation: the enabled, interactable selectable lying most nearly in the
        /// direction, weighing nearness. Nothing is laid out here, so selectables at the same place
        /// count as ordered by when they were enabled (later = further down).</summary>
        Selectable FindSelectable(Vector3 dir)
        {
            enabledSelectables.RemoveAll(s => s == null);
            Selectable best = null;
            float bestScore = 0;
            int myIndex = enabledSelectables.IndexOf(this);
            for (int i = 0; i < enabledSelectables.Count; i++)
            {
                var s = enabledSelectables[i];
                if (s == this || !s.IsInteractable()) continue;
                Vector3 v = s.transform.position - transform.position;
                float score;
                if (v.sqrMagnitude < 1e-6f)
                {
                    int steps = (i - myIndex) * (dir.y < 0 ? 1 : -1);
                    if (steps <= 0) continue;
                    score = 1e6f / steps;
                }
                else
                {
                    float dot = Vector3.Dot(dir, v);
                    if (dot <= 0) continue;
                    score = dot / v.sqrMagnitude;
                }
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click raises onClick when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    /// <summary>The legacy input field; src only places its caret by a click.</summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { Select(); }
    }
}
