using System.Linq;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	/// <summary>
	/// Turns the columns' SortIndex (-1 = unsorted; ascending) and the grid's GroupColumn (one level)
	/// into the controller's sorting and grouping. Does nothing until the grid is loaded.
	/// </summary>
	public partial class SortingColumnManager : ColumnsObserver {
		readonly GridDataController controller;
		readonly bool isLoaded;
		SortingColumnManager(GridColumnCollection columns, GridDataController controller, bool isLoaded) : base(columns) {
			this.controller = controller;
			this.isLoaded = isLoaded;
		}
		public static SortingColumnManager Create(GridColumnCollection columns, GridDataController controller, SortMode sortMode, bool isLoaded) {
			return new SortingColumnManager(columns, controller, isLoaded);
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
		protected override void OnColumnsChanged() {
			GroupAndSortData();
		}
		protected override void OnColumnPropertyChanged(GridColumn column, string propertyName) {
			if(propertyName == nameof(GridColumn.SortIndex) || propertyName == nameof(GridColumn.FieldName))
				GroupAndSortData();
		}
	}
}
