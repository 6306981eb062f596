/*
 * Forwards grid initialization to the core Initializer.Init.
 */
using Xamarin.Forms.Internals;

namespace DevExpress.XamarinForms.DataGrid {
	[Preserve(AllMembers = true)]
	public static class Initializer {
		public static void Init() {
			Core.Initializer.Init();
		}
	}
}
