using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	/// <summary>
	/// Turns the columns' SortIndex (-1 = unsorted; ascending) and the grid's GroupColumn (one level)
	/// into the controller's sorting and grouping. Does nothing until the grid is loaded.
	/// </summary>
	public partial class SortingColumnManager {
		readonly GridColumnCollection columns;
		readonly GridDataController controller;
		readonly bool isLoaded;
		bool subscribed;
		SortingColumnManager(GridColumnCollection columns, GridDataController controller, bool isLoaded) {
			this.columns = columns;
			this.controller = controller;
			this.isLoaded = isLoaded;
		}
		public static SortingColumnManager Create(GridColumnCollection columns, GridDataController controller, SortMode sortMode, bool isLoaded) {
			var manager = new SortingColumnManager(columns, controller, isLoaded);
			manager.SubscribeColumnsEvents();
			return manager;
		}
		public void GroupAndSortData() {
			if(!isLoaded)
				return;
			var sortFields = columns.Where(c => c.SortIndex >= 0).OrderBy(c => c.SortIndex).Select(c => c.FieldName).ToList();
			controller.SetSorting(sortFields, controller.Grid.GroupColumn?.FieldName);
		}
		/// <summary>
		/// Applies the column's current sort and group settings (with all others, as they combine).
		/// </summary>
		public void ProcessGroupAndSort(GridColumn column, bool applyNow) {
			GroupAndSortData();
		}
		public void SubscribeColumnsEvents() {
			if(subscribed)
				return;
			subscribed = true;
			columns.CollectionChanged += OnColumnsChanged;
			foreach(var column in columns)
				column.PropertyChanged += OnColumnPropertyChanged;
		}
		public void UnsubscribeColumnsEvents() {
			if(!subscribed)
				return;
			subscribed = false;
			columns.CollectionChanged -= OnColumnsChanged;
			foreach(var column in columns)
				column.PropertyChanged -= OnColumnPropertyChanged;
		}
		void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if(e.OldItems != null)
				foreach(GridColumn column in e.OldItems)
					column.PropertyChanged -= OnColumnPropertyChanged;
			if(e.NewItems != null)
				foreach(GridColumn column in e.NewItems)
					column.PropertyChanged += OnColumnPropertyChanged;
			GroupAndSortData();
		}
		void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName == nameof(GridColumn.SortIndex) || e.PropertyName == nameof(GridColumn.FieldName))
				GroupAndSortData();
		}
	}
}
