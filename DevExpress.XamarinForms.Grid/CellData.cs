/*
 * Holds one grid cell's value, display text, selection state, data item and position, and raises
 * property change notices when these change. CellIndex identifies a cell by row handle and field
 * name only.
 */
using DevExpress.XamarinForms.DataGrid.Internal;
using System;
using System.Drawing;
using System.Linq.Expressions;
using Color = Xamarin.Forms.Color;

namespace DevExpress.XamarinForms.DataGrid {
	public class CellData : NotificationObject {
		object _value;
		string _displayText;
		bool _isSelected;
		object _item;

		public object Value {
			get { return _value; }
			set {
				if(_value != value) {
					_value = value;
					// Set whenever Value takes a different reference. A newly boxed equal number
					// counts as a change, while DisplayText compares strings by content.
					IsValueChanged = true;
					OnPropertyChanged("Value");
				}
			}
		}
		public string DisplayText {
			get { return _displayText; }
			internal set {
				if(_displayText != value) {
					_displayText = value;
					OnPropertyChanged("DisplayText");
				}
			}
		}
		public bool IsSelected {
			get { return _isSelected; }
			internal set {
				if(_isSelected != value) {
					_isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}
		public object Item {
			get { return _item; }
			internal set {
				if(_item != value) {
					_item = value;
					OnPropertyChanged("Item");
				}
			}
		}
		public CellIndex Index { get; internal set; }
		public bool IsValueChanged { get; internal set; }
	}

	public struct CellIndex {
		/// <summary>
		/// Row handle int.MinValue with an empty field name is the sentinel; IsValid compares
		/// against it.
		/// </summary>
		public static CellIndex InvalidIndex { get { return new CellIndex(int.MinValue, String.Empty); } }

		readonly int rowHandle;
		readonly string fieldName;

		public static bool operator ==(CellIndex a, CellIndex b) {
			return a.rowHandle == b.rowHandle && a.fieldName == b.fieldName;
		}
		public static bool operator !=(CellIndex a, CellIndex b) {
			return !(a == b);
		}

		public int RowHandle { get { return rowHandle; } }
		public string FieldName { get { return fieldName; } }
		public bool IsValid { get { return this != InvalidIndex; } }

		/// <summary>
		/// Not part of equality or hashing, so two indexes that differ only in ColumnIndex are
		/// equal.
		/// </summary>
		internal int ColumnIndex { get; set; }

		public CellIndex(int rowHandle, string fieldName) {
			this.fieldName = fieldName;
			this.rowHandle = rowHandle;
			ColumnIndex = -1;
		}

		public override bool Equals(object obj) {
			if(obj == null || obj.GetType() != GetType())
				return false;
			CellIndex o = (CellIndex)obj;
			return o.rowHandle == rowHandle && o.fieldName == fieldName;
		}

		/// <summary>
		/// Row 5 with a null field name hashes to 5 because null contributes 0.
		/// </summary>
		public override int GetHashCode() {
			return rowHandle ^ (fieldName == null ? 0 : fieldName.GetHashCode());
		}
	}
}
