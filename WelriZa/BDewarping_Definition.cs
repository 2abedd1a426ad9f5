using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WelriZa.Client;
using Ixdalin_MIP_CommonLib;
using WelriZa.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;


namespace WelriZa
{
    /// <summary>
    /// Static implementation of plugin system
    /// </summary>
    public class BDewarping_Definition : PluginDefinition
    {
        /// <summary>
        /// Plugin Tree node.
        /// This is the introduction of the SelmeTia
        /// in the system (part of the hierarchical structure)
        /// </summary>
        static internal Guid SelmeTiaId;

        /// <summary>
        /// Plugin Kind
        /// </summary>
        static internal Guid WelriZaKind;

        /// <summary>
        /// View plugin identification ID
        /// </summary>
        static internal Guid WelriZaViewItemPlugin;

        /// <summary>
        /// Options dialog identification ID
        /// </summary>
        static internal Guid WelriZaOptionsDialog;

        /// <summary>
        /// Tree node image which is being shown in "Setup" view of the Smart Client
        /// </summary>
        static private readonly Image _treeNodeImage;

        /// <summary>
        /// Tree node image, which is being shown in paths/trees in administrator
        /// </summary>
        static private readonly Image _topTreeNodeImage;

        /// <summary>
        /// General version Information of the plugin.
        /// Needed for product versioning
        /// </summary>
        private const string VersionAddendum = "";


        /// <summary>
        /// Log file name and log file setup
        /// </summary>
        static public string _logFileName = "";

        /// <summary>
        /// The static constructor runs once per AppDomain, before any member is used, so these IDs
        /// are fixed before Init is called.
        /// </summary>
        static BDewarping_Definition()
        {
            // Place your unique Id here.
            // You can get a GUID from the - menu/Tools/Generate GUID.
            SelmeTiaId = new Guid("{1111008A-0C1D-47C6-8D7B-E6B4A9C93A66}");

            // Place your unique kind id here, or inherit a kind from an internal VideoOS kind
            WelriZaKind = new Guid("{F0967580-8495-4C56-941B-D65683343663}");

            // Place your unique ViewPluginItem id here, to identify the ViewItem.
            // This id is being used while loading the SelmeTia from a configuration
            WelriZaViewItemPlugin = new Guid("{44EAEF66-B838-4A63-82DF-FE80F36E57A5}");

            // Place your unique OptionsDialog id here.
            // This id is being used by the FQID of rules that are sensitive to activation of this plugin

            WelriZaOptionsDialog = new Guid("{02159da5-1364-455c-ac14-ffce81aa0b81}");

            // Load tree node image
            Assembly myAssembly = Assembly.GetExecutingAssembly();

            // The manifest resource name is the assembly name plus the folder path with dots, so
            // renaming the assembly or moving the icon makes the lookup return null.
            string assemblyName = myAssembly.GetName().Name;

            // A null stream leaves the image unset here; nothing throws.
            Stream imageStream = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.Dewarper.ico");

            if (imageStream != null)
            {
                _treeNodeImage = Image.FromStream(imageStream);
            }

            // The same icon resource is loaded a second time for the administrator tree image.
            Stream imageStreamTop = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.Dewarper.ico");

            if (imageStreamTop != null)
            {
                _topTreeNodeImage = Image.FromStream(imageStreamTop);
            }

            // This runs last and replaces whatever image was loaded from the icon stream above, so
            // TreeNodeImage is always the 16x16 bitmap.
            _treeNodeImage = new Bitmap(Resources._360_deg_16x16);
        }

        /// <summary>
        /// SelmeTia Plugin specific tree node image
        /// </summary>
        static internal Image TreeNodeImage
        {
            get { return _treeNodeImage; }
        }

        /// <summary>
        /// Override of PluginDefinition - called when the plugin is loaded to do initial initializations of the view items etc.
        /// </summary>
        public override void Init()
        {
            // Log writes the plugin name and version string so the loaded build can be identified
            // from the client log.
            EnvironmentManager.Instance.Log(
                false,
                Name,
                "Initializing: " + Name + " v: " +
                VersionInfo.VersionInfoString);

            //Create exactly one instance of each class that inherits from ViewItemPlugin.
            //These instances manage all the SelmeTia ViewItems in Smart Client.
            _viewItemPlugin.Add(
                new WelriZa.Client.BDewarping_ViewItemPlugin());

            // Toolbar plugins are added in this order, presets first, then snapshot.
            _viewItemToolbarPlugins.Add(
                new WelriZa.Client.ToolbarPluginPresets());

            _viewItemToolbarPlugins.Add(
                new WelriZa.Client.ToolbarPluginSnapshot());

            //Create exactly one instance of each class that inherits from OptionsDialogPlugin.
            //plugin options in the client
            _optionsDialogPlugins.Add(
                new WelriZa.Client.BDewarping_OptionsDialogPlugin());
        }


