/*
 * Properties panel for one view item: it picks a camera and edits the 16 named preset slots held
 * by the shared view item manager. List row i stands for manager slot i+1, and slot 0's Config is
 * what a save copies into the chosen slot. Save and Clear open a modal name dialog whose
 * DialogClosed event writes the slot through SetPreset, which persists it. The constructor or
 * ReCreate fills the list, Init shows the preset box only once a camera exists, and Close drops
 * the list and manager so that ReCreate can rebuild them.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.UI;
using VideoOS.Platform.Util;
using VideoOS.Platform.Messaging;

namespace WelriZa.Client
{
	public partial class BDewarping_PropertiesUserControl : VideoOS.Platform.Client.PropertiesUserControl
	{
		BDewarping_ViewItemManager _viewItemManager;

		public BDewarping_PropertiesUserControl(BDewarping_ViewItemManager viewItemManager)
		{
			_viewItemManager = viewItemManager;

			InitializeComponent();

			// base data
			for (uint i = 1; i <= _viewItemManager.NofPresets; i++)
			{
				Preset pm = _viewItemManager.GetPreset((int)i);
				// An unused slot carries the sentinel name, so it is shown as its number, e.g.
				// "3:" for slot 3.
				if (pm.Name == BDewarping_ViewItemManager.emptyPresetString)
					_listBoxPresets.Items.Add(i.ToString() + ":");
				else
					_listBoxPresets.Items.Add(pm.Name);
				pm = null;
			}

			// A freshly filled list has no selection, so Save stays off and Clear waits for a
			// named slot.
			if (_listBoxPresets.SelectedIndex < 0)
				_btnSave.Enabled = false;
			_btnClear.Enabled = false;
		}

		internal void ReCreate(BDewarping_ViewItemManager viewItemManager)
		{
			// Rebuilds only after Close has set the manager to null; otherwise the call does
			// nothing.
			if (_viewItemManager == null)
			{
				_viewItemManager = viewItemManager;

				InitializeComponent();

				// base data
				for (uint i = 1; i <= _viewItemManager.NofPresets; i++)
				{
					Preset pm = _viewItemManager.GetPreset((int)i);
					if (pm.Name == BDewarping_ViewItemManager.emptyPresetString)
						_listBoxPresets.Items.Add(i.ToString() + ":");
					else
						_listBoxPresets.Items.Add(pm.Name);
					pm = null;
				}

				if (_listBoxPresets.SelectedIndex < 0)
					_btnSave.Enabled = false;
				_btnClear.Enabled = false;
			}
		}

		~BDewarping_PropertiesUserControl()
		{
		}

		public override void Init()
		{
			_presetBox.Visible = false;
			if (_viewItemManager.SelectedCamera != null)
			{
				buttonSelect.Text = _viewItemManager.SelectedCamera.Name;
				_presetBox.Visible = true;
			}
		}

		public override void Close()
		{
			_listBoxPresets.Items.Clear();
			_listBoxPresets.Dispose();
			_listBoxPresets = null;
			buttonSelect.Text = null;
			_viewItemManager = null;
		}

		private void OnSourceSelected(object sender, EventArgs e)
		{
			ItemPickerForm itemPickerForm = new ItemPickerForm();
			itemPickerForm.KindFilter = Kind.Camera;
			itemPickerForm.AutoAccept = true;
			// The picker is limited to cameras, and the choice is accepted without a separate
			// confirm step.
			itemPickerForm.Init(Configuration.Instance.GetItems());
			if (itemPickerForm.ShowDialog() == DialogResult.OK)
			{
				// The manager's setter stores the camera's FQID and saves the properties at once.
				_viewItemManager.SelectedCamera = itemPickerForm.SelectedItem;
				buttonSelect.Text = _viewItemManager.SelectedCamera.Name;
				// A camera is now chosen, so the presets are shown, as Init does.
				_presetBox.Visible = true;
			}
			itemPickerForm.Dispose();

			// Warnings fire when more than 20 managers exist (e.g. 21) or more than 9 view
			// controls. Each message gets a new object id, so each warning is a separate message.
			int error_inst_vi = 20;
			int error_inst_in_vi = 9;

			if (BDewarping_OptionsDialogPlugin.DisableWarnings == false)
			{
				if (BDewarping_ViewItemManager.InstanceCount() > error_inst_vi)
				{
					SmartClientMessageData data = new SmartClientMessageData();
					data.MessageId = new object();
					data.Message = "The number of plug-in instances is higher than the recommendation. (" + error_inst_vi.ToString() + "). This may lead to performance issues. This message can be turned off in the options dialog for this plug-in.";
					data.IsClosable = true;
					data.MessageType = SmartClientMessageDataType.Warning;
					VideoOS.Platform.Messaging.Message msg = new VideoOS.Platform.Messaging.Message("SmartClient.SmartClientMessageCommand", data);
					EnvironmentManager.Instance.SendMessage(msg);
				}
				if (BDewarping_ViewItemUserControl.InstanceCount() > error_inst_in_vi)
				{
					SmartClientMessageData data = new SmartClientMessageData();
					data.MessageId = new object();
					data.Message = "The number of plug-in instances in this view is higher than the recommendation (" + error_inst_in_vi.ToString() + "). This may lead to performance issues. This message can be turned off in the options dialog for this plug-in.";
					data.IsClosable = true;
					data.MessageType = SmartClientMessageDataType.Warning;
					VideoOS.Platform.Messaging.Message msg = new VideoOS.Platform.Messaging.Message("SmartClient.SmartClientMessageCommand", data);
					EnvironmentManager.Instance.SendMessage(msg);
				}
			}
		}

		private void _btnSave_Click(object sender, EventArgs e)
		{
			string oldName = "";
			// The selected row's text is offered as the default name, or an empty string with no
			// selection.
			if (_listBoxPresets.SelectedIndex > -1)
				oldName = _listBoxPresets.Items[_listBoxPresets.SelectedIndex].ToString();

			openPresetDialog("Save preset name:", oldName, "Cancel", "Save", true);
		}

		private void _btnClear_Click(object sender, EventArgs e)
		{
			string oldName = "";
			if (_listBoxPresets.SelectedIndex > -1)
				oldName = _listBoxPresets.Items[_listBoxPresets.SelectedIndex].ToString();

			openPresetDialog("Please confirm to clear the preset: ", oldName, "Cancel", "Confirm", false);
		}

		private void openPresetDialog(string caption, string presetName, string cancelBtn, string acceptBtn, bool saving)
		{
			// The host form is built in code, as wide as this panel, 10 pixels taller than the
			// dialog, and placed at the mouse cursor.
			Form fp = new Form();
			BDewarping_PresetName sp = new BDewarping_PresetName(caption, presetName, cancelBtn, acceptBtn, saving);
			sp.DialogClosed += new DialogClosedHandler(OnPresetDialogClosed);
			fp.Controls.Add(sp);

			// Set color to the one in Management Client
			fp.BackColor = ClientControl.Instance.Theme.BackgroundColor;
			fp.ForeColor = ClientControl.Instance.Theme.TitleBarTextColor;
			fp.FormBorderStyle = FormBorderStyle.FixedDialog;
			fp.ControlBox = false;
			fp.MinimizeBox = false;
			fp.MaximizeBox = false;
			fp.Width = this.Width;
			fp.Height = sp.Height + 10;
			fp.StartPosition = FormStartPosition.Manual;
			fp.Location = Cursor.Position;

			ClientControl.Instance.RegisterUIControlForAutoTheming(sp);
			fp.ShowDialog(this);
			// ShowDialog blocks until the dialog closes, so the handler is detached and the form
			// disposed only afterwards.
			sp.DialogClosed -= new DialogClosedHandler(OnPresetDialogClosed);
			sp = null;
			fp.Dispose();
		}

		void OnPresetDialogClosed(object sender, EventArgs e)
		{
			DialogClosedArgs dca = e as DialogClosedArgs;
			(sender as Form).Close();

			if (dca.accepted)
			{
				Preset pmDefault = _viewItemManager.GetPreset(0);
				// Row index maps to slot index plus one: row 0 edits slot 1.
				Preset pm = _viewItemManager.GetPreset(_listBoxPresets.SelectedIndex + 1);
				if (dca.saving)
				{
					pm.Name = dca.text;
					// A save copies slot 0's current Config into the slot under the new name.
					pm.Config = pmDefault.Config;
					_viewItemManager.SetPreset(pm, _listBoxPresets.SelectedIndex + 1);
					_listBoxPresets.Items[_listBoxPresets.SelectedIndex] = dca.text;
				}
				else
				{
					// Clearing resets only the name to the sentinel; the stored Config is left as
					// it was.
					pm.Name = BDewarping_ViewItemManager.emptyPresetString;
					_viewItemManager.SetPreset(pm, _listBoxPresets.SelectedIndex + 1);
					_listBoxPresets.Items[_listBoxPresets.SelectedIndex] = (_listBoxPresets.SelectedIndex + 1).ToString() + ":";
				}

				pmDefault = null;
				pm = null;
			}
		}

		private void _listBoxPresets_SelectedIndexChanged(object sender, EventArgs e)
		{
			// An empty slot enables only Save; a named one enables both buttons.
			if (_listBoxPresets.SelectedIndex > -1 && _viewItemManager.SelectedCamera != null)
			{
				if (_viewItemManager.GetPreset(_listBoxPresets.SelectedIndex + 1).Name == BDewarping_ViewItemManager.emptyPresetString)
				{
					_btnClear.Enabled = false;
					_btnSave.Enabled = true;
				}
				else
				{
					_btnClear.Enabled = true;
					_btnSave.Enabled = true;
				}
			}
		}
	}
}
