using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ixdalin_GPUDewarperAIO_dotNet;
using SmartClient;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using WelriZa.Client;
using Xunit;
using static WelriZa.Tests.Harness;
using Message = VideoOS.Platform.Messaging.Message;

namespace WelriZa.Tests
{
    /// <summary>
    /// The jobs of the plug-in, each run from the client stand-in's start as a user would.
    /// </summary>
    public class JobTests : ClientTests
    {
        [Fact]
        public void LoadRegistersTheItemButtonsAndOptionsAndCloseClearsThem()
        {
            ClientHost client = Client(Fisheye());
            PluginDefinition definition = client.Definition;

            Assert.Equal("WelriZa", definition.ViewItemPlugins.Single().Name);
            // Later tests rely on this order: toolbar index 0 is the presets button and index 1 is
            // Snapshot.
            Assert.Equal(new[] { "PTZ Presets", "Snapshot" }, client.ToolbarInstances.Select(t => t.Title));
            Assert.IsType<BDewarping_OptionsUserControl>(client.OpenOptions().Single());
            Assert.NotNull(definition.Icon);
            Assert.NotNull(definition.ViewItemPlugins[0].Icon);

            // The item control is taken before Exit so the check below can tell whether any
            // receiver still points at it.
            ViewItemUserControl item = client.ItemControl;
            client.Exit();
            // Reads the environment's private receiver list by name. A receiver's Target is the
            // object its delegate calls, so none may be the closed item control.
            Assert.DoesNotContain(Get<List<Tuple<MessageReceiver, MessageIdFilter>>>(EnvironmentManager.Instance, "_receivers"), r => r.Item1.Target == item);
            // Exit must also empty the definition's three plug-in lists.
            Assert.Empty(definition.ViewItemPlugins);
            Assert.Empty(definition.ViewItemToolbarPlugins);
            Assert.Empty(definition.OptionsDialogPlugins);
        }

        [Fact]
        public void LiveCpuShowsTheDewarpedCameraOrSaysNoCamera()
        {
            ClientHost client = CpuClient(Fisheye());
            // A dewarper must exist and must be in CPU mode.
            Assert.False(Transform(client) == null || Transform(client).UseGPU());
            // The first view looks down at half the tilt range, north up: red above, magenta towards the bottom.
            Assert.True(Shows(client, image => Same(At(image, 0.5, 0.1), Color.Red) && !Same(At(image, 0.5, 0.1), At(image, 0.1, 0.5))));

            // Restarting with no camera and a fresh store leaves nothing selected, so no dewarper
            // is made, yet the picture box must still hold an image.
            ClientHost empty = Restart(client, null, "--store", NewFolder());
            Assert.Null(((BDewarping_ViewItemManager)empty.Manager).SelectedCamera);
            Assert.Null(Transform(empty));
            Assert.NotNull(Get<PictureBox>(empty.ItemControl, "_pictureBoxStage").Image);
        }

        [Fact]
        public void LiveGpuDrawsIntoTheStageWindowWithTheViewsButton()
        {
            ClientHost client = Client(Fisheye());
            // GPU is the default option, so Pump waits until the dewarper exists and reports
            // UseGPU.
            Assert.True(Pump(() => Transform(client) != null && Transform(client).UseGPU()));
            Assert.True(Shows(client, image => Same(At(image, 0.5, 0.1), Color.Red)));
            // In GPU mode the views button is shown, while the picture box that carries error and
            // no-camera images stays hidden, because drawing goes to the stage window.
            Assert.True(Get<PictureBox>(client.ItemControl, "_btnViews").Visible);
            Assert.False(Get<PictureBox>(client.ItemControl, "_pictureBoxStage").Visible);
        }

