using System;
using System.Collections.ObjectModel;

namespace DevExpress.XamarinForms.DataGrid {
	/// <summary>
	/// Holds each item once: adding an item already held moves it to the new position (a layout
	/// restore in Apply mode adds the reused items again). Clear removes the items one by one so
	/// that every removal is reported.
	/// </summary>
	public abstract class UniqueItemCollection<T> : ObservableCollection<T> where T : class {
		protected override void InsertItem(int index, T item) {
			int oldIndex = item == null ? -1 : IndexOf(item);
			if(oldIndex < 0)
				InsertNewItem(index, item);
			else if(oldIndex != Math.Min(index, Count - 1))
				MoveItem(oldIndex, Math.Min(index, Count - 1));
		}
		protected virtual void InsertNewItem(int index, T item) {
			base.InsertItem(index, item);
		}
		protected override void ClearItems() {
			for(int i = Count - 1; i >= 0; i--)
				RemoveAt(i);
		}
	}
}
