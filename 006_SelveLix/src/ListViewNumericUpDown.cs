using System;
using System.Windows.Forms;
using System.Drawing;

namespace velviLix
{
    class ListViewNumericUpDown : System.Windows.Forms.NumericUpDown
    {
        public class InputEventArgs : EventArgs
        {
            public int NewValue;
            public ListViewItem lvi;
        }
        public delegate void InputEventHandler(object sender, InputEventArgs e);
        public event InputEventHandler FinishNumeric;
        private bool finished = false;
        private int oldvalue = 0;
        private int subitem = 1;
        InputEventArgs args = new InputEventArgs();
        public ListViewNumericUpDown(ListView parent, ListViewItem item, int subitem_index)
        {
            args.lvi = item;
            subitem = subitem_index;
            // Empty or non-numeric subitem text leaves oldvalue at 0 instead of throwing.
            try {
                oldvalue = Convert.ToInt32(item.SubItems[subitem_index].Text);
            }
            catch { }

            Rectangle rct = item.SubItems[subitem_index].Bounds;
            this.Parent = parent;
            this.SetBounds(rct.Left, rct.Top, rct.Width, rct.Height);
            //呼び出し側が後から Minimum, Maximum を設定する
            this.Minimum = int.MinValue;
            this.Maximum = int.MaxValue;
            this.Value = oldvalue;
            Leave += new EventHandler(numeric_Leave);
            KeyDown += new KeyEventHandler(numeric_KeyDown);
            Focus();
        }

        public void Finish(int new_value)
        {
            // Escape and leaving the control can both call Finish; only the first call writes the
            // value and raises FinishNumeric.
            if (finished == false) {
                finished = true;
                this.Hide();
                args.lvi.SubItems[subitem].Text = new_value.ToString();
                args.NewValue = new_value;
                if (FinishNumeric != null) {
                    FinishNumeric(this, args);
                }
            }
        }

        private void numeric_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) {
                Finish(oldvalue);
            }
        }

        private void numeric_Leave(object sender, EventArgs e)
        {
            // Value is a decimal, and with the range kept within int the cast always fits.
            Finish((int)this.Value);
        }
    }
}
