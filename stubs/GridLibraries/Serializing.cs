// Stands in for the layout serialization library: the serializable-property attribute, item hooks' event args and an XML layout serializer (System.Xml.Linq).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms;

namespace DevExpress.Utils.Serializing {
	public enum XtraSerializationVisibility { Visible, Content, Collection }
	[Flags]
	public enum XtraSerializationFlags { None = 0 }
	/// <summary>
	/// Marks a property saved in a layout. Visible: the value as invariant text; Content: a nested
	/// object (or, when the value is a list, its items); Collection: items restored through the
	/// owner's hooks. Of the three flags only the last one is read: ClearCollection. Lower Order
	/// is saved and restored first.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializableProperty : Attribute {
		public XtraSerializableProperty() {
		}
		public XtraSerializableProperty(XtraSerializationVisibility visibility, bool createItem, bool unused, bool clearCollection, int order = 0, XtraSerializationFlags flags = XtraSerializationFlags.None) {
			Visibility = visibility;
			ClearCollection = clearCollection;
			Order = order;
		}
		public XtraSerializationVisibility Visibility { get; }
		public bool ClearCollection { get; }
		public int Order { get; }
	}
	/// <summary>
	/// One saved property or item: Value is its text (null when it has children), or, once an item
	/// is created, the item itself; ChildProperties are its saved properties.
	/// </summary>
	public class XtraPropertyInfo {
		public XtraPropertyInfo(string name, object value) {
			Name = name;
			Value = value;
		}
		public string Name { get; }
		public object Value { get; set; }
		public XtraPropertyInfoCollection ChildProperties { get; } = new XtraPropertyInfoCollection();
	}
	public class XtraPropertyInfoCollection : List<XtraPropertyInfo> {
		/// <summary>
		/// The child with the given name, or null.
		/// </summary>
		public XtraPropertyInfo this[string name] => Find(p => p.Name == name);
	}
	public class XtraItemEventArgs : EventArgs {
		public XtraItemEventArgs(XtraPropertyInfo item) {
			Item = item;
		}
		public XtraPropertyInfo Item { get; }
	}
	public class XtraSetItemIndexEventArgs : EventArgs {
		public XtraSetItemIndexEventArgs(XtraPropertyInfo item) {
			Item = item;
		}
		public XtraPropertyInfo Item { get; }
	}
	public class OptionsLayoutBase {
	}
	public interface IXtraSerializableLayoutEx {
		bool AllowProperty(OptionsLayoutBase options, string propertyName, int id);
		void ResetProperties(OptionsLayoutBase options);
	}
}

namespace DevExpress.Utils.Serializing.Helpers {
	public interface IXtraSupportDeserializeCollection {
		void BeforeDeserializeCollection(string propertyName, XtraItemEventArgs e);
		bool ClearCollection(string propertyName, XtraItemEventArgs e);
		void AfterDeserializeCollection(string propertyName, XtraItemEventArgs e);
	}
	/// <summary>
	/// Saves the [XtraSerializableProperty] properties of an object as XML under a root element
	/// with the serializer's name, and restores them. Values are converted with the Xamarin.Forms
	/// type converter of the type where it has one (Color, Thickness, GridLength...), else with
	/// the System.ComponentModel one; a value that cannot come back from text is not saved.
	/// </summary>
	public class XmlXtraSerializer {
		const string ItemName = "Item";
		readonly string name;
		readonly OptionsLayoutBase options = new OptionsLayoutBase();

		public XmlXtraSerializer(string name) {
			this.name = name;
		}
		/// <summary>
		/// Held for the caller; values are converted with type converters only.
		/// </summary>
		public object CustomObjectConverter { get; set; }

