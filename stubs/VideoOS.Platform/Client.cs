// Stand-in for the client's SDK (VideoOS.Platform): the plug-in base classes the client drives, and their property stores.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using VideoOS.Platform.Admin;

namespace VideoOS.Platform.Client
{
    public enum WorkSpaceState
    {
        Normal
    }

    public enum ToolbarPluginOverflowMode
    {
        HideinOverflow
    }

    /// <summary>
    /// The window a view item is shown in; the client keeps Mode current.
    /// </summary>
    public class WindowInformation
    {
        public Mode Mode { get; set; }
    }

    /// <summary>
    /// Properties (key, value) kept in an XML file of the client's store folder.
    /// </summary>
    internal class PropertyStore
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        internal string Get(string key)
        {
            lock (_values)
            {
                string value;
                _values.TryGetValue(key, out value);
                return value;
            }
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        internal void Set(string key, string value)
        {
            lock (_values)
            {
                if (value == null)
                {
                    _values.Remove(key);
                }
                else
                {
                    _values[key] = value;
                }
            }
        }

        internal ICollection Keys()
        {
            lock (_values)
            {
                return new List<string>(_values.Keys);
            }
        }

        internal XmlNode ToXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Properties");
            lock (_values)
            {
                foreach (KeyValuePair<string, string> pair in _values)
                {
                    XmlElement property = doc.CreateElement("Property");
                    property.SetAttribute("Key", pair.Key);
                    property.SetAttribute("Value", pair.Value);
                    root.AppendChild(property);
                }
            }
            return doc.AppendChild(root);
        }

        /// <summary>
        /// Replaces all properties with those of the node.
        /// </summary>
        internal void FromXml(XmlNode node)
        {
            lock (_values)
            {
                _values.Clear();
                foreach (XmlElement property in node.SelectNodes("Property"))
                {
                    _values[property.GetAttribute("Key")] = property.GetAttribute("Value");
                }
            }
        }