        [Fact]
        public void TheViewsPanelSwitchesAmongTheSixLayouts()
        {
            ClientHost client = Client(Fisheye());
            Pump(() => Transform(client) != null);
            Control item = client.ItemControl;
            // Invoking the views button's OnClick opens the layout panel; picking a layout below
            // closes it again.
            Call(Get<PictureBox>(item, "_btnViews"), "OnClick", EventArgs.Empty);
            Assert.True(Get<Panel>(item, "_panelViews").Visible);

            // Clicks a layout button, then waits until the drawn image passes the given check.
            Func<string, Func<Bitmap, bool>, bool> mode = (button, seen) =>
            {
                Call(Get<PictureBox>(item, button), "OnClick", EventArgs.Empty);
                return Shows(client, seen);
            };
            // Quad: four views turned 90 degrees apart; panorama: all four directions in one strip; double
            // panorama: two halves; overview: the whole circle between black bars; corridor: north and south side by side.
            Assert.True(mode("_viewQuad", i => new[] { At(i, 0.25, 0.05), At(i, 0.75, 0.05), At(i, 0.25, 0.55), At(i, 0.75, 0.55) }.Select(c => c.ToArgb()).Distinct().Count() == 4));
            Assert.False(Get<Panel>(item, "_panelViews").Visible);
            // In the panorama, every sector colour must appear in at least one of 20 samples along
            // the middle row, at x = 0, 0.05, ..., 0.95.
            Assert.True(mode("_viewPano", i => Sectors.All(s => Enumerable.Range(0, 20).Any(x => Same(At(i, x / 20.0, 0.5), s)))));
            Assert.True(mode("_viewDPano", i => !Same(At(i, 0.5, 0.25), At(i, 0.5, 0.75))));
            Assert.True(mode("_viewPanoOverview", i => Same(At(i, 0.5, 0.5), Color.Magenta) && Same(At(i, 0.05, 0.05), Color.Black)));
            Assert.True(mode("_viewCorridor", i => Same(At(i, 0.25, 0.25), Color.Red) && Same(At(i, 0.75, 0.25), Color.Blue)));
            // The PTZ button returns to a single view, with red at both top corners.
            Assert.True(mode("_viewPTZ", i => Same(At(i, 0.1, 0.1), Color.Red) && Same(At(i, 0.9, 0.1), Color.Red)));
        }

        [Fact]
        public void DragAndWheelTurnTheViewAndAClickSelectsTheItem()
        {
            ClientHost client = Client(Fisheye());
            Pump(() => Transform(client) != null);
            List<object> selected = new List<object>();
            // Collects the data of every selected-camera message, so the test can check that
            // exactly one is sent and that it carries the camera's FQID.
            object token = EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { selected.Add(m.Data); return null; },
                new MessageIdFilter(MessageId.SmartClient.SelectedCameraChangedIndication));
            Panel stage = Get<Panel>(client.ItemControl, "_dewarperStage");
            byte[] before = new byte[5120], after = new byte[5120];
            // Bytes 8 and 16 of the raw configuration are the first and third floats after the
            // 8-byte header, indices 0 and 2 of Ptz in DewarperTests.
            Transform(client).GetPTZConfig(before);

            // Mouse events reach the stage panel through its protected handlers, in stage pixels:
            // first a 60-pixel drag to the right, then a wheel delta of 240.
            Call(stage, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            Call(stage, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 160, 100, 0));
            Call(stage, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 160, 100, 0));
            Transform(client).GetPTZConfig(after);
            Assert.NotEqual(BitConverter.ToSingle(before, 8), BitConverter.ToSingle(after, 8));

