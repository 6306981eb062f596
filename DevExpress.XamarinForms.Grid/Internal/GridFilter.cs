using System.ComponentModel;
using System.Linq;
using DevExpress.XamarinForms.Core.Filtering;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	/// <summary>
	/// The grid's filter state: the user's criteria (FilterExpression) And-ed with the columns'
	/// auto-filter criteria gives ActualFilterExpression; IsActive while any criterion is present
	/// (it changes only with ActualFilterExpression, so it is not reported on its own).
	/// </summary>
	public partial class GridFilter : ColumnsObserver, INotifyPropertyChanged {
		CriteriaOperator filterExpression;
		bool lockAutoFilter;
		public event PropertyChangedEventHandler PropertyChanged;
		public GridFilter(GridColumnCollection columns) : base(columns) {
		}
		public CriteriaOperator FilterExpression {
			get { return filterExpression; }
			set {
				if(Text(filterExpression) == Text(value))
					return;
				filterExpression = value;
				Update(nameof(FilterExpression));
			}
		}
		public CriteriaOperator ActualFilterExpression { get; private set; }
		public bool IsActive { get { return !ReferenceEquals(ActualFilterExpression, null); } }
		/// <summary>
		/// Drops the user's criteria and every column's auto-filter value, then reports once.
		/// </summary>
		public void ClearFilter() {
			lockAutoFilter = true;
			try {
				foreach(var column in columns)
					column.AutoFilterValue = null;
			}
			finally {
				lockAutoFilter = false;
			}
			filterExpression = null;
			Update(nameof(FilterExpression));
		}
		public void UpdateAutoFilter(GridColumn column) {
			if(!lockAutoFilter)
				Update(null);
		}
		/// <summary>
		/// Recomputes ActualFilterExpression. The named property is always reported; without a name,
		/// ActualFilterExpression is reported only when it changed.
		/// </summary>
		void Update(string propertyName) {
			var oldText = Text(ActualFilterExpression);
			ActualFilterExpression = CriteriaOperator.And(new[] { filterExpression }.Concat(columns.Select(c => c.GetAutoFilterCriteria())));
			if(propertyName == null && oldText != Text(ActualFilterExpression))
				propertyName = nameof(ActualFilterExpression);
			if(propertyName != null)
				OnPropertyChanged(propertyName);
		}
		static string Text(CriteriaOperator criteria) {
			return ReferenceEquals(criteria, null) ? null : criteria.ToString();
		}
		void OnPropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		protected override void OnColumnsChanged() {
			Update(null);
		}
		protected override void OnColumnPropertyChanged(GridColumn column, string propertyName) {
			if(propertyName == nameof(GridColumn.AutoFilterValue))
				UpdateAutoFilter(column);
		}
	}
}
