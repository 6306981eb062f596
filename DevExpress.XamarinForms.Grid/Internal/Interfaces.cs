using System;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	/// <summary>
	/// Lets a column hand its formatted cell text to the grid for customization.
	/// </summary>
	public interface ICustomCellTextProvider {
		bool CanCustomize { get; }
		string Customize(object value, string formattedText, int rowHandle, GridColumn column);
	}
	/// <summary>
	/// What the native view reads from the grid. Every index is a visible index.
	/// </summary>
	public interface IGridDataProvider {
		int VisibleRowCount { get; }
		object GetCellValue(string fieldName, int visibleIndex);
		string GetCellDisplayText(string fieldName, int visibleIndex);
		string GetDisplayText(object value, string fieldName, int visibleIndex);
		string SetCellValue(string fieldName, int visibleIndex, object value);
		string GetCellErrorText(string fieldName, int visibleIndex);
		Type GetColumnType(string fieldName);
		bool IsDataObjectSupportValidation();
		bool IsGroupRow(int visibleIndex);
		GroupRowData GetGroupRowData(int visibleIndex, GroupRowData cachedData);
		string[] GetTotalSummary(int columnVisibleIndex);
	}
	/// <summary>
	/// Cell access for editors hosted by the native view; SetValue returns an error message or null.
	/// </summary>
	public interface ICellDataProvider {
		object GetValue(string fieldName, int visibleIndex);
		string SetValue(string fieldName, int visibleIndex, object value);
		string GetError(string fieldName, int visibleIndex);
	}
	/// <summary>
	/// Told by a style object when one of its properties changes.
	/// </summary>
	public interface IStyledElement {
		void OnColumnHeaderStyleChanged();
		void OnCellStyleChanged();
		void OnTotalSummaryStyleChanged();
		void OnGroupRowStyleChanged();
		void OnSwipeItemStyleChanged();
	}
	/// <summary>
	/// The grid's native view (its platform renderer). Rows and columns are addressed by visible index.
	/// </summary>
	public interface IGridView {
		void Rebuild(DataGridView grid);
		void UpdateRows();
		void UpdateRow(int visibleIndex);
		void UpdateTotalSummaries();
		void UpdateTotalSummaryPanel(DataGridView grid);
		void UpdateAppearance(DataGridView grid);
		void UpdateGridStyle(DataGridView grid);
		void UpdateSwipeItemsAppearance(DataGridView grid);
		void UpdateShouldRequestCustomCellStyle(bool value);
		void UpdateShowFilterIcon(bool show);
		void UpdateShowFilterRow(bool show);
		void UpdateFilterRowHeight(double height);
		void SetFocusedRowIndex(int visibleIndex);
		bool OpenInplaceEditor(EditRowViewModel viewModel, int rowVisibleIndex, int columnVisibleIndex);
		bool CloseInplaceEditor(bool applyChanges);
		void MoveRow(int fromVisibleIndex, int toVisibleIndex, Action completion);
		void ScrollToRow(int visibleIndex);
		void ScrollToColumn(int columnVisibleIndex);
	}
}
