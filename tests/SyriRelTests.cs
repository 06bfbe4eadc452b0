using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using SyriRel;

namespace Tests
{
	public class SyriRelTests
	{
		/// <summary>
		/// Counts pixels in r with brightness under 0.5, so black text on white counts and the
		/// white background does not.
		/// </summary>
		static int DarkPixels(Bitmap b, Rectangle r)
		{
			int n = 0;
			for (int y = r.Top; y < r.Bottom; y++)
			{
				for (int x = r.Left; x < r.Right; x++)
				{
					if (b.GetPixel(x, y).GetBrightness() < 0.5f) n++;
				}
			}
			return n;
		}

		// フレームワークがマウス・キーのメッセージから呼ぶ On... をそのまま呼ぶ
		static void Raise(Control c, string name, EventArgs e)
		{
			// The overload is picked by the exact type of e, so the args must match the On...
			// method's parameter type. A name with no such overload leaves GetMethod null, and the
			// call throws.
			c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		[Fact]
		public void MapViewSelectsCellsAndCopiesThemWithCtrlC()
		{
			using (Form f = new Form())
			{
				myMapView mv = new myMapView();
				mv.Dock = DockStyle.Fill;
				f.ClientSize = new Size(400, 300);
				f.Controls.Add(mv);
				string[] heads = { "番号", "名称", "区分" };
				for (int c = 0; c < 3; c++)
				{
					myColMapHeader ch = new myColMapHeader();
					ch.Text = heads[c]; ch.Width = 100; ch.m_no = c;
					mv.Columns.Add(ch);
				}
				for (int r = 0; r < 3; r++)
				{
					myMapViewItem it = new myMapViewItem();
					it.Height = 30;
					for (int c = 0; c < 3; c++)
					{
						myMapViewCell cell = new myMapViewCell();
						cell.Row = r; cell.Col = c; cell.Text = "特" + r + c;
						it.Cells.Add(cell);
					}
					mv.Items.Add(it);
				}
				mv.SetScrollBar();
				int changed = 0;
				mv.SelectedIndexChanged += delegate (object s, EventArgs e) { changed++; };
				// The form is shown and its messages pumped so the control has a handle and a
				// laid-out size before any input is raised.
				f.Show();
				Application.DoEvents();

				// (0,0) をクリックし、Shift+クリックで (1,1) まで
				Raise(mv, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 30, 30, 0));
				Raise(mv, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 30, 30, 0));
				Assert.Single(mv.SelectedCells);
				// Shift goes down before the second click and comes up after it, in the order the
				// framework would send the keys.
				Raise(mv, "OnKeyDown", new KeyEventArgs(Keys.ShiftKey | Keys.Shift));
				// With 100-pixel columns, x 30 falls in column 0 and x 130 in column 1. This point
				// is also one row lower, so the Shift range spans 2 × 2 = 4 cells.
				Raise(mv, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 130, 60, 0));
				Raise(mv, "OnKeyUp", new KeyEventArgs(Keys.ShiftKey));
				Assert.Equal(4, mv.SelectedCells.Count);
				Assert.Equal(0, mv.SelectedCell);
				Assert.True(mv.Items[1].Cells[1].Selected);
				Assert.False(mv.Items[2].Cells[0].Selected);
				Assert.True(changed >= 2);

				Raise(mv, "OnKeyDown", new KeyEventArgs(Keys.ControlKey | Keys.Control));
				Raise(mv, "OnKeyDown", new KeyEventArgs(Keys.C | Keys.Control));
				Raise(mv, "OnKeyUp", new KeyEventArgs(Keys.ControlKey));
				// Each cell's text is followed by 16 spaces, and the two rows are split by a
				// dashed line with CRLF on each side.
				string pad = new string(' ', 16);
				Assert.Equal("特00" + pad + "特01" + pad + "\r\n--------------------------------------\r\n特10" + pad + "特11" + pad + "\r\n",
					Clipboard.GetText());
			}
		}

		[Fact]
		public void KeyEchoShowsTheLastKey()
		{
			using (Form f = new Form())
			{
				myuListView uv = new myuListView();
				uv.Dock = DockStyle.Fill;
				f.ClientSize = new Size(300, 200);
				f.Controls.Add(uv);
				f.Show();
				Application.DoEvents();
				// 0x100 is WM_KEYDOWN; its wParam carries the virtual-key code of F5.
				Message m = Message.Create(uv.Handle, 0x100, (IntPtr)(int)Keys.F5, IntPtr.Zero);
				uv.PreProcessControlMessage(ref m);
				Assert.Equal("F5", uv.m_char);
				using (Bitmap bmp = new Bitmap(300, 200))
				{
					uv.DrawToBitmap(bmp, new Rectangle(0, 0, 300, 200));
					// The echoed key is drawn near the middle of the 300 × 200 control, and
					// nothing dark lands in the top-left 90 × 90 corner.
					Assert.True(DarkPixels(bmp, new Rectangle(95, 95, 40, 30)) > 5);
					Assert.Equal(0, DarkPixels(bmp, new Rectangle(0, 0, 90, 90)));
				}
			}
		}

		[Fact]
		public void LayoutRendersAbstractPageAndFindsAndCopiesText()
		{
			using (Form f = new Form())
			{
				myLayout ml = new myLayout();
				ml.Dock = DockStyle.Fill;
				f.ClientSize = new Size(600, 800);
				f.Controls.Add(ml);
				f.Show();
				Application.DoEvents();

				// 抄録のページ (SLayText → MakePageLayout → Draw)
				ml.ClearData();
				ml.m_Sample = true;
				ml.SLayText("【公開番号】特開2004-123456", 100, 160, 1800, 60, 32, 50, 0, 18, null, null, 0, true, -1, ml.m_fnt, 1, new ArrayList(), false, false, 1050);
				ml.SLayText("【要約】紙送りを速くする。", 100, 300, 900, 200, 32, 50, 0, 18, null, null, 0, true, -1, ml.m_fnt, 2, new ArrayList(), false, false, 1050);
				ml.MakePageLayout();
				Assert.Single(ml.Pages);
				Assert.Equal(2, ml.Pages[0].Objects.Count);
				ml.SetLayout(600, 800, 1);
				ml.m_cval = 1.0f;
				using (Bitmap bmp = new Bitmap(600, 800))
				{
					using (Graphics g = Graphics.FromImage(bmp))
					{
						g.Clear(Color.White);
						ml.Draw(g);
					}
					// Both text blocks sit near the top of the page, so the band further down must
					// stay white.
					Assert.True(DarkPixels(bmp, new Rectangle(20, 40, 500, 60)) > 20);
					Assert.Equal(0, DarkPixels(bmp, new Rectangle(20, 400, 500, 300)));
				}

				// 文書表示: 文字を探して選び、コピー
				ml.ClearData();
				ml.DrawText("【請求項１】紙を送る装置。", 100, 100, 1800, 200, 32, 50, 0, 18, null, null, 0, false, -1, "");
				// FindString selects the match, so Copy returns only the found text.
				ml.FindString("装置", 0);
				Assert.Equal("装置", ml.Copy());
			}
		}
	}
}
