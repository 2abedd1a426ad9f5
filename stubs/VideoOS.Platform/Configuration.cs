// Stand-in for the client's SDK (VideoOS.Platform): the cameras the client was started with, their ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace VideoOS.Platform
{
    public static class Kind
    {
        public static readonly Guid Camera = new Guid("5135BA21-F1DC-4321-806A-6CE2017343C0");
        public static readonly Guid View = new Guid("2DFFC8B5-1C43-4A5F-8AE4-8A7C1B2E0F11");
    }

    /// <summary>
    /// Identifies an item by its object id and kind.
    /// </summary>
    public class FQID
    {
        public FQID(Guid objectId, Guid kind)
        {
            ObjectId = objectId;
            Kind = kind;
        }

        /// <summary>
        /// Reads the XML that ToXmlNode writes.
        /// </summary>
        public FQID(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            ObjectId = new Guid(doc.DocumentElement["ObjectId"].InnerText);
            Kind = new Guid(doc.DocumentElement["Kind"].InnerText);
        }

        public Guid ObjectId { get; set; }

        public Guid Kind { get; set; }

        public XmlNode ToXmlNode()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("FQID");
            root.AppendChild(doc.CreateElement("ObjectId")).InnerText = ObjectId.ToString();
            root.AppendChild(doc.CreateElement("Kind")).InnerText = Kind.ToString();
            return doc.AppendChild(root);
        }

        public bool EqualGuids(FQID other)
        {
            return other != null && other.ObjectId == ObjectId && other.Kind == Kind;
        }
    }

    public class Item
    {
        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// A camera's frames (image files, in file-name order) and the UTC time of its first recorded frame.
        /// </summary>
        internal string[] Frames;
        internal DateTime RecordingStart;
    }

    public class Configuration
    {
        private readonly List<Item> _items = new List<Item>();

        public static Configuration Instance { get; } = new Configuration();

        /// <summary>
        /// Host: adds a camera, in place of one of the same name. Its id comes from its name, so it is the same camera after a restart.
        /// The recording is the frames one second apart from recordingStart (Local is converted, else taken as UTC).
        /// </summary>
        public Item AddCamera(string name, IEnumerable<string> frameFiles, DateTime recordingStart)
        {
            Guid id;
            using (MD5 md5 = MD5.Create())
            {
                id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
            }
            Item item = new Item(new FQID(id, Kind.Camera), name);
            item.Frames = frameFiles.OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
            item.RecordingStart = DateTime.SpecifyKind(recordingStart.Kind == DateTimeKind.Local ? recordingStart.ToUniversalTime() : recordingStart, DateTimeKind.Utc);
            lock (_items)
            {
                _items.RemoveAll(i => i.FQID.EqualGuids(item.FQID));
                _items.Add(item);
            }
            return item;
        }

        public Item GetItem(FQID fqid)
        {
            lock (_items)
            {
                return _items.Find(i => i.FQID.EqualGuids(fqid));
            }
        }

        public List<Item> GetItems()
        {
            lock (_items)
            {
                return new List<Item>(_items);
            }
        }
    }
}

namespace VideoOS.Platform.Admin
{
    public class SecurityAction
    {
    }
}
