using System;
using System.Windows.Forms;
using System.Drawing;

namespace velviLix
{
    class ListViewInputBox : System.Windows.Forms.TextBox
    {
        public class InputEventArgs : EventArgs
        {
            public string NewName = "";
            public ListViewItem lvi;
        }
        public delegate void InputEventHandler(object sender, InputEventArgs e);
        public event InputEventHandler FinishInput;
        private bool finished = false;
        private string oldname = "";
        private int subitem = 1;
        InputEventArgs args = new InputEventArgs();
        /// <summary>
        /// The box is laid over the subitem's bounds, so subitem_index must be a valid index into
        /// item.SubItems.
        /// </summary>
        public ListViewInputBox(ListView parent, ListViewItem item, int subitem_index)
        {
            args.lvi = item;
            subitem = subitem_index;
            oldname = item.SubItems[subitem_index].Text;

            Rectangle rct = item.SubItems[subitem_index].Bounds;
            this.Parent = parent;
            this.SetBounds(rct.Left, rct.Top, rct.Width, rct.Height);
            this.Text = oldname;
            LostFocus += new EventHandler(textbox_LostFocus);
            KeyDown += new KeyEventHandler(textbox_KeyDown);
            Focus();
        }

        public void Finish(string new_name)
        {
            // Escape finishes with the old text, and losing focus can call Finish again; the flag
            // keeps that later call from overwriting the result and fires FinishInput at most
            // once.
            if (finished == false) {
                finished = true;
                this.Hide();
                args.lvi.SubItems[subitem].Text = new_name;
                args.NewName = new_name;
                if (FinishInput != null) {
                    FinishInput(this, args);
                }
            }
        }

        private void textbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) {
                Finish(oldname);
            }
        }

        private void textbox_LostFocus(object sender, EventArgs e)
        {
            // Losing focus commits whatever was typed, including empty text.
            Finish(this.Text);
        }
    }
}
