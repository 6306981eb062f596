/*
 * Reports changes to the grid's columns to a subclass through two abstract hooks. It listens to
 * the collection and to each column's PropertyChanged, moving the per-column handlers as columns
 * come and go. It subscribes in the constructor, and a flag keeps repeated subscribe or
 * unsubscribe calls from doubling or over-removing handlers.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	/// <summary>
	/// Follows the grid's columns from construction on: columns added or removed, and each column's
	/// property changes.
	/// </summary>
	public abstract class ColumnsObserver {
		protected readonly GridColumnCollection columns;
		bool subscribed;
		protected ColumnsObserver(GridColumnCollection columns) {
			this.columns = columns;
			SubscribeColumnsEvents();
		}
		public void SubscribeColumnsEvents() {
			if(subscribed)
				return;
			subscribed = true;
			columns.CollectionChanged += OnCollectionChanged;
			foreach(var column in columns)
				column.PropertyChanged += OnPropertyChanged;
		}
		public void UnsubscribeColumnsEvents() {
			if(!subscribed)
				return;
			subscribed = false;
			columns.CollectionChanged -= OnCollectionChanged;
			foreach(var column in columns)
				column.PropertyChanged -= OnPropertyChanged;
		}
		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Columns that left the collection are detached first, so they stop reaching
			// OnColumnPropertyChanged.
			if(e.OldItems != null)
				foreach(GridColumn column in e.OldItems)
					column.PropertyChanged -= OnPropertyChanged;
			if(e.NewItems != null)
				foreach(GridColumn column in e.NewItems)
					column.PropertyChanged += OnPropertyChanged;
			// Runs after the handlers are moved, so a subclass handling it already hears every new
			// column.
			OnColumnsChanged();
		}
		void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
			OnColumnPropertyChanged((GridColumn)sender, e.PropertyName);
		}
		protected abstract void OnColumnsChanged();
		protected abstract void OnColumnPropertyChanged(GridColumn column, string propertyName);
	}
}
