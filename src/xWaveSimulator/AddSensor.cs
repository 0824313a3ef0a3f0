/*
 * A modal dialog with OK and Cancel handlers. Each handler sets DialogResult, which closes a form
 * shown with ShowDialog and returns that choice to the caller.
 */
using System;
using System.Windows.Forms;

namespace xWaveSimulator
{
    /// <summary>
    /// Asks the UID prefix of a new sensor.
    /// </summary>
    public partial class AddSensor : Form
    {
        public AddSensor()
        {
            InitializeComponent();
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
