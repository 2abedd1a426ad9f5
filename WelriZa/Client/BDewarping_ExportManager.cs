using System.Collections.Generic;
using VideoOS.Platform.Client;

namespace WelriZa.Client
{
    /// <summary>
    /// "Export queue reader" class.
    /// The object of this type is generated in functions that generate a queue reader in:
    /// - PluginDefinition object
    /// </summary>
    public class BDewarping_ExportManager : ExportManager
    {
        private readonly BDewarping_OptionsDialogPlugin _options;
        private readonly string _directory;
        public BDewarping_ExportManager(ExportParameters exportParameters, List<OptionsDialogPlugin> optionsplugin)
            : base(exportParameters)
        {
            // Only the first options plugin is used; if it is not a
            // BDewarping_OptionsDialogPlugin, _options is null.
            _options = optionsplugin[0] as BDewarping_OptionsDialogPlugin;
            // The destination is captured when the manager is built, not when export starts.
            _directory = exportParameters.DestinationDirectory; 
        }

        /// <summary>
        /// Flag that tells system if plugin files have to be included
        /// </summary>
        public override bool IncludePluginFilesInExport
        {
            get
            {
                return true; //By default it is enabled.
            }
        }

        /// <summary>
        /// Called to cancel current export process
        /// </summary>
        public override void ExportCancelled()
        {
        }

        /// <summary>
        /// Called to indicate when export has been completed
        /// </summary>
        public override void ExportComplete()
        {
        }

        /// <summary>
        /// Called to indicate when export ahs failed to complete
        /// </summary>
        public override void ExportFailed()
        {
        }

        /// <summary>
        /// Called when export is about to begin
        /// </summary>
        public override void ExportStarting()
        {
            // All plugin output is written at start; the completion, failure and cancel hooks do
            // nothing.
            _options.Export(_directory);
        }

        /// <summary>
        /// Gets last error message
        /// </summary>
        public override string LastErrorMessage
        {
            get { return ""; }
        }

        /// <summary>
        /// Gets current progress values
        /// </summary>
        public override int Progress
        {
            // Progress is always reported as complete, since the work is done in ExportStarting.
            get { return 100; }
        }
    }
}
