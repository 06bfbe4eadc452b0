/*
 * Shows the name of the last key pressed: the preview key handler stores the key code as text in
 * m_char and repaints, and the paint handler draws that text at a fixed point.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SyriRel
{
    public partial class myuListView : UserControl
    {
        public string m_char = "";

        public myuListView()
        {
            InitializeComponent();
        }

        private void myuListView_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void myuListView_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawString(m_char, this.Font, Brushes.Black, 100,100);
        }


        private void myuListView_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void myuListView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Concatenating with a string turns the Keys value into its name, such as "A" or
            // "Space".
            m_char = "" + e.KeyCode;
            // Without this repaint the new text would not appear until the control is next
            // redrawn.
            Refresh();
        }
    }
}
