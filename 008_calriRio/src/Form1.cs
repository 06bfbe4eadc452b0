/*
 * Main MDI window that hosts the search, download list and document display child windows and
 * routes menu commands to them. Loading records the working directory, which every file path is
 * built from, loads or creates the login info XML, and starts a timer whose first tick shows the
 * login dialog. Child windows are looked up by their Name through GetForm, and each Open* helper
 * replaces any open instance with a fresh one. The File, Window and Tools menus recompute their
 * enabled items each time they drop down, from whether the XML server is open and which child
 * windows exist. A network error raised by Program.m_xmlclass ends the process at once.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Timers;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using quaneTro;
using valroVex;

namespace calriRio
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Built during Load from the working directory; CheckAppInfo asks it whether registration
        /// data is present.
        /// </summary>
        public zenvatroAppInfo m_ai;        //登録者情報
        /// <summary>
        /// Read by the registration info command to pick the dialog mode: true gives mode 0, false
        /// gives mode 1.
        /// </summary>
        public bool m_local;           //ローカルモード
        public int m_userlevel;        //ユーザーレベル

        /// <summary>
        /// Created up front and recreated by the help command only after the user has closed (and
        /// so disposed) it.
        /// </summary>
        private HelpForm m_hform = new HelpForm();                 //ヘルプフォーム
        /// <summary>
        /// Built during Load from PatDocReki.xml in the working directory.
        /// </summary>
        public quaneTro.PatReki m_pr;     //ドキュメント履歴情報クラス
        private System.Windows.Forms.ToolStripMenuItem ｉｐｄｌ検索IToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ダウンロードファイルDToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem ダウンロードウインドウ整列AToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 登録情報TToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 受信ＳＤＩSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 抄録ﾚｲｱｳﾀｰLToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ｉｐｄｌ検索IToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem ダウンロード一覧DToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ｉｐｄｌ一覧LToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ｉｐｄｌサブ一覧SToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem テキスト表示TToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 抄録表示RToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 簡易抄録表示KToolStripMenuItem;

        /// <summary>
        /// The NetError handler is attached once here, so it stays attached for the lifetime of
        /// this window.
        /// </summary>
        public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            Program.m_xmlclass.NetError += new XmlClass.xmlClassNetError(m_xmlclass_NetError);
        }

        /// <summary>
        /// Shows a connection failure notice, then ends the process with exit code -1.
        /// Environment.Exit does not run the closing handlers, so the window record and profile are
        /// not saved on this path.
        /// </summary>
        void m_xmlclass_NetError(object sender, EventArgs e)
        {
            MessageBox.Show("サーバとの接続に失敗しました。サーバ管理者に確認してください。\r\nアプリケーションを終了します。");
            System.Environment.Exit(-1);
        }


        /// <summary>
        /// The window record is restored before anything else, and the timer is started last. Its
        /// first tick opens the login dialog only after loading has finished.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            Program.m_util.OpenWindowRec(this, "Form1");
			// Every file path used later (info XML, help page, extract folder) is built from this
			// directory.
			m_cdn = Directory.GetCurrentDirectory();
            m_ai = new zenvatroAppInfo("MPT01", m_cdn, 1);

            m_pr = new quaneTro.PatReki(m_cdn + "\\PatDocReki.xml");

            //個人情報を開く
            string fname = m_cdn + "\\LANTEVIOInfo.xml";
            // When the info file is missing, a minimal document with /top/LoginInfo/Passwd is
            // built in memory instead. SavePasswd relies on that LoginInfo node, and its first
            // save creates the file.
            if (File.Exists(fname))
            {
                m_doc.Load(fname);
            }
            else
            {
                m_doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><LoginInfo><Passwd/></LoginInfo><LANTEVIOInfo/></top>");
            }

            timer1.Start();
        }


        /// <summary>
        /// Returns true for an empty docno. Otherwise the last two characters must parse as an
        /// integer, or Convert.ToInt32 throws. Example: a docno ending in "12" is even, so the
        /// result comes from m_ai.IsAppInfo(). One ending in "13" is odd and returns true without
        /// checking.
        /// </summary>
        public bool CheckAppInfo(string docno)
        {
            bool ret = true;
            if (docno != "")
            {
                // Assumes docno has at least two characters; a shorter one makes Substring throw.
                string strSaiban = docno.Substring(docno.Length - 2);
                int nSaiban = Convert.ToInt32(strSaiban);
                if (nSaiban % 2 == 0)
                {
                    //情報が入っているかチェック
                    ret = m_ai.IsAppInfo();
                }
            }
            return ret;
        }

        /// <summary>
        /// FormClosing is raised before FormClosed, so the window record is stored before the
        /// profile is saved.
        /// </summary>
        private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "Form1");
        }

        private void Form1_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            //プロフィールを保存
            Program.m_util.SaveProfile();
        }
        /// <summary>
        /// Writes the password into /top/LoginInfo/Passwd and saves the whole document back to the
        /// info file in the working directory.
        /// </summary>
        public void SavePasswd(string passwd)
        {
            XmlNode node = m_doc.SelectSingleNode("/top/LoginInfo");
            XmlUtil.SetInnerText(node, "Passwd", passwd);
            m_doc.Save(m_cdn + "\\LANTEVIOInfo.xml");
        }

        //既に開いているフォームを取得する
        public Form GetForm(string formname)
        {
            // Returns the first MDI child whose Name matches, or null if none does. Callers cast
            // the result to the type that owns that name, so a form of a different type with the
            // same name would make the cast throw.
            for (int ii = 0; ii < MdiChildren.Length; ii++)
            {
                if (MdiChildren[ii].Name == formname)
                    return MdiChildren[ii];
            }
            return null;
        }


        /// <summary>
        /// Closes any open search window before creating a new one, so at most one copy exists
        /// after the call.
        /// </summary>
        public void OpenIpdl()
        {
            IpdlKensaku a_sdlg = (IpdlKensaku)GetForm("IpdlKensaku");
            if (a_sdlg != null) a_sdlg.Close();

            a_sdlg = new IpdlKensaku();
            a_sdlg.MdiParent = this;
            a_sdlg.Show();
        }

        private void 開くOToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            GoOpenLogin();
        }

        /// <summary>
        /// Runs at startup through the timer and from the Open menu item. After a successful login
        /// it can open the search window (profile default true) and the download list (default
        /// false). Cancelling the dialog opens nothing.
        /// </summary>
        public void GoOpenLogin()
        {
            OpenLogin openlog = new OpenLogin();
            DialogResult dret = openlog.ShowDialog();
            if (dret == DialogResult.OK)
            {
                if (Program.m_util.GetProfileBool("OpenLogin", "OpenIpdl", true) == true)
                {
                    // The handler ignores both arguments, so it can be called directly here with
                    // nulls.
                    ｉｐｄｌ検索IToolStripMenuItem_Click(null, null);
                }
                if (Program.m_util.GetProfileBool("OpenLogin", "OpenDLList", false) == true)
                {
                    OpenDlList();
                }
            }
        }


        /// <summary>
        /// Closes the server connection first, then the download list and search windows. The other
        /// child windows stay open.
        /// </summary>
        public void GoCloseLogin()
        {
            Program.m_xmlclass.CloseXmlServer();
    
            DDList d_sdlg = (DDList)GetForm("DDList");
            if (d_sdlg != null) d_sdlg.Close();

            IpdlKensaku a_sdlg = (IpdlKensaku)GetForm("IpdlKensaku");
            if (a_sdlg != null) a_sdlg.Close();
        }


        private void 閉じるCToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            GoCloseLogin();
        }

        private void サーバメンテナンスUToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            DbUpdate du_dlg = new DbUpdate();
            du_dlg.ShowDialog();
        }

        /// <summary>
        /// Changes are applied to open windows only when the dialog returns OK. Each Modifyed flag
        /// limits the refresh to the windows whose settings changed, and windows that are not open
        /// are skipped.
        /// </summary>
        private void オプションOToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Option f_opt = new Option();
            DialogResult dret = f_opt.ShowDialog();
            if (dret == DialogResult.OK)
            {
                if (f_opt.ModifyedDownLoad == true)
                {
                    DDList dl = (DDList)GetForm("DDList");
                    if (dl != null)
                    {
                        dl.comboBox1.SelectedIndex = Program.m_util.GetProfileInt("DownLoad", "DispType", (int)0);
                        // The font size is stored as a string. A non-numeric value makes
                        // Convert.ToInt32 throw; when the setting is missing, the default "9"
                        // gives 9pt.
                        int nFontSize = Convert.ToInt32(Program.m_util.GetProfileString("DownLoad", "FontSize", "9"));
                        dl.listView1.Font = new System.Drawing.Font(dl.listView1.Font.FontFamily, (float)nFontSize); 
                    }
                }
                if (f_opt.ModifyedIpdlList == true)
                {
                    IpdlList da = (IpdlList)GetForm("IpdlList");
                    if (da != null)
                    {
                        int nFontSize = Convert.ToInt32(Program.m_util.GetProfileString("IpdlList", "FontSize", "9"));
                        da.listView1.Font = new System.Drawing.Font(da.listView1.Font.FontFamily, (float)nFontSize); 
                    }
                }
                if (f_opt.ModifyedText == true)
                {
                    DDText fdt = (DDText)GetForm("DDText");
                    if (fdt != null)
                    {
                        fdt.SetLayout(fdt.m_docnumber);
                    }
                }
                if (f_opt.ModifyedSyouroku == true)
                {
                    SLayoutForm fdt = (SLayoutForm)GetForm("SLayoutForm");
                    if (fdt != null)
                    {
                        // The layout file is reloaded before the layout is reapplied to the
                        // document already shown.
                        fdt.SetLayoutFile();
                        fdt.SetLayout(fdt.m_docnumber);
                    }
                }
           }
        }

        /// <summary>
        /// Stops the timer before showing the modal login dialog. Otherwise further ticks during
        /// the dialog's message loop would open more login dialogs.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            timer1.Stop();
            GoOpenLogin();
        }

        /// <summary>
        /// Recomputed each time the menu opens. With no server connection only Open is enabled.
        /// Once connected, Open is disabled, Close is enabled, and the search and download list
        /// items are enabled only when those windows are not already open.
        /// </summary>
        private void ファイルFToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (Program.m_xmlclass.IsOpenXmlServer() == false)
            {
                開くOToolStripMenuItem.Enabled = true;
                閉じるCToolStripMenuItem.Enabled = false;
                ｉｐｄｌ検索IToolStripMenuItem.Enabled = false;
                ダウンロードファイルDToolStripMenuItem.Enabled = false;
                サーバメンテナンスUToolStripMenuItem.Enabled = false;
            }
            else
            {
                開くOToolStripMenuItem.Enabled = false;
                閉じるCToolStripMenuItem.Enabled = true;

                IpdlKensaku a_sdlg = (IpdlKensaku)GetForm("IpdlKensaku");
                if (a_sdlg != null)
                    ｉｐｄｌ検索IToolStripMenuItem.Enabled = false;
                else
                    ｉｐｄｌ検索IToolStripMenuItem.Enabled = true;

                DDList d_sdlg = (DDList)GetForm("DDList");
                if (d_sdlg != null)
                    ダウンロードファイルDToolStripMenuItem.Enabled = false;
                else
                    ダウンロードファイルDToolStripMenuItem.Enabled = true;

                // Maintenance requires a user level above 3: level 4 enables it, level 3 does not.
                if (Program.m_xmlclass.UserLevel > 3)
                {
                    //管理者モード
                    サーバメンテナンスUToolStripMenuItem.Enabled = true;
                }
                else
                {
                    //一般
                    サーバメンテナンスUToolStripMenuItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Each item is enabled only while its window is open, so the click handlers below only
        /// bring an existing window to the front.
        /// </summary>
        private void ウインドウWToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            IpdlKensaku a_sdlg = (IpdlKensaku)GetForm("IpdlKensaku");
            if (a_sdlg != null)
                ｉｐｄｌ検索IToolStripMenuItem1.Enabled = true;
            else
                ｉｐｄｌ検索IToolStripMenuItem1.Enabled = false;

            IpdlList a_la = (IpdlList)GetForm("IpdlList");
            if (a_la != null)
                ｉｐｄｌ一覧LToolStripMenuItem.Enabled = true;
            else
                ｉｐｄｌ一覧LToolStripMenuItem.Enabled = false;

            IpdlSubList a_sl = (IpdlSubList)GetForm("IpdlSubList");
            if (a_sl != null)
                ｉｐｄｌサブ一覧SToolStripMenuItem.Enabled = true;
            else
                ｉｐｄｌサブ一覧SToolStripMenuItem.Enabled = false;

            DDList d_sdlg = (DDList)GetForm("DDList");
            if (d_sdlg != null)
                ダウンロード一覧DToolStripMenuItem.Enabled = true;
            else
                ダウンロード一覧DToolStripMenuItem.Enabled = false;

            DDText dt = (DDText)GetForm("DDText");
            if (dt != null)
                テキスト表示TToolStripMenuItem.Enabled = true;
            else
                テキスト表示TToolStripMenuItem.Enabled = false;

            SLayoutForm sl = (SLayoutForm)GetForm("SLayoutForm");
            if (sl != null)
                抄録表示RToolStripMenuItem.Enabled = true;
            else
                抄録表示RToolStripMenuItem.Enabled = false;

            KLayout kl = (KLayout)GetForm("KLayout");
            if (kl != null)
                簡易抄録表示KToolStripMenuItem.Enabled = true;
            else
                簡易抄録表示KToolStripMenuItem.Enabled = false;
        }

        /// <summary>
        /// A help form the user has closed is disposed and must be replaced. A live one is
        /// activated instead. Either way the help page is reloaded from the working directory and
        /// shown.
        /// </summary>
        private void 目次CToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_hform.IsDisposed == true)
            {
                m_hform = new HelpForm();
            }
            else
            {
                m_hform.Activate();
            }

            m_hform.webBrowser1.Url = new System.Uri(m_cdn + "\\Help\\Help.htm");
            m_hform.Show();
        }

        /// <summary>
        /// Returns the MdiClient control that an MDI container adds to its controls, or null when f
        /// has none.
        /// </summary>
        public MdiClient GetMdiClient(Form f)
        {
          foreach(Control c in f.Controls) {
              if (c is MdiClient)
                   return (MdiClient)c;
          }

          return null;
        }

        /// <summary>
        /// This and the Open* helpers below use the same pattern: close any instance found by name,
        /// then create and show a new child of this window.
        /// </summary>
        public void OpenDDList()
        {
            DDList d_sdlg = (DDList)GetForm("DDList");
            if (d_sdlg != null) d_sdlg.Close();

            d_sdlg = new DDList();
            d_sdlg.MdiParent = (Form)this;
            d_sdlg.Show();
        }

        public void OpenDDText()
        {
            DDText f_evdt = (DDText)GetForm("DDText");
            if (f_evdt != null) f_evdt.Close();

            f_evdt = new DDText();
            f_evdt.MdiParent = (Form)this;
            f_evdt.Show();
        }
        public void OpenSLayout()
        {
            SLayoutForm f_sl = (SLayoutForm)GetForm("SLayoutForm");
            if (f_sl != null) f_sl.Close();
            f_sl = new SLayoutForm();
            f_sl.MdiParent = (Form)this;
            f_sl.Show();
        }

        public void OpenKLayout()
        {
            KLayout f_kl = (KLayout)GetForm("KLayout");
            if (f_kl != null) f_kl.Close();
            f_kl = new KLayout();
            f_kl.MdiParent = (Form)this;
            f_kl.Show();
        }

        public void OpenDDImage()
        {
            DDImage f_evdi = (DDImage)GetForm("DDImage");
            if (f_evdi != null) f_evdi.Close();

            f_evdi = new DDImage();
            f_evdi.MdiParent = (Form)this;
            f_evdi.Show();
        }

        public void OpenDDJCode()
        {
            DDJCode f_evdj = (DDJCode)GetForm("DDJCode");
            if (f_evdj != null) f_evdj.Close();

            f_evdj = new DDJCode();
            f_evdj.MdiParent = (Form)this;
            f_evdj.Show();
        }
        //ダウンロード一覧の選択文献を印刷する
        public void OpenPrintingForm(ListView lv)
        {
            SelectPrint sp = new SelectPrint();
            if (sp.ShowDialog() != DialogResult.OK) return;

            PrintingForm pf = new PrintingForm();
            pf.m_pfile = Program.m_util;
            pf.m_cdn = m_cdn;
            pf.m_layoutfile = sp.GetLayoutFile();
            pf.SetPpiPd(sp, null, null, lv, 0);
            pf.m_ppi.PrintListItems = sp.GetPrintListItems(lv);
            pf.ShowDialog();
        }

        //ダウンロード一覧の選択文献をＣＳＶ・ＰＤＦに出力する
        public void OpenOutPdfForm(ListView lv)
        {
            SelectOutput so = new SelectOutput();
            so.SetColumns(lv);
            if (so.ShowDialog() != DialogResult.OK) return;

            OutPdfForm of = new OutPdfForm();
            so.SetOutPdfForm(of, lv);
            of.Show();
        }

        private void ダウンロードファイルDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenDlList();
        }

        /// <summary>
        /// Tiles the download windows over the MDI client area less 4 pixels. The list takes the
        /// top half. The text, abstract and short abstract windows share the lower-left two thirds,
        /// and the image window takes the lower-right third. Example: a 1004x604 client gives the
        /// list (0,0,1000,300), the text windows (0,300,666,300) and the image window
        /// (666,300,333,300).
        /// </summary>
        public void SetSeikiWindowRec()
        {
            DDList d_sdlg = (DDList)GetForm("DDList");
            DDText dt = (DDText)GetForm("DDText");
            DDImage di = (DDImage)GetForm("DDImage");
            SLayoutForm sl = (SLayoutForm)GetForm("SLayoutForm");
            KLayout kl = (KLayout)GetForm("KLayout");
            MdiClient mcr = GetMdiClient(this);

            if (d_sdlg != null)
                d_sdlg.SetBounds(0, 0, mcr.Width - 4, (mcr.Height - 4) / 2);
            // The three display forms get identical bounds, so any of them that are open overlap
            // one another.
            foreach (Form f in new Form[] { dt, sl, kl })
                if (f != null)
                    f.SetBounds(0, (mcr.Height - 4) / 2, (mcr.Width - 4) * 2 / 3, (mcr.Height - 4) / 2);
            if (di != null)
                di.SetBounds((mcr.Width - 4) * 2 / 3, (mcr.Height - 4) / 2, (mcr.Width - 4) / 3, (mcr.Height - 4) / 2);
        }

        /// <summary>
        /// Always opens the download list. If the DispText setting is on, it also opens one display
        /// window by DispType: 0 gives text, 1 gives abstract, any other value gives the short
        /// abstract.
        /// </summary>
        public void OpenDlList()
        {
            OpenDDList();
            bool bTxtDisp = Program.m_util.GetProfileBool("DownLoad", "DispText", false);
            if (bTxtDisp)
            {
                int nLayouttype = Program.m_util.GetProfileInt("DownLoad", "DispType", (int)0);
                if (nLayouttype == 0)
                    OpenDDText();
                else if (nLayouttype == 1)
                    OpenSLayout();
                else
                    OpenKLayout();
            }

            // Applies the default tiling only when no window record is stored for the list yet.
            if (Program.m_util.GetProfileString("WindowRec", "DDList", "") == "")
            {
                SetSeikiWindowRec();
            }
        }

        /// <summary>
        /// The Web display flag is passed to OpenIpdl. The search window is opened only when that
        /// call succeeds; otherwise an error message is shown.
        /// </summary>
        private void ｉｐｄｌ検索IToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool ie = Program.m_util.GetProfileBool("OpenLogin", "WebShow", false);
            if (Program.m_ipdlclass.OpenIpdl(Program.m_form.m_cdn, ie) == false)
            {
                MessageBox.Show("IPDL電子図書館のオープンに失敗しました。");
            }
            else
            {
                OpenIpdl();
            }
        }

        private void ダウンロードウインドウ整列AToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetSeikiWindowRec();
        }

        private void 登録情報TToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAppInfo a_sai = new SaveAppInfo();
            if (Program.m_form.m_local == true)
                a_sai.m_mode = 0;
            else
                a_sai.m_mode = 1;
            a_sai.ShowDialog();
        }

        /// <summary>
        /// Does nothing if the dialog is cancelled or no documents are selected. If no search
        /// window is open, OpenIpdl must succeed before one is created. The selected documents are
        /// then shown in that window.
        /// </summary>
        private void 受信ＳＤＩSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RecSdiList a_dlg = new RecSdiList();
            if (a_dlg.ShowDialog() == DialogResult.OK)
            {
                if (a_dlg.SelectDocs != "")
                {
                    IpdlKensaku a_sdlg = (IpdlKensaku)GetForm("IpdlKensaku");
                    if (a_sdlg == null)
                    {
                        bool ie = Program.m_util.GetProfileBool("OpenLogin", "WebShow", false);
                        if (Program.m_ipdlclass.OpenIpdl(m_cdn, ie) == false)
                        {
                            MessageBox.Show("IPDL電子図書館のオープンに失敗しました。");
                            return;
                        }
                        a_sdlg = new IpdlKensaku();
                        a_sdlg.MdiParent = this;
                        a_sdlg.Show();
                    }
                    a_sdlg.DispSdiData(a_dlg.SelectDocs);
                 }
            }
        }

        /// <summary>
        /// Starts velviLix.exe from the working directory, passing the Extract folder as a quoted
        /// dn argument so that a path with spaces reaches it as one value.
        /// </summary>
        private void 抄録ﾚｲｱｳﾀｰLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process p = new Process();
            p.StartInfo.FileName = "velviLix.exe";
            p.StartInfo.Arguments = "dn=\"" + m_cdn + "\\Extract\"";
            p.StartInfo.WorkingDirectory = m_cdn;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            p.Start();
        }

        /// <summary>
        /// Only brings an existing window to the front and never creates one. The window menu keeps
        /// this item disabled while the window is absent.
        /// </summary>
        private void ｉｐｄｌ検索IToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            IpdlKensaku a_i = (IpdlKensaku)GetForm("IpdlKensaku");
            if (a_i != null)
            {
                a_i.Activate();
            }
        }

        private void ｉｐｄｌ一覧LToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IpdlList a_l = (IpdlList)GetForm("IpdlList");
            if (a_l != null)
            {
                a_l.Activate();
            }
        }

        private void ｉｐｄｌサブ一覧SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IpdlSubList a_l = (IpdlSubList)GetForm("IpdlSubList");
            if (a_l != null)
            {
                a_l.Activate();
            }
        }

        private void ダウンロード一覧DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DDList d_l = (DDList)GetForm("DDList");
            if (d_l != null)
            {
                d_l.Activate();
            }
        }

        private void テキスト表示TToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DDText t_t = (DDText)GetForm("DDText");
            if (t_t != null)
            {
                t_t.Activate();
            }
        }

        private void 抄録表示RToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SLayoutForm s_l = (SLayoutForm)GetForm("SLayoutForm");
            if (s_l != null)
            {
                s_l.Activate();
            }
        }

        private void 簡易抄録表示KToolStripMenuItem_Click(object sender, EventArgs e)
        {
            KLayout k_l = (KLayout)GetForm("KLayout");
            if (k_l != null)
            {
                k_l.Activate();
            }
        }

        /// <summary>
        /// The received mail item is enabled only while the XML server connection is open.
        /// </summary>
        private void ツールTToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            if (Program.m_xmlclass.IsOpenXmlServer() == false)
            {
                受信ＳＤＩSToolStripMenuItem.Enabled = false;
            }
            else
            {
                受信ＳＤＩSToolStripMenuItem.Enabled = true;
            }
        }
    }
}
