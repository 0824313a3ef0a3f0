/*
 * Shows a top-most, centred splash window filled with a stretched image, with the product version
 * drawn over its top-left corner. Clicks on the image are ignored until EnableClosing has been
 * called; after that a click clears the static Active reference and closes the form.
 */
namespace DRAVOLIA
{
    internal class SplashForm : Form
    {
        internal static SplashForm Active;

        /// <summary>
        /// Gate checked by the click handler; it only ever changes from false to true.
        /// </summary>
        private bool canClose = false;
        private System.ComponentModel.IContainer components;

        public SplashForm()
        {
                InitializeComponent();
                ShowInTaskbar = false;
                ShowIcon = false;
                TopMost = true;
                // Set after InitializeComponent, so these replace its 800x450 client size.
                Width = 540;
                Height = 540;
                StartPosition = FormStartPosition.CenterScreen;
                PictureBox SplashPictureBox = new PictureBox();
                SplashPictureBox.Image = xWaveSimulator.Properties.Resources.Simulator_Splash; // Set your splash image
                SplashPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
                SplashPictureBox.Dock = DockStyle.Fill;
                Controls.Add(SplashPictureBox);
                StartPosition = FormStartPosition.CenterScreen;

                Label label = new Label();
                // ProductVersion may carry a "+" suffix, so "1.2.3+abc" is shown as "v 1.2.3".
                string ver = System.Windows.Forms.Application.ProductVersion;
                if (ver.Contains('+'))
                {
                    ver = ver.Split('+')[0];
                }
                label.Text = "v " + ver;
                label.AutoSize = true;
                label.Location = new Point(20, 20);
                label.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                label.BackColor = Color.Transparent; // Set background color to transparent
                label.ForeColor = Color.White;
                label.Font = new Font("Arial", 12);
                // Parented to the picture box so the transparent background shows the image;
                // clicks on the label do not close the form.
                SplashPictureBox.Controls.Add(label);

            SplashPictureBox.Click += new System.EventHandler(SplashPictureBox_Click);

        }

        private void SplashPictureBox_Click(object sender, EventArgs e)
        {
            if (!canClose)
            {
                return;
            }

            // Cleared before Close so Active no longer refers to this closed splash.
            Active = null;
            Close();
        }
        public void EnableClosing()
        {
            this.canClose = true;
        }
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
            this.SuspendLayout();
            // 
            // SplashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "SplashForm";
            this.Text = "SplashForm";
            this.ResumeLayout(false);

        }
    }
}
