namespace xWaveSimulator
{
    partial class DuplicateSensor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.lblUID = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.num_szmultiply = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_seed = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.num_szmultiply)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 20);
            this.label1.Text = "Sensor:";
            // 
            // lblUID
            // 
            this.lblUID.Location = new System.Drawing.Point(100, 15);
            this.lblUID.Name = "lblUID";
            this.lblUID.Size = new System.Drawing.Size(160, 20);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 20);
            this.label2.Text = "Copies:";
            // 
            // num_szmultiply
            // 
            this.num_szmultiply.Location = new System.Drawing.Point(100, 42);
            this.num_szmultiply.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.num_szmultiply.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.num_szmultiply.Name = "num_szmultiply";
            this.num_szmultiply.Size = new System.Drawing.Size(80, 23);
            this.num_szmultiply.TabIndex = 0;
            this.num_szmultiply.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(12, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 20);
            this.label3.Text = "UID prefix:";
            // 
            // tb_seed
            // 
            this.tb_seed.Location = new System.Drawing.Point(100, 72);
            this.tb_seed.Name = "tb_seed";
            this.tb_seed.Size = new System.Drawing.Size(160, 23);
            this.tb_seed.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(100, 108);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 27);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(185, 108);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // DuplicateSensor
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(274, 148);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblUID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.num_szmultiply);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tb_seed);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DuplicateSensor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Duplicate Sensor";
            ((System.ComponentModel.ISupportInitialize)(this.num_szmultiply)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblUID;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.NumericUpDown num_szmultiply;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.TextBox tb_seed;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
