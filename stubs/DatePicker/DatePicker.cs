// Stand-in for the Bitsplash Date Picker asset (Bitsplash.DatePicker): plain, no calendar is drawn. It keeps
// the selection the code sets and raises OnSelectionChanged; the stand-in-only Click does what a user's
// click on a day does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Bitsplash.DatePicker
{
    public enum SelectionType { Single, Range, Multiple }

    /// <summary>The selected days, in date order.</summary>
    public class DatePickerCollection
    {
        readonly List<DateTime> dates = new List<DateTime>();
        internal readonly DatePickerContent owner;

        internal DatePickerCollection(DatePickerContent owner) { this.owner = owner; }

        public int Count => dates.Count;
        public DateTime GetItem(int index) => dates[index];

        public void SelectOne(DateTime date) => Set(new[] { date.Date });

        public void SelectRange(DateTime from, DateTime to)
        {
            if (to < from) (from, to) = (to, from);
            var range = new List<DateTime>();
            for (var d = from.Date; d <= to.Date; d = d.AddDays(1)) range.Add(d);
            Set(range);
        }

        /// <summary>Stand-in only: adds or removes one day (a click in Multiple mode).</summary>
        public void Toggle(DateTime date)
        {
            var list = new List<DateTime>(dates);
            if (!list.Remove(date.Date)) list.Add(date.Date);
            Set(list);
        }

        void Set(IEnumerable<DateTime> newDates)
        {
            var sorted = new SortedSet<DateTime>(newDates);
            if (sorted.SetEquals(dates)) return;
            dates.Clear();
            dates.AddRange(sorted);
            owner.SelectionChanged();
        }
    }

    public class DatePickerContent : MonoBehaviour
    {
        DatePickerCollection selection;

        public SelectionType SelectionMode { get; set; } = SelectionType.Single;
        /// <summary>The month shown; follows the last selected day.</summary>
        public DateTime DisplayDate { get; set; } = DateTime.Today;
        public DateTime StartDate { get; set; } = DateTime.MinValue;
        public UnityEvent OnSelectionChanged = new UnityEvent();

        /// <summary>(A clone starts with its own, empty selection.)</summary>
        public DatePickerCollection Selection =>
            selection != null && selection.owner == this ? selection : (selection = new DatePickerCollection(this));

        internal void SelectionChanged()
        {
            if (selection.Count > 0) DisplayDate = selection.GetItem(selection.Count - 1);
            OnSelectionChanged?.Invoke();
        }

        /// <summary>Stand-in only: the user clicks a day. Single selects it, Multiple toggles it, Range
        /// extends the one selected day to a range (or starts a new one).</summary>
        public void Click(DateTime date)
        {
            if (SelectionMode == SelectionType.Multiple) Selection.Toggle(date);
            else if (SelectionMode == SelectionType.Range && Selection.Count == 1) Selection.SelectRange(Selection.GetItem(0), date);
            else Selection.SelectOne(date);
        }
    }

    public class DatePickerSettings : MonoBehaviour
    {
        DatePickerContent content;

        /// <summary>The picker's content: the one below this object (made when missing).</summary>
        public DatePickerContent Content =>
            content != null ? content
            : (content = GetComponentInChildren<DatePickerContent>(true) ?? gameObject.AddComponent<DatePickerContent>());
    }
}
