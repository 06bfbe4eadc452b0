/*
 * Edits one boolean cell of a ListView in place by laying a CheckBox over that cell. The
 * constructor takes the row's first-column text as Path and its second-column text as the starting
 * value. It then sizes and places the box over the chosen column and takes focus. Losing focus
 * commits the current check state, while Escape commits the starting value. Finish runs once: it
 * hides the box, writes the value into the second column and raises FinishCheck.
 */
using System;
using System.Windows.Forms;    
using System.Drawing;

namespace velviLix
{
    class ListViewCheckBox : System.Windows.Forms.CheckBox
    {
        /// <summary>
        /// Carries the edited row, its first-column text and the committed value to FinishCheck
        /// handlers.
        /// </summary>
        public class InputEventArgs:EventArgs
        {
            public bool NewValue;
            public ListViewItem lvi;
            public string Path="";

        }
        public delegate void InputEventHandler(object sender, InputEventArgs e);
        private InputEventHandler GetextBoxEnteredEvent;
        public event InputEventHandler FinishCheck
        {
            add { this.GetextBoxEnteredEvent += value; }
            remove { this.GetextBoxEnteredEvent -= value; }

        }
        /// <summary>
        /// Makes Finish run once, so a later call, such as a focus loss after Escape has finished,
        /// does nothing.
        /// </summary>
        private bool finished = false;
        InputEventArgs args = new InputEventArgs();
        public ListViewCheckBox(ListView parent, ListViewItem item, int subitem_index)
        {
            args.Path = item.SubItems[0].Text;
            try
            {
                // Text that is not a boolean falls back to false; Escape restores this value.
                args.NewValue = Convert.ToBoolean(item.SubItems[1].Text);
            }
            catch {
                args.NewValue = false;
            }
            args.lvi = item;

            int left = 0;
            // The left edge is the sum of the widths of the columns before subitem_index, e.g.
            // widths 100 and 60 give 160 for index 2.
            for (int i = 0; i < subitem_index; i++) left = left + parent.Columns[i].Width;
  
            int wid=0, ht=0;
            Rectangle rct = item.SubItems[subitem_index].Bounds;
            wid = rct.Width;
            ht = item.SubItems[subitem_index].Bounds.Height - 4;

            this.Parent = parent;
            this.Size = new Size(wid, ht);
            this.Left = left;
            this.Top = item.Position.Y - 1;
            this.Text = "";
            this.Checked = false;
            try
            {
                // Empty or non-boolean cell text leaves the box unchecked.
                if (item.SubItems[subitem_index].Text != "")
                { this.Checked = Convert.ToBoolean(item.SubItems[subitem_index].Text); }
            }
            catch { }
            LostFocus += new EventHandler(textbox_LostFocus);
            ImeMode = ImeMode.NoControl;
            KeyDown += new KeyEventHandler(checkbox_KeyDown);
            Focus();

        }

        void Finish(bool new_value)
        {
            if (finished == false)
            {
                finished = true;
                this.Hide();
                // Writes to the second column whatever subitem_index was.
                args.lvi.SubItems[1].Text = new_value.ToString();

                args.NewValue = new_value;
                GetextBoxEnteredEvent(this, args);
            }

        }

        private void checkbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape commits the value read at construction and drops any toggling.
                Finish(args.NewValue);
            }
        }

        private void textbox_LostFocus(object sender, EventArgs e)
        {
            Finish(this.Checked);
        }
    }

}
