/*
 * A WinForms prompt showing a caption, a name box and two buttons whose texts come from the
 * constructor. Either button raises DialogClosed with the parent control as sender and a
 * DialogClosedArgs holding the accepted flag, the typed text and the saving flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelriZa.Client
{
    public class BDewarping_PresetName : UserControl
    {
        #region Constructor
        private System.ComponentModel.IContainer components;

        public BDewarping_PresetName(string caption, string presetName, string btnCancel, string btnAccept, bool saving)
        {
          InitializeComponent();
          _btn1.Text = btnCancel;
          _btn2.Text = btnAccept;
          _label.Text = caption;
          _textBoxName.Text = presetName;
          _saving = saving;
          // An empty or null accept text leaves only the cancel button; in non-saving mode the
          // name is shown but cannot be edited.
          if (string.IsNullOrEmpty(btnAccept)) _btn2.Visible = false; //No Accept button
            if (!_saving) _textBoxName.Enabled = false;
        }
        #endregion

        #region WinForms Designer
        private Label _label;
        private Button _btn1;
        private TextBox _textBoxName;
        private Button _btn2;
        public event DialogClosedHandler DialogClosed;
        private readonly bool _saving;

        private void _btn1_Click(object sender, EventArgs e)
        {
            // Cancel reports accepted false and empty text, whatever was typed.
            DialogClosedArgs args = new DialogClosedArgs
            {
                accepted = false,
                text = "",
                saving = _saving
            };


            // The sender is Parent, not this control, so handlers receive the hosting container.
            DialogClosed(Parent, args);
        }

        private void _btn2_Click(object sender, EventArgs e)
        {
            DialogClosedArgs args = new DialogClosedArgs
            {
                accepted = true,
                text = _textBoxName.Text,
                saving = _saving

            };
            DialogClosed(Parent, args);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            _label = new System.Windows.Forms.Label();
            _btn1 = new System.Windows.Forms.Button();
            _textBoxName = new System.Windows.Forms.TextBox();
            _btn2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _label
            // 
            this._label.AutoSize = true;
            this._label.Location = new System.Drawing.Point(16, 15);
            this._label.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._label.Name = "_label";
            this._label.Size = new System.Drawing.Size(99, 20);
            this._label.TabIndex = 0;
            this._label.Text = "Preset name";
            // 
            // _btn1
            // 
            this._btn1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btn1.Location = new System.Drawing.Point(222, 80);
            this._btn1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._btn1.Name = "_btn1";
            this._btn1.Size = new System.Drawing.Size(84, 34);
            this._btn1.TabIndex = 1;
            this._btn1.Text = "button1";
            this._btn1.UseVisualStyleBackColor = true;
            this._btn1.Click += new System.EventHandler(this._btn1_Click);
            // 
            // _textBoxName
            // 
            this._textBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._textBoxName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._textBoxName.Location = new System.Drawing.Point(21, 40);
            this._textBoxName.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._textBoxName.Name = "_textBoxName";
            this._textBoxName.Size = new System.Drawing.Size(286, 26);
            this._textBoxName.TabIndex = 2;
            // 
            // _btn2
            // 
            this._btn2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btn2.Location = new System.Drawing.Point(129, 80);
            this._btn2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this._btn2.Name = "_btn2";
            this._btn2.Size = new System.Drawing.Size(84, 34);
            this._btn2.TabIndex = 3;
            this._btn2.Text = "button1";
            this._btn2.UseVisualStyleBackColor = true;
            this._btn2.Click += new System.EventHandler(this._btn2_Click);
            // 
            // BDewarping_PresetName
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._btn2);
            this.Controls.Add(this._textBoxName);
            this.Controls.Add(this._btn1);
            this.Controls.Add(this._label);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "BDewarping_PresetName";
            this.Size = new System.Drawing.Size(324, 118);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// Carried by DialogClosed; text is empty on cancel and the box contents on accept.
    /// </summary>
    public class DialogClosedArgs : EventArgs
    {
        public bool accepted;
        public string text;
        public bool saving;
    }
}
