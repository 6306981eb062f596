using System.Collections.Generic;
using DevExpress.XamarinForms.Core.Internal;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	/// <summary>
	/// Editing state of one row. Values is the InternalValues dictionary itself, so a write raises
	/// its ValueChanged; every written field is recorded in ChangedValues.
	/// </summary>
	public partial class EditRowViewModel : NotificationObject {
		public EditRowViewModel(DataGridView grid) {
			InternalValues = new ObservableDictionary<string, object>();
			InternalValues.ValueChanged += OnValueChanged;
		}
		public CellIndex CellIndex { get; set; }
		public IDataSourceRow DataSourceRow { get; set; }
		public ObservableDictionary<string, object> InternalValues { get; }
		public IDictionary<string, object> Values { get { return InternalValues; } }
		public ICollection<string> ChangedValues { get; } = new HashSet<string>();
		public IDictionary<string, string> Errors { get; } = new Dictionary<string, string>();
		public IDictionary<string, bool> ColumnReadOnly { get; } = new Dictionary<string, bool>();
		void OnValueChanged(object sender, ObservableDictionary<string, object>.ObservableDictionaryEventHandlerArgs e) {
			ChangedValues.Add(e.Key);
		}
		public void Raise() {
			OnPropertyChanged(nameof(Values));
		}
	}
}
