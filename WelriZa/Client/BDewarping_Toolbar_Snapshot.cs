/*
 * Adds a snapshot button to view item toolbars, placed like the preset button in the Live and
 * Playback workspaces in the normal state only. Each instance chooses Snapshot or Snapshot_d by
 * theme and updates it on theme-change messages. A click sends a dewarping_snapshot message with
 * the cursor's screen position. Unlike the preset plugin, Init also registers the plugin for
 * automatic theming.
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
    class ToolbarPluginSnapshot : ViewItemToolbarPlugin
    {
        /// <summary>
        /// Fixed Guid, identical on every call.
        /// </summary>
        private static readonly Guid PluginId = new Guid("10120DEF-7D24-4155-967A-714E59B35C91");

        public override Guid Id
        {
            get { return PluginId; }
        }

        public override string Name
        {
            get
            {
                return "Provides a snapshot";
            }
        }

        public override ToolbarPluginOverflowMode ToolbarPluginOverflowMode
        {
            get { return ToolbarPluginOverflowMode.HideinOverflow; }
        }


        public override void Init()
        {
            // Lists are replaced, so only WelriZa view items get the button.
            ViewItemToolbarPlaceDefinition.ViewItemIds = new List<Guid>
                {
                    BDewarping_Definition.WelriZaViewItemPlugin
                };
            ViewItemToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>
                {ClientControl.LiveBuildInWorkSpaceId,ClientControl.PlaybackBuildInWorkSpaceId};
            ViewItemToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>
                {WorkSpaceState.Normal};

            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        }

        public override void Close()
        {
        }

        public override ViewItemToolbarPluginInstance GenerateViewItemToolbarPluginInstance()
        {
            // A new instance per call; each registers its own theme receiver.
            return new BDewaping_ToolbarSnapshot();
        }
    }


    class BDewaping_ToolbarSnapshot : ViewItemToolbarPluginInstance
    {
        private Item _viewItemInstance;
        private Item _window;
        /// <summary>
        /// Handle from RegisterReceiver, needed by Close to unregister.
        /// </summary>
        private object _themeChangedReceiver = null;


        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;
            _window = window;

            // Setup button
            Title = "Snapshot";
            Tooltip = "Take a snapshot";
            // Dark theme uses Snapshot; any other theme uses Snapshot_d.
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                Icon = Resources.Snapshot;
            }
            else
            {
                Icon = Resources.Snapshot_d;
            }

            _themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
        }

        public override void Activate()
        {
            Point cursorPosition = Cursor.Position;
            // The screen position at click time is the message data; the message carries nothing
            // else.
            Message message = new Message(CommunicationMessage.dewarping_snapshot, cursorPosition);
            EnvironmentManager.Instance.SendMessage(message);
        }

        public override void Close()
        {
            // Unregistering stops theme messages from reaching a closed button.
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangedReceiver);
            _themeChangedReceiver = null;
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                Icon = Resources.Snapshot;
            }
            else
            {
                Icon = Resources.Snapshot_d;
            }

            // No reply to the sender.
            return null;
        }
    }
}
