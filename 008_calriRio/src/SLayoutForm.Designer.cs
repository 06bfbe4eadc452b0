namespace calriRio
{
    partial class SLayoutForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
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
            this.myLayout1 = new SyriRel.myLayout();
            this.SuspendLayout();
            // 
            // myLayout1
            // 
            this.myLayout1.BackColor = System.Drawing.Color.White;
            this.myLayout1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myLayout1.Location = new System.Drawing.Point(0, 0);
            this.myLayout1.Name = "myLayout1";
            this.myLayout1.Size = new System.Drawing.Size(392, 473);
            this.myLayout1.TabIndex = 0;
            // 
            // SLayoutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 473);
            this.Controls.Add(this.myLayout1);
            this.Name = "SLayoutForm";
            this.Text = "抄録表示";
            this.Load += new System.EventHandler(this.SLayoutForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SLayoutForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        public SyriRel.myLayout myLayout1;
    }
}
