namespace ASM970.monitor.ImageWindow
{
    partial class FisheyeControlWF
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.userPSAPI = new ASM970.Lib.ipropsapi.UserPsapi();
            this.label4 = new ASM970.monitor.ImageWindow.BackgroundExcludedRegionLabel();
            this.label3 = new ASM970.monitor.ImageWindow.BackgroundExcludedRegionLabel();
            this.label2 = new ASM970.monitor.ImageWindow.BackgroundExcludedRegionLabel();
            this.label1 = new ASM970.monitor.ImageWindow.BackgroundExcludedRegionLabel();
            this.SuspendLayout();
            // 
            // userPSAPI
            // 
            this.userPSAPI.AudioRcvEnable = 0;
            this.userPSAPI.AudioRcvMute = 0;
            this.userPSAPI.AudioRcvVolume = 10;
            this.userPSAPI.AudioSendMute = 0;
            this.userPSAPI.AudioSendVolume = 10;
            this.userPSAPI.AutoSize = true;
            this.userPSAPI.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.userPSAPI.BackColor = System.Drawing.SystemColors.Control;
            this.userPSAPI.DblClickEnable = 0;
            this.userPSAPI.DecBufferNum = 4;
            this.userPSAPI.DecResolutionMode = 0;
            this.userPSAPI.DeviceType = 2;
            this.userPSAPI.DevMaxChannel = 0;
            this.userPSAPI.DigitalZoom = 10;
            this.userPSAPI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userPSAPI.FastPlayMode = 0;
            this.userPSAPI.FCropStyle = 0;
            this.userPSAPI.FtpPort = 21;
            this.userPSAPI.H264Port = 12500;
            this.userPSAPI.H264Resolution = 640;
            this.userPSAPI.HttpPort = 80;
            this.userPSAPI.HttpTimeout = 10;
            this.userPSAPI.InternetMode = 0;
            this.userPSAPI.IPAddr = "192.168.0.10";
            this.userPSAPI.JPEGResolution = 640;
            this.userPSAPI.Location = new System.Drawing.Point(0, 0);
            this.userPSAPI.MouseDownEnable = 0;
            this.userPSAPI.MouseMoveEnable = 0;
            this.userPSAPI.MouseUpEnable = 0;
            this.userPSAPI.MouseWheelEnable = 0;
            this.userPSAPI.MPEG4Port = 12500;
            this.userPSAPI.MPEG4Resolution = 640;
            this.userPSAPI.MulticastAddr = "";
            this.userPSAPI.MulticastAutoConf = 0;
            this.userPSAPI.MultiScreenChannel = "0000000000000000000000000000000000000000000000000000000000000000";
            this.userPSAPI.Name = "userPSAPI";
            this.userPSAPI.OnErrorEnable = 0;
            this.userPSAPI.OnFtpStatusCBEnable = 0;
            this.userPSAPI.OnImageRefreshEnable = 0;
            this.userPSAPI.OnPlayStatusEnable = 0;
            this.userPSAPI.OnRecordStatusEnable = 0;
            this.userPSAPI.Password = "";
            this.userPSAPI.PictureFitMode = 1;
            this.userPSAPI.Size = new System.Drawing.Size(640, 480);
            this.userPSAPI.SkipRecordGap = 1;
            this.userPSAPI.StreamFormat = 0;
            this.userPSAPI.StreamNumber = 1;
            this.userPSAPI.TabIndex = 0;
            this.userPSAPI.TransFrameRate = 0;
            this.userPSAPI.TransIntervalMode = 0;
            this.userPSAPI.UserName = "";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Cursor = System.Windows.Forms.Cursors.Cross;
            this.label4.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label4.ForeColor = System.Drawing.Color.Aqua;
            this.label4.Location = new System.Drawing.Point(158, 222);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(36, 36);
            this.label4.TabIndex = 5;
            this.label4.Text = "4";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Cursor = System.Windows.Forms.Cursors.Cross;
            this.label3.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.ForeColor = System.Drawing.Color.Aqua;
            this.label3.Location = new System.Drawing.Point(302, 366);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 36);
            this.label3.TabIndex = 5;
            this.label3.Text = "3";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Cursor = System.Windows.Forms.Cursors.Cross;
            this.label2.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.ForeColor = System.Drawing.Color.Aqua;
            this.label2.Location = new System.Drawing.Point(446, 222);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 36);
            this.label2.TabIndex = 5;
            this.label2.Text = "2";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Cursor = System.Windows.Forms.Cursors.Cross;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.ForeColor = System.Drawing.Color.Aqua;
            this.label1.Location = new System.Drawing.Point(302, 78);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 36);
            this.label1.TabIndex = 5;
            this.label1.Text = "1";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FisheyeControlWF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.userPSAPI);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FisheyeControlWF";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FisheyeControlWF_FormClosing);
            this.Load += new System.EventHandler(this.FisheyeControlWF_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private ASM970.Lib.ipropsapi.UserPsapi userPSAPI;
        private BackgroundExcludedRegionLabel label1;
        private BackgroundExcludedRegionLabel label2;
        private BackgroundExcludedRegionLabel label3;
        private BackgroundExcludedRegionLabel label4;
    }
}
