// Stand-in for the ERP's database (part of stubs/Optima, not the ERP): a company or the configuration is one XML
// file of collections; its objects are property bags that a RealProxy lets the caller cast to any interop interface.
namespace CDNBase
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    internal class Baza
    {
        // CodeBase, not Location: a test host may run a shadow copy of this assembly.
        public static readonly string Folder = Path.GetDirectoryName(new Uri(typeof(Baza).Assembly.CodeBase).LocalPath);
        private readonly string file;
        private readonly Dictionary<string, Kolekcja> collections = new Dictionary<string, Kolekcja>(StringComparer.OrdinalIgnoreCase);

        private Baza(string file) { this.file = file; }

        public static Baza Load(string file)
        {
            var baza = new Baza(file);
            foreach (XElement e in XDocument.Load(file).Root.Elements())
                baza.collections[e.Name.LocalName] = baza.Read(e);
            return baza;
        }

        private Kolekcja Read(XElement e)
        {
            var c = new Kolekcja(e.Name.LocalName, this);
            foreach (XElement o in e.Elements("Obiekt"))
            {
                Obiekt b = c.Add();
                b.ID = (int)o.Attribute("ID");
                foreach (XElement p in o.Elements())
                    b.Values[p.Name.LocalName] = p.HasElements ? (object)Read(p) : p.Value;
            }
            return c;
        }

        public Kolekcja Collection(string name)
        {
            Kolekcja c;
            if (!collections.TryGetValue(name, out c))
                collections[name] = c = new Kolekcja(name, this);
            return c;
        }

        /// <summary>A reference "Collection/ID" to a top-level object.</summary>
        public Obiekt Find(string path)
        {
            string[] parts = path.Split('/');
            return Collection(parts[0]).Items.Find(b => b.ID == int.Parse(parts[1]));
        }

        public void Save()
        {
            foreach (Kolekcja c in collections.Values)
                c.GiveIds();
            new XDocument(new XElement("Baza", collections.Values.Select(Write))).Save(file);
        }

        private static XElement Write(Kolekcja c)
        {
            return new XElement(c.Name, c.Items.Select(b => new XElement("Obiekt", new XAttribute("ID", b.ID),
                b.Values.Select(kv => kv.Value is Kolekcja ? Write((Kolekcja)kv.Value) : new XElement(kv.Key, Text(kv.Value))))));
        }

        public static string Text(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is Obiekt) return ((Obiekt)value).Path;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static bool Same(object column, string value)
        {
            return string.Equals(Text(column), value, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal class Kolekcja : ICollection
    {
        private static readonly Regex filter = new Regex(@"^\s*(\w+)\s*=\s*'((?:[^']|'')*)'\s*$");
        public readonly string Name;
        public readonly Baza Baza;
        public readonly List<Obiekt> Items = new List<Obiekt>();

        public Kolekcja(string name, Baza baza) { Name = name; Baza = baza; }

        /// <summary>An int is an ID; a string is a filter "Prefix_Field='value'".</summary>
        public object this[object key]
        {
            get
            {
                Obiekt found;
                Match m = filter.Match(key as string ?? "");
                if (key is int)
                    found = Items.Find(b => b.ID == (int)key);
                else if (m.Success)
                    found = Items.Find(b => Baza.Same(b.Column(m.Groups[1].Value), m.Groups[2].Value.Replace("''", "'")));
                else
                    throw new COMException("Nieprawidłowy filtr: " + key);
                if (found == null)
                    throw new COMException("Nie znaleziono obiektu " + key + " w " + Name);
                return found.Proxy();
            }
        }

        public object AddNew(object unused) { return Add().Proxy(); }

        public Obiekt Add()
        {
            var b = new Obiekt(this);
            Items.Add(b);
            return b;
        }

        public void GiveIds()
        {
            foreach (Obiekt b in Items)
            {
                if (b.ID == 0) b.ID = Items.Max(o => o.ID) + 1;
                foreach (Kolekcja child in b.Values.Values.OfType<Kolekcja>())
                    child.GiveIds();
            }
        }
    }

    internal class Obiekt
    {
        public int ID;
        public readonly Kolekcja Owner;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Obiekt(Kolekcja owner) { Owner = owner; }

        public string Path { get { return Owner.Name + "/" + ID; } }

        /// <summary>A column "Prefix_Field" is the property Field; "Prefix_PrefixId" is the ID.</summary>
        public object Column(string column)
        {
            string prefix = column.Substring(0, Math.Max(column.IndexOf('_'), 0));
            string field = column.Substring(column.IndexOf('_') + 1);
            if (field.Equals(prefix + "Id", StringComparison.OrdinalIgnoreCase))
                return ID;
            object value;
            Values.TryGetValue(field, out value);
            return value;
        }

        public object Proxy() { return new ObiektProxy(this).GetTransparentProxy(); }

        public object Get(string name, Type type)
        {
            object value;
            Values.TryGetValue(name, out value);
            if (type == typeof(ICollection))
            {
                if (!(value is Kolekcja))
                    Values[name] = value = new Kolekcja(name, Owner.Baza);
                return value;
            }
            if (type.IsInterface && value is string && value as string != "")
                value = Owner.Baza.Find((string)value);
            if (value is Obiekt)
                return ((Obiekt)value).Proxy();
            if (value == null || value as string == "" && type != typeof(string))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(DateTime))
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A method call is kept as a child object, named after the method, with its arguments by parameter name.</summary>
        public void Call(MethodBase method, object[] args)
        {
            Obiekt call = ((Kolekcja)Get(method.Name, typeof(ICollection))).Add();
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
                call.Values[parameters[i].Name] = Unwrap(args[i]);
        }

        public static object Unwrap(object value)
        {
            return RemotingServices.IsTransparentProxy(value) ? ((ObiektProxy)RemotingServices.GetRealProxy(value)).Obiekt : value;
        }
    }

    internal class ObiektProxy : RealProxy, IRemotingTypeInfo
    {
        public readonly Obiekt Obiekt;

        public ObiektProxy(Obiekt obiekt) : base(typeof(MarshalByRefObject)) { Obiekt = obiekt; }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o) { return true; }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            object result = null;
            if (method.Name.StartsWith("get_"))
                result = Obiekt.Get(method.Name.Substring(4), method.ReturnType);
            else if (method.Name.StartsWith("set_"))
                Obiekt.Values[method.Name.Substring(4)] = Obiekt.Unwrap(call.Args[0]);
            else
                Obiekt.Call(method, call.Args);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
