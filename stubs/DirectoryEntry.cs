// Stand-in for System.DirectoryServices' IIS provider, which Mono lacks: the IIS 6 metabase is
// read from and written to MetaBase.xml in the current folder, laid out as IIS 6's own (one
// element per node, named by its class, with a Location attribute and one attribute per
// property). Only the members this program calls are here.
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace System.DirectoryServices
{
	public class DirectoryEntry
	{
		private const string Provider = "IIS://localhost/";
		internal string Location;
		internal Hashtable Pending = new Hashtable();

		/// <summary>
		/// IIS://localhost/W3SVC/x is the node at Location /LM/W3SVC/x
		/// </summary>
		public DirectoryEntry(string path)
		{
			if (!path.StartsWith(Provider, StringComparison.OrdinalIgnoreCase))
				throw new COMException("Unknown provider: " + path);
			Location = "/LM/" + path.Substring(Provider.Length).TrimEnd('/');
		}

		internal DirectoryEntry(DirectoryEntry parent, string name)
		{
			Location = parent.Location + "/" + name;
		}

		public string Name
		{
			get
			{
				string l = Node(Load()).GetAttribute("Location");
				return l.Substring(l.LastIndexOf('/') + 1);
			}
		}

		public string SchemaClassName
		{
			get { return Node(Load()).LocalName; }
		}

		public PropertyCollection Properties
		{
			get { return new PropertyCollection(this); }
		}

		public DirectoryEntries Children
		{
			get { return new DirectoryEntries(this); }
		}

		public void CommitChanges()
		{
			XmlDocument doc = Load();
			XmlElement e = Node(doc);
			foreach (DictionaryEntry p in Pending)
				e.SetAttribute((string)p.Key, p.Value == null ? "" : p.Value.ToString());
			Pending.Clear();
			Save(doc);
		}

		internal static string FileName
		{
			get { return Path.Combine(Directory.GetCurrentDirectory(), "MetaBase.xml"); }
		}

		internal static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(FileName);
			return doc;
		}

		internal static void Save(XmlDocument doc)
		{
			doc.Save(FileName);
		}

		internal static XmlElement Find(XmlDocument doc, string location)
		{
			foreach (XmlElement e in doc.SelectNodes("//*[@Location]"))
				if (string.Compare(e.GetAttribute("Location"), location, true) == 0)
					return e;
			return null;
		}

		internal XmlElement Node(XmlDocument doc)
		{
			XmlElement e = Find(doc, Location);
			if (e == null)
				throw new COMException("The path does not exist: " + Location);
			return e;
		}

		/// <summary>
		/// A property not set on the node comes from the nearest ancestor that sets it
		/// </summary>
		internal object Read(string name)
		{
			if (Pending.ContainsKey(name))
				return Pending[name];
			XmlDocument doc = Load();
			Node(doc);
			for (string l = Location; l.Length > 0; l = l.Substring(0, l.LastIndexOf('/')))
			{
				XmlElement e = Find(doc, l);
				if (e != null && e.HasAttribute(name))
					return e.GetAttribute(name);
			}
			return null;
		}
	}

	public class PropertyCollection
	{
		private DirectoryEntry Entry;

		internal PropertyCollection(DirectoryEntry entry)
		{
			Entry = entry;
		}

		public PropertyValueCollection this[string name]
		{
			get { return new PropertyValueCollection(Entry, name); }
		}
	}

	public class PropertyValueCollection
	{
		private DirectoryEntry Entry;
		private string PropertyName;

		internal PropertyValueCollection(DirectoryEntry entry, string name)
		{
			Entry = entry;
			PropertyName = name;
		}

		/// <summary>
		/// Set values are written by CommitChanges
		/// </summary>
		public object Value
		{
			get { return Entry.Read(PropertyName); }
			set { Entry.Pending[PropertyName] = value; }
		}
	}

	public class DirectoryEntries : IEnumerable
	{
		private DirectoryEntry Parent;

		internal DirectoryEntries(DirectoryEntry parent)
		{
			Parent = parent;
		}

		public IEnumerator GetEnumerator()
		{
			XmlDocument doc = DirectoryEntry.Load();
			Parent.Node(doc);
			ArrayList list = new ArrayList();
			foreach (XmlElement e in doc.SelectNodes("//*[@Location]"))
			{
				string l = e.GetAttribute("Location");
				int slash = l.LastIndexOf('/');
				if (slash > 0 && string.Compare(l.Substring(0, slash), Parent.Location, true) == 0)
					list.Add(new DirectoryEntry(Parent, l.Substring(slash + 1)));
			}
			return list.GetEnumerator();
		}

		/// <summary>
		/// Adds the node to MetaBase.xml at once; its properties are written by its CommitChanges
		/// </summary>
		public DirectoryEntry Add(string name, string schemaClassName)
		{
			XmlDocument doc = DirectoryEntry.Load();
			XmlElement parent = Parent.Node(doc);
			DirectoryEntry child = new DirectoryEntry(Parent, name);
			if (DirectoryEntry.Find(doc, child.Location) != null)
				throw new COMException("The node exists already: " + child.Location);
			XmlElement e = doc.CreateElement(schemaClassName, parent.NamespaceURI);
			e.SetAttribute("Location", child.Location);
			parent.ParentNode.AppendChild(e);
			DirectoryEntry.Save(doc);
			return child;
		}

		/// <summary>
		/// Removes the node and every node below it from MetaBase.xml
		/// </summary>
		public void Remove(DirectoryEntry entry)
		{
			XmlDocument doc = DirectoryEntry.Load();
			entry.Node(doc);
			ArrayList gone = new ArrayList();
			foreach (XmlElement e in doc.SelectNodes("//*[@Location]"))
			{
				string l = e.GetAttribute("Location");
				if (string.Compare(l, entry.Location, true) == 0 || l.StartsWith(entry.Location + "/", StringComparison.OrdinalIgnoreCase))
					gone.Add(e);
			}
			foreach (XmlElement e in gone)
				e.ParentNode.RemoveChild(e);
			DirectoryEntry.Save(doc);
		}
	}
}
