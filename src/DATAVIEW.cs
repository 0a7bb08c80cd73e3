namespace WGFMU_SAMPLE_Lib
{
    using System.Windows.Forms;

    /// <summary>
    /// Resizable window that shows measured results in a grid. The retrieval methods set the
    /// grid's columns, rows, headers and cells and the window's title.
    /// </summary>
    public class DATAVIEW : Form
    {
        public DataGridView dataGridViewResult = new DataGridView();

        public DATAVIEW()
        {
            dataGridViewResult.Dock = DockStyle.Fill;
            dataGridViewResult.AllowUserToAddRows = false;
            dataGridViewResult.ReadOnly = true;
            Controls.Add(dataGridViewResult);
            Text = "Results";
            Width = 640;
            Height = 480;
        }
    }
}
