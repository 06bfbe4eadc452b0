using System;
using System.Windows.Forms;
using System.Drawing;

namespace velviLix
{
    /// <summary>
    /// Cell editor that offers a fixed list of choices over one list view subitem and writes the
    /// chosen text back into it.
    /// </summary>
    class ListViewComboBox : System.Windows.Forms.ComboBox
    {
        public class InputEventArgs : EventArgs
        {
            public string NewName = "";
            public ListViewItem lvi;
        }
        public delegate void InputEventHandler(object sender, InputEventArgs e);
        public event InputEventHandler FinishCombo;
        private bool finished = false;
        private string oldname = "";
        private int subitem = 1;
        InputEventArgs args = new InputEventArgs();
        public ListViewComboBox(ListView parent, ListViewItem item, int subitem_index, string items)
        {
            args.lvi = item;
            subitem = subitem_index;
            oldname = item.SubItems[subitem_index].Text;

            Rectangle rct = item.SubItems[subitem_index].Bounds;
            this.Parent = parent;
            this.SetBounds(rct.Left, rct.Top, rct.Width, rct.Height);
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            // The choices come from one string split on '/', e.g. "A/B/C" gives three entries.
            this.Items.AddRange(items.Split('/'));
            this.SelectedItem = oldname;
            LostFocus += new EventHandler(combobox_LostFocus);
            KeyDown += new KeyEventHandler(combobox_KeyDown);
            // Picking an entry ends the edit at once, through the same handler as losing focus.
            SelectionChangeCommitted += new EventHandler(combobox_LostFocus);
            Focus();
        }

        public void Finish(string new_name)
        {
            // Escape, a committed choice and the focus loss that follows can each call Finish, so
            // only the first call counts and Escape keeps the old text.
            if (finished == false) {
                finished = true;
                this.Hide();
                args.lvi.SubItems[subitem].Text = new_name;
                args.NewName = new_name;
                if (FinishCombo != null) {
                    FinishCombo(this, args);
                }
            }
        }

        private void combobox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) {
                Finish(oldname);
            }
        }

        private void combobox_LostFocus(object sender, EventArgs e)
        {
            Finish(this.SelectedItem != null ? this.SelectedItem.ToString() : this.Text);
        }
    }
}
