/*
 * Maps each grid string identifier to its built-in text, which GetString returns; the group
 * caption format is the only identifier defined.
 */
namespace DevExpress.XamarinForms.DataGrid.Localization {
	public enum GridStringId { GroupCaptionDisplayFormat }
	/// <summary>
	/// GroupCaptionDisplayFormat: {0} = column caption, {1} = group value text.
	/// </summary>
	public static partial class GridLocalizer {
		public static string GetString(GridStringId id) {
			switch(id) {
				case GridStringId.GroupCaptionDisplayFormat:
					return "{0}: {1}";
			}
			// An identifier with no case gets an empty string rather than an exception.
			return string.Empty;
		}
	}
}