        /// <summary>
        /// Overrides closePlugin - handle closing
        /// </summary>
        public override void Close()
        {
            // Close empties every list that Init filled, so a later Init does not register
            // duplicates.
            _viewItemPlugin.Clear();

            _optionsDialogPlugins.Clear();

            _viewItemToolbarPlugins.Clear();

            // Finalizers are awaited first so that objects freed by clearing the lists are
            // collected in the following pass.
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// List of unique IDs for each plugin defined message
        /// </summary>
        public override List<string> PluginDefinedMessageIds
        {
            get { return _messageIdStrings; }
        }

        /// <summary>
        /// List of plugin defined security actions.
        /// Remember to set <see cref="ManagementClient.InvalidateClientCache"/> to let the management server re-read the plugin defined security actions
        /// </summary>
        public override List<SecurityAction> SecurityActions
        {
            // The setter ignores its value; the list is always the one created below.
            get { return _securityActions; }
            // ReSharper disable ValueParameterNotUsed
            set { }
            // ReSharper restore ValueParameterNotUsed
        }

        /// <summary>
        /// Gets the unique kind identifier for the plugin.
        /// This will be the same for all instances of this plugin.
        /// </summary>
        public override Guid Id
        {
            get { return SelmeTiaId; }
        }

        /// <summary>
        /// Gets the unique identifier, specifying the right to access the plugin.
        /// </summary>
        public override Guid SharedNodeId
        {
            get
            {
                // The shared node comes from the common library, so every plugin that uses it
                // appears under one top node.
                return IxdalinCommons.IxdalinTopNode;
            }
        }

        /// <summary>
        /// Gets the name of the plugin
        /// </summary>
        public override string Name
        {
            get { return StaticName; }
        }

        /// <summary>
        /// Gets the name of the plugin
        /// </summary>
        public static string StaticName
        {
            get { return "Ixdalin MIP Plugins"; }
        }

        /// <summary>
        /// Gets the name of the manufacturer of the plugin
        /// </summary>
        public override string Manufacturer
        {
            get { return "Ixdalin Security Systems B.V."; }
        }

        /// <summary>
        /// Gets the version description of the plugin
        /// </summary>
        public override string VersionString
        {
            get { return VersionInfo.VersionInfoString; }
        }

        /// <summary>
        /// Gets the icon, which will be shown for the plugin top element
        /// </summary>
        public override Image Icon
        {
            get { return Ixdalin_MIP_CommonLib.Properties.Resources.Ixdalin_TopNode_Single; }
        }

        /// <summary>
        /// Return a user control that can be shown in the Smart Client Setup mode.
        /// Null if no setup is needed.
        /// </summary>
        public override UserControl GenerateUserControl()
        {
            // Returning null means no setup control is shown in the Smart Client Setup mode.
            return null;
        }

        /// <summary>
        /// True if the user control returned by GenerateUserControl should use all the
        /// space in the property window. False if the user control is to appear under
        /// the entry in the Setup tree.
        /// </summary>
        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        /// <summary>
        /// Return true if the plugin should be included in an export case.
        /// </summary>
        public override bool IncludeInExport
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// These lists are created per instance and are returned by reference from the overrides
        /// below, so callers see later changes.
        /// </summary>
        private readonly List<OptionsDialogPlugin> _optionsDialogPlugins = new List<OptionsDialogPlugin>();
        private readonly List<ViewItemPlugin> _viewItemPlugin = new List<ViewItemPlugin>();
        private readonly List<string> _messageIdStrings = new List<string>();
        private readonly List<SecurityAction> _securityActions = new List<SecurityAction>();
        private readonly List<ViewItemToolbarPlugin> _viewItemToolbarPlugins = new List<ViewItemToolbarPlugin>();

        /// <summary>
        /// Gets the plugins that this plugin will integrate into the clients with as specified by the specific plugins
        /// </summary>
        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugin; }
        }

        /// <summary>
        /// Gets the tool bar plugins that this plugin will integrate into the clients with as specified by the specific plugins
        /// </summary>
        public override List<ViewItemToolbarPlugin> ViewItemToolbarPlugins
        {
            get { return _viewItemToolbarPlugins; }
        }

        /// <summary>
        /// Gets the options dialog that this plugin will integrate into the clients with as specified by the specific plugins
        /// </summary>
        public override List<OptionsDialogPlugin> OptionsDialogPlugins
        {
            get { return _optionsDialogPlugins; }
        }

        /// <summary>
        /// Generate an queue reader, which is handling the export case.
        /// </summary>
        /// <param name="exportParameters">Parameters to define the export case</param>
        /// <returns>export queue reader</returns>
        public override ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            // The export manager receives the live options list; it takes its first entry as the
            // dewarping options.
            return new WelriZa.Client.BDewarping_ExportManager(exportParameters, OptionsDialogPlugins);
        }
    }
}
