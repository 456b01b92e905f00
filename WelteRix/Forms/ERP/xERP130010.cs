using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
using LORVAVEX.MINETRA.WinForms.DevExpress;
using LORVAVEX.PROCNASA.BackgroundTask;
using WelteRix.Classes;

namespace WelteRix.Forms.ERP
{
    /// <summary>
    /// Complementos de pago: los pagos ERP guardados del tipo indicado, validados con las reglas de
    /// la carga de archivos.
    /// </summary>
    public partial class xERP130010 : eBookGeneralRibbonForm
    {
        #region Declaraciones

        /// <summary>
        /// C = Clientes, P = Proveedores
        /// </summary>
        public string Tipo { get; set; }

        private CLS_BackgroundCallBack CallBack;

        #endregion Declaraciones

        public xERP130010()
        {
            InitializeComponent();
        }

        #region Metodos

        private void xERP130010_Load(object sender, EventArgs e)
        {
            CargarPagos();
        }

        private void RefrescarbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            CargarPagos();
        }

        /// <summary>
        /// Lee los pagos ERP guardados del tipo y los valida con CreateRowSQL, que los regresa por REFRESHSOURCE.
        /// </summary>
        private void CargarPagos()
        {
            try
            {
                CallBack = new CLS_BackgroundCallBack();
                CallBack.Response += CallBack_Response;

                CLS_PagosERP pagos = new CLS_PagosERP()
                {
                    CallBack = CallBack,
                    CompanyInfo = new CLS_CompaniaBAL().GetCompaniaInfo(),
                    ConfigInfo = new CLS_ConfigERP_BAL().GetEntityObjectTopOne()
                };
                pagos.CreateRowSQL(new CLS_PagoConciliado_DAL().GetPagosERP(Tipo));
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("CargarPagos: {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void CallBack_Response(CLS_BackgroundResponseInfo response)
        {
            if (response.StepCustom == "REFRESHSOURCE")
                PagosgridControl.DataSource = response.TableValue;
        }

        #endregion Metodos
    }
}
