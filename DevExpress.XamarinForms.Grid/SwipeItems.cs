using System.ComponentModel;
using DevExpress.Utils.Serializing;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid {
	/// <summary>
	/// An action shown when a row is swiped. Its colors and width override the grid's swipe item
	/// style where they are set.
	/// </summary>
	public partial class SwipeItem : BindableObject {
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(SwipeItem), Color.Default);
		public static readonly BindableProperty FontColorProperty = BindableProperty.Create(nameof(FontColor), typeof(Color), typeof(SwipeItem), Color.Default);
		public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(SwipeItem), 100d);

		string caption;

		[XtraSerializableProperty]
		public string Caption {
			get { return caption; }
			set {
				if(caption == value)
					return;
				caption = value;
				OnPropertyChanged();
			}
		}
		public Color BackgroundColor {
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}
		public Color FontColor {
			get { return (Color)GetValue(FontColorProperty); }
			set { SetValue(FontColorProperty, value); }
		}
		public double Width {
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}
	}

	/// <summary>
	/// Swipe items of one side of the rows.
	/// </summary>
	public partial class SwipeItemCollection : UniqueItemCollection<SwipeItem> {
		/// <summary>
		/// The first item with the caption; null when there is none.
		/// </summary>
		public SwipeItem GetSwipeItemByCaption(string caption) {
			foreach(var item in this) {
				if(item != null && item.Caption == caption)
					return item;
			}
			return null;
		}
	}

	/// <summary>
	/// What the native view shows for a swipe item of a row.
	/// </summary>
	public partial class SwipeItemData {
		public SwipeItemData(SwipeItem swipeItem, object item) {
			SwipeItem = swipeItem;
			Item = item;
		}
		public SwipeItem SwipeItem { get; private set; }
		public object Item { get; private set; }
	}

	/// <summary>
	/// Data for SwipeItemShowing; a handler sets Cancel to hide the item for this row.
	/// </summary>
	public partial class SwipeItemEventArgs : CancelEventArgs {
		public SwipeItemEventArgs(int rowIndex, bool isStartSwipeItem, SwipeItem swipeItem, object item) {
			RowIndex = rowIndex;
			IsStartSwipeItem = isStartSwipeItem;
			SwipeItem = swipeItem;
			Item = item;
		}
		public int RowIndex { get; private set; }
		public bool IsStartSwipeItem { get; private set; }
		public SwipeItem SwipeItem { get; private set; }
		public object Item { get; private set; }
	}
}
