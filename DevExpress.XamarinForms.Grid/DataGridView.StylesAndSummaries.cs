/*
 * Merges the grid's style objects into effective styles, sends style, theme and summary changes to
 * the native GridView, and keeps the summary collections mirrored into dataController. Each
 * effective style starts as a clone of an internal baseline style made in InitStyles. Values
 * explicitly set on the matching public style property are copied over it, and then values set on
 * a column or swipe item. Changes to the summary collections rebuild dataController's summary
 * lists and attach PropertyChanged handlers to each item, so a changed SummaryValue refreshes the
 * display. During deserialization, BeforeDeserializeCollection detaches handlers, ClearCollection
 * empties the collection unless RestoreCollectionsMode is Apply, and AfterDeserializeCollection
 * reattaches them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.DataGrid.Internal;
using ICustomCellTextProvider = DevExpress.XamarinForms.DataGrid.Internal.ICustomCellTextProvider;
using IGridDataProvider = DevExpress.XamarinForms.DataGrid.Internal.IGridDataProvider;
using ICellDataProvider = DevExpress.XamarinForms.DataGrid.Internal.ICellDataProvider;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataGrid;
using Color = Xamarin.Forms.Color;
namespace DevExpress.XamarinForms.DataGrid {
	public partial class DataGridView : View, ICustomCellTextProvider, IGridDataProvider, ICellDataProvider, IXtraSerializableLayoutEx, IXtraSupportDeserializeCollection, IStyledElement {
		/// <summary>
		/// Each XtraCreate method ignores its argument and returns a new style created with its
		/// parameterless constructor, so the instance has no grid attached.
		/// </summary>
		internal object XtraCreateCellStyle(XtraItemEventArgs e) {
			return new CellStyle();
		}
		internal object XtraCreateTotalSummaryStyle(XtraItemEventArgs e) {
			return new TotalSummaryStyle();
		}
		internal object XtraCreateGroupRowStyle(XtraItemEventArgs e) {
			return new GroupRowStyle();
		}
		internal object XtraCreateSwipeItemStyle(XtraItemEventArgs e) {
			return new SwipeItemStyle();
		}
		/// <summary>
		/// Detaches the handlers tied to the named collection so that changes made while it is
		/// restored reach none of them. Names other than the five listed do nothing. For summaries,
		/// the per-item PropertyChanged handlers are removed before the collection-level handler.
		/// </summary>
		public void BeforeDeserializeCollection(string propertyName, XtraItemEventArgs e) {
			switch(propertyName) {
				case "Columns":
					UnsubscribeColumnsEvents();
					filter.UnsubscribeColumnsEvents();
					sortingColumnManager.UnsubscribeColumnsEvents();
					break;
				case "StartSwipeItems":
					UnsubscribeSwipeItemsEvents(StartSwipeItems);
					break;
				case "EndSwipeItems":
					UnsubscribeSwipeItemsEvents(EndSwipeItems);
					break;
				case "TotalSummaries":
					UnsubscribeTotalSummaryItemsEvents();
					UnsubscribeTotalSummariesEvents();
					break;
				case "GroupSummaries":
					UnsubscribeGroupSummaryItemsEvents();
					UnsubscribeGroupSummariesEvents();
					break;
			}
		}
		/// <summary>
		/// In Apply mode this returns true without clearing, so restored items are applied onto the
		/// existing ones. Otherwise each of the five known collections is emptied and true is
		/// returned, and any other name returns false.
		/// </summary>
		public bool ClearCollection(string propertyName, XtraItemEventArgs e) {
			if(RestoreCollectionsMode == RestoreCollectionsMode.Apply) {
				return true;
			}
			switch(propertyName) {
				case "Columns":
					Columns.Clear();
					return true;
				case "StartSwipeItems":
					StartSwipeItems.Clear();
					return true;
				case "EndSwipeItems":
					EndSwipeItems.Clear();
					return true;
				case "TotalSummaries":
					TotalSummaries.Clear();
					return true;
				case "GroupSummaries":
					GroupSummaries.Clear();
					return true;
			}
			return false;
		}
		/// <summary>
		/// Reverses BeforeDeserializeCollection for the same names, reattaching column, filter,
		/// sorting and swipe handlers, and for summaries both the per-item and the collection-level
		/// handlers.
		/// </summary>
		public void AfterDeserializeCollection(string propertyName, XtraItemEventArgs e) {
			switch(propertyName) {
				case "Columns":
					SubscribeColumnsEvents();
					filter.SubscribeColumnsEvents();
					sortingColumnManager.SubscribeColumnsEvents();
					break;
				case "StartSwipeItems":
					SubscribeSwipeItemsEvents(StartSwipeItems);
					break;
				case "EndSwipeItems":
					SubscribeSwipeItemsEvents(EndSwipeItems);
					break;
				case "TotalSummaries":
					// Detached first, so an item XtraSetIndex<Name>Item already subscribed holds the handler once.
					UnsubscribeTotalSummaryItemsEvents();
					// The current collection is wrapped as change arguments with no old items, so
					// the shared helper attaches the handler to every non-null item now present.
					// Only subscriptions are restored here, and dataController's summary list is
					// not rebuilt by this step.
					UpdateSummaryItemsPropertyChangedSubscriptions(new InternalCollectionChangedEventArgs(TotalSummaries, null), TotalSummaryItem_PropertyChanged);
					SubscribeTotalSummariesEvents();
					break;
				case "GroupSummaries":
					UnsubscribeGroupSummaryItemsEvents();
					UpdateSummaryItemsPropertyChangedSubscriptions(new InternalCollectionChangedEventArgs(GroupSummaries, null), GroupSummaryItem_PropertyChanged);
					SubscribeGroupSummariesEvents();
					break;
			}
		}
		/// <summary>
		/// The static bindable-property callbacks ignore the old value and forward to the instance
		/// method of the grid that owns the property.
		/// </summary>
		static void OnGridStylePropertyChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).OnGridStylePropertyChanged();
		}
		static void OnCustomStyleObjectChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).OnCustomStyleObjectChanged(newValue);
		}
		static void OnCustomSwipeItemStyleObjectChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).OnCustomSwipeItemStyleObjectChanged(newValue);
		}
		void OnCustomStyleObjectChanged(object newValue) {
			OnCustomStyleObjectChangedCore(newValue, UpdateNativeAppearance);
		}
		void OnCustomSwipeItemStyleObjectChanged(object newValue) {
			OnCustomStyleObjectChangedCore(newValue, UpdateNativeSwipeItemsAppearance);
		}
		/// <summary>
		/// Values that are not a StyleBase, including null, end the call without any update.
		/// StyledElement is assigned only when it is still empty, so a style already bound to
		/// another element keeps that owner while this grid still refreshes itself.
		/// </summary>
		void OnCustomStyleObjectChangedCore(object newValue, Action updateAction) {
			var style = newValue as StyleBase;
			if(style == null)
				return;
			if(style.StyledElement == null)
				style.StyledElement = this;
			updateAction();
		}
		/// <summary>
		/// True while at least one CustomCellStyle handler is attached, and maintained only by that
		/// event's accessors.
		/// </summary>
		internal bool ShouldRaiseCustomCellStyle { get; private set; }
		/// <summary>
		/// These public style properties hold user overrides and may be null, while the matching
		/// Internal properties hold the baseline that the GetActual methods clone.
		/// </summary>
		[XtraSerializableProperty(XtraSerializationVisibility.Content, true, false, false, 0, default(XtraSerializationFlags))]
		public ColumnHeaderStyle ColumnHeaderStyle {
			get { return (ColumnHeaderStyle)GetValue(ColumnHeaderStyleProperty); }
			set { SetValue(ColumnHeaderStyleProperty, value); }
		}
		[XtraSerializableProperty(XtraSerializationVisibility.Content, true, false, false, 0, default(XtraSerializationFlags))]
		public CellStyle CellStyle {
			get { return (CellStyle)GetValue(CellStyleProperty); }
			set { SetValue(CellStyleProperty, value); }
		}
		[XtraSerializableProperty(XtraSerializationVisibility.Content, true, false, false, 0, default(XtraSerializationFlags))]
		public TotalSummaryStyle TotalSummaryStyle {
			get { return (TotalSummaryStyle)GetValue(TotalSummaryStyleProperty); }
			set { SetValue(TotalSummaryStyleProperty, value); }
		}
		[XtraSerializableProperty(XtraSerializationVisibility.Content, true, false, false, 0, default(XtraSerializationFlags))]
		public GroupRowStyle GroupRowStyle {
			get { return (GroupRowStyle)GetValue(GroupRowStyleProperty); }
			set { SetValue(GroupRowStyleProperty, value); }
		}
		[XtraSerializableProperty(XtraSerializationVisibility.Content, true, false, false, 0, default(XtraSerializationFlags))]
		public SwipeItemStyle SwipeItemStyle {
			get { return (SwipeItemStyle)GetValue(SwipeItemStyleProperty); }
			set { SetValue(SwipeItemStyleProperty, value); }
		}
		[XtraSerializableProperty]
		public double FixedColumnSeparatorWidth {
			get { return (double)GetValue(FixedColumnSeparatorWidthProperty); }
			set { SetValue(FixedColumnSeparatorWidthProperty, value); }
		}
		[XtraSerializableProperty]
		public Thickness BorderThickness {
			get { return (Thickness)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}
		[XtraSerializableProperty]
		public Color BorderColor {
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}
		[XtraSerializableProperty]
		public double VerticalLineThickness {
			get { return (double)GetValue(VerticalLineThicknessProperty); }
			set { SetValue(VerticalLineThicknessProperty, value); }
		}
		[XtraSerializableProperty]
		public Color IndicatorColor {
			get { return (Color)GetValue(IndicatorColorProperty); }
			set { SetValue(IndicatorColorProperty, value); }
		}
		[XtraSerializableProperty]
		public Color RowDragPreviewShadowColor {
			get { return (Color)GetValue(RowDragPreviewShadowColorProperty); }
			set { SetValue(RowDragPreviewShadowColorProperty, value); }
		}
		/// <summary>
		/// Skipped while ThemeManager is refreshing, and does nothing while no native GridView
		/// exists.
		/// </summary>
		void OnGridStylePropertyChanged() {
			if(ThemeManager.IsRefreshing)
				return;
			GridView?.UpdateGridStyle(this);
		}
		/// <summary>
		/// BackgroundColor has no change callback in this code, so it is caught here and sent
		/// through the same grid-style update as the bindable style properties.
		/// </summary>
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null) {
			base.OnPropertyChanged(propertyName);
			if(propertyName == BackgroundColorProperty.PropertyName)
				OnGridStylePropertyChanged();
		}
		#region IStyledElement
		/// <summary>
		/// Changes to the header, cell, total summary and group row styles all trigger the general
		/// appearance refresh, while swipe item style changes use a separate swipe-only refresh.
		/// </summary>
		void IStyledElement.OnColumnHeaderStyleChanged() {
			UpdateNativeAppearance();
		}
		void IStyledElement.OnCellStyleChanged() {
			UpdateNativeAppearance();
		}
		void IStyledElement.OnTotalSummaryStyleChanged() {
			UpdateNativeAppearance();
		}
		void IStyledElement.OnGroupRowStyleChanged() {
			UpdateNativeAppearance();
		}
		void IStyledElement.OnSwipeItemStyleChanged() {
			UpdateNativeSwipeItemsAppearance();
		}
		internal ColumnHeaderStyle ColumnHeaderStyleInternal { get; set; }
		internal CellStyle CellStyleInternal { get; set; }
		internal TotalSummaryStyle TotalSummaryStyleInternal { get; set; }
		internal GroupRowStyle GroupRowStyleInternal { get; set; }
		internal SwipeItemStyle SwipeItemStyleInternal { get; set; }
		/// <summary>
		/// Every baseline style is constructed with this grid and parented to it. The GetActual
		/// methods only read clones of these, so the baselines stay unchanged.
		/// </summary>
		void InitStyles() {
			ColumnHeaderStyleInternal = new ColumnHeaderStyle(this) { Parent = this };
			CellStyleInternal = new CellStyle(this) { Parent = this };
			TotalSummaryStyleInternal = new TotalSummaryStyle(this) { Parent = this };
			GroupRowStyleInternal = new GroupRowStyle(this) { Parent = this };
			SwipeItemStyleInternal = new SwipeItemStyle(this) { Parent = this };
		}
		/// <summary>
		/// The theme subscription lasts only while the grid is in the visual tree. Detaching
		/// removes it and closes any open editor inside validationErrorLocker.
		/// </summary>
		internal void OnAttachedToTree() {
			ThemeManager.ThemeUpdated += ThemeManager_ThemeUpdated;
		}
		internal void OnDetachedFromTree() {
			ThemeManager.ThemeUpdated -= ThemeManager_ThemeUpdated;
			validationErrorLocker.DoLockedAction(() => {
				CloseEditor(true);
			});
		}
		/// <summary>
		/// A theme update refreshes the general appearance only, not the swipe items.
		/// </summary>
		void ThemeManager_ThemeUpdated(object sender, EventArgs e) {
			UpdateNativeAppearance();
		}
		#region Appearance
		void UpdateNativeAppearance() {
			if(ThemeManager.IsRefreshing)
				return;
			GridView?.UpdateAppearance(this);
		}
		internal void UpdateNativeSwipeItemsAppearance() {
			if(ThemeManager.IsRefreshing)
				return;
			GridView?.UpdateSwipeItemsAppearance(this);
		}
		/// <summary>
		/// Example: if the user CellStyle sets only FontSize to 18, the result is the baseline
		/// clone with FontSize 18 and every other value left at its baseline. If the user CellStyle
		/// is null, the unchanged clone is returned, and if the clone is not a CellStyle the result
		/// is null.
		/// </summary>
		internal CellStyle GetActualCellStyle() {
			CellStyle result = CellStyleInternal.Clone() as CellStyle;
			if(result == null || CellStyle == null)
				return result;
			CopyStyleBaseSetProperties(this.CellStyle, result);
			CopyRowStyleBaseSetProperties(this.CellStyle, result);
			CopyCellStyleSetProperties(this.CellStyle, result);
			return result;
		}
		/// <summary>
		/// Resolves the column by visible index, then applies that column's overrides.
		/// </summary>
		internal CellStyle GetActualCellStyle(int columnVisibleIndex) {
			GridColumn column = GetColumnByVisibleIndex(columnVisibleIndex);
			return GetActualCellStyle(column);
		}
		/// <summary>
		/// Column values override grid-level values, and only when they are set on the column.
		/// Example: CellStyle.FontColor red and a text column with FontColor blue gives blue, and a
		/// column with nothing set gives red. Font properties exist only on TextColumnBase, so
		/// other columns can change only padding and background.
		/// </summary>
		internal CellStyle GetActualCellStyle(GridColumn column) {
			CellStyle result = GetActualCellStyle();
			if(column.IsSet(GridColumn.PaddingProperty))
				result.Padding = column.Padding;
			if(column.IsSet(GridColumn.BackgroundColorProperty))
				result.BackgroundColor = column.BackgroundColor;
			TextColumnBase textColumn = column as TextColumnBase;
			if(textColumn != null) {
				if(textColumn.IsSet(TextColumnBase.FontColorProperty))
					result.FontColor = textColumn.FontColor;
				if(textColumn.IsSet(TextColumnBase.FontSizeProperty))
					result.FontSize = textColumn.FontSize;
				if(textColumn.IsSet(TextColumnBase.FontFamilyProperty))
					result.FontFamily = textColumn.FontFamily;
				if(textColumn.IsSet(TextColumnBase.FontAttributesProperty))
					result.FontAttributes = textColumn.FontAttributes;
				if(textColumn.IsSet(TextColumnBase.TextDecorationsProperty))
					result.TextDecorations = textColumn.TextDecorations;
			}
			return result;
		}
		/// <summary>
		/// Group rows take only the StyleBase and RowStyleBase values from the user style. No
		/// cell-specific values are copied.
		/// </summary>
		internal GroupRowStyle GetActualGroupRowStyle() {
			GroupRowStyle result = GroupRowStyleInternal.Clone() as GroupRowStyle;
			if(result == null || GroupRowStyle == null)
				return result;
			CopyStyleBaseSetProperties(this.GroupRowStyle, result);
			CopyRowStyleBaseSetProperties(this.GroupRowStyle, result);
			return result;
		}
		/// <summary>
		/// The column's Header-prefixed properties map onto the plain style properties, so a column
		/// can override the shared header style per property.
		/// </summary>
		internal ColumnHeaderStyle GetActualHeaderStyle(GridColumn gridColumn) {
			ColumnHeaderStyle result = GetActualCommonHeaderStyle();
			if(gridColumn.IsSet(GridColumn.HeaderPaddingProperty))
				result.Padding = gridColumn.HeaderPadding;
			if(gridColumn.IsSet(GridColumn.HeaderBackgroundColorProperty))
				result.BackgroundColor = gridColumn.HeaderBackgroundColor;
			if(gridColumn.IsSet(GridColumn.HeaderFontColorProperty))
				result.FontColor = gridColumn.HeaderFontColor;
			if(gridColumn.IsSet(GridColumn.HeaderFontSizeProperty))
				result.FontSize = gridColumn.HeaderFontSize;
			if(gridColumn.IsSet(GridColumn.HeaderFontFamilyProperty))
				result.FontFamily = gridColumn.HeaderFontFamily;
			if(gridColumn.IsSet(GridColumn.HeaderFontAttributesProperty))
				result.FontAttributes = gridColumn.HeaderFontAttributes;
			if(gridColumn.IsSet(GridColumn.HeaderTextDecorationsProperty))
				result.TextDecorations = gridColumn.HeaderTextDecorations;
			return result;
		}
		/// <summary>
		/// Shared header style before any column overrides, built the same way as the group row
		/// style.
		/// </summary>
		ColumnHeaderStyle GetActualCommonHeaderStyle() {
			ColumnHeaderStyle result = ColumnHeaderStyleInternal.Clone() as ColumnHeaderStyle;
			if(result == null || ColumnHeaderStyle == null)
				return result;
			CopyStyleBaseSetProperties(this.ColumnHeaderStyle, result);
			CopyRowStyleBaseSetProperties(this.ColumnHeaderStyle, result);
			return result;
		}
		/// <summary>
		/// Total summary style, built the same way as the group row style, with no per-item layer.
		/// </summary>
		internal TotalSummaryStyle GetActualTotalSummaryStyle() {
			TotalSummaryStyle result = TotalSummaryStyleInternal.Clone() as TotalSummaryStyle;
			if(result == null || TotalSummaryStyle == null)
				return result;
			CopyStyleBaseSetProperties(this.TotalSummaryStyle, result);
			CopyRowStyleBaseSetProperties(this.TotalSummaryStyle, result);
			return result;
		}
		/// <summary>
		/// A swipe item can override only its background color, font color and width on top of the
		/// grid-level swipe style.
		/// </summary>
		internal SwipeItemStyle GetActualSwipeItemStyle(SwipeItem swipeItem) {
			SwipeItemStyle result = GetActualSwipeItemStyleCore();
			if(swipeItem.IsSet(SwipeItem.BackgroundColorProperty))
				result.BackgroundColor = swipeItem.BackgroundColor;
			if(swipeItem.IsSet(SwipeItem.FontColorProperty))
				result.FontColor = swipeItem.FontColor;
			if(swipeItem.IsSet(SwipeItem.WidthProperty))
				result.Width = swipeItem.Width;
			return result;
		}
		internal SwipeItemStyle GetActualSwipeItemStyle() {
			return GetActualSwipeItemStyleCore();
		}
		/// <summary>
		/// Swipe styles take StyleBase values and Width from the user style. RowStyleBase values
		/// are not copied because SwipeItemStyle is not passed as a RowStyleBase here.
		/// </summary>
		SwipeItemStyle GetActualSwipeItemStyleCore() {
			SwipeItemStyle result = SwipeItemStyleInternal.Clone() as SwipeItemStyle;
			if(result == null || SwipeItemStyle == null)
				return result;
			CopyStyleBaseSetProperties(this.SwipeItemStyle, result);
			CopySwipeItemStyleSetProperties(this.SwipeItemStyle, result);
			return result;
		}
		/// <summary>
		/// Only values explicitly set on from are copied, so defaults in the user style never
		/// overwrite baseline values. Example: a user style with only BackgroundColor set changes
		/// just the background in to.
		/// </summary>
		void CopyStyleBaseSetProperties(StyleBase from, StyleBase to) {
			if(from.IsSet(StyleBase.BackgroundColorProperty))
				to.BackgroundColor = from.BackgroundColor;
			if(from.IsSet(StyleBase.FontColorProperty))
				to.FontColor = from.FontColor;
			if(from.IsSet(StyleBase.FontSizeProperty))
				to.FontSize = from.FontSize;
			if(from.IsSet(StyleBase.FontFamilyProperty))
				to.FontFamily = from.FontFamily;
			if(from.IsSet(StyleBase.FontAttributesProperty))
				to.FontAttributes = from.FontAttributes;
			if(from.IsSet(StyleBase.TextDecorationsProperty))
				to.TextDecorations = from.TextDecorations;
		}
		/// <summary>
		/// Border, bottom border, horizontal line thickness and padding follow the same set-only
		/// rule.
		/// </summary>
		void CopyRowStyleBaseSetProperties(RowStyleBase from, RowStyleBase to) {
			if(from.IsSet(RowStyleBase.BorderColorProperty))
				to.BorderColor = from.BorderColor;
			if(from.IsSet(RowStyleBase.BottomBorderColorProperty))
				to.BottomBorderColor = from.BottomBorderColor;
			if(from.IsSet(RowStyleBase.HorizontalLineThicknessProperty))
				to.HorizontalLineThickness = from.HorizontalLineThickness;
			if(from.IsSet(RowStyleBase.PaddingProperty))
				to.Padding = from.Padding;
		}
		/// <summary>
		/// Selection, image padding and check box values are copied only for cell styles.
		/// </summary>
		void CopyCellStyleSetProperties(CellStyle from, CellStyle to) {
			if(from.IsSet(CellStyle.SelectionColorProperty))
				to.SelectionColor = from.SelectionColor;
			if(from.IsSet(CellStyle.SelectionFontColorProperty))
				to.SelectionFontColor = from.SelectionFontColor;
			if(from.IsSet(CellStyle.ImagePaddingProperty))
				to.ImagePadding = from.ImagePadding;
			if(from.IsSet(CellStyle.CheckBoxPaddingProperty))
				to.CheckBoxPadding = from.CheckBoxPadding;
			if(from.IsSet(CellStyle.CheckBoxColorProperty))
				to.CheckBoxColor = from.CheckBoxColor;
			if(from.IsSet(CellStyle.CheckedCheckBoxColorProperty))
				to.CheckedCheckBoxColor = from.CheckedCheckBoxColor;
		}
		/// <summary>
		/// Width follows the same set-only rule.
		/// </summary>
		void CopySwipeItemStyleSetProperties(SwipeItemStyle from, SwipeItemStyle to) {
			if(from.IsSet(SwipeItemStyle.WidthProperty))
				to.Width = from.Width;
		}
		/// <summary>
		/// The flag and the GridView notification change only on the first add and after the last
		/// handler is removed, when customCellStyle becomes null. Every add or remove still calls
		/// UpdateAppearance directly, which skips the ThemeManager refresh check that
		/// UpdateNativeAppearance applies.
		/// </summary>
		public event EventHandler<CustomCellStyleEventArgs> CustomCellStyle {
			add {
				customCellStyle += value;
				if(!ShouldRaiseCustomCellStyle) {
					ShouldRaiseCustomCellStyle = true;
					GridView?.UpdateShouldRequestCustomCellStyle(true);
				}
				GridView?.UpdateAppearance(this);
			}
			remove {
				customCellStyle -= value;
				if(customCellStyle == null) {
					ShouldRaiseCustomCellStyle = false;
					GridView?.UpdateShouldRequestCustomCellStyle(false);
				}
				GridView?.UpdateAppearance(this);
			}
		}
		/// <summary>
		/// The arguments start from the column's effective cell style, so a handler changes a copy
		/// and not a shared style. The selected flag compares the row handle with
		/// SelectedRowHandle, and the row item is fetched only when the lambda is invoked. The
		/// arguments are returned even when no handler is attached, so callers always receive the
		/// default style.
		/// </summary>
		internal CustomCellStyleEventArgs RaiseCustomCellStyle(int rowVisibleIndex, GridColumn column) {
			string fieldName = column?.FieldName;
			int rowHandle = GetRowHandleByVisibleIndex(rowVisibleIndex);
			var result = new CustomCellStyleEventArgs(GetActualCellStyle(column), rowHandle, fieldName, rowHandle == SelectedRowHandle, () => GetItem(rowHandle));
			if(customCellStyle != null)
				customCellStyle(this, result);
			return result;
		}
		/// <summary>
		/// Resolves the column by visible index and delegates to the overload above.
		/// </summary>
		internal CustomCellStyleEventArgs RaiseCustomCellStyle(int rowVisibleIndex, int columnIndex) {
			return RaiseCustomCellStyle(rowVisibleIndex, GetColumnByVisibleIndex(columnIndex));
		}
		#endregion //Appearance
		#endregion
		#region Summaries
		/// <summary>
		/// Both collections are created and subscribed in InitSummaries and cannot be replaced from
		/// outside.
		/// </summary>
		[XtraSerializableProperty(XtraSerializationVisibility.Collection, true, false, true, 1)]
		public SummaryCollection TotalSummaries { get; private set; }
		[XtraSerializableProperty(XtraSerializationVisibility.Collection, true, false, true, 1)]
		public SummaryCollection GroupSummaries { get; private set; }
		/// <summary>
		/// Height and visibility changes both lead to a panel update, which is skipped while
		/// locked.
		/// </summary>
		static void OnTotalSummaryHeightChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).UpdateTotalSummaryPanel();
		}
		static void OnTotalSummaryVisibilityChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).UpdateTotalSummaryPanel();
		}
		/// <summary>
		/// A new group summary template refreshes the rows through GridView when one exists.
		/// </summary>
		static void OnGroupSummaryTemplateChanged(BindableObject obj, object oldValue, object newValue) {
			((DataGridView)obj).GridView?.UpdateRows();
		}
		/// <summary>
		/// The null checks cover calls made before InitSummaries assigns the collections.
		/// </summary>
		void SubscribeTotalSummariesEvents() {
			if(TotalSummaries != null)
				TotalSummaries.InternalCollectionChanged += OnTotalSummariesCollectionChanged;
		}
		void SubscribeGroupSummariesEvents() {
			if(GroupSummaries != null)
				GroupSummaries.InternalCollectionChanged += OnGroupSummariesCollectionChanged;
		}
		void UnsubscribeTotalSummariesEvents() {
			if(TotalSummaries != null)
				TotalSummaries.InternalCollectionChanged -= OnTotalSummariesCollectionChanged;
		}
		void UnsubscribeGroupSummariesEvents() {
			if(GroupSummaries != null)
				GroupSummaries.InternalCollectionChanged -= OnGroupSummariesCollectionChanged;
		}
		/// <summary>
		/// Null entries are skipped, but the collection itself must already exist.
		/// </summary>
		void UnsubscribeTotalSummaryItemsEvents() {
			foreach(GridColumnSummary summary in TotalSummaries) {
				if(summary != null)
					summary.PropertyChanged -= TotalSummaryItem_PropertyChanged;
			}
		}
		void UnsubscribeGroupSummaryItemsEvents() {
			foreach(GridColumnSummary summary in GroupSummaries) {
				if(summary != null)
					summary.PropertyChanged -= GroupSummaryItem_PropertyChanged;
			}
		}
		void InitSummaries() {
			TotalSummaries = new SummaryCollection();
			SubscribeTotalSummariesEvents();
			GroupSummaries = new SummaryCollection();
			SubscribeGroupSummariesEvents();
		}
		#region TotalSummaries
		[XtraSerializableProperty]
		public double TotalSummaryHeight {
			get { return (double)GetValue(TotalSummaryHeightProperty); }
			set { SetValue(TotalSummaryHeightProperty, value); }
		}
		#endregion // TotalSummaries
		#region GroupSummaries
		public DataTemplate GroupSummaryTemplate {
			get { return (DataTemplate)GetValue(GroupSummaryTemplateProperty); }
			set { SetValue(GroupSummaryTemplateProperty, value); }
		}
		#endregion
		/// <summary>
		/// Default shows the panel only when there is at least one summary, Always shows it, and
		/// Never or any other value hides it. Example: Default with 0 summaries gives false, and
		/// with 2 summaries gives true.
		/// </summary>
		internal bool IsTotalSummaryVisible {
			get {
				if(TotalSummaryVisibility == VisibilityState.Default)
					return TotalSummaries.Count > 0;
				return TotalSummaryVisibility == VisibilityState.Always;
			}
		}
		[XtraSerializableProperty]
		public VisibilityState TotalSummaryVisibility {
			get { return (VisibilityState)GetValue(TotalSummaryVisibilityProperty); }
			set { SetValue(TotalSummaryVisibilityProperty, value); }
		}
		/// <summary>
		/// dataController's totals are rebuilt before item subscriptions change, so the rebuild
		/// reads the collection as it now stands.
		/// </summary>
		void OnTotalSummariesCollectionChanged(object sender, InternalCollectionChangedEventArgs e) {
			UpdateTotalSummaries(GetUpdatePanel(e));
			UpdateSummaryItemsPropertyChangedSubscriptions(e, TotalSummaryItem_PropertyChanged);
		}
		/// <summary>
		/// True when the change emptied the collection, or when the new items make up the whole
		/// collection. These are the cases where the panel's visibility under Default can change.
		/// Example: adding the first summary gives 1 new item and a count of 1, so true, while
		/// adding a second gives 1 against 2, so false.
		/// </summary>
		bool GetUpdatePanel(InternalCollectionChangedEventArgs e) {
			return e.OldItems != null && e.OldItems.Count > 0 && TotalSummaries.Count == 0 ||
				e.NewItems != null && e.NewItems.Count == TotalSummaries.Count;
		}
		void OnGroupSummariesCollectionChanged(object sender, InternalCollectionChangedEventArgs e) {
			UpdateGroupSummaries();
			UpdateSummaryItemsPropertyChangedSubscriptions(e, GroupSummaryItem_PropertyChanged);
		}
		/// <summary>
		/// New items gain the handler and old items lose it, with null entries skipped. With a
		/// Replace-style change, both steps run.
		/// </summary>
		void UpdateSummaryItemsPropertyChangedSubscriptions(InternalCollectionChangedEventArgs e, PropertyChangedEventHandler eventHandler) {
			if(e.NewItems != null) {
				foreach(GridColumnSummary item in e.NewItems) {
					if(item != null)
						item.PropertyChanged += eventHandler;
				}
			}
			if(e.OldItems != null) {
				foreach(GridColumnSummary item in e.OldItems) {
					if(item != null)
						item.PropertyChanged -= eventHandler;
				}
			}
		}
		/// <summary>
		/// Only SummaryValue changes matter. A group item change rebuilds every group summary.
		/// </summary>
		void GroupSummaryItem_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName == "SummaryValue")
				UpdateGroupSummaries();
		}
		/// <summary>
		/// A total item change refreshes values without a panel update.
		/// </summary>
		void TotalSummaryItem_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName == "SummaryValue")
				UpdateTotalSummaries(false);
		}
		/// <summary>
		/// dataController's group list is cleared and refilled in collection order with each entry
		/// marked as a group summary, then recomputed. The GridView is rebuilt only when not
		/// locked.
		/// </summary>
		void UpdateGroupSummaries() {
			dataController.GroupSummaries.Clear();
			foreach(GridColumnSummary summary in GroupSummaries) {
				DevExpress.XamarinForms.Core.Internal.DataSummary dataSummary = summary.GetDataSummary();
				dataSummary.IsGroupSummary = true;
				dataController.GroupSummaries.Add(dataSummary);
			}
			dataController.UpdateGroupSummaries();
			if(!IsLocked(false))
				GridView?.Rebuild(this);
		}
		/// <summary>
		/// Converts the row handle to a visible index and redraws only that row, unless locked.
		/// </summary>
		internal void UpdateGroupSummaryValue(int rowHandle) {
			if(!IsLocked(false))
				GridView?.UpdateRow(VisibleIndexHelper.GetVisibleIndexByRowHandle(rowHandle, dataController));
		}
		/// <summary>
		/// Uses IsLocked(true), unlike the summary updates here, which use IsLocked(false).
		/// </summary>
		void UpdateTotalSummaryPanel() {
			if(IsLocked(true))
				return;
			GridView?.UpdateTotalSummaryPanel(this);
		}
		/// <summary>
		/// dataController's list is always rebuilt, even when the panel is set to Never or the grid
		/// is locked; only the display step is skipped in those cases. Under Default, a change that
		/// can toggle visibility updates the whole panel. Otherwise, including Always, only the
		/// values are refreshed.
		/// </summary>
		void UpdateTotalSummaries(bool updatePanel) {
			dataController.TotalSummaries.Clear();
			foreach(GridColumnSummary summary in TotalSummaries) {
				DevExpress.XamarinForms.Core.Internal.DataSummary dataSummary = summary.GetDataSummary();
				dataSummary.IsGroupSummary = false;
				dataController.TotalSummaries.Add(dataSummary);
			}
			if(TotalSummaryVisibility == VisibilityState.Never)
				return;
			if(IsLocked(false))
				return;
			if(updatePanel && TotalSummaryVisibility == VisibilityState.Default) {
				GridView?.UpdateTotalSummaryPanel(this);
				return;
			}
			GridView?.UpdateTotalSummaries();
		}
		#endregion
	}
}
