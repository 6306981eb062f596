using System;
using System.ComponentModel;

namespace DevExpress.XamarinForms.DataGrid {
	/// <summary>
	/// Data for AutoGeneratingColumn: the generated column, which a handler may change, and Cancel,
	/// which keeps it out of Columns.
	/// </summary>
	public partial class AutoGeneratingColumnEventArgs : CancelEventArgs {
		public AutoGeneratingColumnEventArgs(GridColumn column) {
			Column = column;
		}

		public GridColumn Column { get; }
	}

	/// <summary>
	/// Data for Tap, TapConfirmed, DoubleTap and LongPress: the row and field under the finger, the
	/// element that was touched and the row's item (null for group rows, the header and the filter
	/// row).
	/// </summary>
	public partial class DataGridGestureEventArgs : EventArgs {
		public DataGridGestureEventArgs(int rowHandle, string fieldName, DataGridElement element, object item) {
			RowHandle = rowHandle;
			FieldName = fieldName;
			Element = element;
			Item = item;
		}

		public int RowHandle { get; }
		public string FieldName { get; }
		public DataGridElement Element { get; }
		public object Item { get; }
	}
}
