// Stands in for the grid's native platform view (its renderer): draws the grid as text lines.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.DataGrid.Internal;
using Xamarin.Forms;

namespace NativeView {
	public partial class GridNativeView : IGridView {
		readonly DataGridView grid;
		GridColumn editColumn;
		int editRowIndex;
		public GridNativeView(DataGridView grid) {
			this.grid = grid;
		}
		/// <summary>
		/// What a renderer causes: the grid gets its native view, a parent (OnParentSet) when it has
		/// none, and the attached-to-tree call; then the view is drawn.
		/// </summary>
		public static GridNativeView Attach(DataGridView grid) {
			var view = new GridNativeView(grid);
			grid.GridView = view;
			if(grid.Parent == null)
				new ContentView { Content = grid };
			grid.OnAttachedToTree();
			view.Rebuild(grid);
			return view;
		}
		/// <summary>
		/// Header captions, then one line per visible row ("|"-joined cell texts, or "[+]/[-] group
		/// text  summary"), then the total summaries when the panel is visible.
		/// </summary>
		public string Picture { get; private set; } = string.Empty;
		public VisualElement Editor { get; private set; }
		/// <summary>
		/// The edited row's view model the grid handed over with the open editor.
		/// </summary>
		public EditRowViewModel EditRow { get; private set; }
		public bool ShouldRequestCustomCellStyle { get; private set; }
		public int RebuildCount { get; private set; }
		public int TotalSummaryPanelUpdateCount { get; private set; }
		public int TotalSummariesUpdateCount { get; private set; }
		public int AppearanceUpdateCount { get; private set; }
		public int GridStyleUpdateCount { get; private set; }
		public int SwipeItemsAppearanceUpdateCount { get; private set; }
		public (int From, int To) LastMove { get; private set; }

		void Draw() {
			var provider = (IGridDataProvider)grid;
			var columns = grid.VisibleColumns;
			var lines = new List<string> { string.Join(" | ", columns.Select(c => c.ActualCaption)) };
			for(int i = 0; i < provider.VisibleRowCount; i++) {
				if(provider.IsGroupRow(i)) {
					var data = provider.GetGroupRowData(i, null);
					lines.Add((data.IsCollapsed ? "[+] " : "[-] ") + data.GroupText + (string.IsNullOrEmpty(data.Summary) ? "" : "  " + data.Summary));
				}
				else
					lines.Add(string.Join(" | ", columns.Select(c => provider.GetCellDisplayText(c.FieldName, i))));
			}
			if(grid.IsTotalSummaryVisible)
				lines.Add(string.Join(" | ", columns.Select((c, i) => string.Join(", ", provider.GetTotalSummary(i)))));
			Picture = string.Join("\n", lines);
		}
		public void Rebuild(DataGridView grid) {
			RebuildCount++;
			Draw();
		}
		public void UpdateRows() { Draw(); }
		public void UpdateRow(int visibleIndex) { Draw(); }
		public void UpdateTotalSummaries() { TotalSummariesUpdateCount++; Draw(); }
		public void UpdateTotalSummaryPanel(DataGridView grid) { TotalSummaryPanelUpdateCount++; Draw(); }
		public void UpdateAppearance(DataGridView grid) { AppearanceUpdateCount++; }
		public void UpdateGridStyle(DataGridView grid) { GridStyleUpdateCount++; }
		public void UpdateSwipeItemsAppearance(DataGridView grid) { SwipeItemsAppearanceUpdateCount++; }
		public void UpdateShouldRequestCustomCellStyle(bool value) { ShouldRequestCustomCellStyle = value; }
		public void UpdateShowFilterIcon(bool show) { }
		public void UpdateShowFilterRow(bool show) { }
		public void UpdateFilterRowHeight(double height) { }
		public void SetFocusedRowIndex(int visibleIndex) { }
		public void ScrollToRow(int visibleIndex) { }
		public void ScrollToColumn(int columnVisibleIndex) { }
		/// <summary>
		/// Builds the column's editor holding the cell's value (the filter row: the column's auto-filter value).
		/// </summary>
		public bool OpenInplaceEditor(EditRowViewModel viewModel, int rowVisibleIndex, int columnVisibleIndex) {
			var columns = grid.VisibleColumns;
			var column = columnVisibleIndex >= 0 && columnVisibleIndex < columns.Count ? columns[columnVisibleIndex] : grid.Columns[viewModel.CellIndex.FieldName];
			if(column == null)
				return false;
			var rowHandle = viewModel.CellIndex.RowHandle;
			var value = rowHandle == DataGridView.AutoFilterRowHandle ? column.AutoFilterValue : ((ICellDataProvider)grid).GetValue(column.FieldName, rowVisibleIndex);
			Editor = column.CreateEditableView(rowHandle, value, grid.GetActualCellStyle(column));
			EditRow = viewModel;
			editColumn = column;
			editRowIndex = rowVisibleIndex;
			return Editor != null;
		}
		/// <summary>
		/// Commits the editor's value; a message back keeps the editor open (false).
		/// </summary>
		public bool CloseInplaceEditor(bool applyChanges) {
			if(Editor == null)
				return true;
			if(applyChanges) {
				var message = ((ICellDataProvider)grid).SetValue(editColumn.FieldName, editRowIndex, editColumn.GetEditValue(Editor));
				if(!string.IsNullOrEmpty(message))
					return false;
			}
			Editor = null;
			EditRow = null;
			editColumn = null;
			Draw();
			return true;
		}
		public void MoveRow(int fromVisibleIndex, int toVisibleIndex, Action completion) {
			LastMove = (fromVisibleIndex, toVisibleIndex);
			completion?.Invoke();
		}
	}
}
