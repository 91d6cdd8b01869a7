// Stand-in for UnityEngine's Transform (the Unity engine can't be had here): parent, ordered children,
// Find by name/path, and position/rotation/scale kept as plain values (no rendering).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // ---- Hierarchy

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform || gameObject == null) return;
            if (newParent != null && newParent.IsChildOf(this)) { Debug.LogError("Can't parent a transform to one of its own children."); return; }
            var (pos, rot, scale) = (position, rotation, lossyScale);
            if (parentTransform != null) parentTransform.children.Remove(this);
            else EngineCore.RemoveRoot(gameObject);
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                EngineCore.SetScene(gameObject, newParent.gameObject.sceneHandle);
            }
            else EngineCore.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            // Neither OnTransformParentChanged nor OnTransformChildrenChanged is sent here, unlike
            // Unity.
            EngineCore.SyncHierarchy(gameObject);
        }

        public int GetSiblingIndex() => parentTransform != null ? parentTransform.children.IndexOf(this) : EngineCore.RootIndex(gameObject);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) { EngineCore.SetRootIndex(gameObject, index); return; }
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public bool IsChildOf(Transform other)
        {
            for (var t = this; t != null; t = t.parentTransform) if (t == other) return true;
            return false;
        }

        /// <summary>Finds a child by name, or by a path "a/b/c" through the children (inactive ones too).</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = part == ".." ? t.parentTransform : t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        // Called when a RectTransform replaces this plain Transform on its GameObject.
        internal void TakeOver(Transform old)
        {
            parentTransform = old.parentTransform;
            children = old.children;
            foreach (var c in children) c.parentTransform = this;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            (localPosition, localRotation, localScale) = (old.localPosition, old.localRotation, old.localScale);
            old.destroyed = true;
        }

        // ---- Space (translation, rotation and scale of the parents; plain values)

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }
}
