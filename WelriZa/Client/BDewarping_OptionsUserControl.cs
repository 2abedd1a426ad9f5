/*
 * Exposes the plug-in's option controls as typed properties, so the options dialog can read
 * settings into the form and write them back. The constructor builds the controls first and then
 * attaches tooltips. Each property reads or writes a control's value directly, with no caching.
 */
using System.Windows.Forms;
using VideoOS.Platform.Client;
using UI=VideoOS.Platform.UI;
namespace WelriZa.Client
{
	public partial class BDewarping_OptionsUserControl : OptionsDialogUserControl
	{
		public BDewarping_OptionsUserControl()
		{
			InitializeComponent();
			// The tooltips need the controls that InitializeComponent has just created.
			ToolTip toolTipGPU = new ToolTip();
			toolTipGPU.SetToolTip(this._checkBoxGPU, "GPU dewarping recommended for performance reasons. It is not supported on all systems. Changes will be applied after a restart of the plug-in.");
			ToolTip toolTipSnap = new ToolTip();
			toolTipSnap.SetToolTip(this._textBoxSnap, "Path the the snapshots. The directory is created in case it does not exist.");
			ToolTip toolTipWarn = new ToolTip();
			toolTipWarn.SetToolTip(this._checkBoxWarnings, "Disables warnings that are related to the Welriza plug-in.");
		}

		public string SnapshotPath
		{

			get
			{
				return this._textBoxSnap.Text;
			}
			set
			{
				this._textBoxSnap.Text = value;
			}
		}

		public bool UseGPU
		{
			get
			{
				return this._checkBoxGPU.Checked;
			}
			set
			{
				this._checkBoxGPU.Checked = value;
			}
		}

		public bool UsePNG
		{
			get
			{
				return this._rbPng.Checked;
			}
			set
			{
				this._rbPng.Checked = value;
				// Setting both buttons leaves exactly one format chosen; the getter reads only
				// PNG, so JPG reads as false.
				this._rbJpg.Checked = ! value;
			}
		}

		public bool DisableWarnings
		{
			get
			{
				return this._checkBoxWarnings.Checked;
			}
			set
			{
				this._checkBoxWarnings.Checked = value;
			}
		}

    }
}
