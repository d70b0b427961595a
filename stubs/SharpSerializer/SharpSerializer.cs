// Stand-in for SharpSerializer (Polenter.Serialization): writes and reads an object graph as XML by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Polenter.Serialization.Advanced;
using Polenter.Serialization.Core;

namespace Polenter.Serialization.Advanced
{
    /// <summary>Turns a type into the name written in the XML, and a written name back into the type.</summary>
    public interface ITypeNameConverter
    {
        string ConvertToTypeName(Type type);
        Type ConvertToType(string typeName);
    }
}

namespace Polenter.Serialization.Core
{
    public class AdvancedSharpSerializerXmlSettings
    {
        /// <summary>The name attribute of the root element.</summary>
        public string RootName { get; set; } = "Root";
        /// <summary>Names the types in the XML; null means "Namespace.Type, Assembly".</summary>
        public ITypeNameConverter TypeNameConverter { get; set; }
    }
}

namespace Polenter.Serialization
{
    /// <summary>
    /// This stub has only AdvancedSettings. SharpSerializer's own settings also carry options such
    /// as IncludeAssemblyVersionInTypeName, which are missing here.
    /// </summary>
    public class SharpSerializerXmlSettings
    {
        public AdvancedSharpSerializerXmlSettings AdvancedSettings { get; set; } = new AdvancedSharpSerializerXmlSettings();
    }

    /// <summary>
    /// The XML has one element per value: &lt;Null/&gt;, &lt;Simple value=".."/&gt; (numbers, text,
    /// enums, dates, invariant culture), &lt;Object&gt; (one child per public field or settable property,
    /// by name), &lt;Collection&gt; (arrays, lists and other collections: one child per item),
    /// &lt;Dictionary&gt; (&lt;Entry&gt; children holding key then value) and &lt;Ref id=".."/&gt; (an
    /// object already written, which carries that id). Attributes: name (the member; RootName on the
    /// root), type (only when the value's type differs from the declared one) and id. Members of engine
    /// object types (Sprite, GameObject...) are left out. When reading, unknown members are skipped and
    /// missing ones keep the value the object's constructor gave them.
    /// </summary>
    public class SharpSerializer
    {
        readonly SharpSerializerXmlSettings settings;

        public SharpSerializer() : this(new SharpSerializerXmlSettings()) { }
        public SharpSerializer(SharpSerializerXmlSettings settings) { this.settings = settings ?? new SharpSerializerXmlSettings(); }

        ITypeNameConverter Names { get { return settings.AdvancedSettings.TypeNameConverter ?? DefaultNames.Instance; } }

        public void Serialize(object data, string filename)
        {
            using (FileStream stream = File.Create(filename)) Serialize(data, stream);
        }

        public void Serialize(object data, Stream stream)
        {
            XElement root = new Writer(Names).Write(settings.AdvancedSettings.RootName, data, typeof(object));
            var used = new HashSet<string>(root.DescendantsAndSelf("Ref").Select(r => (string)r.Attribute("id")));
            foreach (XAttribute id in root.DescendantsAndSelf().Where(e => e.Name != "Ref").Select(e => e.Attribute("id")).Where(a => a != null).ToList())
                if (!used.Contains(id.Value)) id.Remove();
            new XDocument(root).Save(stream);
        }

        public object Deserialize(string filename)
        {
            using (FileStream stream = File.OpenRead(filename)) return Deserialize(stream);
        }

        public object Deserialize(Stream stream)
        {
            return new Reader(Names).Read(XDocument.Load(stream).Root, typeof(object));
        }

        // ---- shared reflection helpers ----

        static readonly Dictionary<Type, MemberInfo[]> memberCache = new Dictionary<Type, MemberInfo[]>();

        static bool IsSimple(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Guid);
        }

