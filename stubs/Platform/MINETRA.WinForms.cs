// Stand-in for the platform's LORVAVEX.MINETRA.WinForms library: the ribbon form the program's screens
// derive from, and the progress window that follows a step table while the caller works.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.WinForms.DevExpress
{
    public class eBookGeneralRibbonForm : Form
    {
        public eBookGeneralRibbonForm()
        {
            Ribbon = new global::DevExpress.XtraBars.Ribbon.RibbonControl();
            Controls.Add(Ribbon);
            Size = new Size(1100, 700);
            StartPosition = FormStartPosition.CenterScreen;
        }

        public global::DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get; }

        /// <summary>Keeps the ribbon last in the z-order so it docks first, above the derived form's controls.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != Ribbon) Ribbon.SendToBack();
        }
    }
}

namespace LORVAVEX.MINETRA.WinForms
{
    public class xFrmProgress : Form
    {
        private readonly DataTable tabla;

        /// <param name="progressTable">DataTable with one row per step (e.g. Paso/Estado).</param>
        public xFrmProgress(object progressTable)
        {
            tabla = (DataTable)progressTable;
            Text = "Progreso";
            Size = new Size(600, 400);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new DataGridView
            {
                Dock = DockStyle.Fill, DataSource = tabla, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            });
            tabla.RowChanged += Tabla_Cambio;
            tabla.ColumnChanged += Tabla_Cambio;
            FormClosed += (s, e) => { tabla.RowChanged -= Tabla_Cambio; tabla.ColumnChanged -= Tabla_Cambio; };
        }

        private void Tabla_Cambio(object sender, EventArgs e)
        {
            if (!Visible) return;
            Refresh();
            Application.DoEvents();
        }
    }
}
