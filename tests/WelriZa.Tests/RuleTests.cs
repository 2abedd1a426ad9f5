using System;
using System.Linq;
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
            ClientHost client = Client(null);
            OptionsDialogPlugin plugin = client.Definition.OptionsDialogPlugins[0];
            client.Exit();
            plugin.SetProperty("WelriZa.ODP.UseGPU", "yes");
            plugin.SetProperty("WelriZa.ODP.Format", "png");
            plugin.SetProperty("WelriZa.ODP.DisableWarnings", "1");
            plugin.SaveProperties(true);

            client = Client(null);
            var options = (BDewarping_OptionsUserControl)client.OpenOptions()[0];
            Assert.True(options.UseGPU);
            Assert.False(options.UsePNG);
            Assert.False(options.DisableWarnings);
            GC.KeepAlive(plugin);
        }

        [Fact]
        public void PresetsAreKeptPerCamera()
        {
            string frames = Fisheye();
            ClientHost client = Client(frames);
            var manager = (BDewarping_ViewItemManager)client.Manager;
            manager.SetPreset(new Preset { Name = "Door", Config = "AAAA" }, 2);
            Item other = Configuration.Instance.AddCamera("Other", new[] { frames + "/frame0.png" }, DateTime.UtcNow);
            manager.SelectedCamera = other;

            client = Restart(client, frames);
            manager = (BDewarping_ViewItemManager)client.Manager;
            Assert.Equal("Other", manager.SelectedCamera.Name);
            Assert.Equal(BDewarping_ViewItemManager.emptyPresetString, manager.GetPreset(2).Name);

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
            Assert.False(save.Enabled || clear.Enabled);
            Assert.Equal("Door", presets.Items[1]);

            presets.SelectedIndex = 1;
            Assert.True(save.Enabled && clear.Enabled);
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
            client = Restart(client, camera);
            Assert.True(Pump(() => Transform(client) != null));
            Assert.Equal(expectedMounting, Get<E_AIOD_CameraMounting>(Transform(client), "_mounting"));
            Assert.Equal(expectedModel, Get<E_AIOD_CameraModel>(Transform(client), "_model"));
        }
    }
}
