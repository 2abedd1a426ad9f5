/*
 * Adds a PTZ preset button to view item toolbars. Each button instance picks its icon from the
 * current theme and picks it again on every theme-change message. A click sends a
 * ptz_presets_context message carrying the cursor's screen position, and the receiver is
 * unregistered on Close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WelriZa.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace WelriZa.Client
{
    /// <summary>
    /// Places the preset button only on WelriZa view items, in the Live and Playback workspaces,
    /// and only in the normal state. The overflow mode hides the button in the overflow area.
    /// </summary>
    class ToolbarPluginPresets : ViewItemToolbarPlugin
    {
        /// <summary>
        /// The same Guid is returned on every call so the platform can identify the plugin across
        /// sessions.
        /// </summary>
        private static readonly Guid PluginId = new Guid("36088E6C-26E4-41B1-9620-EB24EFAD3B08");

        public override Guid Id
        {
            get { return PluginId; }
        }

        public override string Name
        {
            get
            {
                return "Provides PTZ preset access";
            }
        }

        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode
        {
            get { return ToolbarPluginOverflowMode.HideinOverflow; }
        }

        public override void Init()
        {
            // Each list is replaced, not appended to, so Init fixes the placement.
            ViewItemToolbarPlaceDefinition.ViewItemIds =  new List<Guid>
                {
                    BDewarping_Definition.WelriZaViewItemPlugin
                };
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>
                {ClientControl.LiveBuildInWorkSpaceId,ClientControl.PlaybackBuildInWorkSpaceId};
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>
                {WorkSpaceState.Normal};
        }

        public override void Close()
        {
        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            // A fresh instance per call, each with its own theme receiver.
            return new BDewaping_ToolbarPreset();
        }
    }


    class BDewaping_ToolbarPreset : ViewItemToolbarPluginInstance
    {
        private Item _viewItemInstance;
        private Item _window;
        /// <summary>
        /// Handle from RegisterReceiver, kept so Close can unregister the handler.
        /// </summary>
        private object _themeChangedReceiver = null;
        private object _ResponseMessageParser;

        private BDewarping_ViewItemManager _viewItemManager;


        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;
            _window = window;

            // Setup button
            Title = "PTZ Presets";
            Tooltip = "Select dewarping presets";

            // Dark theme uses PTZ; any other theme uses PTZ_d.
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                Icon = Resources.PTZ;
            }
            else
            {
                Icon = Resources.PTZ_d;
            }

            // The handler stays registered until Close unregisters this handle.
            _themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
        }

        public override void Activate()
        {
            // Cursor.Position is in screen coordinates at the moment of the click and travels as
            // the message data.
            Point cursorPosition = Cursor.Position;
            Message message = new Message(CommunicationMessage.ptz_presets_context, cursorPosition);
            EnvironmentManager.Instance.SendMessage(message);
        }

        public override void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangedReceiver);
            _themeChangedReceiver = null;
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                Icon = Resources.PTZ;
            }
            else
            {
                Icon = Resources.PTZ_d;
            }

            // Returns no reply to the sender.
            return null;
        }

    }
}