            Call(stage, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 100, 100, 240));
            // before is reused to hold the configuration after the wheel, and its float at byte 16
            // must exceed the value left by the drag.
            Transform(client).GetPTZConfig(before);
            Assert.True(BitConverter.ToSingle(before, 16) > BitConverter.ToSingle(after, 16));

            // The receiver is removed once all mouse events have been handled, before the
            // selection checks.
            EnvironmentManager.Instance.UnRegisterReceiver(token);
            Assert.True(client.ItemControl.Selected);
            Assert.Equal(client.Cameras[0].FQID, selected.Single());
        }

        [Fact]
        public void PlaybackShowsTheRecordingAndStepsMoveTheClientsTime()
        {
            // The expected times below run from 0 to 4 seconds after the recording start.
            ClientHost client = Client(Fisheye(5, 1024));
            List<PlaybackTimeInformationData> info = new List<PlaybackTimeInformationData>();
            object token = EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { info.Add((PlaybackTimeInformationData)m.Data); return null; },
                new MessageIdFilter(MessageId.SmartClient.PlaybackDeviceInformation));
            client.ClickItem();
            DateTime start = client.RecordingStart;
            // Typed in Live, the time reaches the item once: the client, busy, sends it while the item fetches its first frame.
            client.SetTime(start.AddSeconds(2.5));
            // Blocks each mode-change message for up to 2000 ms, until the item's _nextToFetchTime
            // is back at DateTime.MinValue. SpinUntil returns at the timeout even if that never
            // happens.
            object busy = EnvironmentManager.Instance.RegisterReceiver((m, d, s) => System.Threading.SpinWait.SpinUntil(() =>
                Get<DateTime>(client.ItemControl, "_nextToFetchTime") == DateTime.MinValue, 2000), new MessageIdFilter(MessageId.System.ModeChangedIndication));
            client.SetMode(Mode.ClientPlayback);
            // Removed right after the switch, so later mode changes are not held up.
            EnvironmentManager.Instance.UnRegisterReceiver(busy);
            // The 2.5 s request must be reported back as a current time of 2 s.
            Assert.True(Pump(() => info.Any(i => i.CurrentTime == start.AddSeconds(2))), "frame at 2.5 s");

            // Steps run in order and each starts from where the last one left the time. Previous
            // after End lands on 3, and NextSequence from 1 goes straight to 4.
            foreach (var step in new[] { Tuple.Create("End", 4), Tuple.Create("Previous", 3), Tuple.Create("Begin", 0), Tuple.Create("Next", 1),
                Tuple.Create("NextSequence", 4), Tuple.Create("PreviousSequence", 0) })
            {
                client.Playback(step.Item1);
                Assert.True(Pump(() => client.Time == start.AddSeconds(step.Item2)), step.Item1);
            }
            // A frame that fails to draw is reported, and the next step is still served.
            FieldInfo renderer = typeof(DSDK_AIO).GetField("_renderer", BindingFlags.Instance | BindingFlags.NonPublic);
            object drawing = renderer.GetValue(Transform(client));
            PictureBox error = Get<PictureBox>(client.ItemControl, "_pictureBoxStage");
            // Waits for any earlier error picture to go, so its appearance afterwards comes from
            // this step.
            Pump(() => !error.Visible);
            // With the renderer null the next Next step cannot draw, and the error picture box
            // must appear.
            renderer.SetValue(Transform(client), null);
            client.Playback("Next");
            Assert.True(Pump(() => error.Visible), "draw error");
            renderer.SetValue(Transform(client), drawing);
            // After the renderer is restored, the test waits until _nextCommand reads None before
            // sending End.
            Pump(() => Get<object>(client.ItemControl, "_nextCommand").ToString() == "None");
            client.Playback("End");
            Assert.True(Pump(() => client.Time == start.AddSeconds(4)), "step after the error");
            client.Playback("PlayForward");
            Assert.True(Pump(() => client.Time >= start.AddSeconds(2)), "play");
            client.Playback("PlayStop");
            EnvironmentManager.Instance.UnRegisterReceiver(token);
            // The final check also shows that the view still draws after the error.
            Assert.True(Shows(client, image => Same(At(image, 0.5, 0.1), Color.Red)));
        }

        [Fact]
        public void TheViewIsKeptInPresetZeroAcrossARestart()
        {
            string camera = Fisheye();
            ClientHost client = Client(camera);
            Pump(() => Transform(client) != null);
            // Quad mode plus three zoom steps at (10, 10) make the configuration differ from the
            // default view.
            Transform(client).SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_QUAD);
            Transform(client).MouseEvent(E_AIOD_MouseEvent.MM_ZOUM, 10, 10, 3);
            byte[] kept = new byte[5120];
            Transform(client).GetPTZConfig(kept);

            // The view at exit must be stored in preset 0 as base64 of the raw configuration
            // bytes, and the restarted dewarper must load those same bytes.
            client = Restart(client, camera);
            Assert.Equal(Convert.ToBase64String(kept), ((BDewarping_ViewItemManager)client.Manager).GetPreset(0).Config);
            Assert.True(Pump(() => Transform(client) != null));
            byte[] now = new byte[5120];
            Transform(client).GetPTZConfig(now);
            Assert.Equal(kept, now);
        }

        [Fact]
        public void SetupPicksTheCameraAndSavesAndClearsAPreset()
        {
            ClientHost client = Client(Fisheye());
            var manager = (BDewarping_ViewItemManager)client.Manager;
            client.SetMode(Mode.ClientSetup);
            var properties = (BDewarping_PropertiesUserControl)client.PropertiesControl;
            // A second camera, made from the first frame of a new fisheye folder, gives the picker
            // a choice.
            Configuration.Instance.AddCamera("Other", new[] { Path.Combine(Fisheye(), "frame0.png") }, DateTime.UtcNow);

            // OnSourceSelected opens the item picker. The callback selects Other in its single
            // list, which sets SelectedItem through SelectedIndexChanged, and then accepts.
            // Dialogs returns one entry per dialog shown, and only the picker may appear.
            List<string> dialogs = Dialogs(() => Call(properties, "OnSourceSelected", null, EventArgs.Empty), form =>
            {
                ListBox list = form.Controls.OfType<ListBox>().Single();
                list.SelectedIndex = list.Items.Cast<Item>().ToList().FindIndex(i => i.Name == "Other");
                form.DialogResult = DialogResult.OK;
            });
            Assert.Equal("Other", manager.SelectedCamera.Name);
            Assert.Single(dialogs);
            // Once a camera is chosen, the preset box becomes visible.
            Assert.True(Get<Control>(properties, "_presetBox").Visible);

            ListBox presets = Get<ListBox>(properties, "_listBoxPresets");
            // Empty slots show just their number and a colon, from 1: to 16:.
            Assert.Equal(Enumerable.Range(1, 16).Select(i => i + ":"), presets.Items.Cast<string>());
            // List index 2 is preset 3: Save stores under index plus one and copies preset 0's
            // configuration, so the AAAA placed in preset 0 must reach preset 3.
            presets.SelectedIndex = 2;
            manager.GetPreset(0).Config = "AAAA";
            // The save dialog hosts a BDewarping_PresetName; the name is typed into its text box
            // and _btn2_Click confirms.
            Dialogs(() => Call(properties, "_btnSave_Click", null, EventArgs.Empty), form =>
            {
                BDewarping_PresetName name = form.Controls.OfType<BDewarping_PresetName>().Single();
                Get<TextBox>(name, "_textBoxName").Text = "Door";
                Call(name, "_btn2_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Door", presets.Items[2]);
            Assert.Equal("Door", manager.GetPreset(3).Name);
            Assert.Equal("AAAA", manager.GetPreset(3).Config);

            // Clear asks through the same control, and confirming brings back the 3: label and the
            // empty preset name.
            Dialogs(() => Call(properties, "_btnClear_Click", null, EventArgs.Empty),
                form => Call(form.Controls.OfType<BDewarping_PresetName>().Single(), "_btn2_Click", null, EventArgs.Empty));
            Assert.Equal("3:", presets.Items[2]);
            Assert.Equal(BDewarping_ViewItemManager.emptyPresetString, manager.GetPreset(3).Name);
        }

        [Fact]
        public void TooManyInstancesGiveTheWarningMessage()
        {
            ClientHost client = Client(Fisheye());
            // Twenty-one extra managers plus the client's own exceed the 20 named in the warning.
            List<BDewarping_ViewItemManager> managers = Enumerable.Range(0, 21).Select(i => new BDewarping_ViewItemManager()).ToList();
            client.SetMode(Mode.ClientSetup);
            Dialogs(() => Call(client.PropertiesControl, "OnSourceSelected", null, EventArgs.Empty));
            Assert.True(Pump(() => _said.Any(s => s.StartsWith("The number of plug-in instances is higher than the recommendation. (20)"))));
            // Keeps the list reachable until after the check, so garbage collection cannot remove
            // the managers before then.
            GC.KeepAlive(managers);
        }

        [Fact]
        public void PresetsButtonListsTheSavedPresetsAndAppliesTheChoice()
        {
            ClientHost client = Client(Fisheye());
            Pump(() => Transform(client) != null);
            var manager = (BDewarping_ViewItemManager)client.Manager;
            ContextMenuStrip menu = Get<ContextMenuStrip>(client.ItemControl, "_presetsMenuStrip");

            // Toolbar button 0 opens the presets menu, which holds a single placeholder entry
            // while no preset is saved.
            client.ToolbarClick(0);
            Assert.Equal(new[] { " - empty - " }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            menu.Close();

            byte[] view = new byte[5120];
            // Captures a corridor configuration and then switches away, so applying the preset
            // visibly changes the view back.
            Transform(client).SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_CORRIDOR);
            Transform(client).GetPTZConfig(view);
            Transform(client).SetDewarpingMode(E_AIOD_DewarpingMode.E_AIOD_DM_FISHEYE);
            // Slot 5 is the only filled slot, and the menu must list only filled slots.
            manager.SetPreset(new Preset { Name = "Door", Config = Convert.ToBase64String(view) }, 5);

            client.ToolbarClick(0);
            Assert.Equal(new[] { "Door" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            // Choosing the entry must load exactly the stored bytes.
            Call(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(menu.Items[0]));
            byte[] now = new byte[5120];
            Transform(client).GetPTZConfig(now);
            Assert.Equal(view, now);
        }

        [Fact]
        public void SnapshotSavesTheViewIntoThePathOrNamesTheMissingPath()
        {
            ClientHost client = Client(Fisheye());
            Assert.True(Shows(client, image => Same(At(image, 0.5, 0.1), Color.Red)));
            string folder = NewFolder();
            var options = (BDewarping_OptionsUserControl)client.OpenOptions()[0];
            options.SnapshotPath = folder;
            options.UsePNG = false;
            client.OptionsOk();

            // Button 1 is Snapshot. The file is named after the camera and today's date, and
            // UsePNG set to false makes it a .jpg.
            client.ToolbarClick(1);
            string file = Directory.GetFiles(folder).Single();
            Assert.StartsWith("Cam " + DateTime.Now.ToString("yyyy-MM-dd"), Path.GetFileName(file));
            Assert.EndsWith(".jpg", file);
            using (Bitmap image = new Bitmap(file))
            {
                // The saved picture shows the same view as the screen, with red near the top
                // middle.
                Assert.True(Same(At(image, 0.5, 0.1), Color.Red));
            }

            // With the folder gone, a click shows one message box and writes the missing path to
            // the client log in the store.
            Directory.Delete(folder, true);
            Assert.Equal(new[] { "Snapshot request." }, Dialogs(() => client.ToolbarClick(1)));
            Assert.Contains("Snapshot path not available (" + folder + ")", File.ReadAllText(Path.Combine(_store, "Client.log")));
        }

        [Fact]
        public void PrintHandsTheViewToTheClientWithItsTitle()
        {
            ClientHost client = Client(Fisheye());
            string title = null;
            Pump(() => Transform(client) != null);
            // The client's print handler is swapped for one that records the title, then put back.
            Action<Image, string, string> print = ClientControl.Instance.PrintHandler;
            ClientControl.Instance.PrintHandler = (image, t, text) => title = t;
            client.Print();
            ClientControl.Instance.PrintHandler = print;
            Assert.Equal("WelriZa Plug-in: Cam", title);
        }

        [Fact]
        public void OptionsAreShownSavedAndKeptWithDefaultsWhenNothingIsStored()
        {
            ClientHost client = Client(Fisheye());
            var options = (BDewarping_OptionsUserControl)client.OpenOptions()[0];
            // With nothing stored, the defaults are GPU on, PNG on, warnings shown and no snapshot
            // path.
            Assert.True(options.UseGPU && options.UsePNG && !options.DisableWarnings);
            Assert.Equal("", options.SnapshotPath ?? "");

            options.UseGPU = false;
            options.UsePNG = false;
            options.DisableWarnings = true;
            options.SnapshotPath = "/tmp/snaps";
            client.OptionsOk();
            // Restarts without a new store, so the saved options are read back.
            client = Restart(client, null);

            options = (BDewarping_OptionsUserControl)client.OpenOptions()[0];
            Assert.False(options.UseGPU || options.UsePNG);
            Assert.True(options.DisableWarnings);
            Assert.Equal("/tmp/snaps", options.SnapshotPath);
        }

        [Fact]
        public void ExportWritesTheOptionsThatAnOfflineClientReads()
        {
            ClientHost client = Client(Fisheye());
            var options = (BDewarping_OptionsUserControl)client.OpenOptions()[0];
            options.SnapshotPath = "/tmp/exported";
            client.OptionsOk();
            // Where the plug-in looks: "..\Data" appended to the base directory.
            string data = AppDomain.CurrentDomain.BaseDirectory + "../Data";
            Directory.CreateDirectory(data);
            // Export writes the options file into that folder.
            client.Export(data);
            Assert.Contains("/tmp/exported", File.ReadAllText(Path.Combine(data, "IxdalinDeawarpingOptions.xml")));

            // An offline client on an empty store must take the snapshot path from the exported
            // file.
            client = Restart(client, null, "--offline", "--store", NewFolder());
            Assert.Equal("/tmp/exported", ((BDewarping_OptionsUserControl)client.OpenOptions()[0]).SnapshotPath);

            File.Delete(Path.Combine(data, "IxdalinDeawarpingOptions.xml"));
            // The previous client is closed first. With the exported file deleted, starting an
            // offline client on a new store must show a dialog containing Error.
            client.Exit();
            Assert.Contains("Error", Dialogs(() => Client(null, "--offline", "--store", NewFolder())));
        }

        [Fact]
        public void TheToolbarIconsFollowTheTheme()
        {
            ClientHost client = Client(Fisheye());
            client.SetTheme(ThemeType.Dark);
            // Samples pixel (1, 1) of the icons: light grey in the dark theme, and dark grey on
            // every toolbar icon in the light theme.
            Assert.True(Same(((Bitmap)client.ToolbarInstances[0].Icon).GetPixel(1, 1), Color.FromArgb(192, 192, 192)));
            client.SetTheme(ThemeType.Light);
            Assert.True(client.ToolbarInstances.All(t => Same(((Bitmap)t.Icon).GetPixel(1, 1), Color.FromArgb(64, 64, 64))));
            // Sets Dark again so the theme is not left Light.
            client.SetTheme(ThemeType.Dark);
        }

        [Fact]
        public void StoredModelAndMountingDriveTheDewarper()
        {
            string camera = Fisheye();
            ClientHost client = Client(camera);
            var manager = (BDewarping_ViewItemManager)client.Manager;
            manager.Model = "Ixdalin IP panoramic 7000; 180";
            manager.Mounting = "Wall";
            // The stored model and mounting are set on the manager, and the client is restarted so
            // the new dewarper is built from them.
            client = Restart(client, camera);
            Assert.True(Pump(() => Transform(client) != null));
            // The model text must map to RPZ and Wall to WALL, both read from the dewarper's
            // private fields.
            Assert.Equal(E_AIOD_CameraModel.RPZ, Get<E_AIOD_CameraModel>(Transform(client), "_model"));
            Assert.Equal(E_AIOD_CameraMounting.WALL, Get<E_AIOD_CameraMounting>(Transform(client), "_mounting"));
        }
    }
}
