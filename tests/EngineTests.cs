/*
 * Drives CLS_PagosERP and the reconciliation data and business layers directly, with no form and
 * no separate process. For each test, the constructor saves a ConfigERP with temporary folders, a
 * 0.5 amount tolerance and six template day windows, then writes three input files from the Filas
 * rows. Cargar loads a folder or a file list and fails the test on any ERROR message from the
 * call-back. Conciliar stores the rows, adds SAT complements for four payments and reconciles.
 * Encabezados reads back the reconciliation headers. Dispose removes the database and folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.PROCNASA.BackgroundTask;
using NPOI.HSSF.UserModel;
using WelteRix.Classes;
using Xunit;
using PagoConciliadoDAL = LORVAVEX.MINETRA.Satelites.WelteRix.Core.DataLayer.ERP.CLS_PagoConciliado_DAL;

namespace WelteRix.Tests
{
    /// <summary>The payment layouts (CLS_PagosERP) and the reconciliation engine, joined as the ANFE screen joins them.</summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// Dated subfolder name that moved input files are expected in.
        /// </summary>
        static readonly string Hoy = "TXT_" + DateTime.Today.ToString("yyyyMMdd");
        /// <summary>
        /// Header line written first in each text file and as row 0 of the spreadsheets. The count
        /// of 8 rows in the spreadsheet test shows it is not loaded as data.
        /// </summary>
        static readonly string[] Encabezado = { "Version", "RFCEmisor", "OrigenComprobante" };
        /// <summary>
        /// Positions in Fila written as numeric spreadsheet cells: 14 and 22 are the exchange
        /// rates, 15 the payment amount, and 24, 25 and 26 the invoice amount, paid amount and
        /// balance. Position 23 (Parcialidad) stays text.
        /// </summary>
        static readonly int[] Numericos = { 14, 15, 22, 24, 25, 26 };
        /// <summary>
        /// X1 swaps field 1 for another company's RFC, X2 blanks field 11 (payment date) and field
        /// 13 (currency), and X3 puts "12x" in field 15 (amount). Each matches one rejection
        /// message checked in the load test.
        /// </summary>
        static readonly string[] X1 = Con(Fila("X1", 7, 100), (1, "AJE990101XXX")), X2 = Con(Fila("X2", 7, 100), (11, ""), (13, "")), X3 = Con(Fila("X3", 7, 100), (15, "12x"));
        // D1 within the tolerance, D2 and D3 beyond it on either side of template 5's window (30+ days), D4 without complement,
        // D5 with its complement cancelled.
        static readonly string[][] Filas = { X1, X2, X3, Fila("D1", 5, 1000), Fila("D2", 29, 2000), Fila("D3", 30, 2000), Fila("D4", 10, 700), Fila("D5", 3, 500) };

        readonly TestDb db = new TestDb();
        /// <summary>
        /// A fresh folder per test instance; xUnit builds a new instance for every test.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        string Txt => Path.Combine(dir, "txt");
        string Err => Path.Combine(dir, "err");
        string Ok => Path.Combine(dir, "ok");

        public EngineTests()
        {
            foreach (var d in new[] { Txt, Err, Ok })
                Directory.CreateDirectory(d);
            // Reads the single config row, changes it and saves it back. The windows are: template
            // 1 is 0/0, templates 2 and 3 cover 0 to 29 days, template 4 starts at 60, and
            // templates 5 and 6 start at 30.
            var config = new CLS_ConfigERP_BAL().GetEntityObjectTopOne();
            config.TxtPath = Txt;
            config.ErroresPath = Err;
            config.ExitososPath = Ok;
            // The amount tolerance: D1 paid 1000.3 for 1000, and the difference of 0.3 must count
            // as OK.
            config.DiferenciaCantidades = 0.5m;
            int[] minimo = { 0, 0, 0, 60, 30, 30 }, maximo = { 0, 29, 29, 0, 0, 0 };
            for (int i = 0; i < 6; i++)
            {
                config.Plantillas[i].DiasMinimo = minimo[i];
                config.Plantillas[i].DiasMaximo = maximo[i];
            }
            new CLS_ConfigERP_BAL().Save(config);
            // pagos.txt has all eight rows and errores.txt only the rejected X2. In
            // extranjero.txt, a rejected row of the company is followed by a row of another
            // company.
            Escribir("pagos.txt", Filas);
            Escribir("errores.txt", X2);
            Escribir("extranjero.txt", X3, X1);
        }

        public void Dispose()
        {
            db.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CargarTxt_ValidaFilasYMueveCadaArchivoSegunSusFilas()
        {
            // false means the path is a folder, and every file in it is loaded.
            var pagos = Cargar(Txt, false);
            var filas = pagos.dtLayoutPagos.Select("NombreArchivoOrigen = 'pagos.txt'");

            // One observation per row of pagos.txt, in file order. The three X rows are rejected,
            // each with its own reason.
            Assert.Equal(new[] { "Campos requeridos faltantes: RFC no pertenece a la empresa,", "Campos requeridos faltantes: Fecha Pago, Moneda,",
                "Campos requeridos faltantes: [Error de conversion de Monto Pago]", "OK", "OK", "OK", "OK", "OK" }, filas.Select(r => r["Observaciones"].ToString()));
            Assert.Equal(new[] { true, true, true, false, false, false, false, false }, filas.Select(r => (bool)r["HasError"]));
            // D1's amount is parsed to a double. The two fields after ReferenciaERP land in
            // MetodoPago and Comentarios.
            Assert.Equal(new object[] { 1000.0, "PPD", "nota D1" }, new[] { "MontoPago", "MetodoPago", "Comentarios" }.Select(c => filas[3][c]));

            pagos.MoverArchivos();
            // Rejected rows of the company in it: to the error folder, though its last row is a good one.
            Assert.True(File.Exists(Path.Combine(Err, Hoy, "pagos.txt")));
            Assert.True(File.Exists(Path.Combine(Err, Hoy, "errores.txt")));
            // Its last row belongs to another company: it is not queued, even with a rejected row of the company.
            Assert.Equal(new[] { "extranjero.txt" }, Directory.GetFiles(Txt).Select(Path.GetFileName));
        }

        [Fact]
        public void CargarXlsxYXls_DaLasMismasFilasQueElTxt()
        {
            string xlsx = Path.Combine(dir, "pagos.xlsx"), xls = Path.Combine(dir, "pagos.xls");
            using (var libro = new XLWorkbook())
            {
                var hoja = libro.AddWorksheet("Pagos");
                // ClosedXML counts rows and columns from 1, hence r + 1 and c + 1.
                Celdas((r, c, texto, numero) => { if (numero.HasValue) hoja.Cell(r + 1, c + 1).SetValue(numero.Value); else hoja.Cell(r + 1, c + 1).SetValue(texto); });
                libro.SaveAs(xlsx);
            }
            var hssf = new HSSFWorkbook();
            var sheet = hssf.CreateSheet("Pagos");
            Celdas((r, c, texto, numero) =>
            {
                // NPOI counts from 0. GetRow gives null until the row exists, so the first cell of
                // each row creates it.
                var celda = (sheet.GetRow(r) ?? sheet.CreateRow(r)).CreateCell(c);
                if (numero.HasValue) celda.SetCellValue(numero.Value); else celda.SetCellValue(texto);
            });
            using (var fs = File.Create(xls))
                hssf.Write(fs);

            // true means the path is a '|'-separated list of files: the text file plus both
            // workbooks.
            var pagos = Cargar(string.Join("|", Path.Combine(Txt, "pagos.txt"), xlsx, xls), true);

            // Each row becomes a '|' string of every column except its source file name. Rows from
            // different files then compare equal only if all loaded values match, for example a
            // numeric cell 1000 and the text "1000".
            var archivos = pagos.dtLayoutPagos.AsEnumerable().GroupBy(r => r["NombreArchivoOrigen"].ToString())
                .ToDictionary(g => g.Key, g => g.Select(r => string.Join("|", r.ItemArray.Where((v, i) => i != r.Table.Columns["NombreArchivoOrigen"].Ordinal))).ToList());
            // Eight data rows. The header row is not loaded as a payment.
            Assert.Equal(Filas.Length, archivos["pagos.txt"].Count);
            Assert.Equal(archivos["pagos.txt"], archivos["pagos.xlsx"]);
            Assert.Equal(archivos["pagos.txt"], archivos["pagos.xls"]);
        }

        [Fact]
        public void CargarArchivosMultiempresa_CargaLaListaUnaSolaVez()
        {
            var empresas = new DataTable();
            empresas.Columns.Add("Proyecto");
            empresas.Columns.Add("RFC");
            empresas.Rows.Add("1", TestData.Empresa);
            // Both companies belong to project 1.
            empresas.Rows.Add("1", "SUC020202BBB");

            var pagos = Cargar(Path.Combine(Txt, "pagos.txt"), true, empresas);

            // Still eight rows and not sixteen: the file is not read once per listed company.
            Assert.Equal(Filas.Length, pagos.dtLayoutPagos.Rows.Count);
        }

        [Fact]
        public void Conciliar_ClasificaCadaPagoConSuPlantillaYFoliosConsecutivos()
        {
            Conciliar();
            // D3 is 30 days old and paid 1990 of 2000, so it falls in template 5's window. D2, at
            // 29 days, falls in templates 2 and 3 and is expected in 2. D4 has no complement
            // (template 1). D1 is within tolerance and gets no template. D5's complement is
            // cancelled (template 4).
            Assert.Equal(new[] { "D3:Complementos con diferencia:5", "D2:Complementos con diferencia:2", "D4:No se encontro Complemento de Pago:1", "D1:OK:", "D5:Pago Cancelado:4" },
                Encabezados().Select(r => $"{r["NoDocumentoPago"]}:{r["Mensajes"]}:{r["Plantillas"]}"));
            // Folios run from 1 in the order the headers are read back.
            Assert.Equal(Enumerable.Range(1, 5), Encabezados().Select(r => Convert.ToInt32(r["NUM_DOC"])));

            // The same months again, D4 now without invoice date: deleted and saved anew with the next folios.
            db.Execute("UPDATE PagosERP SET FechaFacturacion = NULL WHERE NoDocumentoPago = 'D4'");
            // Same arguments as the first run, so the same months are reconciled again.
            new PagoConciliadoDAL().ConciliarPagosByMonths("", "", "P", "");
            // The new headers get folios 6 to 10; numbering continues instead of restarting.
            Assert.Equal(Enumerable.Range(6, 5), Encabezados().Select(r => Convert.ToInt32(r["NUM_DOC"])));
            Assert.Equal("No se encontro Complemento de Pago", Encabezados().Single(r => r["NoDocumentoPago"].ToString() == "D4")["Mensajes"]);
            // Still one detail per payment: the earlier details were replaced, not duplicated.
            Assert.Equal(5L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM PagosConciliadosDet")));
        }

        [Fact]
        public void Salidas_CsvGlobalesYTxtDeNoEmitidos()
        {
            var pagos = Conciliar();
            var documentos = new[] { "D3", "D2", "D4", "D1", "D5" };

            pagos.CreateFileCsv("P");
            // The summary holds the document in its third column and the detail file in its
            // second, both after a header line and in header order.
            Assert.Equal(documentos, File.ReadAllLines(Path.Combine(Ok, "ResumenGlobal.csv")).Skip(1).Select(l => l.Split(',')[2]));
            Assert.Equal(documentos, File.ReadAllLines(Path.Combine(Ok, "DetalladoGlobal.csv")).Skip(1).Select(l => l.Split(',')[1]));

            // As ANFE: the loaded rows of the payments left without a valid complement.
            var sinComplemento = Encabezados().Where(r => !(bool)r["ExisteSAT"]).Select(r => r["NoDocumentoPago"]).ToList();
            // Clone copies only the columns. Rows are imported below.
            var noEmitidos = pagos.dtLayoutPagos.Clone();
            // Only valid rows whose payment was reported without a SAT complement, here D4 and D5
            // (D5's complement is cancelled).
            foreach (DataRow r in pagos.dtLayoutPagos.Select("HasError = false"))
                if (sinComplemento.Contains(r["NoDocumentoPago"]))
                    noEmitidos.ImportRow(r);
            pagos.CreateTXTPagosERPNoEmitidos(noEmitidos);
            // The code joins ExitososPath and the file with '\': MONO_IOMAP=all (.ci/test) maps it to '/'.
            Assert.Equal(new[] { "D4", "D5" }, File.ReadAllLines(Path.Combine(Ok, TestData.Empresa + ".txt")).Select(l => l.Split('|')[5]));
        }

        /// <summary>The layout's fields from Version to Comentarios: a payment of one invoice of supplier PRO010101AA1, <paramref name="dias"/> days ago.</summary>
        static string[] Fila(string doc, int dias, double monto) => new[] { "2.0", TestData.Empresa, "P", "P", doc, "P", doc, "", "C-" + doc, "PRO010101AA1",
            "Proveedor " + doc, Fecha(dias), "03", "MXN", "1", Num(monto), Fecha(dias), "A", "F-" + doc, "FACT-" + doc, Fecha(dias + 5), "MXN", "1", "1",
            Num(monto), Num(monto), "0", "Compras", "REF-" + doc, "PPD", "nota " + doc };

        /// <summary>
        /// Works on a copy, so the shared base row from Fila is never altered. Each (Campo, Valor)
        /// pair overwrites one field position.
        /// </summary>
        static string[] Con(string[] fila, params (int Campo, string Valor)[] cambios)
        {
            var copia = (string[])fila.Clone();
            foreach (var c in cambios)
                copia[c.Campo] = c.Valor;
            return copia;
        }

        /// <summary>
        /// Dates are relative to today, so the template day windows hold on any run date. For
        /// example, Fecha(5) is today minus five days.
        /// </summary>
        static string Fecha(int dias) => DateTime.Today.AddDays(-dias).ToString("yyyy-MM-dd");

        /// <summary>
        /// Invariant culture keeps '.' as the decimal point on any machine, so 1000.3 is written as
        /// "1000.3".
        /// </summary>
        static string Num(double valor) => valor.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Writes the header line, then each row joined with '|'.
        /// </summary>
        void Escribir(string archivo, params string[][] filas) =>
            File.WriteAllLines(Path.Combine(Txt, archivo), new[] { string.Join("|", Encabezado) }.Concat(filas.Select(f => string.Join("|", f))));

        /// <summary>The header and Filas as spreadsheet cells; the amounts as numbers, empty fields as no cell.</summary>
        static void Celdas(Action<int, int, string, double?> celda)
        {
            var filas = new[] { Encabezado }.Concat(Filas).ToList();
            for (int r = 0; r < filas.Count; r++)
                for (int c = 0; c < filas[r].Length; c++)
                    if (filas[r][c] != "")
                        celda(r, c, filas[r][c], r > 0 && Numericos.Contains(c) && double.TryParse(filas[r][c], NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : (double?)null);
        }

        CLS_PagosERP Cargar(string ruta, bool archivos, DataTable empresas = null)
        {
            var errores = new List<string>();
            // The loader gets the stored company and config. Its call-back is listened to below.
            var pagos = new CLS_PagosERP { CompanyInfo = new CLS_CompaniaBAL().GetCompaniaInfo(), ConfigInfo = new CLS_ConfigERP_BAL().GetEntityObjectTopOne(), CallBack = new CLS_BackgroundCallBack() };
            if (empresas != null)
            {
                pagos.dtEmpresas = empresas;
                // A company list switches the loader to multi-company mode.
                pagos.EsMultiempresa = true;
            }
            // Only ERROR messages are kept. Rejected rows such as X1 to X3 are not reported this
            // way, as the assertion below shows.
            pagos.CallBack.Response += r => { if (r.StepCustom == "ERROR") errores.Add(r.MssgError); };
            pagos.LoadFiles(ruta, archivos);
            Assert.Empty(errores);
            return pagos;
        }

        /// <summary>Loads the folder, stores the valid payments, adds their SAT documents and reconciles, as ANFE does.</summary>
        CLS_PagosERP Conciliar()
        {
            var pagos = Cargar(Txt, false);
            // The loaded rows are stored before any SAT data exists.
            new PagoConciliadoDAL().InsertPagosERP(pagos.dtLayoutPagos);
            // Each tuple is document, age in days, invoice total and amount paid. The last
            // argument is true only for D5. D4 gets no complement at all.
            foreach (var (doc, dias, total, pagado) in new[] { ("D1", 5, 1000, 1000.3), ("D2", 29, 2000, 1990), ("D3", 30, 2000, 1990), ("D5", 3, 500, 500) })
                TestData.ComplementoSAT(db, "PRO010101AA1", "Proveedor", "REP-" + doc, Fecha(dias), "FACT-" + doc, Fecha(dias + 5), "A", "F-" + doc, total, pagado, doc == "D5");
            // Reconciles the stored payments against the complements just added.
            new PagoConciliadoDAL().ConciliarPagosByMonths("", "", "P", "");
            return pagos;
        }

        /// <summary>
        /// Tables[0] holds the reconciliation headers, one per stored payment.
        /// </summary>
        IEnumerable<DataRow> Encabezados() => new CLS_PagoConciliado_BAL().GetConciliacionPagos("", "", "P", "", "", "NO").Tables[0].AsEnumerable();
    }
}
