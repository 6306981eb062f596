// Stands in for the grid's core library: initializer, theme manager, and the internal row, group, summary, platform and bindable-property helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Core {
	public static class Initializer {
		/// <summary>
		/// Nothing in this stand-in needs setting up before use; the call is kept so the grid's own
		/// initializer has its target.
		/// </summary>
		public static void Init() {
		}
	}
}

namespace DevExpress.XamarinForms.Core.Themes {
	public static class ThemeManager {
		/// <summary>
		/// True while a theme is being applied; styled controls skip pushing appearance meanwhile.
		/// </summary>
		public static bool IsRefreshing { get; set; }
		public static event EventHandler ThemeUpdated;
		/// <summary>
		/// Tells the subscribed controls that the theme has changed.
		/// </summary>
		public static void RaiseThemeUpdated() {
			ThemeUpdated?.Invoke(null, EventArgs.Empty);
		}
	}
}

namespace DevExpress.XamarinForms.Core.Internal {
	public interface IDataController {
		int GetRowHandleByVisibleIndex(int visibleIndex);
		int GetVisibleIndexByRowHandle(int rowHandle);
	}
	public static class VisibleIndexHelper {
		public static int GetRowHandleByVisibleIndex(int visibleIndex, IDataController controller) {
			return controller.GetRowHandleByVisibleIndex(visibleIndex);
		}
		public static int GetVisibleIndexByRowHandle(int rowHandle, IDataController controller) {
			return controller.GetVisibleIndexByRowHandle(rowHandle);
		}
	}
	/// <summary>
	/// A row of the data source. SetFieldValue returns a validation message; null or empty means
	/// the value was accepted.
	/// </summary>
	public interface IDataSourceRow {
		int RowHandle { get; set; }
		object DataObject { get; }
		string SetFieldValue(string fieldName, object value);
		object GetFieldValue(string fieldName);
		bool CanGetFieldValue(string fieldName);
		T GetFieldValueGeneric<T>(string fieldName);
	}
	public interface IGroupInfo {
		string FieldName { get; }
		int GroupRowHandle { get; }
		object GroupValue { get; }
		object ObjectValue { get; }
		bool IsCollapsed { get; }
		IList<DataSummary> Summaries { get; }
	}
	public class DataSummary {
		public string FieldName { get; set; }
		public bool IsGroupSummary { get; set; }
		public object Value { get; set; }
		public object GetSummaryValue() => Value;
	}
	/// <summary>
	/// A data source that computes unbound columns; the grid only tests for this type.
	/// </summary>
	public class UnboundColumnsDataSource {
	}
	public class InternalCollectionChangedEventArgs : EventArgs {
		public InternalCollectionChangedEventArgs(IList newItems, IList oldItems) {
			NewItems = newItems;
			OldItems = oldItems;
		}
		public IList NewItems { get; }
		public IList OldItems { get; }
	}
	/// <summary>
	/// A dictionary that raises ValueChanged with the key on every write through its indexer (also
	/// when used as IDictionary).
	/// </summary>
	public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDictionary<TKey, TValue> {
		public event EventHandler<ObservableDictionaryEventHandlerArgs> ValueChanged;
		public new TValue this[TKey key] {
			get { return base[key]; }
			set {
				base[key] = value;
				ValueChanged?.Invoke(this, new ObservableDictionaryEventHandlerArgs(key));
			}
		}
		public class ObservableDictionaryEventHandlerArgs : EventArgs {
			public ObservableDictionaryEventHandlerArgs(TKey key) {
				Key = key;
			}
			public TKey Key { get; }
		}
	}
	public static class PlatformHelper {
		public enum Platforms { Unknown, Android, iOS }
		/// <summary>
		/// From Device.RuntimePlatform; Unknown when Xamarin.Forms is not initialized.
		/// </summary>
		public static Platforms Platform {
			get {
				try {
					return Device.RuntimePlatform == Device.iOS ? Platforms.iOS : Device.RuntimePlatform == Device.Android ? Platforms.Android : Platforms.Unknown;
				}
				catch(InvalidOperationException) {
					return Platforms.Unknown;
				}
			}
		}
	}
	/// <summary>
	/// Creates a BindableProperty named after the property in the lambda, of its type, declared
	/// by the lambda's parameter type.
	/// </summary>
	public class BindingUtils {
		public static BindingUtils Instance { get; } = new BindingUtils();
		public BindableProperty CreateBindableProperty<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> property, TProperty defaultValue = default(TProperty), BindingMode defaultBindingMode = BindingMode.OneWay) {
			return BindableProperty.Create(NameOf(property), typeof(TProperty), typeof(TOwner), defaultValue, defaultBindingMode);
		}
		internal static string NameOf(LambdaExpression property) {
			return ((MemberExpression)property.Body).Member.Name;
		}
	}
	public static class BindableRegistrar<TOwner> {
		public static Builder<TProperty> Register<TProperty>(Expression<Func<TOwner, TProperty>> property) {
			return new Builder<TProperty>(BindingUtils.NameOf(property));
		}
		public class Builder<TProperty> {
			readonly string name;
			TProperty defaultValue;

			internal Builder(string name) {
				this.name = name;
			}
			public Builder<TProperty> WithDefaultValue(TProperty value) {
				defaultValue = value;
				return this;
			}
			public BindableProperty AsProperty() {
				return BindableProperty.Create(name, typeof(TProperty), typeof(TOwner), defaultValue);
			}
		}
	}
}
