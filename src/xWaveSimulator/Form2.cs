/*
 * Builds the device settings dialog's choices: the constructor fills the device type list, an
 * alarming list of two-digit values, and one shared module list into all seven module boxes. The
 * combo boxes and GSM check box are public, so the caller reads or presets them around showing the
 * form.
 */
using System;
using System.Windows.Forms;

namespace xWaveSimulator
{
    public partial class Form2 : Form
    {
        public Form2()
        {
            InitializeComponent();

            cbDeviceType.Items.Add("Sentry Systems Device");
            cbDeviceType.Items.Add("Pulse Device");
            cbDeviceType.Items.Add("xNet Device");

            // Eleven entries, "00" through "10"; "D2" pads single digits, so 7 becomes "07".
            for (int i = 0; i <= 10; i++)
            {
                cb_Alarming.Items.Add(i.ToString("D2"));
            }

            AddModuleItems(cbModule1);
            AddModuleItems(cbModule2);
            AddModuleItems(cbModule3);
            AddModuleItems(cbModule4);
            AddModuleItems(cbModule5);
            AddModuleItems(cbModule6);
            AddModuleItems(cbModule7);
        }

        private void AddModuleItems(ComboBox cbBox)
        {
            cbBox.Items.Add("<none>");
            cbBox.Items.Add("xWave_M2440");
            cbBox.Items.Add("xWave_M2440");
            cbBox.Items.Add("xWave_M2508");
            cbBox.Items.Add("xSense");
            cbBox.Items.Add("xStrain");
            cbBox.Items.Add("xAlarm");
            cbBox.Items.Add("xMet");
            cbBox.Items.Add("xWave_A2500");
            cbBox.Items.Add("xWave_A2508");
            cbBox.Items.Add("xWave_C2440");
            cbBox.Items.Add("xWave_C2500");
            cbBox.Items.Add("xWave_C2508");
            cbBox.Items.Add("xWave_P2500");
            cbBox.Items.Add("xWave_P2508");
            cbBox.Items.Add("DM212");
            cbBox.Items.Add("xInc");
            cbBox.Items.Add("unknown");
        }

        private void Form2_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Setting DialogResult closes a form shown with ShowDialog and hands this value back to
        /// the caller.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            //Set the dialog result to OK
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            //Set the dialog result to Cancel
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
