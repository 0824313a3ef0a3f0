using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace xWaveSimulator
{
    /// <summary>
    /// Console writer that appends to the log box. Writes from other threads are handed to the
    /// box's UI thread in the order they come.
    /// </summary>
    public class TextBoxWriter : TextWriter
    {
        private readonly RadTextBox _box;

        /// <summary>
        /// While on, every write scrolls the log to its end. It follows the LogAutoScrool setting:
        /// Console.SetOut keeps a synchronized wrapper, not this writer, so Form1's menu reaches
        /// the writer only through the setting it saves.
        /// </summary>
        public bool AutoScroll
        {
            get => xWaveSimulator.Properties.Settings.Default.LogAutoScrool;
            set => xWaveSimulator.Properties.Settings.Default.LogAutoScrool = value;
        }

        public TextBoxWriter(RadTextBox box)
        {
            _box = box;
        }

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            Write(value.ToString());
        }

        public override void Write(string value)
        {
            // Mono tells a wrong thread only for a control whose handle exists, and the box has
            // none while the window was never shown, so its form is asked then.
            Control owner = _box.IsHandleCreated ? _box : (Control)_box.FindForm() ?? _box;
            if (owner.InvokeRequired)
                owner.BeginInvoke(new Action(() => Append(value)));
            else
                Append(value);
        }

        public override void WriteLine(string value)
        {
            Write(value + NewLine);
        }

        /// <summary>
        /// AppendText moves the caret to the end, so with AutoScroll off it is put back.
        /// </summary>
        private void Append(string value)
        {
            int start = _box.SelectionStart;
            _box.AppendText(value);
            _box.SelectionStart = AutoScroll ? _box.Text.Length : start;
            _box.ScrollToCaret();
        }
    }
}