        internal void Load(string fileName)
        {
            string file = Path.Combine(EnvironmentManager.Instance.StoreFolder, fileName);
            if (File.Exists(file))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                FromXml(doc.DocumentElement);
            }
        }

        internal void Save(string fileName)
        {
            ToXml().OwnerDocument.Save(Path.Combine(EnvironmentManager.Instance.StoreFolder, fileName));
        }
    }

    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract void Init();

        public abstract void Close();

        public virtual List<string> PluginDefinedMessageIds
        {
            get { return null; }
        }

        public virtual List<SecurityAction> SecurityActions { get; set; }

        public virtual Guid SharedNodeId
        {
            get { return Guid.Empty; }
        }

        public virtual string Manufacturer
        {
            get { return ""; }
        }

        public virtual string VersionString
        {
            get { return ""; }
        }

        public virtual Image Icon
        {
            get { return null; }
        }

        public virtual UserControl GenerateUserControl()
        {
            return null;
        }

        public virtual bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        public virtual bool IncludeInExport
        {
            get { return false; }
        }

        public virtual List<ViewItemPlugin> ViewItemPlugins
        {
            get { return null; }
        }

        public virtual List<ViewItemToolbarPlugin> ViewItemToolbarPlugins
        {
            get { return null; }
        }

        public virtual List<OptionsDialogPlugin> OptionsDialogPlugins
        {
            get { return null; }
        }

        public virtual ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            return null;
        }
    }

    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual Image Icon
        {
            get { return null; }
        }

        public abstract void Init();

        public abstract void Close();

        public abstract ViewItemManager GenerateViewItemManager();
    }

    /// <summary>
    /// One per view item; its properties are kept in the store file &lt;name&gt;_&lt;FQID.ObjectId&gt;.xml.
    /// </summary>
    public abstract class ViewItemManager
    {
        private readonly PropertyStore _store = new PropertyStore();
        private readonly string _name;

        protected ViewItemManager(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The view item's id, given by the client.
        /// </summary>
        public FQID FQID { get; set; }

        public event EventHandler PropertyChangedEvent;

        public string GetProperty(string key)
        {
            return _store.Get(key);
        }

        public void SetProperty(string key, string value)
        {
            _store.Set(key, value);
        }

        /// <summary>
        /// Unlike the SDK, where saved view-item properties go into the view's configuration, this
        /// writes only the file in the local store folder.
        /// </summary>
        public void SaveProperties()
        {
            _store.Save(StoreFile);
        }

        /// <summary>
        /// Host: reads the stored properties; the client calls PropertiesLoaded next.
        /// </summary>
        public void LoadProperties()
        {
            _store.Load(StoreFile);
        }

        /// <summary>
        /// Host: tells the item's controls that its properties changed.
        /// </summary>
        public void FirePropertyChangedEvent()
        {
            EventHandler handler = PropertyChangedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public virtual void PropertiesLoaded()
        {
        }

        public abstract ViewItemUserControl GenerateViewItemUserControl();

        public virtual PropertiesUserControl GeneratePropertiesUserControl()
        {
            return null;
        }

        public virtual PropertiesWpfUserControl GeneratePropertiesWpfUserControl()
        {
            return null;
        }

        private string StoreFile
        {
            get { return _name + "_" + FQID.ObjectId + ".xml"; }
        }
    }

    public abstract class ViewItemUserControl : UserControl
    {
        /// <summary>
        /// Set by the client before Init.
        /// </summary>
        public WindowInformation WindowInformation { get; set; }

        /// <summary>
        /// Set by the client when the user selects or leaves the item.
        /// </summary>
        public virtual bool Selected { get; set; }

        public event EventHandler ClickEvent;

        public virtual bool ShowToolbar
        {
            get { return true; }
        }

        public virtual bool Maximizable
        {
            get { return true; }
        }

        public virtual bool Selectable
        {
            get { return true; }
        }

        public abstract void Init();

        public abstract void Close();

        public virtual void Print()
        {
        }

        protected void FireClickEvent()
        {
            EventHandler handler = ClickEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The client would maximize the item; its one view has nothing to maximize into.
        /// </summary>
        protected void FireDoubleClickEvent()
        {
        }
    }

    public abstract class PropertiesUserControl : UserControl
    {
        public abstract void Init();

        public abstract void Close();
    }

    public class OptionsDialogUserControl : UserControl
    {
    }

    /// <summary>
    /// Options of a plug-in; its properties are kept in the store file Options_&lt;Id&gt;.xml.
    /// </summary>
    public abstract class OptionsDialogPlugin
    {
        private readonly PropertyStore _store = new PropertyStore();

        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract void Init();

        public abstract void Close();

        public abstract OptionsDialogUserControl GenerateUserControl();

        public abstract bool SaveChanges();

        public string GetProperty(string key)
        {
            return _store.Get(key);
        }

        public void SetProperty(string key, string value)
        {
            _store.Set(key, value);
        }

        public ICollection GetPropertyKeys()
        {
            return _store.Keys();
        }

        /// <summary>
        /// The store has one scope, so loadAll changes nothing.
        /// </summary>
        public void LoadProperties(bool loadAll)
        {
            _store.Load(StoreFile);
        }

        public void SaveProperties(bool saveAll)
        {
            _store.Save(StoreFile);
        }

        public XmlNode SerializeToXmlNode()
        {
            return _store.ToXml();
        }

        public void Deserialize(XmlNode node)
        {
            _store.FromXml(node);
        }

        private string StoreFile
        {
            get { return "Options_" + Id + ".xml"; }
        }
    }

    /// <summary>
    /// Where a toolbar button shows: on view items of these ids, in these workspaces and states.
    /// </summary>
    public class ViewItemToolbarPlaceDefinition
    {
        public List<Guid> ViewItemIds { get; set; } = new List<Guid>();
        public List<Guid> WorkSpaceIds { get; set; } = new List<Guid>();
        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }

    public abstract class ViewItemToolbarPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual ToolbarPluginOverflowMode ToolbarPluginOverflowMode
        {
            get { return ToolbarPluginOverflowMode.HideinOverflow; }
        }

        public ViewItemToolbarPlaceDefinition ViewItemToolbarPlaceDefinition { get; } = new ViewItemToolbarPlaceDefinition();

        public abstract void Init();

        public abstract void Close();

        public abstract ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance();
    }

    /// <summary>
    /// A toolbar button of one view item.
    /// </summary>
    public abstract class ViewItemToolbarPluginInstance
    {
        public string Title { get; set; }

        public string Tooltip { get; set; }

        public Image Icon { get; set; }

        public abstract void Init(Item viewItemInstance, Item window);

        public abstract void Activate();

        public abstract void Close();
    }

    public class ExportParameters
    {
        public string DestinationDirectory { get; set; }
    }

    public abstract class ExportManager
    {
        protected ExportManager(ExportParameters exportParameters)
        {
        }

        public virtual bool IncludePluginFilesInExport
        {
            get { return false; }
        }

        public abstract void ExportStarting();

        public abstract void ExportComplete();

        public abstract void ExportFailed();

        public abstract void ExportCancelled();

        public abstract string LastErrorMessage { get; }

        public abstract int Progress { get; }
    }
}
