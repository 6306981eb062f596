using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XamarinForms.Core.Filtering.Helpers;
using DevExpress.XamarinForms.Core.Internal;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	public partial class NotificationObject : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
	/// <summary>
	/// A nesting-safe lock: DoIfNotLocked skips its action while any DoLockedAction runs.
	/// </summary>
	public partial class Locker {
		int lockCount;
		public void DoIfNotLocked(Action action) {
			if(lockCount == 0)
				action();
		}
		public void DoLockedAction(Action action) {
			lockCount++;
			try {
				action();
			}
			finally {
				lockCount--;
			}
		}
	}
	public static partial class ExceptionValidationMessageHelper {
		/// <summary>
		/// The innermost exception says what actually went wrong, e.g. "Input string was not in a
		/// correct format." for a failed conversion.
		/// </summary>
		public static string GetMessage(Exception e) {
			while(e.InnerException != null)
				e = e.InnerException;
			return e.Message;
		}
	}
	public partial class DisplayTextHelper {
		public static DisplayTextHelper Instance { get; } = new DisplayTextHelper();
		/// <summary>
		/// Gives "&lt;summary type&gt;=&lt;value&gt;", e.g. "Sum=6". A display format, if given, is a composite
		/// format with {0} = value: "{0:N2}" gives "Sum=6.00".
		/// </summary>
		public string GetGroupSummaryString(string displayFormat, DataSummary summary, object value, string caption) {
			string text = string.IsNullOrEmpty(displayFormat) ? Convert.ToString(value) : string.Format(displayFormat, value);
			return ((ColumnDataSummary)summary).Summary.Type + "=" + text;
		}
	}
	/// <summary>
	/// Resolves [Field] of a filter criterion to the row's field value.
	/// </summary>
	public partial class CustomEvaluatorContextDescriptor : EvaluatorContextDescriptor {
		public CustomEvaluatorContextDescriptor(GridColumnCollection columns, DataGridView grid) {
		}
		public override object GetPropertyValue(object source, string propertyName) {
			return ((IDataSourceRow)source).GetFieldValue(propertyName);
		}
	}
	/// <summary>
	/// Handed to the layout serializer; the grid's values need no conversion beyond its defaults.
	/// </summary>
	public partial class DataGridObjectConverter {
	}
	/// <summary>
	/// A summary as the data controller computes it, tied to the grid's summary definition.
	/// </summary>
	public partial class ColumnDataSummary : DataSummary {
		public ColumnDataSummary(GridColumnSummary summary) {
			Summary = summary;
			FieldName = summary.FieldName;
		}
		public GridColumnSummary Summary { get; }
	}
	/// <summary>
	/// A group row as the native view shows it; the grid refills cached instances.
	/// </summary>
	public partial class GroupRowData {
		public GroupRowData(string groupText, object value, string summary, bool isCollapsed, int rowHandle, DataGridView grid, IList<DataSummary> summaries) {
			GroupText = groupText;
			Value = value;
			Summary = summary;
			IsCollapsed = isCollapsed;
			RowHandle = rowHandle;
			Summaries = summaries;
		}
		public string GroupText { get; set; }
		public object Value { get; set; }
		public string Summary { get; set; }
		public bool IsCollapsed { get; set; }
		public int RowHandle { get; set; }
		public IList<DataSummary> Summaries { get; set; }
	}
}
