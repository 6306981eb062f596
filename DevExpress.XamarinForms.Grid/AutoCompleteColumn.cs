/*
 * Defines a grid column whose cells are edited with an AutoCompleteEdit and whose bindable
 * properties configure that editor. When an editor is set up for a row, the column copies its
 * current property values onto it and subscribes to the editor's TextChanged. Each text change is
 * re-raised as the column's TextChanged, carrying the editor and the reason, and is also reported
 * through OnValueChanged. In the auto filter row a further handler reports the editor's value
 * change. Filtering defaults to an Equals condition and grouping uses whole values.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors;
using DevExpress.Utils.Serializing;
using System;
using ComponentModel = System.ComponentModel;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid {
	public class AutoCompleteColumn : TextColumnBase {
		/// <summary>
		/// Registered two-way, so a binding on NoSuggestionsText can also receive values written to
		/// the column.
		/// </summary>
		public static readonly BindableProperty NoSuggestionsTextProperty = BindingUtils.Instance.CreateBindableProperty(
			(AutoCompleteColumn t) => t.NoSuggestionsText, defaultBindingMode: BindingMode.TwoWay);

		/// <summary>
		/// Gets or sets the text to display when the AutoCompleteEdit does not match any suggested options.
		/// </summary>
		[XtraSerializableProperty]
		public string NoSuggestionsText {
			get { return (string)GetValue(NoSuggestionsTextProperty); }
			set { SetValue(NoSuggestionsTextProperty, value); }
		}

		/// <summary>
		/// Starts as the default LoadingProgressMode value and is copied to each editor when it is
		/// set up.
		/// </summary>
		public static readonly BindableProperty LoadingProgressModeProperty = BindableRegistrar<AutoCompleteColumn>
			.Register(t => t.LoadingProgressMode)
			.WithDefaultValue(default(LoadingProgressMode))
			.AsProperty();

		/// <summary>
		/// Gets or sets a control that notifies a user that a control is loading its content.
		/// </summary>
		[XtraSerializableProperty]
		[ComponentModel.Browsable(false)]
		[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
		public LoadingProgressMode LoadingProgressMode {
			get { return (LoadingProgressMode)GetValue(LoadingProgressModeProperty); }
			set { SetValue(LoadingProgressModeProperty, value); }
		}

		[ComponentModel.Browsable(false)]
		[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
		public event EventHandler<AutoCompleteColumnTextChangedEventArgs> TextChanged;

		public static readonly BindableProperty ItemsSourceProviderProperty = BindableRegistrar<AutoCompleteColumn>
			.Register(t => t.ItemsSourceProvider)
			.AsProperty();

		/// <summary>
		/// Gets or sets a provider user to populate the AutoCompleteEdit with suggested items.
		/// </summary>
		public ItemsSourceProviderBase ItemsSourceProvider {
			get { return (ItemsSourceProviderBase)GetValue(ItemsSourceProviderProperty); }
			set { SetValue(ItemsSourceProviderProperty, value); }
		}

		/// <summary>
		/// The auto filter row compares the cell value for equality with the typed text by default.
		/// </summary>
		protected override AutoFilterCondition DefaultAutoFilterCondition { get { return AutoFilterCondition.Equals; } }

		public static readonly BindableProperty DisplayMemberProperty = BindingUtils.Instance.CreateBindableProperty(
			(AutoCompleteColumn o) => o.DisplayMember, defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Gets or sets the name of the property displayed itemsEditBase.
		/// </summary>
		[XtraSerializableProperty]
		public string DisplayMember {
			get { return (string)GetValue(DisplayMemberProperty); }
			set { SetValue(DisplayMemberProperty, value); }
		}

		public static readonly BindableProperty SubmitIconVisibilityProperty = BindingUtils.Instance.CreateBindableProperty(
			(AutoCompleteColumn t) => t.SubmitIconVisibility, default(IconVisibility), BindingMode.OneWay);

		/// <summary>
		/// Gets or sets a value that indicates whether the submit icon is visible in the text view.
		/// </summary>
		[XtraSerializableProperty]
		public IconVisibility SubmitIconVisibility {
			get { return (IconVisibility)GetValue(SubmitIconVisibilityProperty); }
			set { SetValue(SubmitIconVisibilityProperty, value); }
		}

		/// <summary>
		/// Returns before allocating event arguments when no handler is attached.
		/// </summary>
		internal void RaiseTextChanged(AutoCompleteEdit editor, AutoCompleteEditTextChangeReason reason) {
			if(TextChanged == null)
				return;
			AutoCompleteColumnTextChangedEventArgs e = new AutoCompleteColumnTextChangedEventArgs(editor, reason);
			TextChanged(this, e);
		}
		protected override Type GetComparerPropertyType() {
			return GetComparerPropertyTypeCore();
		}

		/// <summary>
		/// Rows are grouped by their exact value, whatever interval other columns would use.
		/// </summary>
		protected override ColumnGroupInterval CalculateActualColumnGroupInterval() {
			return ColumnGroupInterval.Value;
		}

		void OnEditorTextChanged(object sender, AutoCompleteEditTextChangedEventArgs e) {
			RaiseTextChanged(sender as AutoCompleteEdit, e.Reason);
		}

		#region CreateEditableView
		/// <summary>
		/// The edit value is always the editor's text string, so the column gives back text
		/// whatever the type of the bound field.
		/// </summary>
		internal override object GetEditValue(VisualElement editableView) {
			return (editableView as AutoCompleteEdit).Text;
		}
		/// <summary>
		/// A null value clears the editor, and any other value shows its ToString result, so 42
		/// becomes "42".
		/// </summary>
		internal override void UpdateEditableViewContent(VisualElement editableView, object value) {
			(editableView as AutoCompleteEdit).Text = value == null ? null : value.ToString();
		}
		protected override VisualElement GetEditableViewCore(int rowHandle) {
			return new AutoCompleteEdit();
		}
		/// <summary>
		/// The submit icon is set before the base common setup runs.
		/// </summary>
		protected override void SetupEditableViewCommon(VisualElement editableView, int rowHandle) {
			(editableView as AutoCompleteEdit).SubmitIcon = ImageSource.FromFile("grid_searchicon");
			base.SetupEditableViewCommon(editableView, rowHandle);
		}
		/// <summary>
		/// Values are copied once, not bound, so later changes to the column's properties do not
		/// reach an editor that already exists. Each call adds two TextChanged handlers to the
		/// editor.
		/// </summary>
		protected override void SetupEditableViewSpecific(VisualElement editableView, int rowHandle) {
			(editableView as AutoCompleteEdit).DropDownItemPadding = new Thickness(5, 0, 5, 0);
			(editableView as AutoCompleteEdit).NoSuggestionsText = this.NoSuggestionsText;
			(editableView as AutoCompleteEdit).LoadingProgressMode = this.LoadingProgressMode;
			(editableView as AutoCompleteEdit).DisplayMember = this.DisplayMember;
			(editableView as AutoCompleteEdit).ItemsSourceProvider = this.ItemsSourceProvider;
			(editableView as AutoCompleteEdit).SubmitIconVisibility = this.SubmitIconVisibility;
			(editableView as AutoCompleteEdit).TextChanged += OnEditorTextChanged;
			(editableView as AutoCompleteEdit).TextChanged += (s, e) => OnValueChanged(s, EventArgs.Empty);
		}
		/// <summary>
		/// The drop-down items take the font size, family, attributes and color that the editor's
		/// text has at the time of this call.
		/// </summary>
		protected override void UpdateEditableViewAppearanceSpecific(VisualElement editableView, CellStyle cellStyle) {
			(editableView as AutoCompleteEdit).DropDownItemFontSize = (editableView as AutoCompleteEdit).TextFontSize;
			(editableView as AutoCompleteEdit).DropDownItemFontFamily = (editableView as AutoCompleteEdit).TextFontFamily;
			(editableView as AutoCompleteEdit).DropDownItemFontAttributes = (editableView as AutoCompleteEdit).TextFontAttributes;
			(editableView as AutoCompleteEdit).DropDownItemTextColor = (editableView as AutoCompleteEdit).TextColor;
		}
		/// <summary>
		/// Runs the base auto filter setup first and then makes each text change report a new
		/// editor value for filtering.
		/// </summary>
		protected override void SetupEditableViewForAutoFilter(VisualElement editableView) {
			base.SetupEditableViewForAutoFilter(editableView);
			(editableView as AutoCompleteEdit).TextChanged += (s, e) => OnEditorValueChanged(s as VisualElement);
		}
		#endregion CreateEditableView

		/// <summary>
		/// Double dispatch: the visitor's overload for AutoCompleteColumn is chosen.
		/// </summary>
		internal override void Accept(Model.IGridColumnVisitor visitor) {
			visitor.Visit(this);
		}
	}
}
