namespace WGFMU_SAMPLE_Lib
{
    using System.Windows.Forms;

    /// <summary>
    /// Dialog that chooses what ValidatePattern exports: 0 = the setup as the WGFMU library's
    /// ASCII file, 1 = each channel's waveform data as CSV.
    /// </summary>
    public class SAVEFILEMODE : Form
    {
        private RadioButton AsciiButton = new RadioButton();
        private RadioButton WaveformButton = new RadioButton();
        private Button OkButton = new Button();
        private Button CancelDialogButton = new Button();

        public SAVEFILEMODE()
        {
            Text = "Export pattern";
            Width = 320;
            Height = 170;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AsciiButton.SetBounds(12, 12, 280, 22);
            AsciiButton.Text = "Setup as ASCII file";
            // ASCII starts checked, and both radio buttons share one container, so exactly one
            // choice is always checked.
            AsciiButton.Checked = true;
            WaveformButton.SetBounds(12, 38, 280, 22);
            WaveformButton.Text = "Waveform data as CSV";
            OkButton.SetBounds(110, 80, 90, 28);
            OkButton.Text = "OK";
            // Setting DialogResult on the buttons closes the modal dialog with that result,
            // without a click handler.
            OkButton.DialogResult = DialogResult.OK;
            CancelDialogButton.SetBounds(206, 80, 90, 28);
            CancelDialogButton.Text = "Cancel";
            CancelDialogButton.DialogResult = DialogResult.Cancel;
            Controls.Add(AsciiButton);
            Controls.Add(WaveformButton);
            Controls.Add(OkButton);
            Controls.Add(CancelDialogButton);
            // Enter acts as OK and Escape as Cancel.
            AcceptButton = OkButton;
            CancelButton = CancelDialogButton;
        }

        public int ExportMode
        {
            // Only 0 or 1 is ever returned.
            get { return WaveformButton.Checked ? 1 : 0; }
        }
    }
}
