namespace SyriRel
{
    partial class myListView
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(myListView));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "open.bmp");
            this.imageList1.Images.SetKeyName(1, "space.bmp");
            this.imageList1.Images.SetKeyName(2, "return.bmp");
            this.imageList1.Images.SetKeyName(3, "trans.bmp");
            this.imageList1.Images.SetKeyName(4, "rettrans.bmp");
            this.imageList1.Images.SetKeyName(5, "opened.bmp");
            this.imageList1.Images.SetKeyName(6, "new.bmp");
            this.imageList1.Images.SetKeyName(7, "wait.bmp");
            this.imageList1.Images.SetKeyName(8, "ccopen.bmp");
            this.imageList1.Images.SetKeyName(9, "ccnew.bmp");
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(34, 27);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 50);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // myListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "myListView";
            this.Size = new System.Drawing.Size(193, 142);
            this.Load += new System.EventHandler(this.myListView_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.myListView_Paint);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.myListView_PreviewKeyDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.myListView_MouseMove);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.myListView_KeyUp);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.myListView_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.myListView_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.myListView_MouseUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.myListView_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.PictureBox pictureBox1;

    }
}
