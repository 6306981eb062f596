/*
 * Part of DataGridView: a row wrapper that lays edited values over a source row, and the selection
 * strategies. EditorRowData answers reads and writes from its dictionary for the keys the
 * dictionary holds and passes every other field name to the wrapped row. The single strategy keeps
 * SelectedItem, SelectedRowHandle, the data controller's selected row and the focused visible row
 * in step, and acts only once the grid is loaded. The none strategy clears the selection when it
 * is constructed and then forces any later selection back to empty.
 */
using DevExpress.XamarinForms.Core;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using DevExpress.XamarinForms.DataGrid.Internal;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.Utils.Serializing;
using Xamarin.Forms.Internals;
using DevExpress.Utils.Serializing.Helpers;

namespace DevExpress.XamarinForms.DataGrid {
	public partial class DataGridView : View, ICustomCellTextProvider, IGridDataProvider, ICellDataProvider, IXtraSerializableLayoutEx, IXtraSupportDeserializeCollection, IStyledElement {
		#region EditorRowData

		/// <summary>
		/// Used where edits must be visible without writing them to the data object, because values
		/// held in the dictionary win over the source row.
		/// </summary>
		class EditorRowData : IDataSourceRow {
			readonly IDataSourceRow sourceRowData;
			readonly IDictionary<string, object> values;

			public EditorRowData(IDataSourceRow sourceRowData, IDictionary<string, object> values) {
				this.sourceRowData = sourceRowData;
				this.values = values;
			}

			public int RowHandle {
				get { return sourceRowData.RowHandle; }
				// Writes through to the wrapped row; no handle is kept here.
				set { sourceRowData.RowHandle = value; }
			}

			object IDataSourceRow.DataObject {
				get { return sourceRowData.DataObject; }
			}

			/// <summary>
			/// Only keys already in the dictionary are captured; a field name it lacks is written
			/// to the source row, and that row's result is returned.
			/// </summary>
			public string SetFieldValue(string fieldName, object value) {
				if(values.ContainsKey(fieldName)) {
					values[fieldName] = value;
					return string.Empty;
				}
				return sourceRowData.SetFieldValue(fieldName, value);
			}

			public object GetFieldValue(string fieldName) {
				object value;
				if(values.TryGetValue(fieldName, out value))
					return value;
				return sourceRowData.GetFieldValue(fieldName);
			}

			public bool CanGetFieldValue(string fieldName) {
				object value;
				if(values.TryGetValue(fieldName, out value))
					return true;
				return sourceRowData.CanGetFieldValue(fieldName);
			}

			/// <summary>
			/// An overlaid value is cast directly, so a stored value of another type throws
			/// InvalidCastException.
			/// </summary>
			public T GetFieldValueGeneric<T>(string fieldName) {
				object value;
				if(values.TryGetValue(fieldName, out value))
					return (T)value;
				return sourceRowData.GetFieldValueGeneric<T>(fieldName);
			}
		}
		#endregion EditorRowData

		#region SelectionStrategy

		abstract class SelectionStrategyBase {
			protected DataGridView DataGridView { get; set; }

			public SelectionStrategyBase(DataGridView dataGridView) {
				DataGridView = dataGridView;
			}

			public abstract void OnSelectedItemChanged(object newValue);
			public abstract void OnSelectedRowHandleChanged(int newValue);
			public abstract void SetSelectedRowHandle(int rowHandle);
			public abstract void ResetSelection();
		}

		class SelectionStrategySingle : SelectionStrategyBase {
			public SelectionStrategySingle(DataGridView dataGridView) : base(dataGridView) {
			}

			public override void OnSelectedItemChanged(object newValue) {
				if(!DataGridView.IsLoaded)
					return;
				// When the auto filter row is selected, a null item only clears SelectedItem and
				// leaves the row handle alone.
				if(newValue == null && DataGridView.SelectedRowHandle == DataGridView.AutoFilterRowHandle) {
					DataGridView.SelectedItem = null;
				} else {
					// An item that is not found leaves the invalid handle selected, and
					// SelectedItem is then cleared to match.
					DataGridView.SelectedRowHandle = DataGridView.FindRowByItem(newValue);
					if(DataGridView.SelectedRowHandle == DataGridView.InvalidRowHandle) {
						DataGridView.SelectedItem = null;
					}
				}
			}

			public override void OnSelectedRowHandleChanged(int newValue) {
				if(!DataGridView.IsLoaded) {
					return;
				}
				DataGridView.dataController.SelectedRow = newValue;
				DataGridView.UpdateSelectedItem();
				int newSourceRowIndex = DataGridView.dataController.GetSourceRowIndex(newValue);
				// SelectionChanged is compared by source row index, so the same data row moving to
				// a new handle, for example after sorting, does not raise it.
				if(newSourceRowIndex != DataGridView.selectedRowSourceIndex) {
					DataGridView.selectedRowSourceIndex = newSourceRowIndex;
					DataGridView.RaiseSelectionChanged();
				}
				DataGridView.GridView?.SetFocusedRowIndex(DataGridView.GetVisibleIndexByRowHandle(newValue));
			}

			public override void SetSelectedRowHandle(int rowHandle) {
				DataGridView.SelectedRowHandle = rowHandle;
			}

			public override void ResetSelection() {
				if(!DataGridView.IsLoaded)
					return;
				DataGridView.dataController.ResetSelection();
				if(DataGridView.RowCount > 0) {
					// With rows present, the target is the property's default handle when an
					// initially selected row is allowed and the invalid handle otherwise. If the
					// handle already equals it, the item is refreshed directly.
					int selectedRowHandle = DataGridView.AllowInitiallySelectedRow ? (int)SelectedRowHandleProperty.DefaultValue : DataGridView.InvalidRowHandle;
					if(DataGridView.SelectedRowHandle == selectedRowHandle)
						DataGridView.UpdateSelectedItem();
					else {
						DataGridView.SelectedRowHandle = selectedRowHandle;
					}
				} else {
					DataGridView.SelectedRowHandle = DataGridView.InvalidRowHandle;
				}
			}
		}
		/// <summary>
		/// Constructing it has effects: selection and focus are cleared and SelectionChanged is
		/// raised at once.
		/// </summary>
		class SelectionStrategyNone : SelectionStrategyBase {
			public SelectionStrategyNone(DataGridView dataGridView)
				: base(dataGridView) {
				DataGridView.SelectedRowHandle = InvalidRowHandle;
				DataGridView.SelectedItem = null;
				DataGridView.RaiseSelectionChanged();
				DataGridView.GridView?.SetFocusedRowIndex(InvalidRowHandle);
			}

			public override void OnSelectedItemChanged(object newValue) {
				DataGridView.SelectedItem = null;
			}

			public override void OnSelectedRowHandleChanged(int newValue) {
				DataGridView.SelectedRowHandle = InvalidRowHandle;
			}

			/// <summary>
			/// Ignored, so programmatic selection has no effect in this mode.
			/// </summary>
			public override void SetSelectedRowHandle(int rowHandle) {
			}

			/// <summary>
			/// Unlike the single strategy, it resets the controller even before the grid is loaded.
			/// </summary>
			public override void ResetSelection() {
				DataGridView.dataController.ResetSelection();
			}
		}
		#endregion SelectionStrategy
	}
}
