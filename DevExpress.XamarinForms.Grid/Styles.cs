/*
 * Defines the grid's appearance styles as Xamarin.Forms bindable objects. Every style property is
 * made through StyleBase.Create, which adds it to one shared list and gives it one change
 * callback. A change of any such property calls the subclass's OnStyleChanged with the owning
 * IStyledElement. Each concrete style passes that on to its own owner method: cell, column header,
 * total summary, group row or swipe item. Styles made with the public parameterless constructor
 * have no owner, so their changes notify nobody until StyledElement is set. Clone walks the shared
 * list and copies the explicitly set values that apply to the instance's type.
 */
using System;
using System.Collections.Generic;
using DevExpress.Utils.Serializing;
using DevExpress.XamarinForms.DataGrid.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid {
	/// <summary>
	/// Appearance settings of a grid element. A change of a setting is reported to the grid that
	/// owns the style (StyledElement). Clone copies the settings that are set, and no owner.
	/// </summary>
	public abstract partial class StyleBase : Element {
		/// <summary>
		/// Holds every property built through Create, for all style classes together. It must stay
		/// above the property fields: static initializers run in text order, and Create adds to
		/// this list, so a null list there would throw.
		/// </summary>
		static readonly List<BindableProperty> properties = new List<BindableProperty>();
		public static readonly BindableProperty BackgroundColorProperty = Create(nameof(BackgroundColor), typeof(StyleBase), Color.Default);
		public static readonly BindableProperty FontColorProperty = Create(nameof(FontColor), typeof(StyleBase), Color.Default);
		/// <summary>
		/// The default value's type fixes T in Create and so the property's type. Writing 14d
		/// rather than 14 keeps FontSize a double, so the (double) cast in its getter works.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty = Create(nameof(FontSize), typeof(StyleBase), 14d);
		public static readonly BindableProperty FontFamilyProperty = Create(nameof(FontFamily), typeof(StyleBase), (string)null);
		public static readonly BindableProperty FontAttributesProperty = Create(nameof(FontAttributes), typeof(StyleBase), FontAttributes.None);
		public static readonly BindableProperty TextDecorationsProperty = Create(nameof(TextDecorations), typeof(StyleBase), TextDecorations.None);

		protected StyleBase() {
		}
		/// <summary>
		/// The concrete styles' internal constructors use this to bind the style to the element
		/// that is told of its changes.
		/// </summary>
		protected StyleBase(IStyledElement owner) {
			StyledElement = owner;
		}
		/// <summary>
		/// Null for a style made without an owner; OnStylePropertyChanged then skips the
		/// notification.
		/// </summary>
		internal IStyledElement StyledElement { get; set; }
		[XtraSerializableProperty]
		public Color BackgroundColor {
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}
		[XtraSerializableProperty]
		public Color FontColor {
			get { return (Color)GetValue(FontColorProperty); }
			set { SetValue(FontColorProperty, value); }
		}
		[XtraSerializableProperty]
		public double FontSize {
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}
		[XtraSerializableProperty]
		public string FontFamily {
			get { return (string)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}
		[XtraSerializableProperty]
		public FontAttributes FontAttributes {
			get { return (FontAttributes)GetValue(FontAttributesProperty); }
			set { SetValue(FontAttributesProperty, value); }
		}
		[XtraSerializableProperty]
		public TextDecorations TextDecorations {
			get { return (TextDecorations)GetValue(TextDecorationsProperty); }
			set { SetValue(TextDecorationsProperty, value); }
		}
		public object Clone() {
			// Activator.CreateInstance needs a public parameterless constructor on the runtime
			// type, which each concrete style here has.
			var result = (StyleBase)Activator.CreateInstance(GetType());
			foreach(var property in properties) {
				// The shared list also holds other style classes' properties, so the DeclaringType
				// check drops those this instance does not have, and IsSet skips values left at
				// their default. Example: a ColumnHeaderStyle with only FontSize 16 set skips
				// CellStyle.SelectionColor (wrong type) and BorderColor (not set), so only
				// FontSize is copied.
				if(property.DeclaringType.IsInstanceOfType(this) && IsSet(property))
					result.SetValue(property, GetValue(property));
			}
			// The SetValue calls on the copy fired the change callback, but with no owner nothing
			// was notified.
			return result;
		}
		/// <summary>
		/// Tells the owner that this kind of style changed.
		/// </summary>
		protected abstract void OnStyleChanged(IStyledElement owner);
		/// <summary>
		/// Derived styles call this for their own static fields and pass their own type as
		/// declaringType; that is what lets Clone's type filter work.
		/// </summary>
		protected static BindableProperty Create<T>(string name, Type declaringType, T defaultValue) {
			var property = BindableProperty.Create(name, typeof(T), declaringType, defaultValue, propertyChanged: OnStylePropertyChanged);
			properties.Add(property);
			return property;
		}
		static void OnStylePropertyChanged(BindableObject obj, object oldValue, object newValue) {
			var style = (StyleBase)obj;
			// Owner-less styles, made by the public constructors or by Clone, change silently.
			if(style.StyledElement != null)
				style.OnStyleChanged(style.StyledElement);
		}
	}

	/// <summary>
	/// Row borders, lines and padding.
	/// </summary>
	public abstract partial class RowStyleBase : StyleBase {
		/// <summary>
		/// The cell, column header, total summary and group row styles share these; SwipeItemStyle
		/// derives from StyleBase directly and lacks them.
		/// </summary>
		public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), typeof(RowStyleBase), Color.Default);
		public static readonly BindableProperty BottomBorderColorProperty = Create(nameof(BottomBorderColor), typeof(RowStyleBase), Color.Default);
		public static readonly BindableProperty HorizontalLineThicknessProperty = Create(nameof(HorizontalLineThickness), typeof(RowStyleBase), 0d);
		public static readonly BindableProperty PaddingProperty = Create(nameof(Padding), typeof(RowStyleBase), default(Thickness));

		protected RowStyleBase() {
		}
		protected RowStyleBase(IStyledElement owner) : base(owner) {
		}
		[XtraSerializableProperty]
		public Color BorderColor {
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}
		[XtraSerializableProperty]
		public Color BottomBorderColor {
			get { return (Color)GetValue(BottomBorderColorProperty); }
			set { SetValue(BottomBorderColorProperty, value); }
		}
		[XtraSerializableProperty]
		public double HorizontalLineThickness {
			get { return (double)GetValue(HorizontalLineThicknessProperty); }
			set { SetValue(HorizontalLineThicknessProperty, value); }
		}
		[XtraSerializableProperty]
		public Thickness Padding {
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}
	}

	public partial class CellStyle : RowStyleBase {
		/// <summary>
		/// Only CellStyle has these, so Clone copies them only from a CellStyle.
		/// </summary>
		public static readonly BindableProperty SelectionColorProperty = Create(nameof(SelectionColor), typeof(CellStyle), Color.Default);
		public static readonly BindableProperty SelectionFontColorProperty = Create(nameof(SelectionFontColor), typeof(CellStyle), Color.Default);
		public static readonly BindableProperty ImagePaddingProperty = Create(nameof(ImagePadding), typeof(CellStyle), default(Thickness));
		public static readonly BindableProperty CheckBoxPaddingProperty = Create(nameof(CheckBoxPadding), typeof(CellStyle), default(Thickness));
		public static readonly BindableProperty CheckBoxColorProperty = Create(nameof(CheckBoxColor), typeof(CellStyle), Color.Default);
		public static readonly BindableProperty CheckedCheckBoxColorProperty = Create(nameof(CheckedCheckBoxColor), typeof(CellStyle), Color.Default);

		public CellStyle() {
		}
		internal CellStyle(IStyledElement owner) : base(owner) {
		}
		[XtraSerializableProperty]
		public Color SelectionColor {
			get { return (Color)GetValue(SelectionColorProperty); }
			set { SetValue(SelectionColorProperty, value); }
		}
		[XtraSerializableProperty]
		public Color SelectionFontColor {
			get { return (Color)GetValue(SelectionFontColorProperty); }
			set { SetValue(SelectionFontColorProperty, value); }
		}
		[XtraSerializableProperty]
		public Thickness ImagePadding {
			get { return (Thickness)GetValue(ImagePaddingProperty); }
			set { SetValue(ImagePaddingProperty, value); }
		}
		[XtraSerializableProperty]
		public Thickness CheckBoxPadding {
			get { return (Thickness)GetValue(CheckBoxPaddingProperty); }
			set { SetValue(CheckBoxPaddingProperty, value); }
		}
		[XtraSerializableProperty]
		public Color CheckBoxColor {
			get { return (Color)GetValue(CheckBoxColorProperty); }
			set { SetValue(CheckBoxColorProperty, value); }
		}
		[XtraSerializableProperty]
		public Color CheckedCheckBoxColor {
			get { return (Color)GetValue(CheckedCheckBoxColorProperty); }
			set { SetValue(CheckedCheckBoxColorProperty, value); }
		}
		/// <summary>
		/// Also runs for changes of inherited properties, because every style property shares one
		/// callback.
		/// </summary>
		protected override void OnStyleChanged(IStyledElement owner) {
			owner.OnCellStyleChanged();
		}
	}

	public partial class ColumnHeaderStyle : RowStyleBase {
		public ColumnHeaderStyle() {
		}
		internal ColumnHeaderStyle(IStyledElement owner) : base(owner) {
		}
		protected override void OnStyleChanged(IStyledElement owner) {
			owner.OnColumnHeaderStyleChanged();
		}
	}

	public partial class TotalSummaryStyle : RowStyleBase {
		public TotalSummaryStyle() {
		}
		internal TotalSummaryStyle(IStyledElement owner) : base(owner) {
		}
		protected override void OnStyleChanged(IStyledElement owner) {
			owner.OnTotalSummaryStyleChanged();
		}
	}

	public partial class GroupRowStyle : RowStyleBase {
		public GroupRowStyle() {
		}
		internal GroupRowStyle(IStyledElement owner) : base(owner) {
		}
		protected override void OnStyleChanged(IStyledElement owner) {
			owner.OnGroupRowStyleChanged();
		}
	}

	public partial class SwipeItemStyle : StyleBase {
		/// <summary>
		/// Swipe items default to a width of 100.
		/// </summary>
		public static readonly BindableProperty WidthProperty = Create(nameof(Width), typeof(SwipeItemStyle), 100d);

		public SwipeItemStyle() {
		}
		internal SwipeItemStyle(IStyledElement owner) : base(owner) {
		}
		[XtraSerializableProperty]
		public double Width {
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}
		protected override void OnStyleChanged(IStyledElement owner) {
			owner.OnSwipeItemStyleChanged();
		}
	}
}
