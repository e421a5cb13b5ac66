namespace USBHIDControl
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.tb_information = new System.Windows.Forms.TextBox();
            this.btn_send = new System.Windows.Forms.Button();
            this.pro_Bar1 = new System.Windows.Forms.ProgressBar();
            this.img_Title = new System.Windows.Forms.PictureBox();
            this.btn_cfg = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.img_Title)).BeginInit();
            this.SuspendLayout();
            // 
            // tb_information
            // 
            this.tb_information.AllowDrop = true;
            this.tb_information.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tb_information.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_information.Cursor = System.Windows.Forms.Cursors.Default;
            this.tb_information.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.tb_information.Location = new System.Drawing.Point(16, 514);
            this.tb_information.Margin = new System.Windows.Forms.Padding(6);
            this.tb_information.Multiline = true;
            this.tb_information.Name = "tb_information";
            this.tb_information.ReadOnly = true;
            this.tb_information.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_information.Size = new System.Drawing.Size(600, 190);
            this.tb_information.TabIndex = 5;
            // 
            // btn_send
            // 
            this.btn_send.Enabled = false;
            this.btn_send.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btn_send.Font = new System.Drawing.Font("Bell MT", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_send.Location = new System.Drawing.Point(13, 717);
            this.btn_send.Margin = new System.Windows.Forms.Padding(6);
            this.btn_send.Name = "btn_send";
            this.btn_send.Size = new System.Drawing.Size(605, 58);
            this.btn_send.TabIndex = 10;
            this.btn_send.Text = "Update";
            this.btn_send.UseVisualStyleBackColor = true;
            this.btn_send.Click += new System.EventHandler(this.btn_send_Click);
            // 
            // pro_Bar1
            // 
            this.pro_Bar1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pro_Bar1.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.pro_Bar1.Location = new System.Drawing.Point(13, 699);
            this.pro_Bar1.Margin = new System.Windows.Forms.Padding(4);
            this.pro_Bar1.Name = "pro_Bar1";
            this.pro_Bar1.Size = new System.Drawing.Size(606, 2);
            this.pro_Bar1.TabIndex = 11;
            // 
            // img_Title
            // 
            this.img_Title.Enabled = false;
            this.img_Title.Image = global::USBHIDControl.Resource2.index_img;
            this.img_Title.Location = new System.Drawing.Point(16, 4);
            this.img_Title.Margin = new System.Windows.Forms.Padding(4);
            this.img_Title.Name = "img_Title";
            this.img_Title.Size = new System.Drawing.Size(602, 186);
            this.img_Title.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.img_Title.TabIndex = 12;
            this.img_Title.TabStop = false;
            this.img_Title.Click += new System.EventHandler(this.img_Title_Click);
            // 
            // btn_cfg
            // 
            this.btn_cfg.Enabled = false;
            this.btn_cfg.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btn_cfg.Font = new System.Drawing.Font("Bell MT", 14F);
            this.btn_cfg.Location = new System.Drawing.Point(13, 785);
            this.btn_cfg.Name = "btn_cfg";
            this.btn_cfg.Size = new System.Drawing.Size(603, 58);
            this.btn_cfg.TabIndex = 13;
            this.btn_cfg.Text = "Config";
            this.btn_cfg.UseVisualStyleBackColor = true;
            this.btn_cfg.Click += new System.EventHandler(this.btn_cfg_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.ClientSize = new System.Drawing.Size(629, 854);
            this.Controls.Add(this.btn_cfg);
            this.Controls.Add(this.img_Title);
            this.Controls.Add(this.pro_Bar1);
            this.Controls.Add(this.btn_send);
            this.Controls.Add(this.tb_information);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VELRELIN Adapter Update App";
            this.Shown += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.img_Title)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        private System.Windows.Forms.TextBox tb_information;
        private System.Windows.Forms.Button btn_send;
        private System.Windows.Forms.ProgressBar pro_Bar1;
        private System.Windows.Forms.PictureBox img_Title;
        private System.Windows.Forms.Button btn_cfg;


    }
}
