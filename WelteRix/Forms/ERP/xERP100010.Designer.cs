using System.Windows.Forms;

namespace WelteRix.Forms.ERP
{
    partial class xERP100010
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem GuardarbarButtonItem;
        private TableLayoutPanel layoutPanel;
        private TextBox TxtPathtextBox;
        private TextBox ErroresPathtextBox;
        private TextBox ExitososPathtextBox;
        private NumericUpDown DiferenciaCantidadesnumeric;
        private DateTimePicker FechaEntradaVigordateTimePicker;
        private NumericUpDown[] DiasMinimo;
        private NumericUpDown[] DiasMaximo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.GuardarbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.layoutPanel = new TableLayoutPanel();
            this.TxtPathtextBox = new TextBox() { Width = 500 };
            this.ErroresPathtextBox = new TextBox() { Width = 500 };
            this.ExitososPathtextBox = new TextBox() { Width = 500 };
            this.DiferenciaCantidadesnumeric = new NumericUpDown() { DecimalPlaces = 2, Maximum = 1000000 };
            this.FechaEntradaVigordateTimePicker = new DateTimePicker() { Format = DateTimePickerFormat.Short };
            this.DiasMinimo = new NumericUpDown[6];
            this.DiasMaximo = new NumericUpDown[6];
            this.SuspendLayout();
            // 
            // GuardarbarButtonItem
            // 
            this.GuardarbarButtonItem.Caption = "Guardar";
            this.GuardarbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.GuardarbarButtonItem_ItemClick);
            this.ribbonPageGroup1.Text = "Configuración";
            this.ribbonPageGroup1.ItemLinks.Add(this.GuardarbarButtonItem);
            this.ribbonPage1.Text = "Configuración ERP";
            this.ribbonPage1.Groups.Add(this.ribbonPageGroup1);
            this.Ribbon.Pages.Add(this.ribbonPage1);
            // 
            // layoutPanel
            // 
            this.layoutPanel.Dock = DockStyle.Top;
            this.layoutPanel.ColumnCount = 3;
            this.layoutPanel.AutoSize = true;
            this.layoutPanel.Padding = new Padding(12);
            AgregarFila("Carpeta de archivos TXT", this.TxtPathtextBox, null);
            AgregarFila("Carpeta de errores", this.ErroresPathtextBox, null);
            AgregarFila("Carpeta de exitosos", this.ExitososPathtextBox, null);
            AgregarFila("Diferencia de cantidades", this.DiferenciaCantidadesnumeric, null);
            AgregarFila("Fecha de entrada en vigor", this.FechaEntradaVigordateTimePicker, null);
            for (int i = 0; i < 6; i++)
            {
                this.DiasMinimo[i] = new NumericUpDown() { Maximum = 9999 };
                this.DiasMaximo[i] = new NumericUpDown() { Maximum = 9999 };
                AgregarFila(string.Format("Plantilla {0}: días mínimo / máximo", i + 1), this.DiasMinimo[i], this.DiasMaximo[i]);
            }
            // 
            // xERP100010
            // 
            this.Controls.Add(this.layoutPanel);
            this.layoutPanel.BringToFront();
            this.Text = "Configuración ERP";
            this.Load += new System.EventHandler(this.xERP100010_Load);
            this.ResumeLayout(false);
        }

        private void AgregarFila(string texto, Control control, Control control2)
        {
            this.layoutPanel.Controls.Add(new Label() { Text = texto, AutoSize = true, Anchor = AnchorStyles.Left });
            this.layoutPanel.Controls.Add(control);
            this.layoutPanel.Controls.Add(control2 ?? new Label());
        }
    }
}
