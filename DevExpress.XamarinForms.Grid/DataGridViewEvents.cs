/*
 * Defines the event argument types the grid passes for row drag and drop, cell display text, cell
 * customization, validation, editor display and custom cell styles. Most expose read-only
 * snapshots set in their constructors, and some expose writable members that handlers can change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid {
	public class DragRowEventArgs : RowAllowEventArgs {
		public object DragItem { get; private set; }

		public DragRowEventArgs(int rowHandle, object item) : base(rowHandle) {
			DragItem = item;
		}
	}

	/// <summary>
	/// Carries the dragged row's handle and item from the base class, plus the row and item at the
	/// drop target.
	/// </summary>
	public class DropRowEventArgs : DragRowEventArgs {
		public object DropItem { get; private set; }
		public int DropRowHandle { get; private set; }

		public DropRowEventArgs(int rowHandle, object item, object dropItem, int dropRowHandle)
			: base(rowHandle, item) {
			DropItem = dropItem;
			DropRowHandle = dropRowHandle;
		}
	}

	public class CompleteRowDragDropEventArgs : RowEventArgs {
		public object Item { get; private set; }

		public CompleteRowDragDropEventArgs(int rowHandle, object item) : base(rowHandle) {
			Item = item;
		}
	}

	public class CustomizeCellDisplayTextEventArgs : EventArgs {
		public CellIndex Index { get; internal set; }
		/// <summary>
		/// Settable by handlers; the index and value are assigned only internally.
		/// </summary>
		public string DisplayText { get; set; }
		public object Value { get; internal set; }
	}

	class CustomizeCellEventArgs : EventArgs {
		readonly CellData cellData;

		internal CustomizeCellEventArgs(CellData cellData) {
			this.cellData = cellData;
		}

		public bool IsSelected { get; internal set; }
		public Color BackgroundColor { get; set; }
		public Color ForeColor { get; set; }
		public int RowHandle { get { return cellData.Index.RowHandle; } }
		public string FieldName { get { return cellData.Index.FieldName; } }
		public object Value { get { return cellData == null ? null : cellData.Value; } }
		public bool Handled { get; set; }
		/// <summary>
		/// Falls back from DisplayText to the value's ToString, then to an empty string. A null
		/// DisplayText with value 42 gives "42", and a null cell gives "".
		/// </summary>
		public string DisplayText {
			get {
				return cellData != null
					? (cellData.DisplayText == null ? (cellData.Value == null ? string.Empty : cellData.Value.ToString()) : cellData.DisplayText)
					: string.Empty;
			}
		}
	}

	public class DataGridValidationEventArgs : EventArgs {
		public DataGridValidationEventArgs(object newValue, object oldValue, object item, string fieldName, int rowHandle) {
			NewValue = newValue;
			OldValue = oldValue;
			Item = item;
			FieldName = fieldName;
			RowHandle = rowHandle;
			// No error by default; a handler assigns a message to report one.
			ErrorContent = null;
		}

		public object NewValue { get; private set; }

		public object OldValue { get; private set; }

		public object Item { get; private set; }

		public int RowHandle { get; private set; }

		public string FieldName { get; private set; }

		public string ErrorContent { get; set; }
	}

	public class EditFormValidationEventArgs : EventArgs {
		public EditFormValidationEventArgs(IReadOnlyDictionary<string, object> values, object item) {
			Values = values;
			Item = item;
			// Starts empty. The property is read-only, but handlers can add entries keyed by field
			// name.
			Errors = new Dictionary<string, string>();
		}

		public IReadOnlyDictionary<string, object> Values { get; private set; }

		public object Item { get; private set; }

		public Dictionary<string, string> Errors { get; private set; }
	}

	public class ValidationErrorEventArgs : EventArgs {
		public string ErrorContent { get; private set; }

		public ValidationErrorEventArgs(string errorContent) {
			ErrorContent = errorContent;
		}
	}

	public class ShowingEditorEventArgs : CancelEventArgs {
		public ShowingEditorEventArgs(int rowHandle, string fieldName, object item) {
			RowHandle = rowHandle;
			FieldName = fieldName;
			Item = item;
		}

		public int RowHandle { get; }
		public string FieldName { get; }
		public object Item { get; }
	}

	public class CustomCellStyleEventArgs : EventArgs {
		Func<object> getItem;

		internal CustomCellStyleEventArgs(CellStyle cellStyle, int rowHandle, string fieldName, bool isSelected, Func<object> getItem) {
			this.getItem = getItem;
			RowHandle = rowHandle;
			FieldName = fieldName;
			// Selected cells start with the style's selection colors; font size, family,
			// attributes and decorations come from the style either way.
			BackgroundColor = isSelected ? cellStyle.SelectionColor : cellStyle.BackgroundColor;
			FontColor = isSelected ? cellStyle.SelectionFontColor : cellStyle.FontColor;
			FontSize = cellStyle.FontSize;
			FontFamily = cellStyle.FontFamily;
			FontAttributes = cellStyle.FontAttributes;
			TextDecorations = cellStyle.TextDecorations;
		}

		public int RowHandle { get; }
		/// <summary>
		/// Evaluated on every read through the supplied delegate, not captured when the arguments
		/// are created.
		/// </summary>
		public object Item { get { return getItem.Invoke(); } }
		public string FieldName { get; }
		public Color BackgroundColor { get; set; }
		public Color FontColor { get; set; }
		public double FontSize { get; set; }
		public string FontFamily { get; set; }
		public FontAttributes FontAttributes { get; set; }
		public TextDecorations TextDecorations { get; set; }
	}
}
