namespace xWaveSimulator
{
    partial class Form2
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.cbDeviceType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cb_GSM = new System.Windows.Forms.CheckBox();
            this.cb_Alarming = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbModule1 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbModule2 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbModule3 = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbModule4 = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbModule5 = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbModule6 = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbModule7 = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.btnCancel);
            this.panel2.Controls.Add(this.btnUpdate);
            this.panel2.Name = "panel2";
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            this.btnCancel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnCancel.ForeColor = System.Drawing.Color.Black;
            this.btnCancel.Name = "btnCancel";

            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpdate.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            this.btnUpdate.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnUpdate.ForeColor = System.Drawing.Color.Black;
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // cbDeviceType
            // 
            this.cbDeviceType.FormattingEnabled = true;
            resources.ApplyResources(this.cbDeviceType, "cbDeviceType");
            this.cbDeviceType.Name = "cbDeviceType";
            this.cbDeviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDeviceType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbDeviceType.BackColor = System.Drawing.Color.White;
            this.cbDeviceType.ForeColor = System.Drawing.Color.Black;
            this.cbDeviceType.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cb_GSM);
            this.groupBox1.Controls.Add(this.cb_Alarming);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.cbDeviceType);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.groupBox1.BackColor = System.Drawing.Color.White;
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            // 
            // cb_GSM
            // 
            resources.ApplyResources(this.cb_GSM, "cb_GSM");
            this.cb_GSM.Name = "cb_GSM";
            this.cb_GSM.BackColor = System.Drawing.Color.White;
            this.cb_GSM.ForeColor = System.Drawing.Color.Black;
            this.cb_GSM.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // cb_Alarming
            // 
            this.cb_Alarming.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Alarming, "cb_Alarming");
            this.cb_Alarming.Name = "cb_Alarming";
            this.cb_Alarming.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Alarming.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cb_Alarming.BackColor = System.Drawing.Color.White;
            this.cb_Alarming.ForeColor = System.Drawing.Color.Black;
            this.cb_Alarming.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbModule7);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.cbModule6);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.cbModule5);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.cbModule4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.cbModule3);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.cbModule2);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.cbModule1);
            this.groupBox2.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            this.groupBox2.BackColor = System.Drawing.Color.White;
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.groupBox2.ForeColor = System.Drawing.Color.Black;
            // 
            // cbModule1
            // 
            this.cbModule1.FormattingEnabled = true;
            resources.ApplyResources(this.cbModule1, "cbModule1");
            this.cbModule1.Name = "cbModule1";
            this.cbModule1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbModule1.BackColor = System.Drawing.Color.White;
            this.cbModule1.ForeColor = System.Drawing.Color.Black;
            this.cbModule1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbModule2
            // 
            this.cbModule2.FormattingEnabled = true;
            resources.ApplyResources(this.cbModule2, "cbModule2");
            this.cbModule2.Name = "cbModule2";
            this.cbModule2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbModule2.BackColor = System.Drawing.Color.White;
            this.cbModule2.ForeColor = System.Drawing.Color.Black;
            this.cbModule2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cbModule3
            // 
            this.cbModule3.FormattingEnabled = true;
            resources.ApplyResources(this.cbModule3, "cbModule3");
            this.cbModule3.Name = "cbModule3";
            this.cbModule3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbModule3.BackColor = System.Drawing.Color.White;
            this.cbModule3.ForeColor = System.Drawing.Color.Black;
            this.cbModule3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cbModule4
            // 
            this.cbModule4.FormattingEnabled = true;
            resources.ApplyResources(this.cbModule4, "cbModule4");
            this.cbModule4.Name = "cbModule4";
            this.cbModule4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbModule4.BackColor = System.Drawing.Color.White;
            this.cbModule4.ForeColor = System.Drawing.Color.Black;
            this.cbModule4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cbModule5
            // 
            this.cbModule5.FormattingEnabled = true;
            resources.ApplyResources(this.cbModule5, "cbModule5");
            this.cbModule5.Name = "cbModule5";
            this.cbModule5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbModule5.BackColor = System.Drawing.Color.White;
            this.cbModule5.ForeColor = System.Drawing.Color.Black;
            this.cbModule5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cbModule6
            // 
            this.cbModule6.FormattingEnabled = true;
            resources.ApplyResources(this.cbModule6, "cbModule6");
            this.cbModule6.Name = "cbModule6";
            this.cbModule6.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule6.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbModule6.BackColor = System.Drawing.Color.White;
            this.cbModule6.ForeColor = System.Drawing.Color.Black;
            this.cbModule6.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cbModule7
            // 
            this.cbModule7.FormattingEnabled = true;
            resources.ApplyResources(this.cbModule7, "cbModule7");
            this.cbModule7.Name = "cbModule7";
            this.cbModule7.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule7.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbModule7.BackColor = System.Drawing.Color.White;
            this.cbModule7.ForeColor = System.Drawing.Color.Black;
            this.cbModule7.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // Form2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel2);
            this.Name = "Form2";
            this.ShowInTaskbar = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            this.ShowIcon = false;
            this.Text = "Device Settings";
            this.AcceptButton = this.btnUpdate;
            this.CancelButton = this.btnCancel;
            this.Load += new System.EventHandler(this.Form2_Load);
            this.panel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnUpdate;
        public System.Windows.Forms.ComboBox cbDeviceType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.CheckBox cb_GSM;
        public System.Windows.Forms.ComboBox cb_Alarming;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.ComboBox cbModule7;
        private System.Windows.Forms.Label label9;
        public System.Windows.Forms.ComboBox cbModule6;
        private System.Windows.Forms.Label label7;
        public System.Windows.Forms.ComboBox cbModule5;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.ComboBox cbModule4;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.ComboBox cbModule3;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.ComboBox cbModule2;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.ComboBox cbModule1;
        private System.Windows.Forms.Label label2;
    }
}
