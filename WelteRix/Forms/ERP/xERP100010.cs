/*
 * Edits one ERP configuration record in a form. On load it reads the first stored record, or
 * starts a new one with Id 0 when none exists, and copies its values into the controls. The save
 * button copies the controls back into that same object and saves it through CLS_ConfigERP_BAL.
 * Keeping one Config instance lets a first save receive the generated Id, so a second save updates
 * the record instead of inserting another.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using LORVAVEX.MINETRA.WinForms.DevExpress;

namespace WelteRix.Forms.ERP
{
    /// <summary>
    /// Configuración ERP: carpetas de archivos, tolerancia, fecha de entrada en vigor y los días de
    /// cada plantilla de notificación.
    /// </summary>
    public partial class xERP100010 : eBookGeneralRibbonForm
    {
        #region Declaraciones

        private CLS_ConfigERPInfo Config;

        #endregion Declaraciones

        public xERP100010()
        {
            InitializeComponent();
        }

        #region Metodos

        private void xERP100010_Load(object sender, EventArgs e)
        {
            try
            {
                Config = new CLS_ConfigERP_BAL().GetEntityObjectTopOne() ?? new CLS_ConfigERPInfo();
                TxtPathtextBox.Text = Config.TxtPath;
                ErroresPathtextBox.Text = Config.ErroresPath;
                ExitososPathtextBox.Text = Config.ExitososPath;
                // A stored tolerance outside the control's range of 0 to 1000000 makes this
                // assignment throw. The error box is then shown and the fields after this one stay
                // unfilled.
                DiferenciaCantidadesnumeric.Value = Config.DiferenciaCantidades;
                // A new configuration has FechaEntradaVigor at DateTime.MinValue, which is earlier
                // than the picker's MinDate and would be rejected, so the picker shows MinDate
                // instead.
                FechaEntradaVigordateTimePicker.Value = Config.FechaEntradaVigor < FechaEntradaVigordateTimePicker.MinDate ? FechaEntradaVigordateTimePicker.MinDate : Config.FechaEntradaVigor;
                // Templates are matched by position, and the loop stops at whichever is shorter:
                // the loaded list or the six controls.
                for (int i = 0; i < Config.Plantillas.Count && i < DiasMinimo.Length; i++)
                {
                    DiasMinimo[i].Value = Config.Plantillas[i].DiasMinimo;
                    DiasMaximo[i].Value = Config.Plantillas[i].DiasMaximo;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Cargar configuración: {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void GuardarbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Config.TxtPath = TxtPathtextBox.Text.Trim();
                Config.ErroresPath = ErroresPathtextBox.Text.Trim();
                Config.ExitososPath = ExitososPathtextBox.Text.Trim();
                Config.DiferenciaCantidades = DiferenciaCantidadesnumeric.Value;
                Config.FechaEntradaVigor = FechaEntradaVigordateTimePicker.Value.Date;
                for (int i = 0; i < DiasMinimo.Length; i++)
                {
                    // Missing templates are appended with Numero i + 1, so a new configuration
                    // gets Numero 1 to 6 in control order.
                    if (Config.Plantillas.Count <= i)
                        Config.Plantillas.Add(new CLS_PlantillaERPInfo() { Numero = i + 1 });
                    Config.Plantillas[i].DiasMinimo = (int)DiasMinimo[i].Value;
                    Config.Plantillas[i].DiasMaximo = (int)DiasMaximo[i].Value;
                }

                new CLS_ConfigERP_BAL().Save(Config);
                MessageBox.Show("Configuración guardada correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Guardar configuración: {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion Metodos
    }
}
