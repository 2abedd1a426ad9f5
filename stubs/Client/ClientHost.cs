// Stand-in for the client program (the Smart Client): it does the client's part for the WelriZa plug-in and no more.
// It loads WelriZa.dll, shows one view with one WelriZa view item, switches Live, Playback and Setup, drives playback,
// shows the item's toolbar buttons, the options dialog, export, theme, print and the plug-in's messages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace SmartClient
{
    /// <summary>
    /// The client's main window. Each user command is a public method, so a test can drive the same steps.
    /// </summary>
    public class ClientHost : Form
    {
        /// <summary>
        /// The id of the one view item of the one view; the same after a restart, so its properties are found again.
        /// </summary>
        private static readonly Guid ViewItemId = new Guid("6C1E37A2-5B0D-4F8E-9D21-3A7F0E5C4B10");

        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly FlowLayoutPanel _bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
        private readonly FlowLayoutPanel _playBar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false, Visible = false };
        private readonly TextBox _timeBox = new TextBox { Width = 150 };
        private readonly Dictionary<Mode, RadioButton> _modeButtons = new Dictionary<Mode, RadioButton>();
        private readonly ToolStrip _itemBar = new ToolStrip { Dock = DockStyle.None, GripStyle = ToolStripGripStyle.Hidden, Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly Panel _view = new Panel { Dock = DockStyle.Fill };
        private readonly Panel _setupPanel = new Panel { Dock = DockStyle.Right, Width = 320, AutoScroll = true, Visible = false,
            BackColor = SystemColors.Control, ForeColor = SystemColors.ControlText };
        private readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        private readonly System.Windows.Forms.Timer _playTimer = new System.Windows.Forms.Timer { Interval = 1000 };
        private readonly List<object> _receivers = new List<object>();
        private readonly List<ViewItemToolbarPlugin> _toolbarPlugins = new List<ViewItemToolbarPlugin>();
        private int _playDirection;

        /// <summary>
        /// Shows a text to the user (caption second); a test may replace it.
        /// </summary>
        public Action<string, string> ShowMessage = (text, caption) => MessageBox.Show(text, caption);

        public PluginDefinition Definition { get; private set; }
        public ViewItemPlugin ViewItemPlugin { get; private set; }
        public ViewItemManager Manager { get; private set; }
        public ViewItemUserControl ItemControl { get; private set; }
        public PropertiesUserControl PropertiesControl { get; private set; }
        public WindowInformation Window { get; private set; }
        public List<ViewItemToolbarPluginInstance> ToolbarInstances { get; } = new List<ViewItemToolbarPluginInstance>();
        public List<Item> Cameras { get; } = new List<Item>();
        public Mode Mode { get; private set; }
        public string StoreFolder { get; private set; }
        public DateTime RecordingStart { get; private set; }

        /// <summary>
        /// The playback time (UTC).
        /// </summary>
        public DateTime Time { get; private set; }

        public string LastPrintFile { get; private set; }

        public string Status
        {
            get { return _status.Text; }
        }

        public ClientHost()
        {
            Text = "Smart Client (stand-in)";
            Size = new Size(1100, 760);

            foreach (Mode mode in new[] { Mode.ClientLive, Mode.ClientPlayback, Mode.ClientSetup })
            {
                RadioButton button = new RadioButton { Text = mode.ToString().Substring(6), Appearance = Appearance.Button, AutoSize = true };
                button.Click += (s, e) => SetMode(mode);
                _modeButtons[mode] = button;
                _bar.Controls.Add(button);
            }
            AddButton(_bar, "Options...", ShowOptions);
            AddButton(_bar, "Export...", ShowExport);
            AddButton(_bar, "Print", Print);
            AddButton(_bar, "Dark/Light", () => SetTheme(ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? ThemeType.Light : ThemeType.Dark));

            _playBar.Controls.Add(new Label { Text = "Time (UTC):", AutoSize = true, Anchor = AnchorStyles.Left });
            _playBar.Controls.Add(_timeBox);
            _timeBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    SetTime(DateTime.Parse(_timeBox.Text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));
                }
            };
            foreach (string[] b in new[]
            {
                new[] { "|<", "Begin" }, new[] { "<<", "PreviousSequence" }, new[] { "<", "Previous" },
                new[] { "Reverse", "PlayReverse" }, new[] { "Stop", "PlayStop" }, new[] { "Play", "PlayForward" },
                new[] { ">", "Next" }, new[] { ">>", "NextSequence" }, new[] { ">|", "End" }
            })
            {
                string command = b[1];
                AddButton(_playBar, b[0], () => Playback(command));
            }
            // Each tick moves Time by one whole second in the play direction, so playback here
            // only steps the clock at normal speed and shows no recorded video, unlike the Smart
            // Client.
            _playTimer.Tick += (s, e) => SetTime(Time.AddSeconds(_playDirection));

            Controls.Add(_view);
            Controls.Add(_setupPanel);
            Controls.Add(_playBar);
            Controls.Add(_bar);
            Controls.Add(_status);
        }

        private static Button AddButton(Panel bar, string text, Action action)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => action();
            bar.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Starts the client: --camera "Name=file or folder" (repeatable), --store DIR, --start TIME (UTC),
        /// --offline, --plugin PATH, --mode Live|Playback|Setup. Loads the plug-in, shows the window and the view item.
        /// </summary>
        public void Start(string[] args)
        {
            string plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelriZa.dll");
            string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Store");
            RecordingStart = DateTime.UtcNow.Date;
            Mode mode = Mode.ClientLive;
            bool offline = false;
            List<string> cameras = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--camera": cameras.Add(args[++i]); break;
                    case "--store": store = args[++i]; break;
                    case "--start": RecordingStart = DateTime.Parse(args[++i], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal); break;
                    case "--offline": offline = true; break;
                    case "--plugin": plugin = args[++i]; break;
                    case "--mode": mode = (Mode)Enum.Parse(typeof(Mode), "Client" + args[++i], true); break;
                    default: throw new ArgumentException("Unknown argument: " + args[i]);
                }
            }

            StoreFolder = Path.GetFullPath(store);
            Directory.CreateDirectory(StoreFolder);
            EnvironmentManager.Instance.StoreFolder = StoreFolder;
            EnvironmentManager.Instance.SmartClientInOfflineMode = offline;
            foreach (string camera in cameras)
            {
                int eq = camera.IndexOf('=');
                string path = camera.Substring(eq + 1);
                string[] files = Directory.Exists(path) ? Directory.GetFiles(path) : new[] { path };
                Cameras.Add(Configuration.Instance.AddCamera(camera.Substring(0, eq), files, RecordingStart));
            }
            Time = RecordingStart;
            ClientControl.Instance.PrintHandler = SavePrint;
            _receivers.Add(EnvironmentManager.Instance.RegisterReceiver(GotoHandler, new MessageIdFilter(MessageId.SmartClient.PlaybackCommand)));
            _receivers.Add(EnvironmentManager.Instance.RegisterReceiver(MessageHandler, new MessageIdFilter(MessageId.SmartClient.SmartClientMessageCommand)));

            // The plug-in: its PluginDefinition subclass. Types that cannot load here (WPF under Mono) are skipped.
            Type[] types;
            try
            {
                types = Assembly.LoadFrom(plugin).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            Type definitionType = types.First(t => t != null && !t.IsAbstract && typeof(PluginDefinition).IsAssignableFrom(t));
            Definition = (PluginDefinition)Activator.CreateInstance(definitionType);
            Definition.Init();
            Say("Loaded " + Definition.Name + " " + Definition.VersionString + " from " + plugin);
            foreach (ViewItemToolbarPlugin toolbarPlugin in Definition.ViewItemToolbarPlugins)
            {
                toolbarPlugin.Init();
                _toolbarPlugins.Add(toolbarPlugin);
            }
            foreach (OptionsDialogPlugin options in Definition.OptionsDialogPlugins)
            {
                options.Init();
            }

            // The view: one WelriZa view item with its stored properties.
            ViewItemPlugin = Definition.ViewItemPlugins[0];
            ViewItemPlugin.Init();
            Manager = ViewItemPlugin.GenerateViewItemManager();
            Manager.FQID = new FQID(ViewItemId, Kind.View);
            Manager.LoadProperties();
            if (string.IsNullOrEmpty(Manager.GetProperty(ClientControl.EmbeddedCameraFQIDProperty)) && Cameras.Count > 0)
            {
                // As a camera dropped on an empty item: the first camera given, while the item holds none.
                Manager.SetProperty(ClientControl.EmbeddedCameraFQIDProperty, Cameras[0].FQID.ToXmlNode().OuterXml);
            }
            Manager.PropertiesLoaded();
            ItemControl = Manager.GenerateViewItemUserControl();
            ItemControl.Dock = DockStyle.Fill;
            ItemControl.ClickEvent += (s, e) => ClickItem();
            _view.Controls.Add(ItemControl);
            _view.Controls.Add(_itemBar);
            _itemBar.BringToFront();
            ApplyTheme();
            Show();

            Mode = mode;
            ShowBars();
            Window = new WindowInformation { Mode = mode };
            ItemControl.WindowInformation = Window;
            ItemControl.Init();
            ShowMode();
        }

        /// <summary>
        /// Switches the client to Live, Playback or Setup.
        /// </summary>
        public void SetMode(Mode mode)
        {
            if (mode == Mode)
            {
                return;
            }
            _playTimer.Stop();
            _playDirection = 0;
            if (PropertiesControl != null)
            {
                PropertiesControl.Close();
                _setupPanel.Controls.Remove(PropertiesControl);
                PropertiesControl.Dispose();
                PropertiesControl = null;
                Manager.FirePropertyChangedEvent();
            }
            CloseToolbar();
            Mode = mode;
            ShowBars();
            Window.Mode = mode;
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.System.ModeChangedIndication, mode));
            ShowMode();
        }

        /// <summary>
        /// The mode's bars; shown before the item hears of the mode, so the view keeps its size after.
        /// </summary>
        private void ShowBars()
        {
            _modeButtons[Mode].Checked = true;
            _playBar.Visible = Mode == Mode.ClientPlayback;
            _setupPanel.Visible = Mode == Mode.ClientSetup;
        }

        private void ShowMode()
        {
            if (Mode == Mode.ClientSetup)
            {
                // The properties panel opens as soon as Setup is entered, without the item first
                // being selected as the Smart Client requires.
                PropertiesControl = Manager.GeneratePropertiesUserControl();
                PropertiesControl.Dock = DockStyle.Top;
                _setupPanel.Controls.Add(PropertiesControl);
                PropertiesControl.Init();
            }
            else if (ItemControl.ShowToolbar)
            {
                ShowToolbar(Mode == Mode.ClientLive ? ClientControl.LiveBuildInWorkSpaceId : ClientControl.PlaybackBuildInWorkSpaceId);
            }
            if (Mode == Mode.ClientPlayback)
            {
                SetTime(Time);
            }
        }

        /// <summary>
        /// The buttons of the toolbar plug-ins placed on this item in this workspace, over the item at its top right
        /// (left of the item's own views button): the plug-in checks that the click point lies on the item.
        /// </summary>
        private void ShowToolbar(Guid workSpaceId)
        {
            Item viewItem = new Item(Manager.FQID, ViewItemPlugin.Name);
            // Each call makes a window Item with a new id, so toolbar instances get a different
            // window after every mode switch, whereas a Smart Client window keeps its id while it
            // is open.
            Item window = new Item(new FQID(Guid.NewGuid(), Kind.View), Text);
            foreach (ViewItemToolbarPlugin plugin in _toolbarPlugins)
            {
                ViewItemToolbarPlaceDefinition place = plugin.ViewItemToolbarPlaceDefinition;
                if (place.ViewItemIds.Contains(ViewItemPlugin.Id) && place.WorkSpaceIds.Contains(workSpaceId) && place.WorkSpaceStates.Contains(WorkSpaceState.Normal))
                {
                    ViewItemToolbarPluginInstance instance = plugin.GenerateViewItemToolbarPluginInstance();
                    instance.Init(viewItem, window);
                    ToolbarInstances.Add(instance);
                    ToolStripButton button = new ToolStripButton { Tag = plugin, DisplayStyle = ToolStripItemDisplayStyle.ImageAndText };
                    button.Click += (s, e) => instance.Activate();
                    _itemBar.Items.Add(button);
                }
            }
            RefreshToolbar();
            _itemBar.Location = new Point(_view.ClientSize.Width - _itemBar.Width - 40, 4);
            _itemBar.Visible = ToolbarInstances.Count > 0;
        }

        private void RefreshToolbar()
        {
            for (int i = 0; i < ToolbarInstances.Count; i++)
            {
                ToolStripItem button = _itemBar.Items[i];
                button.Text = ToolbarInstances[i].Title;
                button.ToolTipText = ToolbarInstances[i].Tooltip;
                button.Image = ToolbarInstances[i].Icon;
                bool themed = ClientControl.Instance.IsAutoThemed((ViewItemToolbarPlugin)button.Tag);
                button.BackColor = themed ? ClientControl.Instance.Theme.BackgroundColor : SystemColors.Control;
                button.ForeColor = themed ? ClientControl.Instance.Theme.TextColor : SystemColors.ControlText;
            }
        }

        private void CloseToolbar()
        {
            foreach (ViewItemToolbarPluginInstance instance in ToolbarInstances)
            {
                instance.Close();
            }
            ToolbarInstances.Clear();
            _itemBar.Items.Clear();
            _itemBar.Visible = false;
        }

        /// <summary>
        /// Clicks toolbar button i with the mouse: the pointer goes to the button (the plug-in reads Cursor.Position).
        /// </summary>
        public void ToolbarClick(int index)
        {
            ToolStripItem button = _itemBar.Items[index];
            Cursor.Position = _itemBar.PointToScreen(new Point(button.Bounds.X + button.Bounds.Width / 2, button.Bounds.Y + button.Bounds.Height / 2));
            button.PerformClick();
        }

        /// <summary>
        /// The user clicked the view item: the client selects it.
        /// </summary>
        public void ClickItem()
        {
            ItemControl.Selected = true;
        }

        /// <summary>
        /// A playback button: Begin, End, Previous, Next, PreviousSequence, NextSequence, PlayForward, PlayReverse, PlayStop.
        /// </summary>
        public void Playback(string command)
        {
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.PlaybackIndication, new PlaybackCommandData { Command = command }));
            // Only PlayForward, PlayReverse and PlayStop change the direction. Begin, End, Next,
            // Previous and the sequence commands only send the indication and leave Time as it is,
            // where the Smart Client would move the playback time.
            int direction = command == "PlayForward" ? 1 : command == "PlayReverse" ? -1 : command == "PlayStop" ? 0 : _playDirection;
            if (direction != _playDirection)
            {
                _playDirection = direction;
                _playTimer.Enabled = direction != 0;
            }
        }

        /// <summary>
        /// Moves the playback time and tells the view item.
        /// </summary>
        public void SetTime(DateTime time)
        {
            Time = DateTime.SpecifyKind(time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time, DateTimeKind.Utc);
            _timeBox.Text = Time.ToString(TimeFormat, CultureInfo.InvariantCulture);
            if (Mode == Mode.ClientPlayback)
            {
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.PlaybackCurrentTimeIndication, Time));
            }
        }

        /// <summary>
        /// The plug-in's "Goto" moves the client's time (it comes from another thread).
        /// </summary>
        private object GotoHandler(Message message, FQID destination, FQID sender)
        {
            PlaybackCommandData data = message.Data as PlaybackCommandData;
            // Of the PlaybackCommand commands, only Goto is acted on here. Others such as
            // PlayForward or PlayStop, which the Smart Client carries out, are ignored. A Goto
            // received in Live still sets Time, but SetTime then sends no indication.
            if (data != null && data.Command == "Goto")
            {
                OnUi(() => SetTime(data.DateTime));
            }
            return null;
        }

        private object MessageHandler(Message message, FQID destination, FQID sender)
        {
            SmartClientMessageData data = (SmartClientMessageData)message.Data;
            OnUi(() => ShowMessage(data.Message, data.MessageType.ToString()));
            return null;
        }

        private void OnUi(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        public void SetTheme(ThemeType themeType)
        {
            ClientControl.Instance.Theme = new Theme(themeType);
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ThemeChangedIndication, null));
            ApplyTheme();
            RefreshToolbar();
        }

        private void ApplyTheme()
        {
            Theme theme = ClientControl.Instance.Theme;
            foreach (Control control in new Control[] { this, _bar, _playBar, _view, _status, _itemBar })
            {
                control.BackColor = theme.BackgroundColor;
                control.ForeColor = theme.TextColor;
            }
        }

        /// <summary>
        /// Prints the view item: the page comes back through ClientControl.Print to SavePrint.
        /// </summary>
        public void Print()
        {
            ItemControl.Print();
        }

        /// <summary>
        /// The client's printer: the page (title, text, image) goes to a PNG file in the store folder.
        /// </summary>
        private void SavePrint(Image image, string title, string text)
        {
            string file = Path.Combine(StoreFolder, "Print " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff", CultureInfo.InvariantCulture) + ".png");
            using (Bitmap page = new Bitmap(image.Width, image.Height + 48))
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                g.DrawString(title, Font, Brushes.Black, 4, 4);
                g.DrawString(text, Font, Brushes.Black, 4, 24);
                g.DrawImage(image, 0, 48, image.Width, image.Height);
                page.Save(file, ImageFormat.Png);
            }
            LastPrintFile = file;
            Say("Printed \"" + title + "\" to " + file);
        }

        /// <summary>
        /// Exports to the folder: every plug-in included in export gets its export manager run.
        /// </summary>
        public void Export(string folder)
        {
            if (!Definition.IncludeInExport)
            {
                return;
            }
            ExportManager export = Definition.GenerateExportManager(new ExportParameters { DestinationDirectory = folder });
            try
            {
                export.ExportStarting();
                while (export.Progress < 100)
                {
                    Thread.Sleep(100);
                }
                export.ExportComplete();
                Say("Exported to " + folder);
            }
            catch (Exception e)
            {
                export.ExportFailed();
                Say("Export failed: " + e.Message + " " + export.LastErrorMessage);
            }
        }

        private void ShowExport()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = "Export to" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Export(dialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// The options pages, one per options plug-in, to show in the Options dialog.
        /// </summary>
        public List<OptionsDialogUserControl> OpenOptions()
        {
            return Definition.OptionsDialogPlugins.Select(p => p.GenerateUserControl()).ToList();
        }

        /// <summary>
        /// OK in the Options dialog.
        /// </summary>
        public void OptionsOk()
        {
            foreach (OptionsDialogPlugin options in Definition.OptionsDialogPlugins)
            {
                options.SaveChanges();
            }
        }

        private void ShowOptions()
        {
            using (Form dialog = new Form { Text = "Options", Size = new Size(520, 420), StartPosition = FormStartPosition.CenterParent })
            {
                TabControl tabs = new TabControl { Dock = DockStyle.Fill };
                List<OptionsDialogUserControl> pages = OpenOptions();
                for (int i = 0; i < pages.Count; i++)
                {
                    TabPage tab = new TabPage(Definition.OptionsDialogPlugins[i].Name);
                    pages[i].Dock = DockStyle.Fill;
                    tab.Controls.Add(pages[i]);
                    tabs.TabPages.Add(tab);
                }
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                dialog.Controls.Add(tabs);
                dialog.Controls.Add(buttons);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    OptionsOk();
                }
            }
        }

        private void Say(string text)
        {
            _status.Text = text;
            EnvironmentManager.Instance.Log(false, "SmartClient", text);
        }

        /// <summary>
        /// Exits the client: closes the view item, the plug-in's parts and the plug-in.
        /// </summary>
        public void Exit()
        {
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (Definition == null)
            {
                return;
            }
            _playTimer.Stop();
            if (PropertiesControl != null)
            {
                PropertiesControl.Close();
                PropertiesControl = null;
            }
            CloseToolbar();
            ItemControl.Close();
            ViewItemPlugin.Close();
            foreach (ViewItemToolbarPlugin toolbarPlugin in _toolbarPlugins)
            {
                toolbarPlugin.Close();
            }
            foreach (OptionsDialogPlugin options in Definition.OptionsDialogPlugins)
            {
                options.Close();
            }
            Definition.Close();
            Definition = null;
            foreach (object receiver in _receivers)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            }
        }
    }
}
