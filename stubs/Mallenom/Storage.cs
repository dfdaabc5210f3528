// Stand-in for the outside Mallenom framework: object storage kept as XML, only the members Recar2
// calls, written from its callers.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Mallenom.Storage
{
    public interface IObjectStorageWriter
    {
        void WriteParameter<T>(string name, T value);

        void WriteAttribute<T>(string name, T value);

        IObjectStorageWriter BeginChildObject(string name);

        void EndChildObject(IObjectStorageWriter child);
    }

    public interface IObjectStorageReader
    {
        T TryReadParameter<T>(string name, T defaultValue);

        T ReadAttribute<T>(string name);

        T TryReadAttribute<T>(string name, T defaultValue);

        IObjectStorageReader TryGetChildStorage(string name);
    }

    /// <summary>
    /// An XML element as object storage: parameters are child elements holding text, attributes are
    /// XML attributes, child objects are child elements.
    /// </summary>
    public sealed class XmlObjectStorage : IObjectStorageReader, IObjectStorageWriter
    {
        public XmlObjectStorage(string rootName) : this(new XElement(rootName))
        {
        }

        private XmlObjectStorage(XElement element) => Element = element;

        public XElement Element { get; }

        public static XmlObjectStorage Load(string path) => new XmlObjectStorage(XElement.Load(path));

        public void Save(string path) => Element.Save(path);

        public void WriteParameter<T>(string name, T value) => Element.SetElementValue(name, ToText(value));

        public void WriteAttribute<T>(string name, T value) => Element.SetAttributeValue(name, ToText(value));

        public IObjectStorageWriter BeginChildObject(string name)
        {
            Element.Element(name)?.Remove();
            return new XmlObjectStorage(new XElement(name));
        }

        public void EndChildObject(IObjectStorageWriter child) => Element.Add(((XmlObjectStorage) child).Element);

        public T TryReadParameter<T>(string name, T defaultValue)
        {
            var element = Element.Element(name);
            return element == null ? defaultValue : FromText<T>(element.Value);
        }

        public T ReadAttribute<T>(string name)
        {
            var attribute = Element.Attribute(name) ?? throw new FormatException($"Attribute '{name}' is missing in <{Element.Name}>.");
            return FromText<T>(attribute.Value);
        }

        public T TryReadAttribute<T>(string name, T defaultValue)
        {
            var attribute = Element.Attribute(name);
            return attribute == null ? defaultValue : FromText<T>(attribute.Value);
        }

        public IObjectStorageReader TryGetChildStorage(string name)
        {
            var element = Element.Element(name);
            return element == null ? null : new XmlObjectStorage(element);
        }

        private static string ToText<T>(T value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        private static T FromText<T>(string text) =>
            typeof(T).IsEnum
                ? (T) Enum.Parse(typeof(T), text)
                : (T) Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }
}
