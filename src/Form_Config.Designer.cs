namespace USBHIDControl
{
    partial class Form_Config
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label_max_length = new System.Windows.Forms.Label();
            this.label_min_length = new System.Windows.Forms.Label();
            this.label_id = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label_speed_at_max_length = new System.Windows.Forms.Label();
            this.label_speed_at_min_length = new System.Windows.Forms.Label();
            this.trackBar2 = new System.Windows.Forms.TrackBar();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button_ok = new System.Windows.Forms.Button();
            this.listBoxOfLen = new System.Windows.Forms.ListBox();
            this.button3 = new System.Windows.Forms.Button();
            this.text_Name = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 12F);
            this.label1.Location = new System.Drawing.Point(16, 12);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(127, 33);
            this.label1.TabIndex = 0;
            this.label1.Text = "Len ID:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 66);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(159, 33);
            this.label2.TabIndex = 1;
            this.label2.Text = "Len Name:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 120);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(287, 33);
            this.label3.TabIndex = 2;
            this.label3.Text = "Min Focal Length:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 179);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(287, 33);
            this.label4.TabIndex = 3;
            this.label4.Text = "Max Focal Length:";
            // 
            // label_max_length
            // 
            this.label_max_length.AutoSize = true;
            this.label_max_length.ForeColor = System.Drawing.Color.Teal;
            this.label_max_length.Location = new System.Drawing.Point(343, 179);
            this.label_max_length.Name = "label_max_length";
            this.label_max_length.Size = new System.Drawing.Size(47, 33);
            this.label_max_length.TabIndex = 4;
            this.label_max_length.Text = "  ";
            // 
            // label_min_length
            // 
            this.label_min_length.AutoSize = true;
            this.label_min_length.ForeColor = System.Drawing.Color.Teal;
            this.label_min_length.Location = new System.Drawing.Point(343, 120);
            this.label_min_length.Name = "label_min_length";
            this.label_min_length.Size = new System.Drawing.Size(47, 33);
            this.label_min_length.TabIndex = 5;
            this.label_min_length.Text = "  ";
            // 
            // label_id
            // 
            this.label_id.AutoSize = true;
            this.label_id.ForeColor = System.Drawing.Color.Teal;
            this.label_id.Location = new System.Drawing.Point(181, 12);
            this.label_id.Name = "label_id";
            this.label_id.Size = new System.Drawing.Size(319, 33);
            this.label_id.TabIndex = 7;
            this.label_id.Text = "                   ";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Controls.Add(this.label_speed_at_max_length);
            this.panel1.Controls.Add(this.label_speed_at_min_length);
            this.panel1.Controls.Add(this.trackBar2);
            this.panel1.Controls.Add(this.trackBar1);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button_ok);
            this.panel1.Location = new System.Drawing.Point(0, 591);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(667, 419);
            this.panel1.TabIndex = 8;
            // 
            // label_speed_at_max_length
            // 
            this.label_speed_at_max_length.AutoSize = true;
            this.label_speed_at_max_length.ForeColor = System.Drawing.Color.Teal;
            this.label_speed_at_max_length.Location = new System.Drawing.Point(504, 168);
            this.label_speed_at_max_length.Name = "label_speed_at_max_length";
            this.label_speed_at_max_length.Size = new System.Drawing.Size(31, 33);
            this.label_speed_at_max_length.TabIndex = 10;
            this.label_speed_at_max_length.Text = "3";
            // 
            // label_speed_at_min_length
            // 
            this.label_speed_at_min_length.AutoSize = true;
            this.label_speed_at_min_length.ForeColor = System.Drawing.Color.Teal;
            this.label_speed_at_min_length.Location = new System.Drawing.Point(507, 26);
            this.label_speed_at_min_length.Name = "label_speed_at_min_length";
            this.label_speed_at_min_length.Size = new System.Drawing.Size(31, 33);
            this.label_speed_at_min_length.TabIndex = 9;
            this.label_speed_at_min_length.Text = "3";
            // 
            // trackBar2
            // 
            this.trackBar2.Location = new System.Drawing.Point(22, 204);
            this.trackBar2.Maximum = 20;
            this.trackBar2.Minimum = 3;
            this.trackBar2.Name = "trackBar2";
            this.trackBar2.Size = new System.Drawing.Size(625, 90);
            this.trackBar2.TabIndex = 5;
            this.trackBar2.Value = 3;
            this.trackBar2.Scroll += new System.EventHandler(this.trackBar2_Scroll);
            // 
            // trackBar1
            // 
            this.trackBar1.Location = new System.Drawing.Point(22, 75);
            this.trackBar1.Maximum = 20;
            this.trackBar1.Minimum = 3;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(625, 90);
            this.trackBar1.TabIndex = 4;
            this.trackBar1.Value = 3;
            this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(22, 168);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(431, 33);
            this.label6.TabIndex = 3;
            this.label6.Text = "Speed at max focal length:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(22, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(431, 33);
            this.label5.TabIndex = 2;
            this.label5.Text = "Speed at min focal length:";
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(395, 336);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(156, 48);
            this.button2.TabIndex = 1;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button_ok
            // 
            this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_ok.Enabled = false;
            this.button_ok.Location = new System.Drawing.Point(116, 336);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(156, 48);
            this.button_ok.TabIndex = 0;
            this.button_ok.Text = "Ok";
            this.button_ok.UseVisualStyleBackColor = true;
            // 
            // listBoxOfLen
            // 
            this.listBoxOfLen.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.listBoxOfLen.FormattingEnabled = true;
            this.listBoxOfLen.ItemHeight = 24;
            this.listBoxOfLen.Location = new System.Drawing.Point(0, 292);
            this.listBoxOfLen.Name = "listBoxOfLen";
            this.listBoxOfLen.Size = new System.Drawing.Size(664, 268);
            this.listBoxOfLen.TabIndex = 9;
            this.listBoxOfLen.SelectedIndexChanged += new System.EventHandler(this.listBoxOfLen_SelectedIndexChanged);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(0, 246);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(143, 48);
            this.button3.TabIndex = 10;
            this.button3.Text = "Join";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // text_Name
            // 
            this.text_Name.Location = new System.Drawing.Point(172, 66);
            this.text_Name.Name = "text_Name";
            this.text_Name.Size = new System.Drawing.Size(475, 44);
            this.text_Name.TabIndex = 11;
            // 
            // Form_Config
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 33F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(665, 1003);
            this.Controls.Add(this.text_Name);
            this.Controls.Add(this.listBoxOfLen);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label_id);
            this.Controls.Add(this.label_min_length);
            this.Controls.Add(this.label_max_length);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("宋体", 12F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Form_Config";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Config len focus data";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label_max_length;
        private System.Windows.Forms.Label label_min_length;
        private System.Windows.Forms.Label label_id;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.TrackBar trackBar2;
        private System.Windows.Forms.TrackBar trackBar1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label_speed_at_max_length;
        private System.Windows.Forms.Label label_speed_at_min_length;
        private System.Windows.Forms.ListBox listBoxOfLen;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.TextBox text_Name;
    }
}
