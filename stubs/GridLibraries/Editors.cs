// Stands in for the editors library: AutoCompleteEdit as a plain Xamarin.Forms view holding its settings (no drop-down, no suggestions).
using System;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
	public enum AutoCompleteEditTextChangeReason { UserInput, ProgrammaticChange }
	public enum LoadingProgressMode { Auto, Manual }
	public enum IconVisibility { Auto, Always, Never }
	/// <summary>
	/// Supplies suggestions to an AutoCompleteEdit.
	/// </summary>
	public class ItemsSourceProviderBase {
	}
	public class AutoCompleteEditTextChangedEventArgs : EventArgs {
		public AutoCompleteEditTextChangedEventArgs(AutoCompleteEditTextChangeReason reason) {
			Reason = reason;
		}
		public AutoCompleteEditTextChangeReason Reason { get; }
	}
	public class AutoCompleteEdit : View {
		string text;

		/// <summary>
		/// Setting Text from code is a ProgrammaticChange; TextChanged is raised only when the text
		/// really changes.
		/// </summary>
		public string Text {
			get { return text; }
			set { SetText(value, AutoCompleteEditTextChangeReason.ProgrammaticChange); }
		}
		/// <summary>
		/// Changes the text for the given reason; a native view reports typing with UserInput.
		/// </summary>
		public void SetText(string value, AutoCompleteEditTextChangeReason reason) {
			if(text == value)
				return;
			text = value;
			TextChanged?.Invoke(this, new AutoCompleteEditTextChangedEventArgs(reason));
		}
		public event EventHandler<AutoCompleteEditTextChangedEventArgs> TextChanged;

		public string DisplayMember { get; set; }
		public ItemsSourceProviderBase ItemsSourceProvider { get; set; }
		public LoadingProgressMode LoadingProgressMode { get; set; }
		public string NoSuggestionsText { get; set; }
		public ImageSource SubmitIcon { get; set; }
		public IconVisibility SubmitIconVisibility { get; set; }
		public Color TextColor { get; set; } = Color.Default;
		public FontAttributes TextFontAttributes { get; set; }
		public string TextFontFamily { get; set; }
		public double TextFontSize { get; set; }
		public Color DropDownItemTextColor { get; set; } = Color.Default;
		public FontAttributes DropDownItemFontAttributes { get; set; }
		public string DropDownItemFontFamily { get; set; }
		public double DropDownItemFontSize { get; set; }
		public Thickness DropDownItemPadding { get; set; }
	}
}
