namespace WelriZa.Client
{
    partial class BDewarping_OptionsUserControl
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
			this.label1 = new System.Windows.Forms.Label();
			this._textBoxSnap = new System.Windows.Forms.TextBox();
			this._checkBoxGPU = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this._rbPng = new System.Windows.Forms.RadioButton();
			this._rbJpg = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this._checkBoxWarnings = new System.Windows.Forms.CheckBox();
			this._groupBoxGeneral = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this._groupBoxGeneral.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 34);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(42, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Path";
			// 
			// _textBoxSnap
			// 
			this._textBoxSnap.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._textBoxSnap.Location = new System.Drawing.Point(93, 29);
			this._textBoxSnap.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this._textBoxSnap.Name = "_textBoxSnap";
			this._textBoxSnap.Size = new System.Drawing.Size(812, 26);
			this._textBoxSnap.TabIndex = 1;
			this._textBoxSnap.Text = "C:\\Snapshots";
			// 
			// _checkBoxGPU
			// 
			this._checkBoxGPU.AutoSize = true;
			this._checkBoxGPU.Location = new System.Drawing.Point(10, 29);
			this._checkBoxGPU.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this._checkBoxGPU.Name = "_checkBoxGPU";
			this._checkBoxGPU.Size = new System.Drawing.Size(187, 24);
			this._checkBoxGPU.TabIndex = 2;
			this._checkBoxGPU.Text = "DirectX 11 dewarping";
			this._checkBoxGPU.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this._checkBoxGPU);
			this.groupBox1.Location = new System.Drawing.Point(22, 26);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.groupBox1.Size = new System.Drawing.Size(916, 134);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Dewarping";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(34, 60);
			this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(439, 20);
			this.label4.TabIndex = 4;
			this.label4.Text = "It is highly recommended to enable DirectX 11 dewarping!";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(34, 95);
			this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(498, 20);
			this.label3.TabIndex = 3;
			this.label3.Text = "A restart of the Smart Client is needed after changing this setting.";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this._rbPng);
			this.groupBox2.Controls.Add(this._rbJpg);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this._textBoxSnap);
			this.groupBox2.Location = new System.Drawing.Point(22, 202);
			this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.groupBox2.Size = new System.Drawing.Size(916, 129);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Snapshots";
			// 
			// _rbPng
			// 
			this._rbPng.AutoSize = true;
			this._rbPng.Location = new System.Drawing.Point(170, 82);
			this._rbPng.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this._rbPng.Name = "_rbPng";
			this._rbPng.Size = new System.Drawing.Size(68, 24);
			this._rbPng.TabIndex = 4;
			this._rbPng.TabStop = true;
			this._rbPng.Text = "PNG";
			this._rbPng.UseVisualStyleBackColor = true;
			// 
			// _rbJpg
			// 
			this._rbJpg.AutoSize = true;
			this._rbJpg.Location = new System.Drawing.Point(93, 82);
			this._rbJpg.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this._rbJpg.Name = "_rbJpg";
			this._rbJpg.Size = new System.Drawing.Size(65, 24);
			this._rbJpg.TabIndex = 3;
			this._rbJpg.TabStop = true;
			this._rbJpg.Text = "JPG";
			this._rbJpg.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 85);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Format";
			// 
			// _checkBoxWarnings
			// 
			this._checkBoxWarnings.AutoSize = true;
			this._checkBoxWarnings.Location = new System.Drawing.Point(10, 29);
			this._checkBoxWarnings.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this._checkBoxWarnings.Name = "_checkBoxWarnings";
			this._checkBoxWarnings.Size = new System.Drawing.Size(155, 24);
			this._checkBoxWarnings.TabIndex = 5;
			this._checkBoxWarnings.Text = "Disable warnings";
			this._checkBoxWarnings.UseVisualStyleBackColor = true;
			// 
			// _groupBoxGeneral
			// 
			this._groupBoxGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._groupBoxGeneral.Controls.Add(this._checkBoxWarnings);
			this._groupBoxGeneral.Location = new System.Drawing.Point(22, 372);
			this._groupBoxGeneral.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this._groupBoxGeneral.Name = "_groupBoxGeneral";
			this._groupBoxGeneral.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this._groupBoxGeneral.Size = new System.Drawing.Size(916, 72);
			this._groupBoxGeneral.TabIndex = 6;
			this._groupBoxGeneral.TabStop = false;
			this._groupBoxGeneral.Text = "General";
			// 
			// BDewarping_OptionsUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this._groupBoxGeneral);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "BDewarping_OptionsUserControl";
			this.Size = new System.Drawing.Size(968, 482);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this._groupBoxGeneral.ResumeLayout(false);
			this._groupBoxGeneral.PerformLayout();
			this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _textBoxSnap;
        private System.Windows.Forms.CheckBox _checkBoxGPU;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton _rbJpg;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton _rbPng;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox _checkBoxWarnings;
        private System.Windows.Forms.GroupBox _groupBoxGeneral;
        private System.Windows.Forms.Label label4;

    }
}
