/*
 * Shows the GIF images saved in one document's download folder, one at a time. SetLayout records
 * the document number in m_docnumber, lists the folder's GIF names without extension in comboBox1
 * and selects the first. Each selection change calls DrawSelectImage, which rebuilds the file path
 * from m_docnumber and the selected name, so SetLayout must run before any image can appear. The
 * context menu copies or rotates the shown image in memory, and window placement is restored on
 * load and saved on close under the key "DDImage".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using quaneTro;

namespace calriRio
{
    public class DDImage : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        // 文献番号
        public string m_docnumber="";

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem コピーCToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 右に回転RToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 左に回転LToolStripMenuItem;
        
        public DDImage()
        {
            InitializeComponent();
        }

        private void DDImage_Load(object sender, EventArgs e)
        {
            // 前回位置を復元
            Program.m_util.OpenWindowRec(this, "DDImage");

        }

        private void DDImage_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "DDImage");
        }

        /// <summary>
        /// Clears the list and picture first, so an empty number, a missing download folder or a
        /// missing document folder all leave the form blank instead of still showing the previous
        /// document's images.
        /// </summary>
        public void SetLayout( string docnumber)
        {
            m_docnumber = docnumber;

            // リストクリア
            comboBox1.Items.Clear();

            // ピクチャークリア
            pictureBox1.Image = null;

            if (docnumber != "")
            {
                // ダウンロードフォルダを取得
                string sdn = DlClass.GetSaveDn();
                if (!Directory.Exists(sdn))
                {
                    MessageBox.Show("ダウンロード先フォルダーがありません。オプション設定で設定し直してください。");
                    return;
                }

                // 文献のフォルダ名を作成
                string ddirnm = DlClass.GetSaveDir(docnumber);

                if (Directory.Exists(ddirnm))
                {
                    // ファイル名取得
                    string[] fs = Directory.GetFiles(ddirnm, "*.gif");
                    if (fs != null)
                    {
                        // Ordinal order compares character codes, so names sort as plain strings
                        // and "10.gif" comes before "9.gif".
                        Array.Sort(fs, StringComparer.Ordinal);
                        for (int i = 0; i < fs.Length; i++)
                        {
                            FileInfo fi = new FileInfo(fs[i]);

                            // Drops the last four characters, the ".gif" extension, so "0003.gif"
                            // is listed as "0003"; DrawSelectImage appends ".gif" again to find
                            // the file.
                            comboBox1.Items.Add(fi.Name.Substring(0, fi.Name.Length - 4));
                        }

                        if (comboBox1.Items.Count > 0)
                        {
                            comboBox1.SelectedIndex = 0;
                        }

                        DrawSelectImage();
                    }
                }
            }
            else
            {
                pictureBox1.Image = null;
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            DrawSelectImage();
        }
        /// <summary>
        /// Does nothing while no entry is selected; a missing file or any read or decode error is
        /// swallowed and leaves the current picture as it was.
        /// </summary>
        public void DrawSelectImage()
        {
            if (comboBox1.SelectedIndex > -1)
            {
                // イメージファイル名を作成
                string fn = DlClass.GetSaveDir(m_docnumber) + "\\" + comboBox1.Text + ".gif";

                try
                {
                    if (File.Exists(fn))
                    {
                        // The bytes are read into memory and the file closed before decoding,
                        // because Image.FromStream needs its stream for the life of the image;
                        // decoding from a MemoryStream keeps the GIF on disk unlocked.
                        FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read);
                        byte[] mov = new byte[fs.Length];
                        fs.Read(mov, 0, mov.Length);
                        fs.Close();

                        MemoryStream ms = new MemoryStream(mov);
                        pictureBox1.Image = Image.FromStream(ms);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Selects the entry whose text equals id, which redraws through SelectedIndexChanged; an
        /// id not in the list changes nothing.
        /// </summary>
        public void ChageImage(string id)
        {
            for (int i = 0; i < comboBox1.Items.Count; i++)
            {
                if ((string)comboBox1.Items[i] == id)
                {
                    comboBox1.SelectedIndex = i;
                    break;
                }
            }
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (pictureBox1.Image != null)
            {
                Clipboard.SetDataObject(pictureBox1.Image);
            }
        }

        private void 右に回転RToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (pictureBox1.Image!=null)
            {
                // RotateFlip changes the loaded image itself, so a later copy gets the rotated
                // image, and Refresh is needed because PictureBox does not notice the change; the
                // file on disk is untouched, so choosing the entry again after another reloads it
                // unrotated.
                pictureBox1.Image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                pictureBox1.Refresh();
            }
        }

        private void 左に回転LToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (pictureBox1.Image != null)
            {
                pictureBox1.Image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                pictureBox1.Refresh();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(calriRio.DDImage));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.コピーCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.右に回転RToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.左に回転LToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "イメージＩＤ：";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(78, 6);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(121, 20);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.ContextMenuStrip = this.contextMenuStrip1;
            this.pictureBox1.Location = new System.Drawing.Point(2, 32);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(289, 241);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.コピーCToolStripMenuItem,
            this.toolStripSeparator1,
            this.右に回転RToolStripMenuItem,
            this.左に回転LToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 98);
            // 
            // コピーCToolStripMenuItem
            // 
            this.コピーCToolStripMenuItem.Name = "コピーCToolStripMenuItem";
            this.コピーCToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.コピーCToolStripMenuItem.Text = "コピー(&C)";
            this.コピーCToolStripMenuItem.Click += new System.EventHandler(this.コピーCToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(149, 6);
            // 
            // 右に回転RToolStripMenuItem
            // 
            this.右に回転RToolStripMenuItem.Name = "右に回転RToolStripMenuItem";
            this.右に回転RToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.右に回転RToolStripMenuItem.Text = "右に回転(&R)";
            this.右に回転RToolStripMenuItem.Click += new System.EventHandler(this.右に回転RToolStripMenuItem_Click);
            // 
            // 左に回転LToolStripMenuItem
            // 
            this.左に回転LToolStripMenuItem.Name = "左に回転LToolStripMenuItem";
            this.左に回転LToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.左に回転LToolStripMenuItem.Text = "左に回転(&L)";
            this.左に回転LToolStripMenuItem.Click += new System.EventHandler(this.左に回転LToolStripMenuItem_Click);
            // 
            // DDImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DDImage";
            this.Text = "DDImage";
            this.Load += new System.EventHandler(this.DDImage_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DDImage_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
