/*
 * Filters the grid's rows, serves cell values, display text, errors and group data to the view,
 * and saves or restores the grid's layout as XML. The filter's expressions live in a GridFilter,
 * and its PropertyChanged handler copies them into FilterString and ActualFilterString and
 * rebuilds the data controller's row predicate. The lockFilterStringChanged flag stops that copied
 * text from being parsed back into the filter. Provider members turn visible indexes into row
 * handles and send reads and writes through shared helpers; a write to the auto-filter row becomes
 * a column filter value, not a data edit. Layout restore detaches the GridView, lets the Xtra*
 * callbacks create or reuse collection items according to RestoreCollectionsMode, then
 * resynchronizes the data controller and rebuilds the view.
 */
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Filtering;
using DevExpress.XamarinForms.Core.Filtering.Helpers;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataGrid.Internal;
using DevExpress.XamarinForms.DataGrid.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid {
	public partial class DataGridView : View, ICustomCellTextProvider, IGridDataProvider, ICellDataProvider, IXtraSerializableLayoutEx, IXtraSupportDeserializeCollection, IStyledElement {
		/// <summary>
		/// Writes only fields listed in ChangedValues and skips read-only columns. It uses the
		/// editor's own DataSourceRow when there is one, otherwise it begins an edit on the row
		/// handle. If neither gives a row, nothing is written and EndEditRow is not called.
		/// </summary>
		internal void ApplyEditorResults(EditRowViewModel editRowViewModel) {
			int rowHandle = editRowViewModel.CellIndex.RowHandle;
			IDataSourceRow dataSourceRow = editRowViewModel.DataSourceRow ?? dataController.BeginEditRow(rowHandle);
			if(dataSourceRow == null)
				return;
			foreach(string fieldName in editRowViewModel.Values.Keys) {
				if(!editRowViewModel.ChangedValues.Contains(fieldName))
					continue;
				if(Columns.GetColumnByFieldName(fieldName).ActualIsReadOnly)
					continue;
				object value = editRowViewModel.Values[fieldName];
				string validationMessage = dataSourceRow.SetFieldValue(fieldName, value);
				// A validation message is stored under its field name but does not stop later
				// fields from being written, and EndEditRow still runs afterwards.
				if(!string.IsNullOrEmpty(validationMessage))
					editRowViewModel.Errors[fieldName] = validationMessage;
			}
			dataController.EndEditRow(dataSourceRow);
		}

		/// <summary>
		/// Bindable-property change callbacks: each casts the sender to DataGridView and forwards
		/// to the instance handler of the same name.
		/// </summary>
		static void OnShowAutoFilterRowChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).OnShowAutoFilterRowChanged();
		}
		static void OnShowFilterIconChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).OnShowFilterIconChanged();
		}
		static void OnFilterStringChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).OnFilterStringChanged((string)oldValue, (string)newValue);
		}
		static void OnAutoFilterRowHeightChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).OnAutoFilterRowHeightChanged((double)oldValue, (double)newValue);
		}

		/// <summary>
		/// Text form of FilterExpression. Setting it parses the text into the filter, and every
		/// filter change writes the expression's text back here.
		/// </summary>
		[XtraSerializableProperty]
		public string FilterString {
			get { return (string)GetValue(FilterStringProperty); }
			set { SetValue(FilterStringProperty, value); }
		}
		/// <summary>
		/// Set only by OnFilterPropertyChanged, from the filter's ActualFilterExpression, whereas
		/// FilterString is taken from FilterExpression.
		/// </summary>
		public string ActualFilterString {
			get { return (string)GetValue(ActualFilterStringProperty); }
			private set { SetValue(ActualFilterStringPropertyKey, value); }
		}
		/// <summary>
		/// Stored in the GridFilter, not in a bindable property, so the string properties follow it
		/// only through the filter's PropertyChanged handler.
		/// </summary>
		public CriteriaOperator FilterExpression {
			get { return filter.FilterExpression; }
			set { filter.FilterExpression = value; }
		}
		[XtraSerializableProperty]
		public bool ShowAutoFilterRow {
			get { return (bool)GetValue(ShowAutoFilterRowProperty); }
			set { SetValue(ShowAutoFilterRowProperty, value); }
		}
		[XtraSerializableProperty]
		public bool ShowFilterIcon {
			get { return (bool)GetValue(ShowFilterIconProperty); }
			set { SetValue(ShowFilterIconProperty, value); }
		}
		[XtraSerializableProperty]
		public double AutoFilterRowHeight {
			get { return (double)GetValue(AutoFilterRowHeightProperty); }
			set { SetValue(AutoFilterRowHeightProperty, value); }
		}
		public void ClearFilter() {
			filter.ClearFilter();
		}
		/// <summary>
		/// Every filter member in this class dereferences filter, so this method must run before
		/// any of them is used.
		/// </summary>
		void InitFiltering() {
			filter = new GridFilter(Columns);
			SubscribeFilterEvents();
		}
		/// <summary>
		/// Returns early while OnFilterPropertyChanged is writing FilterString, so text generated
		/// from the expression is not parsed again. It parses the current FilterString rather than
		/// newValue. A parse exception propagates, but the finally block still releases the lock.
		/// </summary>
		void OnFilterStringChanged(string oldValue, string newValue) {
			if(lockFilterStringChanged)
				return;
			lockFilterStringChanged = true;
			try {
				FilterExpression = CriteriaParser.Parse(FilterString, out OperandValue[] _);
			}
			finally {
				lockFilterStringChanged = false;
			}
		}
		void SubscribeFilterEvents() {
			filter.PropertyChanged += OnFilterPropertyChanged;
		}
		void UnsubscribeFilterEvents() {
			filter.PropertyChanged -= OnFilterPropertyChanged;
		}
		void OnShowFilterIconChanged() {
			GridView?.UpdateShowFilterIcon(ShowFilterIcon);
		}
		/// <summary>
		/// Hiding the auto-filter row first closes an editor that is open on that row, then clears
		/// the whole filter. No condition typed into the hidden row stays active without a way to
		/// edit it.
		/// </summary>
		void OnShowAutoFilterRowChanged() {
			if(!ShowAutoFilterRow) {
				if(IsEditing)
					if(currentEditRowViewModel.CellIndex.RowHandle == AutoFilterRowHandle)
						CloseEditor(false);
				ClearFilter();
			}
			GridView?.UpdateShowFilterRow(ShowAutoFilterRow);
		}
		/// <summary>
		/// For any property except IsActive, both strings are refreshed under the lock so that
		/// setting FilterString does not re-parse. An IsActive change only rebuilds the predicate,
		/// because the expression text is unchanged.
		/// </summary>
		void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e) {
			CriteriaOperator newFilter = filter.ActualFilterExpression;
			if(e.PropertyName != "IsActive") {
				lockFilterStringChanged = true;
				try {
					// Equals(x, null) is true only when newFilter is null, which empties both
					// strings.
					if(Equals(newFilter, null)) {
						ActualFilterString = string.Empty;
						FilterString = string.Empty;
					}
					else {
						ActualFilterString = newFilter.ToString();
						FilterString = Equals(filter.FilterExpression, null) ? string.Empty : filter.FilterExpression.ToString();
					}
				}
				finally {
					lockFilterStringChanged = false;
				}
			}
			// The flag is set only for the duration of UpdateFilter, so code that reacts to the
			// predicate change can tell that it came from a filter change.
			updateRowHandleFromFilter = true;
			UpdateFilter(newFilter, filter.IsActive);
			updateRowHandleFromFilter = false;
			// Redraws the auto-filter row so its cells match the new filter.
			GridView?.UpdateRow(AutoFilterRowHandle);
		}
		void OnAutoFilterRowHeightChanged(double oldValue, double newValue) {
			GridView?.UpdateFilterRowHeight(AutoFilterRowHeight);
		}
		/// <summary>
		/// A null predicate means no row is filtered. Otherwise one ExpressionEvaluator is built
		/// and captured by the lambda, which calls Fit for each row. An exception while building
		/// falls back to no filtering; exceptions thrown later, inside Fit, are not caught here.
		/// </summary>
		void UpdateFilter(CriteriaOperator actualFilterExpression, bool isActive) {
			try {
				if(Equals(actualFilterExpression, null) || !isActive)
					dataController.Predicate = null;
				else {
					ExpressionEvaluator evaluator = new ExpressionEvaluator(new CustomEvaluatorContextDescriptor(Columns, this), actualFilterExpression, false);
					dataController.Predicate = (row) => {
						return evaluator.Fit(row);
					};
				}
			}
			catch {
				dataController.Predicate = null;
			}
		}

		/// <summary>
		/// Splits the current and incoming criteria into per-column conditions, and an incoming
		/// condition replaces the existing one for the same column. Example: current [A] &gt; 1 And
		/// [B] = 2, merged with [B] = 5, gives [A] &gt; 1 And [B] = 5. The first split is copied
		/// into a new Dictionary before it is changed.
		/// </summary>
		public void MergeColumnFilters(CriteriaOperator filterCriteria) {
			var items = new Dictionary<OperandProperty, CriteriaOperator>(CriteriaColumnAffinityResolver.SplitByColumns(FilterExpression));
			var filterItems = CriteriaColumnAffinityResolver.SplitByColumns(filterCriteria);
			foreach(KeyValuePair<OperandProperty, CriteriaOperator> item in filterItems)
				items[item.Key] = item.Value;
			FilterExpression = CriteriaOperator.And(items.Values);
		}
		/// <summary>
		/// Uses TryParse rather than Parse, so invalid text does not throw at this step.
		/// </summary>
		public void MergeColumnFilters(string filterString) {
			MergeColumnFilters(CriteriaOperator.TryParse(filterString));
		}
		/// <summary>
		/// Looks up a freshly built OperandProperty, so removal relies on OperandProperty equality,
		/// not on reference identity. If the column has no condition, the expression is rebuilt
		/// with its conditions unchanged.
		/// </summary>
		public void ClearColumnFilter(string fieldName) {
			IDictionary<OperandProperty, CriteriaOperator> items = CriteriaColumnAffinityResolver.SplitByColumns(FilterExpression);
			items.Remove(new OperandProperty(fieldName));
			FilterExpression = CriteriaOperator.And(items.Values);
		}
		public void ClearColumnFilter(GridColumn column) {
			ClearColumnFilter(column.FieldName);
		}

		int IGridDataProvider.VisibleRowCount => dataController.VisibleRowCount;

		/// <summary>
		/// Interface members receive visible indexes; each one converts to a row handle, or passes
		/// the index to a helper that does.
		/// </summary>
		object IGridDataProvider.GetCellValue(string fieldName, int visibleIndex) {
			return GetCellValue(fieldName, visibleIndex);
		}
		string IGridDataProvider.GetCellDisplayText(string fieldName, int visibleIndex) {
			int rowHandle = GetRowHandleByVisibleIndex(visibleIndex);
			return GetCellDisplayText(rowHandle, fieldName);
		}
		string IGridDataProvider.GetDisplayText(object value, string fieldName, int visibleIndex) {
			int rowHandle = GetRowHandleByVisibleIndex(visibleIndex);
			return GetDisplayText(value, rowHandle, fieldName);
		}
		string IGridDataProvider.SetCellValue(string fieldName, int visibleIndex, object value) {
			return SetCellValueWithValidation(fieldName, visibleIndex, value);
		}
		string IGridDataProvider.GetCellErrorText(string fieldName, int visibleIndex) {
			return GetCellError(fieldName, visibleIndex);
		}
		/// <summary>
		/// Errors come only from data objects that implement IDataErrorInfo, and only for bound
		/// columns; an unbound column gets null because the data object has no property of that
		/// name.
		/// </summary>
		internal string GetCellError(string fieldName, int visibleIndex) {
			int rowHandle = GetRowHandleByVisibleIndex(visibleIndex);
			object obj = dataController.GetRow(rowHandle)?.DataObject;
			if(obj is IDataErrorInfo)
				if(Columns[fieldName].UnboundType != UnboundColumnType.Bound)
					return null;
				else
					return ((IDataErrorInfo)obj)[fieldName];
			return null;
		}

		/// <summary>
		/// Checks only the row with handle 0. When that row or its data object is null, for example
		/// in an empty source, the result is false.
		/// </summary>
		bool IGridDataProvider.IsDataObjectSupportValidation() {
			return dataController.GetRow(0)?.DataObject is IDataErrorInfo;
		}
		GroupRowData IGridDataProvider.GetGroupRowData(int visibleIndex, GroupRowData cachedData) {
			int rowHandle = GetRowHandleByVisibleIndex(visibleIndex);
			// An invalid handle yields null instead of group data.
			return rowHandle == InvalidRowHandle ? null : UpdateGroupRowDataCore(rowHandle, cachedData);
		}

		object ICellDataProvider.GetValue(string fieldName, int visibleIndex) {
			return GetCellValue(fieldName, visibleIndex);
		}

		string ICellDataProvider.SetValue(string fieldName, int visibleIndex, object value) {
			return SetCellValueWithValidation(fieldName, visibleIndex, value);
		}
		string ICellDataProvider.GetError(string fieldName, int visibleIndex) {
			return GetCellError(fieldName, visibleIndex);
		}
		/// <summary>
		/// Steps: conversion, then the ValidateCell event, then the actual write, and the first
		/// non-empty message skips the remaining steps. The message is raised as a validation error
		/// only while validationErrorLocker is not locked, but it is always returned to the caller.
		/// </summary>
		string SetCellValueWithValidation(string fieldName, int visibleIndex, object value) {
			int rowHandle = GetRowHandleByVisibleIndex(visibleIndex);
			// Values typed into the auto-filter row become that column's filter value and skip
			// conversion and validation.
			if(rowHandle == AutoFilterRowHandle) {
				Columns[fieldName]?.ApplyAutoFilterValue(value, true);
				return null;
			}
			object convertedValue = null;
			string message = ConvertToColumnType(value, fieldName, ref convertedValue);
			if(string.IsNullOrEmpty(message)) {
				message = RaiseValidateCell(convertedValue, fieldName, rowHandle);
				if(string.IsNullOrEmpty(message))
					message = SetCellValueCore(rowHandle, fieldName, convertedValue);
			}
			validationErrorLocker.DoIfNotLocked(() => {
				if(!string.IsNullOrEmpty(message))
					RaiseValidationError(message);
			});
			return message;
		}
		/// <summary>
		/// Returns null on success and a message on failure. Nullable types are unwrapped first:
		/// for an int? column and the value "5", columnType becomes int and ChangeType returns 5.
		/// For "abc", ChangeType throws and the exception becomes the message, leaving
		/// convertedValue unchanged.
		/// </summary>
		string ConvertToColumnType(object value, string fieldName, ref object convertedValue) {
			try {
				Type columnType = ((IGridDataProvider)this).GetColumnType(fieldName);
				columnType = Nullable.GetUnderlyingType(columnType) ?? columnType;
				// Null and values already assignable to the column type pass through unconverted.
				if(value == null || columnType.IsAssignableFrom(value.GetType().GetTypeInfo())) {
					convertedValue = value;
					return null;
				}
				convertedValue = Convert.ChangeType(value, columnType);
				return null;
			}
			catch(Exception e) {
				return ExceptionValidationMessageHelper.GetMessage(e);
			}
		}
		/// <summary>
		/// For image columns, a string value is turned into an image source through
		/// imageSourceConverter; any other value is returned as it is.
		/// </summary>
		object GetCellValue(string fieldName, int visibleIndex) {
			int rowHandle = GetRowHandleByVisibleIndex(visibleIndex);
			object result = GetCellValue(rowHandle, fieldName);
			if(Columns[fieldName] is ImageColumn) {
				string imageSource = result as string;
				if(imageSource != null)
					return imageSourceConverter.ConvertFromInvariantString(imageSource);
			}
			return result;
		}

		/// <summary>
		/// When cachedData is given, it is updated in place and returned instead of creating a new
		/// object. A row handle with no group info gives null.
		/// </summary>
		GroupRowData UpdateGroupRowDataCore(int rowHandle, GroupRowData cachedData) {
			IGroupInfo groupInfo = dataController.GetGroupInfo(rowHandle);
			if(groupInfo == null)
				return null;
			string summary = GetSummaryString(groupInfo);
			if(cachedData == null)
				return new GroupRowData(GetGroupRowHeader(groupInfo), groupInfo.ObjectValue, summary, groupInfo.IsCollapsed, rowHandle, this, groupInfo.Summaries);
			cachedData.GroupText = GetGroupRowHeader(groupInfo);
			cachedData.Value = groupInfo.ObjectValue;
			cachedData.Summary = summary;
			cachedData.IsCollapsed = groupInfo.IsCollapsed;
			cachedData.RowHandle = rowHandle;
			cachedData.Summaries = groupInfo.Summaries;
			return cachedData;
		}
		/// <summary>
		/// Joins the formatted non-null summary values with "; ". A null value is skipped entirely,
		/// so no empty segment or extra separator appears.
		/// </summary>
		string GetSummaryString(IGroupInfo groupInfo) {
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < groupInfo.Summaries.Count; i++) {
				var summary = groupInfo.Summaries[i];
				var summaryValue = summary.GetSummaryValue();
				if(summaryValue != null) {
					if(sb.Length > 0)
						sb.Append("; ");
					sb.Append(DisplayTextHelper.Instance.GetGroupSummaryString(GetDisplayFormatByFieldName(summary.FieldName), summary, summaryValue, GetCaptionByFieldName(summary.FieldName)));
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// Index 0 of the format is the column caption and index 1 is the group value's display
		/// text. For example, the format "{0}: {1}" with caption City and value Paris gives "City:
		/// Paris". A column's own GroupCaptionDisplayFormat overrides the localized default.
		/// </summary>
		string GetGroupRowHeader(IGroupInfo groupInfo) {
			GridColumn column = Columns[groupInfo.FieldName];
			if(column == null)
				return String.Empty;
			string columnHeader = column.ActualCaption;
			var format = string.IsNullOrEmpty(column.GroupCaptionDisplayFormat) ? GridLocalizer.GetString(Localization.GridStringId.GroupCaptionDisplayFormat) : column.GroupCaptionDisplayFormat;
			string value = GetDisplayText(groupInfo.GroupValue, groupInfo.GroupRowHandle, groupInfo.FieldName);
			return string.Format(format, columnHeader, value);
		}

		string[] IGridDataProvider.GetTotalSummary(int columnVisibleIndex) {
			GridColumn column = GetColumnByVisibleIndex(columnVisibleIndex);
			return GetTotalSummariesCollection(column).ToArray();
		}

		bool IGridDataProvider.IsGroupRow(int visibleIndex) {
			int rowHandle = GetRowHandleByVisibleIndex(visibleIndex);
			return IsGroupRow(rowHandle);
		}
		/// <summary>
		/// Searches only visibleColumns and takes the first match, so a hidden column's field name
		/// gives an empty string; GetCaptionByFieldName below works the same way.
		/// </summary>
		string GetDisplayFormatByFieldName(string fieldName) {
			foreach(var column in visibleColumns) {
				if(column.FieldName == fieldName)
					return column.DisplayFormat;
			}
			return string.Empty;
		}
		string GetCaptionByFieldName(string fieldName) {
			foreach(var column in visibleColumns) {
				if(column.FieldName == fieldName)
					return column.Caption;
			}
			return string.Empty;
		}

		/// <summary>
		/// An unknown field reports typeof(object), so ConvertToColumnType accepts any value for it
		/// unchanged.
		/// </summary>
		Type IGridDataProvider.GetColumnType(string fieldName) {
			GridColumn column = Columns[fieldName];
			if(column != null)
				return column.GetColumnDataType();
			return typeof(object);
		}
		public RestoreCollectionsMode RestoreCollectionsMode {
			get { return (RestoreCollectionsMode)GetValue(RestoreCollectionsModeProperty); }
			set { SetValue(RestoreCollectionsModeProperty, value); }
		}

		/// <summary>
		/// The root name "DataGridView" and DataGridObjectConverter must match those used in
		/// RestoreLayoutFromStream for saved layouts to load.
		/// </summary>
		public void SaveLayoutToStream(Stream stream) {
			XmlXtraSerializer serializer = new XmlXtraSerializer("DataGridView");
			serializer.CustomObjectConverter = new DataGridObjectConverter();
			serializer.SerializeObject(this, stream);
		}

		/// <summary>
		/// GridView is set to null during deserialization, so the GridView?. calls in property
		/// handlers do nothing. The finally block resynchronizes, reattaches and rebuilds the view
		/// even when deserialization throws.
		/// </summary>
		public void RestoreLayoutFromStream(Stream stream) {
			var gv = GridView;
			GridView = null;
			try {
				XmlXtraSerializer serializer = new XmlXtraSerializer("DataGridView");
				serializer.CustomObjectConverter = new DataGridObjectConverter();
				serializer.DeserializeObject(this, stream);
			}
			finally {
				SynchronizeWithDataController();
				GridView = gv;
				GridView?.Rebuild(this);
			}
		}
		/// <summary>
		/// Properties set during deserialization are reapplied here: first each column's
		/// auto-filter and sort or group state, then visible columns, unbound fields and both
		/// summary collections.
		/// </summary>
		void SynchronizeWithDataController() {
			foreach(var col in Columns) {
				filter.UpdateAutoFilter(col);
				sortingColumnManager.ProcessGroupAndSort(col, true);
			}
			UpdateVisibleColumns(false);
			UpdateUnboundFields();
			UpdateTotalSummaries(false);
			UpdateGroupSummaries();
		}
		/// <summary>
		/// The stream is rewound to 0 after writing, otherwise ReadToEnd would start at the end and
		/// return an empty string.
		/// </summary>
		public string SaveLayoutToXml() {
			using(MemoryStream ms = new MemoryStream()) {
				SaveLayoutToStream(ms);
				ms.Position = 0;
				return new StreamReader(ms).ReadToEnd();
			}
		}
		public void RestoreLayoutFromXml(string xmlContent) {
			// Encodes the XML as UTF-8 bytes so that it can be read through the stream-based
			// restore.
			using(MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xmlContent))) {
				RestoreLayoutFromStream(ms);
			}
		}
		/// <summary>
		/// Every property is allowed in every layout operation.
		/// </summary>
		bool IXtraSerializableLayoutEx.AllowProperty(OptionsLayoutBase options, string propertyName, int id) {
			return true;
		}
		void IXtraSerializableLayoutEx.ResetProperties(OptionsLayoutBase options) {
			ResetProperties(this, options);
		}

		/// <summary>
		/// GetDeclaredField sees only fields declared on that exact type, so the search walks up
		/// the base types. It stops at BindableObject or when there is no base type, and returns
		/// null in that case.
		/// </summary>
		internal static FieldInfo GetField(TypeInfo type, string name) {
			FieldInfo r = type.GetDeclaredField(name);
			if(r != null)
				return r;
			else {
				Type baseType = type.BaseType;
				if(baseType == null || (object)baseType == Type.Missing || baseType == typeof(BindableObject))
					return null;
				return GetField(baseType.GetTypeInfo(), name);
			}
		}
		/// <summary>
		/// For each writable property marked Visible or Content, finds the static BindableProperty
		/// named after it plus "Property" (FilterString gives FilterStringProperty) and clears it
		/// back to its default unless it is read-only. Collection properties flagged
		/// ClearCollection are emptied through IXtraSupportDeserializeCollection.
		/// </summary>
		internal static void ResetProperties(BindableObject bindableObject, OptionsLayoutBase options) {
			foreach(PropertyInfo propInfo in bindableObject.GetType().GetRuntimeProperties()) {
				XtraSerializableProperty serializerInfo = propInfo.GetCustomAttribute(typeof(XtraSerializableProperty)) as XtraSerializableProperty;
				if(serializerInfo != null) {
					if(serializerInfo.Visibility == XtraSerializationVisibility.Visible || serializerInfo.Visibility == XtraSerializationVisibility.Content) {
						if(propInfo.CanWrite) {
							FieldInfo fld = GetField(bindableObject.GetType().GetTypeInfo(), propInfo.Name + "Property");
							if(fld != null && fld.FieldType == typeof(BindableProperty)) {
								BindableProperty bp = (BindableProperty)fld.GetValue(bindableObject);
								if(!bp.IsReadOnly)
									bindableObject.ClearValue(bp);
							}
						}
					}
					if(bindableObject is IXtraSupportDeserializeCollection && serializerInfo.Visibility == XtraSerializationVisibility.Collection && serializerInfo.ClearCollection) {
						((IXtraSupportDeserializeCollection)bindableObject).BeforeDeserializeCollection(propInfo.Name, null);
						((IXtraSupportDeserializeCollection)bindableObject).ClearCollection(propInfo.Name, null);
					}
				}
			}
		}
		/// <summary>
		/// Returns null when the saved item has no ColumnType child property or it has no value.
		/// </summary>
		string GetColumnType(XtraItemEventArgs e) {
			var propColumnType = e.Item.ChildProperties?["ColumnType"];
			return propColumnType?.Value?.ToString();
		}
		/// <summary>
		/// An item without ColumnType creates nothing. In Apply mode, an existing column with the
		/// same field name and type is reused, which keeps its state. Otherwise the type name is
		/// built from ColumnTypeQualifiedName, and a name that does not resolve to a type gives
		/// null.
		/// </summary>
		internal object XtraCreateColumnsItem(XtraItemEventArgs e) {
			var columnType = GetColumnType(e);
			if(string.IsNullOrEmpty(columnType))
				return null;
			if(RestoreCollectionsMode == RestoreCollectionsMode.Apply) {
				XtraPropertyInfo propFieldName = e.Item.ChildProperties["FieldName"];
				if(propFieldName != null) {
					String fieldName = propFieldName.Value.ToString();
					var column = Columns.GetColumnByFieldNameAndType(fieldName, columnType);
					if(column != null)
						return column;
				}
			}
			Type type = Type.GetType(string.Format(ColumnTypeQualifiedName, columnType));
			if(type == null)
				return null;
			return Activator.CreateInstance(type);
		}
		/// <summary>
		/// Skip mode adds nothing. Otherwise the column gets the grid's binding context, read-only
		/// state and text provider before it is added.
		/// </summary>
		internal void XtraSetIndexColumnsItem(XtraSetItemIndexEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Skip)
				return;
			GridColumn column = e.Item.Value as GridColumn;
			if(column != null) {
				column.BindingContext = BindingContext;
				column.IsParentReadOnly = IsReadOnly;
				column.CustomCellTextProvider = this;
				Columns.Add(column);
			}
		}
		/// <summary>
		/// In Apply mode, an existing start swipe item with the same caption is reused; otherwise a
		/// new SwipeItem is created.
		/// </summary>
		internal object XtraCreateStartSwipeItemsItem(XtraItemEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Apply) {
				XtraPropertyInfo propCaption = e.Item.ChildProperties["Caption"];
				if(propCaption != null) {
					String caption = propCaption.Value.ToString();
					SwipeItem item = StartSwipeItems.GetSwipeItemByCaption(caption);
					if(item != null)
						return item;
				}
			}
			return new SwipeItem();
		}
		internal void XtraSetIndexStartSwipeItemsItem(XtraSetItemIndexEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Skip)
				return;
			SwipeItem item = e.Item.Value as SwipeItem;
			if(item != null) {
				StartSwipeItems.Add(item);
			}
		}

		/// <summary>
		/// Works like the start-item version but looks up EndSwipeItems.
		/// </summary>
		internal object XtraCreateEndSwipeItemsItem(XtraItemEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Apply) {
				XtraPropertyInfo propCaption = e.Item.ChildProperties["Caption"];
				if(propCaption != null) {
					String caption = propCaption.Value.ToString();
					SwipeItem item = EndSwipeItems.GetSwipeItemByCaption(caption);
					if(item != null)
						return item;
				}
			}
			return new SwipeItem();
		}
		internal void XtraSetIndexEndSwipeItemsItem(XtraSetItemIndexEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Skip)
				return;
			SwipeItem item = e.Item.Value as SwipeItem;
			if(item != null) {
				EndSwipeItems.Add(item);
			}
		}

		/// <summary>
		/// In Apply mode, a summary is matched by field name and by SummaryType. Enum.Parse throws
		/// if the stored type text is not a SummaryType member.
		/// </summary>
		internal object XtraCreateTotalSummariesItem(XtraItemEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Apply) {
				XtraPropertyInfo propFieldName = e.Item.ChildProperties["FieldName"];
				XtraPropertyInfo propType = e.Item.ChildProperties["Type"];
				if(propFieldName != null && propType != null) {
					String fieldName = propFieldName.Value.ToString();
					SummaryType summaryType = (SummaryType)Enum.Parse(typeof(SummaryType), propType.Value.ToString());
					var summary = TotalSummaries.GetColumnSummaryByFieldNameAndType(fieldName, summaryType);
					if(summary != null)
						return summary;
				}
			}
			return new GridColumnSummary();
		}
		internal void XtraSetIndexTotalSummariesItem(XtraSetItemIndexEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Skip)
				return;
			GridColumnSummary item = e.Item.Value as GridColumnSummary;
			if(item != null) {
				// The handler is attached before the summary is added, so later changes to a
				// restored summary reach TotalSummaryItem_PropertyChanged.
				item.PropertyChanged += TotalSummaryItem_PropertyChanged;
				TotalSummaries.Add(item);
			}
		}
		internal object XtraCreateGroupSummariesItem(XtraItemEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Apply) {
				XtraPropertyInfo propFieldName = e.Item.ChildProperties["FieldName"];
				XtraPropertyInfo propType = e.Item.ChildProperties["Type"];
				if(propFieldName != null && propType != null) {
					String fieldName = propFieldName.Value.ToString();
					SummaryType summaryType = (SummaryType)Enum.Parse(typeof(SummaryType), propType.Value.ToString());
					var summary = GroupSummaries.GetColumnSummaryByFieldNameAndType(fieldName, summaryType);
					if(summary != null)
						return summary;
				}
			}
			return new GridColumnSummary();
		}
		internal void XtraSetIndexGroupSummariesItem(XtraSetItemIndexEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Skip)
				return;
			GridColumnSummary item = e.Item.Value as GridColumnSummary;
			if(item != null) {
				// Group summaries get GroupSummaryItem_PropertyChanged the same way before they
				// are added.
				item.PropertyChanged += GroupSummaryItem_PropertyChanged;
				GroupSummaries.Add(item);
			}
		}
		/// <summary>
		/// Always a new instance, whatever RestoreCollectionsMode is; ColumnHeaderStyle below works
		/// the same way.
		/// </summary>
		internal object XtraCreateAdvancedColumnLayout(XtraItemEventArgs e) {
			return new AdvancedColumnLayout();
		}

		internal object XtraCreateColumnHeaderStyle(XtraItemEventArgs e) {
			return new ColumnHeaderStyle();
		}
	}
}