		public void SerializeObject(object obj, Stream stream) {
			var root = new XElement(name);
			Save(obj, root);
			using(XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
				new XDocument(root).Save(writer);
		}
		/// <summary>
		/// A layout-aware object is first reset (IXtraSerializableLayoutEx.ResetProperties); then
		/// every saved property is set back. A property missing from the XML is left as it is.
		/// </summary>
		public void DeserializeObject(object obj, Stream stream) {
			XtraPropertyInfo info = Read(XDocument.Load(stream, LoadOptions.PreserveWhitespace).Root);
			var layout = obj as IXtraSerializableLayoutEx;
			layout?.ResetProperties(options);
			Restore(obj, info, layout != null);
		}

		IEnumerable<(PropertyInfo Property, XtraSerializableProperty Attribute)> Properties(object obj) {
			var layout = obj as IXtraSerializableLayoutEx;
			return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Select(p => (Property: p, Attribute: (XtraSerializableProperty)Attribute.GetCustomAttribute(p, typeof(XtraSerializableProperty), true)))
				.Where(x => x.Attribute != null && (layout == null || layout.AllowProperty(options, x.Property.Name, -1)))
				.OrderBy(x => x.Attribute.Order).ToList();
		}

		#region Save
		void Save(object obj, XElement element) {
			foreach(var (property, attribute) in Properties(obj)) {
				object value = property.GetValue(obj);
				if(attribute.Visibility == XtraSerializationVisibility.Visible) {
					string text = ToText(value);
					if(text != null)
						element.Add(new XElement(property.Name, text));
				}
				else if(value != null) {
					var child = new XElement(property.Name);
					element.Add(child);
					if(attribute.Visibility == XtraSerializationVisibility.Content && !(value is IEnumerable))
						Save(value, child);
					else
						SaveItems((IEnumerable)value, child);
				}
			}
		}
		/// <summary>
		/// Column and row definitions are saved as their GridLength text ("2*", "Auto", "100").
		/// Other items save their own properties (an item that must be recreated by type saves
		/// its type name itself).
		/// </summary>
		void SaveItems(IEnumerable items, XElement element) {
			foreach(object item in items) {
				if(item == null)
					continue;
				var child = new XElement(ItemName);
				element.Add(child);
				object length = item is ColumnDefinition column ? column.Width : item is RowDefinition row ? (object)row.Height : null;
				if(length != null) {
					child.Value = length is GridLength g && g.IsAuto ? "Auto" : ToText(length);
					continue;
				}
				Save(item, child);
			}
		}
		#endregion

		#region Restore
		static XtraPropertyInfo Read(XElement element) {
			var info = new XtraPropertyInfo(element.Name.LocalName, element.HasElements ? null : element.Value);
			foreach(XElement child in element.Elements())
				info.ChildProperties.Add(Read(child));
			return info;
		}
		/// <summary>
		/// After a reset, a collection the reset cleared but the XML lacks still gets its
		/// AfterDeserializeCollection, so the owner is never left between Before and After.
		/// </summary>
		void Restore(object obj, XtraPropertyInfo info, bool wasReset) {
			foreach(var (property, attribute) in Properties(obj)) {
				XtraPropertyInfo child = info.ChildProperties[property.Name];
				if(child == null) {
					if(wasReset && attribute.Visibility == XtraSerializationVisibility.Collection && attribute.ClearCollection)
						(obj as IXtraSupportDeserializeCollection)?.AfterDeserializeCollection(property.Name, null);
					continue;
				}
				switch(attribute.Visibility) {
					case XtraSerializationVisibility.Visible:
						if(property.CanWrite)
							property.SetValue(obj, FromText(child.Value as string, property.PropertyType));
						break;
					case XtraSerializationVisibility.Content:
						RestoreContent(obj, property, child);
						break;
					default:
						RestoreCollection(obj, property.Name, property.GetValue(obj) as IList, child);
						break;
				}
			}
		}
		/// <summary>
		/// The owner's XtraCreate&lt;Property&gt; makes the object (null skips it); without that hook
		/// the current value is restored in place. The object's own properties are restored before
		/// a created object is assigned.
		/// </summary>
		void RestoreContent(object owner, PropertyInfo property, XtraPropertyInfo info) {
			MethodInfo create = Hook(owner, "XtraCreate" + property.Name);
			object value = create != null ? Invoke(owner, create, new XtraItemEventArgs(info)) : property.GetValue(owner);
			if(value is IList list)
				RestoreCollection(owner, property.Name, list, info);
			else if(value != null)
				Restore(value, info, false);
			if(create != null && value != null && property.CanWrite)
				property.SetValue(owner, value);
		}
		/// <summary>
		/// Before/ClearCollection/After of an IXtraSupportDeserializeCollection owner surround the
		/// items; a list the owner does not clear itself (ClearCollection false) is cleared here.
		/// Each item is made by XtraCreate&lt;Property&gt;Item (no hook or null: skipped), gets its own
		/// properties, then goes to XtraSetIndex&lt;Property&gt;Item, or is added to the list.
		/// </summary>
		void RestoreCollection(object owner, string propertyName, IList list, XtraPropertyInfo info) {
			var support = owner as IXtraSupportDeserializeCollection;
			var e = new XtraItemEventArgs(info);
			support?.BeforeDeserializeCollection(propertyName, e);
			try {
				if(support == null || !support.ClearCollection(propertyName, e))
					list?.Clear();
				MethodInfo create = Hook(owner, "XtraCreate" + propertyName + "Item");
				MethodInfo setIndex = Hook(owner, "XtraSetIndex" + propertyName + "Item");
				foreach(XtraPropertyInfo item in info.ChildProperties) {
					object obj = create == null ? null : Invoke(owner, create, new XtraItemEventArgs(item));
					if(obj == null)
						continue;
					Restore(obj, item, false);
					item.Value = obj;
					if(setIndex != null)
						Invoke(owner, setIndex, new XtraSetItemIndexEventArgs(item));
					else
						list?.Add(obj);
				}
			}
			finally {
				support?.AfterDeserializeCollection(propertyName, e);
			}
		}
		static MethodInfo Hook(object owner, string methodName) {
			return owner.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
		static object Invoke(object owner, MethodInfo method, EventArgs e) {
			try {
				return method.Invoke(owner, new object[] { e });
			}
			catch(TargetInvocationException ex) {
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}
		#endregion

		#region Conversion
		static Xamarin.Forms.TypeConverter FormsConverter(Type type) {
			var attribute = type.GetCustomAttribute<Xamarin.Forms.TypeConverterAttribute>();
			Type converterType = attribute == null ? null : Type.GetType(attribute.ConverterTypeName);
			return converterType == null ? null : Activator.CreateInstance(converterType) as Xamarin.Forms.TypeConverter;
		}
		static string ToText(object value) {
			if(value == null)
				return null;
			if(value is Color color && color.IsDefault)
				return "Default";
			try {
				Xamarin.Forms.TypeConverter forms = FormsConverter(value.GetType());
				if(forms != null)
					return forms.ConvertToInvariantString(value);
				System.ComponentModel.TypeConverter converter = TypeDescriptor.GetConverter(value);
				return converter.CanConvertFrom(typeof(string)) ? converter.ConvertToInvariantString(value) : null;
			}
			catch(NotSupportedException) {
				return null;
			}
		}
		static object FromText(string text, Type type) {
			if(text == null || type == typeof(object) || type == typeof(string))
				return text;
			type = Nullable.GetUnderlyingType(type) ?? type;
			Xamarin.Forms.TypeConverter forms = FormsConverter(type);
			return forms != null ? forms.ConvertFromInvariantString(text) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
		}
		#endregion
	}
}
