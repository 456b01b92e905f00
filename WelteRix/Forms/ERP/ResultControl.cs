using DevExpress.XtraEditors;

namespace WelteRix.Forms.ERP
{
    public class ResultControl : XtraUserControl
    {
        /// <summary>
        /// Builds a fixed read-only summary from three counts; the labels are filled once here and
        /// are not updated afterwards.
        /// </summary>
        public ResultControl(int total, int encontrados, int empresa)
        {
            var layoutControl1 = new DevExpress.XtraLayout.LayoutControl() {
                Dock = System.Windows.Forms.DockStyle.Fill
            };

            var labelSatTotal = new LabelControl() { Text = string.Format("Total de Pagos: {0}", total) };
            var labelSatEncontrados = new LabelControl() { Text = string.Format("Encontrados SAT: {0}", encontrados) };
            // The difference is not clamped, so total 50 with encontrados 42 shows 8, and
            // encontrados above total shows a negative count.
            var labelSatNoEncontrados = new LabelControl() { Text = string.Format("No Econtrados: {0}", (total - encontrados)) };
            var labelGuardataEncontrados = new LabelControl() { Text = string.Format("Encontrados SAT: {0}", encontrados) };
            var labelGuardataEmpresaEncontrado = new LabelControl() { Text = string.Format("Encontrados Guardata: {0}", empresa) };
            // This is likewise the difference without clamping: encontrados 42 and empresa 40 show
            // 2.
            var labelGuardataEmpresaNoEncontrado = new LabelControl() { Text = string.Format("No encontrados Guardata: {0}", (encontrados - empresa)) };

            var group1 = layoutControl1.AddGroup("RESULTADOS");
            // Hiding the item caption leaves only the label's own text visible, which is why the
            // caption can be an empty string.
            group1.AddItem(string.Empty, labelSatTotal).TextVisible = false;
            group1.AddItem(string.Empty, labelSatEncontrados).TextVisible = false;
            group1.AddItem(string.Empty, labelSatNoEncontrados).TextVisible = false;

            var group2 = layoutControl1.AddGroup("GUARDATA");
            group2.AddItem(string.Empty, labelGuardataEncontrados).TextVisible = false;
            group2.AddItem(string.Empty, labelGuardataEmpresaEncontrado).TextVisible = false;
            group2.AddItem(string.Empty, labelGuardataEmpresaNoEncontrado).TextVisible = false;

            // The layout control fills this control, so both groups stretch to its width.
            this.Controls.Add(layoutControl1);
            // The height is fixed, and the Top dock stacks this control at the top of its parent.
            this.Height = 210;
            this.Dock = System.Windows.Forms.DockStyle.Top;
        }
    }
}
