using System;
using DevExpress.XamarinForms.Editors;

namespace DevExpress.XamarinForms.DataGrid {
	/// <summary>
	/// None: no columns are generated. Initial: only when no column is declared. Add: generated
	/// columns are appended to the declared ones. Replace: every column is replaced.
	/// </summary>
	public enum AutoGenerateColumnsMode { None, Initial, Add, Replace }
	/// <summary>
	/// Default: only the auto-filter row opens its editor on a tap. Tap: any tap opens it.
	/// TapSelectedRow: a tap on the already selected row. DoubleTap: a double tap.
	/// </summary>
	public enum EditorShowMode { Default, Tap, TapSelectedRow, DoubleTap }
	public enum DataGridElement { Row, Header, GroupRow }
	/// <summary>
	/// Default shows the element when it has content, Always and Never regardless of content.
	/// </summary>
	public enum VisibilityState { Default, Always, Never }
	/// <summary>
	/// How a layout restore treats the grid's collections. Replace: existing items are cleared and
	/// the restored ones added. Apply: existing items that match a restored one are reused, nothing
	/// is cleared. Skip: restored items are not added.
	/// </summary>
	public enum RestoreCollectionsMode { Replace, Apply, Skip }
	/// <summary>
	/// Single: a header tap makes its column the one sort column.
	/// </summary>
	public enum SortMode { Single }
	/// <summary>
	/// How the auto-filter row matches cell values: Contains (text containing the filter text) or
	/// Equals (the value equal to the filter value).
	/// </summary>
	public enum AutoFilterCondition { Contains, Equals }
	/// <summary>
	/// Value: rows are grouped by the full cell value.
	/// </summary>
	public enum ColumnGroupInterval { Value }
	/// <summary>
	/// Bound: values come from the data source field. Object: an unbound column of any value type.
	/// </summary>
	public enum UnboundColumnType { Bound, Object }
	public enum SummaryType { Count, Sum, Max }

	public delegate void DataGridValidationEventHandler(object sender, DataGridValidationEventArgs e);
	public delegate void ValidationErrorEventHandler(object sender, ValidationErrorEventArgs e);
	public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

	public partial class RowEventArgs : EventArgs {
		public RowEventArgs(int rowHandle) {
			RowHandle = rowHandle;
		}
		public int RowHandle { get; private set; }
	}
	/// <summary>
	/// Allow starts true; a handler sets it to false to refuse the operation.
	/// </summary>
	public partial class RowAllowEventArgs : RowEventArgs {
		public RowAllowEventArgs(int rowHandle) : base(rowHandle) {
			Allow = true;
		}
		public bool Allow { get; set; }
	}
	public partial class AutoCompleteColumnTextChangedEventArgs : EventArgs {
		public AutoCompleteColumnTextChangedEventArgs(AutoCompleteEdit editor, AutoCompleteEditTextChangeReason reason) {
			Editor = editor;
			Reason = reason;
		}
		public AutoCompleteEdit Editor { get; private set; }
		public AutoCompleteEditTextChangeReason Reason { get; private set; }
	}
}

namespace DevExpress.XamarinForms.DataGrid.Model {
	public partial interface IGridColumnVisitor {
		void Visit(AutoCompleteColumn column);
	}
}
