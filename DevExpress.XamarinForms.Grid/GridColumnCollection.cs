namespace DevExpress.XamarinForms.DataGrid {
	/// <summary>
	/// The grid's columns. An added column gets the grid as its Grid and a removed one loses it.
	/// </summary>
	public partial class GridColumnCollection : UniqueItemCollection<GridColumn> {
		readonly DataGridView grid;

		public GridColumnCollection(DataGridView grid) {
			this.grid = grid;
		}
		/// <summary>
		/// The column bound to the field; null when there is none.
		/// </summary>
		public GridColumn this[string fieldName] {
			get { return GetColumnByFieldName(fieldName); }
		}
		public GridColumn GetColumnByFieldName(string fieldName) {
			foreach(var column in this) {
				if(column.FieldName == fieldName)
					return column;
			}
			return null;
		}
		/// <summary>
		/// The column bound to the field whose class has the short name columnTypeName.
		/// </summary>
		public GridColumn GetColumnByFieldNameAndType(string fieldName, string columnTypeName) {
			foreach(var column in this) {
				if(column.FieldName == fieldName && column.GetType().Name == columnTypeName)
					return column;
			}
			return null;
		}
		protected override void InsertNewItem(int index, GridColumn item) {
			item.Grid = grid;
			base.InsertNewItem(index, item);
		}
		protected override void SetItem(int index, GridColumn item) {
			this[index].Grid = null;
			item.Grid = grid;
			base.SetItem(index, item);
		}
		protected override void RemoveItem(int index) {
			this[index].Grid = null;
			base.RemoveItem(index);
		}
	}
}
