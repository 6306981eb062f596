using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.Utils.Serializing;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataGrid.Internal;

namespace DevExpress.XamarinForms.DataGrid {
	/// <summary>
	/// A total or group summary: the aggregate Type over the field FieldName. The data controller
	/// computes it; for a total summary SummaryValue holds the value it last computed.
	/// </summary>
	public partial class GridColumnSummary : INotifyPropertyChanged {
		string fieldName;
		SummaryType type;
		object summaryValue;

		public event PropertyChangedEventHandler PropertyChanged;
		[XtraSerializableProperty]
		public string FieldName {
			get { return fieldName; }
			set { Set(ref fieldName, value); }
		}
		[XtraSerializableProperty]
		public SummaryType Type {
			get { return type; }
			set { Set(ref type, value); }
		}
		public object SummaryValue {
			get { return summaryValue; }
			internal set { Set(ref summaryValue, value); }
		}
		/// <summary>
		/// A new controller-side summary for this definition.
		/// </summary>
		internal DataSummary GetDataSummary() {
			return new ColumnDataSummary(this);
		}
		void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
			if(EqualityComparer<T>.Default.Equals(field, value))
				return;
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Summary definitions. InternalCollectionChanged reports the added and removed items of
	/// every change (Clear: each removed item).
	/// </summary>
	public partial class SummaryCollection : UniqueItemCollection<GridColumnSummary> {
		public event EventHandler<InternalCollectionChangedEventArgs> InternalCollectionChanged;

		/// <summary>
		/// The summary of the field with the given type; null when there is none.
		/// </summary>
		public GridColumnSummary GetColumnSummaryByFieldNameAndType(string fieldName, SummaryType summaryType) {
			foreach(var summary in this) {
				if(summary != null && summary.FieldName == fieldName && summary.Type == summaryType)
					return summary;
			}
			return null;
		}
		/// <summary>
		/// A move changes no membership and is reported without items.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
			base.OnCollectionChanged(e);
			bool isMove = e.Action == NotifyCollectionChangedAction.Move;
			InternalCollectionChanged?.Invoke(this, new InternalCollectionChangedEventArgs(isMove ? null : e.NewItems, isMove ? null : e.OldItems));
		}
	}
}
