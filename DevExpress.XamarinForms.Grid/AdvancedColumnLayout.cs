/*
 * Keeps two lazily created collections of column and row definitions and raises LayoutChanged when
 * either collection changes or when a column's Width or a row's Height changes. The collection
 * class subscribes to each item's PropertyChanged and forwards it, and it gives each item the
 * layout's BindingContext. The serialization helpers rebuild single definitions from their string
 * form.
 */
using DevExpress.Utils.Serializing;
using Xamarin.Forms;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Resources;

namespace DevExpress.XamarinForms.DataGrid {
	public class AdvancedColumnLayout : BindableObject {
		/// <summary>
		/// Created on the first read of ColumnDefinitions, so the handlers below are attached only
		/// once.
		/// </summary>
		LayoutItemCollection<ColumnDefinition> columnDefinitions;
		LayoutItemCollection<RowDefinition> rowDefinitions;

		[XtraSerializableProperty(XtraSerializationVisibility.Content, true, false, true)]
		public ObservableCollection<ColumnDefinition> ColumnDefinitions {
			// Creating the collection inside the getter lets the code below cast ColumnDefinitions
			// to LayoutItemCollection without a check.
			get {
				if(columnDefinitions == null) {
					columnDefinitions = new LayoutItemCollection<ColumnDefinition>();
					columnDefinitions.CollectionChanged += OnItemDefinitionsCollectionChanged;
					columnDefinitions.ItemPropertyChanged += OnColumnDefinitionPropertyChanged;
				}
				return columnDefinitions;
			}
		}
		[XtraSerializableProperty(XtraSerializationVisibility.Content, true, false, true)]
		public ObservableCollection<RowDefinition> RowDefinitions {
			get {
				if(rowDefinitions == null) {
					rowDefinitions = new LayoutItemCollection<RowDefinition>();
					rowDefinitions.CollectionChanged += OnItemDefinitionsCollectionChanged;
					rowDefinitions.ItemPropertyChanged += OnRowDefinitionPropertyChanged;
				}
				return rowDefinitions;
			}
		}
		/// <summary>
		/// Reading both properties here creates any collection that does not exist yet, so a new
		/// BindingContext reaches every current item and is kept for items added later.
		/// </summary>
		protected override void OnBindingContextChanged() {
			base.OnBindingContextChanged();
			((LayoutItemCollection<ColumnDefinition>)ColumnDefinitions).BindingContext = BindingContext;
			((LayoutItemCollection<RowDefinition>)RowDefinitions).BindingContext = BindingContext;
		}
		public event EventHandler LayoutChanged;
		protected internal virtual void RaiseChanged() {
			if(LayoutChanged != null)
				LayoutChanged(this, EventArgs.Empty);
		}
		/// <summary>
		/// Shared by both collections and called for adds, removes, replacements, moves and resets
		/// alike.
		/// </summary>
		void OnItemDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			RaiseChanged();
		}
		/// <summary>
		/// The sender is the collection, not the definition, because LayoutItemCollection forwards
		/// events with itself as sender; property changes other than Width do not raise
		/// LayoutChanged.
		/// </summary>
		void OnColumnDefinitionPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName == ColumnDefinition.WidthProperty.PropertyName)
				RaiseChanged();
		}
		void OnRowDefinitionPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(e.PropertyName == RowDefinition.HeightProperty.PropertyName)
				RaiseChanged();
		}

		#region Serialization
		/// <summary>
		/// GridLengthTypeConverter parses the stored text, so "2*" becomes a star length of 2. A
		/// null item or value yields null, and a value that is not a string fails the cast.
		/// </summary>
		internal object XtraCreateColumnDefinitionsItem(XtraItemEventArgs e) {
			if(e.Item != null && e.Item.Value != null) {
				ColumnDefinition columnDefinition = new ColumnDefinition();
				GridLengthTypeConverter typeConverter = new GridLengthTypeConverter();
				columnDefinition.Width = (GridLength)typeConverter.ConvertFromInvariantString((string)e.Item.Value);
				return columnDefinition;
			}
			return null;
		}
		internal object XtraCreateRowDefinitionsItem(XtraItemEventArgs e) {
			if(e.Item != null && e.Item.Value != null) {
				RowDefinition rowDefinition = new RowDefinition();
				GridLengthTypeConverter typeConverter = new GridLengthTypeConverter();
				rowDefinition.Height = (GridLength)typeConverter.ConvertFromInvariantString((string)e.Item.Value);
				return rowDefinition;
			}
			return null;
		}
		#endregion Serialization
	}
	/// <summary>
	/// Keeps each item's PropertyChanged subscription and BindingContext in step with its
	/// membership in the collection.
	/// </summary>
	class LayoutItemCollection<T> : ObservableCollection<T> where T : BindableObject {
		object bindingContext;
		public object BindingContext {
			get { return bindingContext; }
			set {
				// A reference comparison; assigning the same context again does not walk the
				// items.
				if(bindingContext == value)
					return;
				bindingContext = value;
				foreach(T item in this)
					item.BindingContext = bindingContext;
			}
		}
		public event PropertyChangedEventHandler ItemPropertyChanged;
		/// <summary>
		/// The item is attached before the base insert, which raises CollectionChanged, so
		/// listeners already see it with the context and the subscription.
		/// </summary>
		protected override void InsertItem(int index, T item) {
			OnItemAdded(item);
			base.InsertItem(index, item);
		}
		/// <summary>
		/// The outgoing item is detached before it is replaced, so it stops forwarding property
		/// changes.
		/// </summary>
		protected override void SetItem(int index, T item) {
			OnItemRemoved(this[index]);
			base.SetItem(index, item);
			OnItemAdded(item);
		}
		protected override void RemoveItem(int index) {
			OnItemRemoved(this[index]);
			base.RemoveItem(index);
		}
		/// <summary>
		/// Items are detached before the base clear because the list is empty once the base call
		/// returns.
		/// </summary>
		protected override void ClearItems() {
			for(int i = 0; i < Count; i++)
				OnItemRemoved(this[i]);
			base.ClearItems();
		}
		void OnItemAdded(T item) {
			item.BindingContext = BindingContext;
			item.PropertyChanged += OnItemPropertyChanged;
		}
		void OnItemRemoved(T item) {
			item.PropertyChanged -= OnItemPropertyChanged;
			item.BindingContext = null;
		}
		/// <summary>
		/// Re-raised with the collection as sender, so listeners cannot tell which item changed.
		/// </summary>
		void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(ItemPropertyChanged != null)
				ItemPropertyChanged(this, e);
		}
	}
}
