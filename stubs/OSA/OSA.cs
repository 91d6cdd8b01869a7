// Stand-in for the Optimized ScrollView Adapter asset (Com.TheFallenGames.OSA): a plain list with no
// virtualization. Every item gets a views holder (made by the adapter's CreateViewsHolder from
// Params.ItemPrefab under Params.Content) and is bound by UpdateViewsHolder; holders are kept and
// recycled on ResetItems, as OSA recycles them. Scrolling is a no-op: every item counts as visible.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Core
{
    [Serializable]
    public class BaseParams
    {
        /// <summary>Where the item views go (the adapter's own transform when unset).</summary>
        public RectTransform Content;
    }

    public class ItemsDescriptor
    {
        public int itemsCount;
    }

    /// <summary>What a data helper drives.</summary>
    public interface IOSA
    {
        void ResetItems(int itemsCount);
        void InsertItems(int index, int itemsCount);
        void RemoveItems(int index, int itemsCount);
    }

    public abstract class AbstractViewsHolder
    {
        public RectTransform root;
        public int ItemIndex { get; set; }

        /// <summary>Instantiates the prefab under parent (instantiateNow), activates it (activateNow)
        /// and collects the views.</summary>
        public virtual void Init(RectTransform rootPrefab, RectTransform parent, int itemIndex, bool instantiateNow = true, bool activateNow = true)
        {
            ItemIndex = itemIndex;
            if (!instantiateNow) return;
            if (rootPrefab == null) throw new ArgumentNullException(nameof(rootPrefab), "OSA: Params.ItemPrefab is not set");
            root = UnityEngine.Object.Instantiate(rootPrefab, parent);
            if (activateNow) root.gameObject.SetActive(true);
            CollectViews();
        }

        public virtual void CollectViews() { }
    }

    public abstract class BaseItemViewsHolder : AbstractViewsHolder { }

    /// <summary>Stand-in for OSA's snapping helper: plain, it snaps nothing.</summary>
    public class Snapper8 : MonoBehaviour { }

    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour, IOSA
        where TParams : BaseParams, new()
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params;
        protected ItemsDescriptor _ItemsDesc = new ItemsDescriptor();
        readonly List<TItemViewsHolder> holders = new List<TItemViewsHolder>();

        public bool IsInitialized { get; private set; }

        protected virtual void Start() => Init();

        public virtual void Init()
        {
            if (IsInitialized) return;
            _Params ??= new TParams();
            if (_Params.Content == null) _Params.Content = transform as RectTransform;
            IsInitialized = true;
            Rebuild(0, _ItemsDesc.itemsCount);
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);
        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        public virtual void ResetItems(int itemsCount)
        {
            _ItemsDesc.itemsCount = itemsCount;
            if (!IsInitialized) return;
            while (holders.Count > itemsCount) DestroyHolder(holders.Count - 1);
            Rebuild(0, itemsCount);
        }

        public virtual void InsertItems(int index, int itemsCount)
        {
            _ItemsDesc.itemsCount += itemsCount;
            if (!IsInitialized) return;
            for (int i = 0; i < itemsCount; i++) holders.Insert(index + i, null);
            Rebuild(index, _ItemsDesc.itemsCount);
        }

        public virtual void RemoveItems(int index, int itemsCount)
        {
            _ItemsDesc.itemsCount -= itemsCount;
            if (!IsInitialized) return;
            for (int i = 0; i < itemsCount; i++) DestroyHolder(index);
            Rebuild(index, _ItemsDesc.itemsCount);
        }

        /// <summary>No scrolling here: every item is shown.</summary>
        public virtual void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0f, float normalizedPositionOfItemPivotToUse = 0f) { }

        public TItemViewsHolder GetItemViewsHolderIfVisible(int withItemIndex) =>
            withItemIndex >= 0 && withItemIndex < holders.Count ? holders[withItemIndex] : null;

        /// <summary>Creates the missing holders and binds items from..count-1, in order.</summary>
        void Rebuild(int from, int count)
        {
            while (holders.Count < count) holders.Add(null);
            for (int i = from; i < count; i++)
            {
                var vh = holders[i] ?? (holders[i] = CreateViewsHolder(i));
                vh.ItemIndex = i;
                if (vh.root != null) vh.root.SetSiblingIndex(i);
                UpdateViewsHolder(vh);
            }
        }

        void DestroyHolder(int index)
        {
            var vh = holders[index];
            holders.RemoveAt(index);
            if (vh?.root != null) { vh.root.gameObject.SetActive(false); Destroy(vh.root.gameObject); }
        }
    }
}

namespace Com.TheFallenGames.OSA.CustomParams
{
    [Serializable]
    public class BaseParamsWithPrefab : Core.BaseParams
    {
        public RectTransform ItemPrefab;
    }
}

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class UnityExtensions
    {
        /// <summary>The component on the child at path ("" is the transform itself), or null.</summary>
        public static T GetComponentAtPath<T>(this Transform transform, string path, out T foundComponent) where T : Component
        {
            var target = string.IsNullOrEmpty(path) ? transform : transform.Find(path);
            foundComponent = target == null ? null : target.GetComponent<T>();
            return foundComponent;
        }
    }
}
