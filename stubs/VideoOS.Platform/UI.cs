// Stand-in for the client's SDK (VideoOS.Platform): the dialog that picks an item of the configuration.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VideoOS.Platform.UI
{
    /// <summary>
    /// Lists the items of kind KindFilter; OK gives SelectedItem. With AutoAccept a double-click accepts.
    /// </summary>
    public class ItemPickerForm : Form
    {
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, DisplayMember = "Name" };
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false, Dock = DockStyle.Right };

        public ItemPickerForm()
        {
            Text = "Select item";
            ClientSize = new System.Drawing.Size(320, 300);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
            buttons.Controls.Add(_ok);
            buttons.Controls.Add(cancel);
            Controls.Add(_list);
            Controls.Add(buttons);
            AcceptButton = _ok;
            CancelButton = cancel;
            _list.SelectedIndexChanged += (sender, e) =>
            {
                SelectedItem = _list.SelectedItem as Item;
                _ok.Enabled = SelectedItem != null;
            };
            _list.DoubleClick += (sender, e) =>
            {
                if (AutoAccept && SelectedItem != null)
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public Guid KindFilter { get; set; }

        public bool AutoAccept { get; set; }

        public Item SelectedItem { get; private set; }

        public void Init(List<Item> items)
        {
            foreach (Item item in items)
            {
                if (item.FQID.Kind == KindFilter)
                {
                    _list.Items.Add(item);
                }
            }
        }
    }
}
