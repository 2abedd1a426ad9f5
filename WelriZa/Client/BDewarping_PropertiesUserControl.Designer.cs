using System.Drawing;

namespace WelriZa.Client
{
	partial class BDewarping_PropertiesUserControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonSelect = new System.Windows.Forms.Button();
			this._listBoxPresets = new System.Windows.Forms.ListBox();
			this._btnSave = new System.Windows.Forms.Button();
			this._btnClear = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this._presetBox = new System.Windows.Forms.GroupBox();
			this._presetBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonSelect
			// 
			this.buttonSelect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonSelect.Location = new System.Drawing.Point(0, 19);
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.Size = new System.Drawing.Size(621, 23);
			this.buttonSelect.TabIndex = 0;
			this.buttonSelect.Text = "Select Camera...";
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.OnSourceSelected);
			// 
			// _listBoxPresets
			// 
			this._listBoxPresets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this._listBoxPresets.FormattingEnabled = true;
			this._listBoxPresets.ItemHeight = 22;
			this._listBoxPresets.Location = new System.Drawing.Point(6, 21);
			this._listBoxPresets.Name = "_listBoxPresets";
			this._listBoxPresets.Size = new System.Drawing.Size(539, 92);
			this._listBoxPresets.TabIndex = 1;
			this._listBoxPresets.SelectedIndexChanged += new System.EventHandler(this._listBoxPresets_SelectedIndexChanged);
			// 
			// _btnSave
			// 
			this._btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._btnSave.Location = new System.Drawing.Point(551, 21);
			this._btnSave.Name = "_btnSave";
			this._btnSave.Size = new System.Drawing.Size(65, 23);
			this._btnSave.TabIndex = 2;
			this._btnSave.Text = "Save";
			this._btnSave.UseVisualStyleBackColor = true;
			this._btnSave.Click += new System.EventHandler(this._btnSave_Click);
			// 
			// _btnClear
			// 
			this._btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._btnClear.Location = new System.Drawing.Point(551, 47);
			this._btnClear.Name = "_btnClear";
			this._btnClear.Size = new System.Drawing.Size(65, 23);
			this._btnClear.TabIndex = 3;
			this._btnClear.Text = "Clear";
			this._btnClear.UseVisualStyleBackColor = true;
			this._btnClear.Click += new System.EventHandler(this._btnClear_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(77, 22);
			this.label1.TabIndex = 5;
			this.label1.Text = "Camera";
			// 
			// _presetBox
			// 
			this._presetBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this._presetBox.Controls.Add(this._listBoxPresets);
			this._presetBox.Controls.Add(this._btnSave);
			this._presetBox.Controls.Add(this._btnClear);
			this._presetBox.Location = new System.Drawing.Point(0, 48);
			this._presetBox.Name = "_presetBox";
			this._presetBox.Size = new System.Drawing.Size(621, 126);
			this._presetBox.TabIndex = 6;
			this._presetBox.TabStop = false;
			this._presetBox.Text = "Presets";
			// 
			// BDewarping_PropertiesUserControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this._presetBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonSelect);
			this.Font = new System.Drawing.Font("Arial", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "BDewarping_PropertiesUserControl";
			this.Size = new System.Drawing.Size(629, 203);
			this._presetBox.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button buttonSelect;
		private System.Windows.Forms.ListBox _listBoxPresets;
		private System.Windows.Forms.Button _btnSave;
		private System.Windows.Forms.Button _btnClear;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox _presetBox;

	}
}
