using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid.Internal {
	/// <summary>
	/// The grid's data engine. Keeps the rows of the items source, filters them with Predicate, sorts
	/// them ascending by the group field and then the sort fields, groups by one field and computes
	/// summaries. Data rows get handles 0..n-1 in display order, group rows -1, -2, ...; a collapsed
	/// group shows only its group row. After every change of rows the grid is told to redraw; the
	/// selected item stays selected under its new handle, also when the rows are re-read, or none
	/// when it is filtered out or removed. A new source carries no selection: the grid resets it.
	/// </summary>
	public partial class GridDataController : IDataController {
		static readonly IComparer<object> valueComparer = Comparer<object>.Create(CompareValues);
		readonly DataGridView grid;
		readonly List<Row> rows = new List<Row>();
		readonly List<Row> dataRows = new List<Row>();
		readonly List<GroupInfo> groups = new List<GroupInfo>();
		readonly List<int> visibleRows = new List<int>();
		readonly Dictionary<int, int> visibleIndexes = new Dictionary<int, int>();
		readonly HashSet<object> collapsedGroups = new HashSet<object>();
		List<string> sortFields = new List<string>();
		string groupField;
		object dataSource;
		Predicate<IDataSourceRow> predicate;
		int lockCount;
		bool isEditing, isDirty;

		public GridDataController(DataGridView grid) {
			this.grid = grid;
			TotalSummaries = new SummaryList(this);
		}
		internal DataGridView Grid { get { return grid; } }
		public object DataSource {
			get { return dataSource; }
			set {
				if(dataSource is INotifyCollectionChanged oldSource)
					oldSource.CollectionChanged -= OnSourceCollectionChanged;
				dataSource = value;
				if(dataSource is INotifyCollectionChanged newSource)
					newSource.CollectionChanged += OnSourceCollectionChanged;
				dataRows.Clear();
				RefreshData();
			}
		}
		public Predicate<IDataSourceRow> Predicate {
			get { return predicate; }
			set {
				predicate = value;
				Update();
			}
		}
		public IList<DataSummary> TotalSummaries { get; }
		public IList<DataSummary> GroupSummaries { get; } = new List<DataSummary>();
		public bool HasSorting { get { return sortFields.Count > 0; } }
		public bool HasGrouping { get { return groupField != null; } }
		public int VisibleRowCount { get { return visibleRows.Count; } }
		public int SelectedRow { get; set; } = DataGridView.InvalidRowHandle;
		public void ResetSelection() {
			SelectedRow = DataGridView.InvalidRowHandle;
		}
		/// <summary>
		/// Re-reads the rows of the source and re-applies filtering, sorting, grouping and summaries.
		/// </summary>
		public void RefreshData() {
			rows.Clear();
			if(dataSource is IEnumerable source)
				foreach(var item in source)
					rows.Add(new Row(this, item, rows.Count));
			Update();
		}
		void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			RefreshData();
		}
		/// <summary>
		/// Sets the sort fields (ascending, in order) and the group field (null = no grouping).
		/// </summary>
		internal void SetSorting(List<string> fields, string groupFieldName) {
			if(fields.SequenceEqual(sortFields) && groupFieldName == groupField)
				return;
			if(groupFieldName != groupField)
				collapsedGroups.Clear();
			sortFields = fields;
			groupField = groupFieldName;
			Update();
		}
		internal void ToggleGroupCollapsed(int groupRowHandle) {
			var group = GetGroupInfo(groupRowHandle) as GroupInfo;
			if(group == null)
				return;
			if(!collapsedGroups.Remove(group.GroupValue))
				collapsedGroups.Add(group.GroupValue);
			Update();
		}
		void Update() {
			if(lockCount > 0) {
				isDirty = true;
				return;
			}
			isDirty = false;
			var selectedRow = GetRow(SelectedRow) as Row;
			Process();
			if(selectedRow != null) {
				var row = rows.Contains(selectedRow) ? selectedRow : rows.FirstOrDefault(r => Equals(r.DataObject, selectedRow.DataObject));
				int handle = row?.RowHandle ?? DataGridView.InvalidRowHandle;
				if(handle != SelectedRow)
					grid.SelectedRowHandle = handle;
			}
			grid.UpdateRowsInNative();
		}
		void OnRowValueChanged() {
			if(isEditing)
				isDirty = true;
			else
				Update();
		}
		void Process() {
			dataRows.Clear();
			groups.Clear();
			visibleRows.Clear();
			visibleIndexes.Clear();
			foreach(var row in rows) {
				row.RowHandle = DataGridView.InvalidRowHandle;
				if(predicate == null || predicate(row))
					dataRows.Add(row);
			}
			var keys = new List<string>(sortFields);
			if(groupField != null)
				keys.Insert(0, groupField);
			IOrderedEnumerable<Row> ordered = null;
			foreach(var key in keys)
				ordered = ordered == null ? dataRows.OrderBy(r => r.GetFieldValue(key), valueComparer) : ordered.ThenBy(r => r.GetFieldValue(key), valueComparer);
			if(ordered != null) {
				var sorted = ordered.ToList();
				dataRows.Clear();
				dataRows.AddRange(sorted);
			}
			for(int i = 0; i < dataRows.Count; i++) {
				dataRows[i].RowHandle = i;
				GroupInfo group = groups.LastOrDefault();
				if(groupField != null) {
					var value = dataRows[i].GetFieldValue(groupField);
					if(group == null || !Equals(group.GroupValue, value)) {
						group = new GroupInfo { FieldName = groupField, GroupValue = value, GroupRowHandle = -groups.Count - 1, Start = i, IsCollapsed = collapsedGroups.Contains(value) };
						groups.Add(group);
						AddVisibleRow(group.GroupRowHandle);
					}
					group.Count++;
					if(group.IsCollapsed)
						continue;
				}
				AddVisibleRow(i);
			}
			UpdateGroupSummaries();
			foreach(ColumnDataSummary summary in TotalSummaries.ToList())
				UpdateTotalSummary(summary);
		}
		/// <summary>
		/// A total's value is also reported to its definition (GridColumnSummary.SummaryValue), whose
		/// change makes the grid hand in its totals again.
		/// </summary>
		void UpdateTotalSummary(ColumnDataSummary summary) {
			summary.Value = Aggregate(summary, 0, dataRows.Count);
			summary.Summary.SummaryValue = summary.Value;
		}
		void AddVisibleRow(int rowHandle) {
			visibleIndexes[rowHandle] = visibleRows.Count;
			visibleRows.Add(rowHandle);
		}
		public void UpdateGroupSummaries() {
			foreach(var group in groups) {
				group.Summaries = new List<DataSummary>();
				foreach(ColumnDataSummary summary in GroupSummaries) {
					var copy = new ColumnDataSummary(summary.Summary) { IsGroupSummary = true };
					copy.Value = Aggregate(copy, group.Start, group.Count);
					group.Summaries.Add(copy);
				}
			}
		}
		/// <summary>
		/// Count counts rows; Sum and Max skip null values and give null when none are left (Sum also
		/// when the values are not numbers).
		/// </summary>
		object Aggregate(ColumnDataSummary summary, int start, int count) {
			var type = summary.Summary.Type;
			if(type == SummaryType.Count)
				return count;
			var values = new List<object>();
			for(int i = start; i < start + count; i++) {
				var value = dataRows[i].GetFieldValue(summary.FieldName);
				if(value != null)
					values.Add(value);
			}
			if(values.Count == 0)
				return null;
			if(type == SummaryType.Max) {
				values.Sort(valueComparer);
				return values[values.Count - 1];
			}
			try {
				decimal sum = values.Sum(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
				return Convert.ChangeType(sum, values[0].GetType(), CultureInfo.InvariantCulture);
			}
			catch(Exception) {
				return null;
			}
		}
		static int CompareValues(object x, object y) {
			if(x == null || y == null)
				return x == null ? (y == null ? 0 : -1) : 1;
			if(x is IComparable comparable && x.GetType() == y.GetType())
				return comparable.CompareTo(y);
			return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
		}

		public int GetRowHandleByVisibleIndex(int visibleIndex) {
			return visibleIndex >= 0 && visibleIndex < visibleRows.Count ? visibleRows[visibleIndex] : DataGridView.InvalidRowHandle;
		}
		public int GetVisibleIndexByRowHandle(int rowHandle) {
			return visibleIndexes.TryGetValue(rowHandle, out int visibleIndex) ? visibleIndex : -1;
		}
		public IDataSourceRow GetRow(int rowHandle) {
			return rowHandle >= 0 && rowHandle < dataRows.Count ? dataRows[rowHandle] : null;
		}
		public IDataSourceRow GetRow(int rowHandle, object options) {
			return GetRow(rowHandle);
		}
		public IGroupInfo GetGroupInfo(int rowHandle) {
			return rowHandle < 0 && rowHandle >= -groups.Count ? groups[-rowHandle - 1] : null;
		}
		public int GetParentGroupRowHandle(int rowHandle) {
			var group = groups.FirstOrDefault(g => rowHandle >= g.Start && rowHandle < g.Start + g.Count);
			return group != null ? group.GroupRowHandle : DataGridView.InvalidRowHandle;
		}
		public int FindRow(Predicate<IDataSourceRow> predicate) {
			int rowHandle = dataRows.FindIndex(r => predicate(r));
			return rowHandle >= 0 ? rowHandle : DataGridView.InvalidRowHandle;
		}
		public int GetSourceRowIndex(int rowHandle) {
			return (GetRow(rowHandle) as Row)?.SourceIndex ?? -1;
		}
		/// <summary>
		/// Values written while an editor is open are applied (re-sorted, re-aggregated) when it closes.
		/// </summary>
		public void StartEditing(int rowHandle) {
			isEditing = true;
		}
		public void FinishEditing() {
			isEditing = false;
			if(isDirty)
				Update();
		}
		public IDataSourceRow BeginEditRow(int rowHandle) {
			lockCount++;
			return GetRow(rowHandle);
		}
		public void EndEditRow(IDataSourceRow row) {
			if(lockCount > 0)
				lockCount--;
			Update();
		}
		/// <summary>
		/// Moves the source row's item to the target row's place in the IList source and runs
		/// insideMove before the rows are re-read and re-sorted. A group-row target stands for its
		/// first child when moving down and for the row above the group when moving up.
		/// </summary>
		public void MoveRow(int sourceRowHandle, int targetRowHandle, Action insideMove) {
			if(GetGroupInfo(targetRowHandle) is GroupInfo group)
				targetRowHandle = sourceRowHandle < group.Start ? group.Start : group.Start - 1;
			var source = GetRow(sourceRowHandle) as Row;
			var target = GetRow(targetRowHandle) as Row;
			if(source == null || target == null)
				return;
			lockCount++;
			try {
				if(dataSource is IList list && !list.IsFixedSize && !list.IsReadOnly) {
					list.RemoveAt(source.SourceIndex);
					list.Insert(target.SourceIndex, source.DataObject);
				}
				insideMove?.Invoke();
			}
			finally {
				lockCount--;
			}
			RefreshData();
		}
		/// <summary>
		/// One column per public readable property of the item type: an ImageColumn for ImageSource
		/// properties, a TextColumnBase otherwise. Null when the item type is unknown.
		/// </summary>
		public List<GridColumn> GenerateColumns() {
			var itemType = GetItemType();
			if(itemType == null)
				return null;
			var result = new List<GridColumn>();
			foreach(var property in itemType.GetRuntimeProperties()) {
				var getter = property.GetMethod;
				if(getter == null || !getter.IsPublic || getter.IsStatic || property.GetIndexParameters().Length > 0)
					continue;
				GridColumn column = typeof(ImageSource).IsAssignableFrom(property.PropertyType) ? new ImageColumn() : new TextColumnBase();
				column.FieldName = property.Name;
				column.IsAutoGenerated = true;
				column.FieldType = property.PropertyType;
				result.Add(column);
			}
			return result;
		}
		Type GetItemType() {
			foreach(var type in dataSource?.GetType().GetInterfaces() ?? Type.EmptyTypes) {
				if(type.IsConstructedGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) && type.GenericTypeArguments[0] != typeof(object))
					return type.GenericTypeArguments[0];
			}
			return rows.FirstOrDefault()?.DataObject?.GetType();
		}

		/// <summary>
		/// A row of the source; fields are the item's properties, read and written by name.
		/// </summary>
		sealed class Row : IDataSourceRow {
			readonly GridDataController owner;
			public Row(GridDataController owner, object item, int sourceIndex) {
				this.owner = owner;
				DataObject = item;
				SourceIndex = sourceIndex;
			}
			public int RowHandle { get; set; }
			public object DataObject { get; }
			public int SourceIndex { get; }
			PropertyInfo GetProperty(string fieldName) {
				return fieldName == null ? null : DataObject?.GetType().GetRuntimeProperty(fieldName);
			}
			public bool CanGetFieldValue(string fieldName) {
				return GetProperty(fieldName)?.CanRead == true;
			}
			public object GetFieldValue(string fieldName) {
				return CanGetFieldValue(fieldName) ? GetProperty(fieldName).GetValue(DataObject) : null;
			}
			public T GetFieldValueGeneric<T>(string fieldName) {
				return (T)GetFieldValue(fieldName);
			}
			/// <summary>
			/// Writes the value as it is (the grid converts); returns the error message or null.
			/// </summary>
			public string SetFieldValue(string fieldName, object value) {
				var property = GetProperty(fieldName);
				if(property == null || !property.CanWrite)
					return "The field '" + fieldName + "' cannot be set.";
				try {
					property.SetValue(DataObject, value);
				}
				catch(Exception e) {
					return ExceptionValidationMessageHelper.GetMessage(e);
				}
				owner.OnRowValueChanged();
				return null;
			}
		}
		sealed class GroupInfo : IGroupInfo {
			public string FieldName { get; set; }
			public int GroupRowHandle { get; set; }
			public object GroupValue { get; set; }
			public object ObjectValue { get { return GroupValue; } }
			public bool IsCollapsed { get; set; }
			public IList<DataSummary> Summaries { get; set; } = new List<DataSummary>();
			public int Start { get; set; }
			public int Count { get; set; }
		}
		/// <summary>
		/// A total summary gets its value as soon as the grid adds it. A summary of the same
		/// definition replaces the one held, since the grid may hand its totals in again meanwhile.
		/// </summary>
		sealed class SummaryList : Collection<DataSummary> {
			readonly GridDataController owner;
			public SummaryList(GridDataController owner) {
				this.owner = owner;
			}
			protected override void InsertItem(int index, DataSummary item) {
				var summary = (ColumnDataSummary)item;
				for(int i = Count - 1; i >= 0; i--) {
					if(((ColumnDataSummary)this[i]).Summary == summary.Summary)
						RemoveItem(i);
				}
				base.InsertItem(Math.Min(index, Count), item);
				owner.UpdateTotalSummary(summary);
			}
		}
	}
}
