namespace MarkScanSetting
{
    partial class formMarkScanSetting
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formMarkScanSetting));
            this.btnExec = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.radioUnInstall = new System.Windows.Forms.RadioButton();
            this.radioUpdate = new System.Windows.Forms.RadioButton();
            this.radioInstall = new System.Windows.Forms.RadioButton();
            this.lblSetup = new System.Windows.Forms.Label();
            this.imgSetup = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.imgSetup)).BeginInit();
            this.SuspendLayout();
            // 
            // btnExec
            // 
            this.btnExec.Location = new System.Drawing.Point(340, 147);
            this.btnExec.Name = "btnExec";
            this.btnExec.Size = new System.Drawing.Size(93, 27);
            this.btnExec.TabIndex = 20;
            this.btnExec.Text = "実行";
            this.btnExec.UseVisualStyleBackColor = true;
            this.btnExec.Click += new System.EventHandler(this.btnExec_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(439, 147);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(93, 27);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // radioUnInstall
            // 
            this.radioUnInstall.AutoSize = true;
            this.radioUnInstall.Location = new System.Drawing.Point(188, 122);
            this.radioUnInstall.Name = "radioUnInstall";
            this.radioUnInstall.Size = new System.Drawing.Size(96, 16);
            this.radioUnInstall.TabIndex = 18;
            this.radioUnInstall.TabStop = true;
            this.radioUnInstall.Text = "アンインストール";
            this.radioUnInstall.UseVisualStyleBackColor = true;
            // 
            // radioUpdate
            // 
            this.radioUpdate.AutoSize = true;
            this.radioUpdate.Location = new System.Drawing.Point(188, 98);
            this.radioUpdate.Name = "radioUpdate";
            this.radioUpdate.Size = new System.Drawing.Size(76, 16);
            this.radioUpdate.TabIndex = 17;
            this.radioUpdate.TabStop = true;
            this.radioUpdate.Text = "アップデート";
            this.radioUpdate.UseVisualStyleBackColor = true;
            // 
            // radioInstall
            // 
            this.radioInstall.AutoSize = true;
            this.radioInstall.Location = new System.Drawing.Point(188, 74);
            this.radioInstall.Name = "radioInstall";
            this.radioInstall.Size = new System.Drawing.Size(78, 16);
            this.radioInstall.TabIndex = 16;
            this.radioInstall.TabStop = true;
            this.radioInstall.Text = "インストール";
            this.radioInstall.UseVisualStyleBackColor = true;
            // 
            // lblSetup
            // 
            this.lblSetup.AutoSize = true;
            this.lblSetup.Font = new System.Drawing.Font("MS UI Gothic", 24F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblSetup.ForeColor = System.Drawing.Color.Blue;
            this.lblSetup.Location = new System.Drawing.Point(166, 23);
            this.lblSetup.Name = "lblSetup";
            this.lblSetup.Size = new System.Drawing.Size(366, 33);
            this.lblSetup.TabIndex = 15;
            this.lblSetup.Text = "MarkScan 2.1 のセットアップ";
            // 
            // imgSetup
            // 
            this.imgSetup.Image = ((System.Drawing.Image)(resources.GetObject("imgSetup.Image")));
            this.imgSetup.Location = new System.Drawing.Point(24, 23);
            this.imgSetup.Name = "imgSetup";
            this.imgSetup.Size = new System.Drawing.Size(128, 128);
            this.imgSetup.TabIndex = 14;
            this.imgSetup.TabStop = false;
            // 
            // formMarkScanSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(556, 192);
            this.Controls.Add(this.btnExec);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.radioUnInstall);
            this.Controls.Add(this.radioUpdate);
            this.Controls.Add(this.radioInstall);
            this.Controls.Add(this.lblSetup);
            this.Controls.Add(this.imgSetup);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formMarkScanSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MarkScan Setting";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formMarkScanSetting_FormClosing);
            this.Load += new System.EventHandler(this.formMarkScanSetting_Load);
            ((System.ComponentModel.ISupportInitialize)(this.imgSetup)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnExec;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.RadioButton radioUnInstall;
        private System.Windows.Forms.RadioButton radioUpdate;
        private System.Windows.Forms.RadioButton radioInstall;
        private System.Windows.Forms.Label lblSetup;
        private System.Windows.Forms.PictureBox imgSetup;
    }
}
