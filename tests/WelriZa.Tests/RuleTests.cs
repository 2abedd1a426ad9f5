/*
 * Checks the client plugin's rules by driving a hosted client through the Harness helpers and
 * reaching private members by reflection. Tests cover stored options, per-camera SEI settings,
 * parsing of camera replies and frames, per-camera presets, the properties control's buttons, and
 * the choice of dewarping model and mounting. Most tests change state, then call Restart or build
 * a second client, so that only what was persisted shows up afterwards. Private fields are read by
 * name with Get, so renaming one of those fields breaks these tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ixdalin_GPUDewarperAIO_dotNet;
using SmartClient;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using WelriZa.Client;
using Xunit;
using static WelriZa.Tests.Harness;

namespace WelriZa.Tests
{
    /// <summary>
    /// The rules the jobs rest on: stored options, the manager's per-camera presets, the properties control's buttons
    /// and the view item's choice of model and mounting.
    /// </summary>
    public class RuleTests : ClientTests
    {
        [Fact]
        public void UnreadableStoredOptionsFallBackEachToItsOwnValue()
        {
            // The first client only supplies the options plugin; it exits before the bad values
            // are written, so only the next client reads them.
            ClientHost client = Client(null);
            OptionsDialogPlugin plugin = client.Definition.OptionsDialogPlugins[0];
            client.Exit();
            // None of these strings is a valid value for its option, so UseGPU reads true while
            // UsePNG and DisableWarnings read false, each falling back separately.
            plugin.SetProperty("WelriZa.ODP.UseGPU", "yes");
            plugin.SetProperty("WelriZa.ODP.Format", "png");
            plugin.SetProperty("WelriZa.ODP.DisableWarnings", "1");
            plugin.SaveProperties(true);

            client = Client(null);
            var options = (BDewarping_OptionsUserControl)client.OpenOptions()[0];
            Assert.True(options.UseGPU);
            Assert.False(options.UsePNG);
            Assert.False(options.DisableWarnings);
            // Keeps the first plugin from being collected before the assertions run.
            GC.KeepAlive(plugin);
        }

        [Fact]
        public void CameraSettingsAreSharedByEveryOptionsPluginAndOutliveOne()
        {
            ClientHost client = Client(Fisheye());
            OptionsDialogPlugin plugin = client.Definition.OptionsDialogPlugins[0];
            Guid camera = ((BDewarping_ViewItemManager)client.Manager).SelectedCamera.FQID.ObjectId;
            // GetCameraSEI and SetCameraSEI are static, so one store serves every plugin instance.
            MethodInfo get = plugin.GetType().GetMethod("GetCameraSEI", BindingFlags.Static | BindingFlags.NonPublic);
            plugin.GetType().GetMethod("SetCameraSEI", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { camera, "AQID" });
            // DumpProperties persists the stored setting before the second instance is created.
            Call(plugin, "DumpProperties");

            // A second instance, as after the client's Close and Init, loads the stored setting; then it is collected.
            Exception failed = null;
            // An exception thrown on another thread would not fail the test, so it is caught and
            // asserted on after Join.
            Thread second = new Thread(() =>
            {
                try { Activator.CreateInstance(plugin.GetType(), true); } catch (Exception e) { failed = e; }
            });
            second.Start();
            second.Join();
            Assert.Null(failed);
            // Collecting and running finalizers disposes of the now unreachable second instance,
            // and the setting must still be readable afterwards.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal("AQID", get.Invoke(null, new object[] { camera }));
        }

        /// <summary>
        /// Mounting (0x0be5) and lens (0x0be6) replies: records of length, type and value, read under a locale whose
        /// decimal separator is a comma; the zero padding at the end marks them wrong, but ends the parse.
        /// </summary>
        [Fact]
        public void CameraRepliesAreReadRecordByRecord()
        {
            Type type = typeof(BDewarping_ViewItemManager).Assembly.GetType("WelriZa.Client.BDewarping_InlineInfo");
            Func<string, object> read = (reply) =>
            {
                object info = Activator.CreateInstance(type, true);
                // The wait is bounded at 5000 ms, so a parse that never ends fails the test
                // instead of hanging it.
                var parse = Task.Run(() => type.GetMethod("parseResponse").Invoke(info, new object[] { reply }));
                Assert.True(parse.Wait(5000), "parse ends");
                return info;
            };
            Func<string, string, string> xml = (command, hex) => "<rcp><command><hex>" + command + "</hex></command><result><str>" + hex + "</str></result></rcp>";
            Func<string, string> text = (value) => BitConverter.ToString(System.Text.Encoding.ASCII.GetBytes(value)).Replace("-", "").ToLowerInvariant();
            // The length field counts the 4 header bytes plus the value bytes; for example 24 hex
            // digits give 4 + 12 = 16, written as 0010, followed by the kind as four hex digits.
            Func<int, string, string> record = (kind, hex) => (4 + hex.Length / 2).ToString("x4") + kind.ToString("x4") + hex;
            const string padding = "0000000000000000";
            const float unit = 9.58738e-05f;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The replies write decimals with dots, so they parse correctly here only if the
            // parser ignores the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Kind 2 carries binary words: 0x4000 is 16384 and 0x8000 is 32768, and each is
                // scaled by unit.
                object angles = read(xml("0x0be5", record(2, "00004000" + "00008000" + "00000000")));
                Assert.Equal(16384 * unit, Get<float>(angles, "_panAngle"), 4);
                Assert.Equal(32768 * unit, Get<float>(angles, "_tiltAngle"), 4);

                // Kind 4 carries text fields split by semicolons; the first and third fields
                // become pan and roll, both scaled by unit.
                angles = read(xml("0x0be5", record(4, text("1.5;2.5;3")) + record(0, "") + padding));
                Assert.Equal(1.5f * unit, Get<float>(angles, "_panAngle"), 6);
                Assert.Equal(3f * unit, Get<float>(angles, "_rollAngle"), 6);

                // A lens reply carries two numbers in a kind 1 record, which this test expects to
                // become a maximum radius of 0.5 and a last theta of 1.0.
                object lens = read(xml("0x0be6", record(1, text("32768.0;16777216")) + record(0, text("9")) + padding));
                Assert.Equal(0.5f, Get<float>(lens, "_maxRadius"), 4);
                Assert.Equal(1.0f, Get<float>(lens, "_lastTheta"), 3);
            }
            finally
            {
                // The culture is restored in finally, so a failed assertion does not leave other
                // tests on this thread running under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // An SEI payload of 256 bytes gives its size as 0xFF and 0x01.
            byte[] frame = new byte[32 + 8 + 16 + 256 + 8];
            frame[1] = 0x10;
            frame[7] = 10;
            // The sequence goes at offset 32, the 16-byte UUID at 40, and the payload of 0x11
            // bytes fills 56 up to 311, leaving 8 trailing bytes in the 320-byte frame.
            new byte[] { 0, 0, 0, 1, 6, 5, 0xFF, 1 }.CopyTo(frame, 32);
            ((byte[])type.GetField("UUID_ISO_IEC_11578_IXDALIN", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).CopyTo(frame, 40);
            for (int i = 56; i < 56 + 256; i++) frame[i] = 0x11;
            object sei = Activator.CreateInstance(type, true);
            Assert.True((bool)type.GetMethod("parse").Invoke(sei, new object[] { frame }));
            // The test expects 255 stored bytes for this 256-byte payload.
            Assert.Equal(255, Get<byte[]>(sei, "_detectedSei").Length);
        }

        [Fact]
        public void PresetsAreKeptPerCamera()
        {
            string frames = Fisheye();
            ClientHost client = Client(frames);
            var manager = (BDewarping_ViewItemManager)client.Manager;
            // The preset is saved to slot 2 of the first camera, which is the one selected at this
            // point.
            manager.SetPreset(new Preset { Name = "Door", Config = "AAAA" }, 2);
            Item other = Configuration.Instance.AddCamera("Other", new[] { frames + "/frame0.png" }, DateTime.UtcNow);
            manager.SelectedCamera = other;

            // After the restart, the selected camera must be the one stored last, and its slot 2
            // must not show the first camera's preset.
            client = Restart(client, frames);
            manager = (BDewarping_ViewItemManager)client.Manager;
            Assert.Equal("Other", manager.SelectedCamera.Name);
            Assert.Equal(BDewarping_ViewItemManager.emptyPresetString, manager.GetPreset(2).Name);

            // Going back to the first camera and restarting must bring back both the name and the
            // config of its preset.
            manager.SelectedCamera = client.Cameras[0];
            client = Restart(client, frames);
            manager = (BDewarping_ViewItemManager)client.Manager;
            Assert.Equal("Door", manager.GetPreset(2).Name);
            Assert.Equal("AAAA", manager.GetPreset(2).Config);
        }

        [Fact]
        public void WithoutACameraPresetsAreNotStored()
        {
            ClientHost client = Client(null);
            var manager = (BDewarping_ViewItemManager)client.Manager;
            // Client(null) gives no selected camera, so there is nowhere to store the preset and
            // the slot stays empty.
            manager.SetPreset(new Preset { Name = "Door" }, 1);
            Assert.Equal(BDewarping_ViewItemManager.emptyPresetString, manager.GetPreset(1).Name);
        }

        [Fact]
        public void SaveNeedsARowAndClearAFilledOne()
        {
            ClientHost client = Client(Fisheye());
            ((BDewarping_ViewItemManager)client.Manager).SetPreset(new Preset { Name = "Door", Config = "AAAA" }, 2);
            client.SetMode(Mode.ClientSetup);
            Control properties = client.PropertiesControl;
            ListBox presets = Get<ListBox>(properties, "_listBoxPresets");
            Button save = Get<Button>(properties, "_btnSave"), clear = Get<Button>(properties, "_btnClear");
            // With no row selected, both buttons start disabled.
            Assert.False(save.Enabled || clear.Enabled);
            // The preset saved in slot 2 appears at list index 1, so list rows are offset by one
            // from slot numbers.
            Assert.Equal("Door", presets.Items[1]);

            presets.SelectedIndex = 1;
            Assert.True(save.Enabled && clear.Enabled);
            // Row 0 holds no preset, so Save may write into it but Clear has nothing to remove.
            presets.SelectedIndex = 0;
            Assert.True(save.Enabled);
            Assert.False(clear.Enabled);
        }

        [Theory]
        [InlineData("Floor", "Ixdalin IP panoramic 7000; 360", E_AIOD_CameraMounting.INT_CEILING, E_AIOD_CameraModel.FD7)]
        [InlineData("Ceiling", "Other", E_AIOD_CameraMounting.CEILING, E_AIOD_CameraModel.FC)]
        public void MountingAndModelTextsChooseTheDewarping(string mounting, string model, E_AIOD_CameraMounting expectedMounting, E_AIOD_CameraModel expectedModel)
        {
            string camera = Fisheye();
            ClientHost client = Client(camera);
            var manager = (BDewarping_ViewItemManager)client.Manager;
            manager.Mounting = mounting;
            manager.Model = model;
            // The view item reads mounting and model only after the restart, and Pump waits until
            // its transform exists before the fields are read.
            client = Restart(client, camera);
            Assert.True(Pump(() => Transform(client) != null));
            Assert.Equal(expectedMounting, Get<E_AIOD_CameraMounting>(Transform(client), "_mounting"));
            Assert.Equal(expectedModel, Get<E_AIOD_CameraModel>(Transform(client), "_model"));
        }
    }
}
