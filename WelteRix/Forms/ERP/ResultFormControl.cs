/*
 * Builds a top-docked panel that shows six count labels in two captioned groups, taking three
 * counts and deriving the two "not found" figures by subtraction.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using System.Windows.Forms;

namespace WelteRix.Forms.ERP
{
    public class ResultFormControl : XtraUserControl
    {
        public ResultFormControl(int total, int encontrados, int empresa)
        {
            LayoutControl layoutControl = new LayoutControl() { Dock = DockStyle.Fill };

            LabelControl lblSatTotal = new LabelControl() { Text = $"Total de Pagos: {total}" };
            LabelControl lblSatFound = new LabelControl() { Text = $"Encontrados SAT: {encontrados}" };
            // No clamping is applied: with total 50 and encontrados 42 this shows 8, but if
            // encontrados exceeds total the label shows a negative number.
            LabelControl lblSatNotFound = new LabelControl() { Text = $"No Econtrados: {total - encontrados}" };

            LabelControl lblGuardataSatFound = new LabelControl() { Text = $"Encontrados SAT: {encontrados}" };
            LabelControl lblGuardataFound = new LabelControl() { Text = $"Encontrados Guardata: {empresa}" };
            // The second group's shortfall is measured against encontrados rather than total: 42
            // and 40 give 2.
            LabelControl lblGuardataNotFound = new LabelControl() { Text = $"No encontrados Guardata: {encontrados - empresa}" };

            var resultadosGroup = layoutControl.AddGroup("RESULTADOS");
            // Each item has an empty caption hidden with TextVisible false, so only the label
            // itself takes space in the row.
            resultadosGroup.AddItem(string.Empty, lblSatTotal).TextVisible = false;
            resultadosGroup.AddItem(string.Empty, lblSatFound).TextVisible = false;
            resultadosGroup.AddItem(string.Empty, lblSatNotFound).TextVisible = false;

            var guardataGroup = layoutControl.AddGroup("GUARDATA");
            guardataGroup.AddItem(string.Empty, lblGuardataSatFound).TextVisible = false;
            guardataGroup.AddItem(string.Empty, lblGuardataFound).TextVisible = false;
            guardataGroup.AddItem(string.Empty, lblGuardataNotFound).TextVisible = false;

            Controls.Add(layoutControl);

            Height = 210;

            // Top docking stretches the control to the parent's width, while its height stays at
            // the 210 set above.
            Dock = DockStyle.Top;
        }
    }
}
