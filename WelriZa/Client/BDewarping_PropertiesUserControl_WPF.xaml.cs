/*
 * Provides the WPF properties panel for a dewarping view item. It reads the manager's presets,
 * mounting and camera model into its list and combo boxes, and writes the user's choices back to
 * that manager. Preset slots 1..NofPresets appear as rows, with an empty slot shown as "n:".
 * Saving or clearing opens the embedded _preset dialog; its close handler either copies slot 0's
 * configuration into the selected slot or blanks that slot's name. Close drops the list and the
 * manager, after which ReCreate can rebuild the panel; ReCreate does nothing while a manager is
 * still held.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Client;
using VideoOS.Platform.UI;

namespace WelriZa.Client
{
    /// <summary>
    /// Interaction logic for BDewarping_PropertiesUserControl_WPF.xaml
    /// </summary>
    public partial class BDewarping_PropertiesUserControl_WPF : PropertiesWpfUserControl
    {
        /// <summary>
        /// Shared by every handler below. Close sets it to null, and ReCreate only proceeds when it
        /// is null, so those two must run in that order.
        /// </summary>
        private BDewarping_ViewItemManager _viewItemManager;

        /// <summary>
        /// Stores the manager and builds the XAML controls, then fills the preset list and
        /// preselects the mounting and camera model from the manager's strings.
        /// </summary>
        public BDewarping_PropertiesUserControl_WPF(BDewarping_ViewItemManager viewItemManager)
        {
            _viewItemManager = viewItemManager;
            InitializeComponent();

            // fill _listBoxPresets
            for (uint i = 1; i <= _viewItemManager.NofPresets; i++)
            {
                // Presets are 1-based here; index 0 holds the reference to the current view (see
                // OnPresetDialogClosed), so list row n maps to preset n+1.
                Preset preset = _viewItemManager.GetPreset((int)i);
                // A slot whose name equals the empty marker is shown by number alone, so slot 3
                // becomes the row "3:". Every slot keeps a row, which keeps row positions aligned
                // with slot numbers.
                if (preset.Name == BDewarping_ViewItemManager.emptyPresetString)
                {
                    _listBoxPresets.Items.Add(string.Format($"{i}:"));
                }
                else
                {
                    _listBoxPresets.Items.Add(preset.Name);
                }
                preset = null;
            }
            // A freshly filled list has no selection, so Save starts disabled. Clear also starts
            // disabled until OnPresetChanged finds a named slot.
            if (_listBoxPresets.SelectedIndex < 0)
            { // can save without selection -> will save in first row
                _btnSave.IsEnabled = false;
            }            
            _btnClear.IsEnabled = false;

            VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl",
                "View Item Manager Mounting: " + viewItemManager.Mounting);
            // Matching is by substring and in this order. A value containing both "Wall" and
            // "Ceiling" picks row 0, and anything containing neither, including an empty string,
            // picks row 2.
            if (_viewItemManager.Mounting.Contains("Wall"))
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name+": PropertyControl",
                     "Set Selected Index: 0");
                _mountingSelect.SelectedIndex = 0;
            }
            else if (_viewItemManager.Mounting.Contains("Ceiling"))
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl",
                     "Set Selected Index: 1");
                _mountingSelect.SelectedIndex = 1;
            }
            else
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl",
                     "Set Selected Index: 2");
                _mountingSelect.SelectedIndex = 2;
            }

            // The two longer 7000 strings are tested before the 5000 one, and the first substring
            // match wins. A model that matches none of them selects the last row, 3.
            if (_viewItemManager.Model.Contains("Ixdalin IP panoramic 7000; 360")) { _cameraSelect.SelectedIndex = 0; }
            else if (_viewItemManager.Model.Contains("Ixdalin IP panoramic 7000; 180")) { _cameraSelect.SelectedIndex = 1; }
            else if (_viewItemManager.Model.Contains("Ixdalin IP panoramic 5000")) { _cameraSelect.SelectedIndex = 2; }
            else { _cameraSelect.SelectedIndex = 3; }
        }

        /// <summary>
        /// Rebuilds the panel after Close for the given manager. It repeats the constructor's
        /// filling steps and also logs the chosen camera-model row. If a manager is still attached,
        /// it returns without changing anything.
        /// </summary>
        internal void ReCreate(BDewarping_ViewItemManager viewItemManager)
        {
            if (_viewItemManager != null)
            {
                return;
            }

            _viewItemManager = viewItemManager;
            // Close set _listBoxPresets to null. InitializeComponent returns at once on a control
            // that is already loaded, so the list is found again by its name before it is filled.
            InitializeComponent();
            _listBoxPresets = (ListBox)FindName("_listBoxPresets");

            // fill _listBoxPresets
            for (uint i = 1; i <= _viewItemManager.NofPresets; i++)
            {
                Preset preset = _viewItemManager.GetPreset((int)i);
                if (preset.Name == BDewarping_ViewItemManager.emptyPresetString)
                {
                    _listBoxPresets.Items.Add(string.Format($"{i}:"));
                }
                else
                {
                    _listBoxPresets.Items.Add(preset.Name);
                }
                preset = null;
            }
            if (_listBoxPresets.SelectedIndex < 0)
            { // can save without selection -> will save in first row
                _btnSave.IsEnabled = false;
            }
            _btnClear.IsEnabled = false;

            VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl Recreate",
                "View Item Manager Mounting: " + viewItemManager.Mounting);
            if (_viewItemManager.Mounting.Contains("Wall"))
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl",
                     "Set Selected Index: 0");
                _mountingSelect.SelectedIndex = 0;
            }
            else if (_viewItemManager.Mounting.Contains("Ceiling"))
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl",
                     "Set Selected Index: 1");
                _mountingSelect.SelectedIndex = 1;
            }
            else
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl",
                     "Set Selected Index: 2");
                _mountingSelect.SelectedIndex = 2;
            }

            if (_viewItemManager.Model.Contains("Ixdalin IP panoramic 7000; 360")) { _cameraSelect.SelectedIndex = 0; }
            else if (_viewItemManager.Model.Contains("Ixdalin IP panoramic 7000; 180")) { _cameraSelect.SelectedIndex = 1; }
            else if (_viewItemManager.Model.Contains("Ixdalin IP panoramic 5000")) { _cameraSelect.SelectedIndex = 2; }
            else { _cameraSelect.SelectedIndex = 3; }

            VideoOS.Platform.EnvironmentManager.Instance.Log(false, this.Name + ": PropertyControl",
                 "Set Selected Cam Model Index:" + _cameraSelect.SelectedIndex.ToString());
        }
            
        /// <summary>
        /// Shows, hides or collapses the label, both buttons and the list as one group. The preset
        /// dialog collapses them while it is open, and its close handler makes them visible again.
        /// </summary>
        private void PresetControlsVisibility(Visibility visibility)
        {
            _lblPresets.Visibility = visibility;
            _btnClear.Visibility = visibility;
            _btnSave.Visibility = visibility;
            _listBoxPresets.Visibility = visibility;
        }


        public override void Init()
        {
            // Hide the preset controls by default, they are not relevant without a selected camera.
            PresetControlsVisibility(Visibility.Hidden);

            // If a camera was pre-selected, show its name and show the preset controls
            if (_viewItemManager.SelectedCamera != null)
            {
                _buttonSelect.Content = _viewItemManager.SelectedCamera.Name;
                PresetControlsVisibility(Visibility.Visible);
            }
        }

        /// <summary>
        /// Empties and drops the list and the manager. Until ReCreate attaches a manager again,
        /// handlers that read _viewItemManager or _listBoxPresets have nothing to work with.
        /// </summary>
        public override void Close()
        {
            _listBoxPresets.Items.Clear();  // remove contents
            _listBoxPresets = null;
            _viewItemManager = null;
        }

        /// <summary>
        /// Writes the chosen row's text back as the manager's model, which the constructor's
        /// substring tests map to a row again on the next load. A missing item or missing content
        /// leaves the model unchanged.
        /// </summary>
        private void OnCameraSelected(object sender, EventArgs e)
        {
            ComboBoxItem selectedCameraModel = _cameraSelect.SelectedItem as ComboBoxItem;
            if (selectedCameraModel == null)
            {
                return;
            }

            if (selectedCameraModel.Content == null)
            {
                return;
            }

            _viewItemManager.Model = selectedCameraModel.Content.ToString();
        }

        /// <summary>
        /// Stores the selected mounting text, which the constructor maps back to row 0, 1 or 2 by
        /// substring. If there is no item or no content, Mounting stays untouched.
        /// </summary>
        private void OnMountingSelected(object sender, EventArgs e)
        {
            ComboBoxItem selectedMount = _mountingSelect.SelectedItem as ComboBoxItem;
            if (selectedMount == null)
            {
                return;
            }

            if (selectedMount.Content == null)
            {
                return;
            }

            _viewItemManager.Mounting = selectedMount.Content.ToString();
        }

        /// <summary>
        /// Lets the user pick from the configuration's items, limited to cameras. Only an OK result
        /// changes SelectedCamera and the button text; any other result keeps the previous camera.
        /// </summary>
        private void OnSourceSelected(object sender, EventArgs e)
        {
            ItemPickerForm itemPickerForm = new ItemPickerForm();
            itemPickerForm.KindFilter = Kind.Camera;
            itemPickerForm.AutoAccept = true;
            itemPickerForm.Init(Configuration.Instance.GetItems());

            if (itemPickerForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _viewItemManager.SelectedCamera = itemPickerForm.SelectedItem;

                _buttonSelect.Content = _viewItemManager.SelectedCamera.Name;
                // A camera is now chosen, so the preset controls are shown, as Init does.
                PresetControlsVisibility(Visibility.Visible);
            }
            // The picker is disposed whatever the dialog returned. The instance-count warning that
            // follows runs even when the pick was cancelled.
            itemPickerForm.Dispose();

            int warningLimit = 9; // preload limit in MIP-client
            if (!BDewarping_OptionsDialogPlugin.DisableWarnings)
            {
                // The test is strictly greater, so with a limit of 9 the warning appears once 10
                // or more instances exist. It never appears while the options dialog's
                // DisableWarnings flag is set.
                if (BDewarping_ViewItemUserControl.InstanceCount() > warningLimit)
                {
                    SmartClientMessageData smartClientMessageData = new SmartClientMessageData();
                    // A fresh object gives each warning its own message id.
                    smartClientMessageData.MessageId = new object();
                    smartClientMessageData.Message = "The number of plug-in instances in this view is higher than the recommendation (" + warningLimit + "). This may lead to performance issues. This message can be turned off in the options dialog for this plug-in.";
                    smartClientMessageData.IsClosable = true; // true: Must close before MIP workspace can be used again, false; MIP will close message after 10 sec.
                    smartClientMessageData.MessageType = SmartClientMessageDataType.Important;
                    // The warning is sent as a SmartClientMessageCommand through the environment
                    // manager rather than shown by this control.
                    Message message = new Message("SmartClient.SmartClientMessageCommand", smartClientMessageData);
                    EnvironmentManager.Instance.SendMessage(message);
                }
            }
        }

        private void _btnSave_Click(object sender, EventArgs e)
        {
            string presetName = "";
            // The selected row's text becomes the default name. An empty slot therefore offers its
            // number label, such as "2:", and no selection offers an empty string.
            if (_listBoxPresets.SelectedIndex > -1) presetName = _listBoxPresets.Items[_listBoxPresets.SelectedIndex].ToString();
            openPresetDialog("Save preset name:", presetName, "Cancel", "Save", true);
        }

        private void _btnClear_Click(object sender, EventArgs e)
        {
            // get presetName to clear
            string presetName = "";
            if (_listBoxPresets.SelectedIndex > -1) presetName = _listBoxPresets.Items[_listBoxPresets.SelectedIndex].ToString();
            // Opens the same dialog with saving set to false; the close handler tells the two
            // cases apart by _preset.IsSaveDialog.
            openPresetDialog("Please confirm to clear the preset: ", presetName, "Cancel", "Confirm", false);
        }

        private void openPresetDialog(string caption, string presetName, string cancelBtn, string acceptBtn, bool saving)
        {
            _preset.Setup(caption, presetName, cancelBtn, acceptBtn, saving);
            // The handler is added on every open and never removed, so after n opens one close
            // runs OnPresetDialogClosed n times.
            _preset.ClosedEvent += OnPresetDialogClosed;        // Returns here to OnPresetDialogClosed() on close
            // Collapsed, not Hidden, so the preset group gives up its layout space while the
            // dialog is shown.
            PresetControlsVisibility(Visibility.Collapsed);
            _preset.Visibility = Visibility.Visible;       // show the presets dialog
        }

        private void OnPresetDialogClosed(bool accepted, string presetName)
        {
            // Any exception from hiding the dialog, reading or writing presets, or updating the
            // list is swallowed. A failed save or clear leaves the panel as far as it got.
            try
            {
                _preset.Visibility = Visibility.Hidden;    // hide dialog - finished with it
                PresetControlsVisibility(Visibility.Visible);

                if (accepted)
                {
                    Preset presetReference = _viewItemManager.GetPreset(0); //Preset 0 is a reference to the current ptz  
                    // List rows are 0-based and slots are 1-based, so row 0 reads slot 1 and row 4
                    // reads slot 5.
                    Preset preset = _viewItemManager.GetPreset(_listBoxPresets.SelectedIndex + 1);  // preset
                    if (_preset.IsSaveDialog)
                    { // save preset
                        preset.Name = _preset.PresetName;  // get name from presetname dialog
                        // Saving copies the current view's configuration from slot 0 into the
                        // chosen slot under the typed name.
                        preset.Config = presetReference.Config;
                        _viewItemManager.SetPreset(preset, _listBoxPresets.SelectedIndex + 1);

                        // The row is replaced in place, so its position still matches the slot
                        // number.
                        _listBoxPresets.Items[_listBoxPresets.SelectedIndex] = _preset.PresetName; // change in list
                    }
                    else
                    { // clear preset
                        // Clearing only resets the name to the empty marker. The slot's Config is
                        // kept, but the slot now counts as empty both in the list and in
                        // OnPresetChanged.
                        preset.Name = BDewarping_ViewItemManager.emptyPresetString;
                        // The row then reverts to its number label, as when the list is first
                        // filled; for example, row 2 shows "3:".
                        _viewItemManager.SetPreset(preset, _listBoxPresets.SelectedIndex + 1);

                        // change in list
                        _listBoxPresets.Items[_listBoxPresets.SelectedIndex] = string.Format($"{(_listBoxPresets.SelectedIndex + 1).ToString()}:");
                    }
                    presetReference = null;
                    preset = null;
                }
            }
            catch
            {
                // Intentionally left blank
            }
        }

        /// <summary>
        /// Save is enabled for any selected row, and Clear only when that slot holds a name. With
        /// no selection or no camera, both buttons keep their previous state.
        /// </summary>
        private void OnPresetChanged(object sender, EventArgs e)
        {
            if (_listBoxPresets.SelectedIndex > -1 && _viewItemManager.SelectedCamera != null)
            {
                Preset preset = _viewItemManager.GetPreset(_listBoxPresets.SelectedIndex + 1);
                if (preset.Name == BDewarping_ViewItemManager.emptyPresetString)
                {
                    _btnClear.IsEnabled = false;
                    _btnSave.IsEnabled = true;
                }
                else
                {
                    _btnClear.IsEnabled = true;
                    _btnSave.IsEnabled = true;
                }
            }
        }
    }
}
