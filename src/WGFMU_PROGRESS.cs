namespace WGFMU_SAMPLE_Lib
{
    using System.Windows.Forms;

    /// <summary>
    /// Small window that shows the elapsed and expected times of the running sequence, with an
    /// Abort button. AbortStatus is 0 until Abort is clicked, then 1.
    /// </summary>
    public class WGFMU_PROGRESS : Form
    {
        private Label ElapsedLabel = new Label();
        private Label ExpectedLabel = new Label();
        private Button AbortButton = new Button();
        /// <summary>
        /// Never reset once set to 1, so a later run needs a new window.
        /// </summary>
        private int Aborted = 0;

        public WGFMU_PROGRESS()
        {
            Text = "Measurement in progress";
            Width = 320;
            Height = 150;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ElapsedLabel.SetBounds(12, 12, 280, 20);
            ExpectedLabel.SetBounds(12, 36, 280, 20);
            AbortButton.SetBounds(12, 66, 90, 28);
            AbortButton.Text = "Abort";
            // A click only records the request; the running code must poll AbortStatus to stop.
            AbortButton.Click += delegate { Aborted = 1; };
            Controls.Add(ElapsedLabel);
            Controls.Add(ExpectedLabel);
            Controls.Add(AbortButton);
            // Fills both labels before the first update arrives.
            ElapsedTime = 0;
            ExpectedExcecutionTime = 0;
        }

        public double ElapsedTime
        {
            set { ElapsedLabel.Text = "Elapsed time: " + value.ToString("0.000") + " s"; }
        }

        public double ExpectedExcecutionTime
        {
            set { ExpectedLabel.Text = "Expected time: " + value.ToString("0.000") + " s"; }
        }

        public int AbortStatus
        {
            get { return Aborted; }
        }
    }
}