        static Type Generic(Type t, Type definition)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == definition) return t;
            return t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }

        static bool IsDictionary(Type t) { return typeof(IDictionary).IsAssignableFrom(t); }

        static bool IsCollection(Type t)
        {
            return t.IsArray || typeof(IList).IsAssignableFrom(t) || Generic(t, typeof(ICollection<>)) != null;
        }

        static Type ItemType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            Type e = Generic(t, typeof(IEnumerable<>));
            return e != null ? e.GetGenericArguments()[0] : typeof(object);
        }

        static Type[] EntryTypes(Type t)
        {
            Type d = Generic(t, typeof(IDictionary<,>));
            return d != null ? d.GetGenericArguments() : new[] { typeof(object), typeof(object) };
        }

        /// <summary>Public instance fields and public read-write properties, without engine objects.</summary>
        static MemberInfo[] Members(Type t)
        {
            lock (memberCache)
            {
                MemberInfo[] members;
                if (memberCache.TryGetValue(t, out members)) return members;
                var names = new HashSet<string>();
                var list = new List<MemberInfo>();
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Storable(f.FieldType) && names.Add(f.Name)) list.Add(f);
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && Storable(p.PropertyType) && names.Add(p.Name)) list.Add(p);
                return memberCache[t] = list.ToArray();
            }
        }

        static bool Storable(Type t) { return !typeof(UnityEngine.Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t); }

        static Type MemberType(MemberInfo m) { var f = m as FieldInfo; return f != null ? f.FieldType : ((PropertyInfo)m).PropertyType; }

        sealed class Writer
        {
            readonly ITypeNameConverter names;
            readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

            public Writer(ITypeNameConverter names) { this.names = names; }

            XElement Element(string kind, string name, Type type, Type declared)
            {
                // The element kinds here (Object, Ref and a flat Collection) differ from the XML
                // the library writes, which uses Complex, SingleArray and ComplexReference, among
                // others. Reading such a file here fails on the unknown element name.
                var e = new XElement(kind);
                if (name != null) e.SetAttributeValue("name", name);
                if (type != null && type != declared) e.SetAttributeValue("type", names.ConvertToTypeName(type));
                return e;
            }

            public XElement Write(string name, object value, Type declared)
            {
                if (value == null) return Element("Null", name, null, declared);
                Type type = value.GetType();
                if (IsSimple(type))
                {
                    XElement simple = Element("Simple", name, type, declared);
                    simple.SetAttributeValue("value", Format(value));
                    return simple;
                }
                int id = 0;
                if (!type.IsValueType)
                {
                    if (ids.TryGetValue(value, out id))
                    {
                        XElement reference = Element("Ref", name, null, declared);
                        reference.SetAttributeValue("id", id);
                        return reference;
                    }
                    ids[value] = id = ids.Count + 1;
                }
                XElement e;
                if (IsDictionary(type))
                {
                    e = Element("Dictionary", name, type, declared);
                    Type[] kv = EntryTypes(type);
                    foreach (DictionaryEntry entry in (IDictionary)value)
                        e.Add(new XElement("Entry", Write(null, entry.Key, kv[0]), Write(null, entry.Value, kv[1])));
                }
                else if (IsCollection(type))
                {
                    e = Element("Collection", name, type, declared);
                    Type item = ItemType(type);
                    foreach (object o in (IEnumerable)value) e.Add(Write(null, o, item));
                }
                else
                {
                    e = Element("Object", name, type, declared);
                    foreach (MemberInfo m in Members(type))
                    {
                        var f = m as FieldInfo;
                        e.Add(Write(m.Name, f != null ? f.GetValue(value) : ((PropertyInfo)m).GetValue(value), MemberType(m)));
                    }
                }
                if (id != 0) e.SetAttributeValue("id", id);
                return e;
            }

            static string Format(object value)
            {
                if (value is DateTime) return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
                if (value is TimeSpan) return ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture);
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        sealed class Reader
        {
            readonly ITypeNameConverter names;
            readonly Dictionary<string, object> refs = new Dictionary<string, object>();

            public Reader(ITypeNameConverter names) { this.names = names; }

            public object Read(XElement e, Type declared)
            {
                string typeName = (string)e.Attribute("type");
                Type type = declared;
                if (typeName != null)
                {
                    type = names.ConvertToType(typeName);
                    if (type == null) throw new InvalidDataException("Unknown type '" + typeName + "' in " + e.Name + " '" + (string)e.Attribute("name") + "'.");
                }
                switch (e.Name.LocalName)
                {
                    case "Null": return null;
                    case "Ref":
                        object target;
                        if (!refs.TryGetValue((string)e.Attribute("id"), out target)) throw new InvalidDataException("Ref to unknown id " + (string)e.Attribute("id") + ".");
                        return target;
                    case "Simple": return Parse((string)e.Attribute("value") ?? e.Value, type);
                    case "Dictionary":
                    {
                        var dictionary = (IDictionary)Register(e, Create(type));
                        Type[] kv = EntryTypes(type);
                        foreach (XElement entry in e.Elements("Entry"))
                        {
                            XElement[] pair = entry.Elements().ToArray();
                            dictionary.Add(Read(pair[0], kv[0]), pair.Length > 1 ? Read(pair[1], kv[1]) : null);
                        }
                        return dictionary;
                    }
                    case "Collection":
                    {
                        Type item = ItemType(type);
                        if (type.IsArray)
                        {
                            object[] items = e.Elements().Select(c => Read(c, item)).ToArray();
                            Array array = Array.CreateInstance(item, items.Length);
                            for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                            return Register(e, array);
                        }
                        object collection = Register(e, Create(type));
                        var list = collection as IList;
                        MethodInfo add = list == null ? Generic(type, typeof(ICollection<>)).GetMethod("Add") : null;
                        foreach (XElement c in e.Elements())
                        {
                            object value = Read(c, item);
                            if (list != null) list.Add(value); else add.Invoke(collection, new[] { value });
                        }
                        return collection;
                    }
                    case "Object":
                    {
                        object o = Register(e, Create(type));
                        MemberInfo[] members = Members(type);
                        foreach (XElement c in e.Elements())
                        {
                            MemberInfo m = members.FirstOrDefault(x => x.Name == (string)c.Attribute("name"));
                            if (m == null) continue;
                            object value = Read(c, MemberType(m));
                            var f = m as FieldInfo;
                            if (f != null) f.SetValue(o, value); else ((PropertyInfo)m).SetValue(o, value);
                        }
                        return o;
                    }
                    default: throw new InvalidDataException("Unknown element <" + e.Name + ">.");
                }
            }

            object Register(XElement e, object value)
            {
                string id = (string)e.Attribute("id");
                if (id != null) refs[id] = value;
                return value;
            }

            static object Create(Type type)
            {
                if (type.IsValueType) return Activator.CreateInstance(type);
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
            }

            static object Parse(string text, Type type)
            {
                type = Nullable.GetUnderlyingType(type) ?? type;
                if (type == typeof(string) || type == typeof(object)) return text;
                if (type.IsEnum) return Enum.Parse(type, text);
                if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                if (type == typeof(Guid)) return Guid.Parse(text);
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>"Namespace.Type, Assembly"; a name without the assembly is looked up in every loaded assembly.</summary>
        sealed class DefaultNames : ITypeNameConverter
        {
            public static readonly DefaultNames Instance = new DefaultNames();

            /// <summary>
            /// Type names carry no version, culture or public key token, unlike SharpSerializer,
            /// whose default type names include them.
            /// </summary>
            public string ConvertToTypeName(Type type) { return type.FullName + ", " + type.Assembly.GetName().Name; }

            public Type ConvertToType(string typeName)
            {
                Type type = Type.GetType(typeName, false);
                if (type != null) return type;
                int comma = typeName.LastIndexOf(',');
                string bare = comma > 0 && typeName.IndexOf(']', comma) < 0 ? typeName.Substring(0, comma).Trim() : typeName;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    if ((type = assembly.GetType(bare, false)) != null) return type;
                return null;
            }
        }
    }
}
