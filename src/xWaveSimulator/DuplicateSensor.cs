using System;
using System.Windows.Forms;

namespace xWaveSimulator
{
    /// <summary>
    /// Asks how many copies of a sensor to make and their UID prefix. The prefix starts as the
    /// sensor's UID without its 10-digit tail.
    /// </summary>
    public partial class DuplicateSensor : Form
    {
        public DuplicateSensor(string uid)
        {
            InitializeComponent();
            lblUID.Text = uid;
            tb_seed.Text = uid.Length > 10 ? uid.Substring(0, uid.Length - 10) : "";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
