/*
 * Wraps List<T> so that each mutating call made through an ExtendedList<T> reference raises
 * ListChanged after the base list has changed. These methods hide the List<T> members rather than
 * override them, so calls through a List<T> or IList<T> reference change the list without raising
 * the event.
 */
#region using directives

using System;
using System.Collections;
using Microsoft.Win32;
using System.Windows.Forms;
using Microsoft.CSharp;
using System.Collections.Generic;

#endregion

namespace ObroVik.AddIns.ObdelixControls
{
    public class ExtendedList<T> : List<T>
    {
        /// <summary>
        /// Raised with EventArgs.Empty, so handlers get no detail of what changed and must re-read
        /// the list.
        /// </summary>
        public event EventHandler ListChanged = null;

        public void Add(T item)
        {
            base.Add(item);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);
        }

        public void AddRange(IEnumerable<T> collection)
        {
            base.AddRange(collection);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);
        }

        public void Clear()
        {
            // An empty list returns early, so clearing it raises no event.
            if (Count == 0)
                return;

            base.Clear();
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);
        }

        public void Insert(int index, T item)
        {
            // If base.Insert throws on an index outside 0..Count, the event is not raised.
            base.Insert(index, item);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            base.InsertRange(index, collection);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);
        }

        public bool Remove(T item)
        {
            // The event fires even when result is false and nothing was removed.
            bool result = base.Remove(item);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);

            return result;
        }

        public int RemoveAll(Predicate<T> match)
        {
            int result = base.RemoveAll(match);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);

            return result;
        }

        public void RemoveAt(int index)
        {
            base.RemoveAt(index);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);
        }

        public void RemoveRange(int index, int count)
        {
            base.RemoveRange(index, count);
            if (ListChanged != null)
                ListChanged(this, EventArgs.Empty);
        }
    }
}
