/*
 * Exercises the ANFF report form xERP140011 in process. The constructor seeds four supplier
 * payments, their suppliers and two SAT complements in a fresh TestDb, then presses the search
 * button through its private field, so every test starts from a filled grid. Campo reaches private
 * fields by reflection. Pagos is the DataTable bound to the main grid, which tests edit and read
 * back. Notificar sends its mail to SmtpSink, a minimal loopback SMTP listener, and the export
 * test reads each file back with NPOI, ClosedXML or iTextSharp.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ClosedXML.Excel;
using DevExpress.XtraBars;
using NPOI.HSSF.UserModel;
using WelteRix.Forms.ERP;
using Xunit;

namespace WelteRix.Tests
{
    /// <summary>Option ANFF: the report of reconciled payments (xERP140011) on a test reconciliation.</summary>
    public class AnffTests : IDisposable
    {
        readonly TestDb db = new TestDb();
        /// <summary>
        /// Tipo and AutoConciliacion are set in the initializer, so they already hold when the
        /// constructor clicks search.
        /// </summary>
        readonly xERP140011 form = new xERP140011 { Tipo = "P", AutoConciliacion = true };

        public AnffTests()
        {
            // Four supplier payments: 1 matches SAT, 2 has a different amount in SAT, 3 and 4 are missing in SAT.
            // Supplier 3 has no e-mail address.
            string[] rfc = { "PRO010101AA1", "PRO020202BB2", "PRO030303CC3", "PRO040404DD4" };
            string[] fecha = { "2024-03-05", "2024-03-12", "2024-04-01", "2024-04-15" };
            double[] monto = { 1234.5, 2000, 500, 300 };
            for (int i = 0; i < 4; i++)
            {
                db.Execute($@"INSERT INTO PagosERP (Version, RFCEmisor, OrigenComprobante, TipoComprobante, NoDocumentoPago, SeriePago, FolioPago, ClaveProveedor,
                    RFCProveedor, RazonSocialProveedor, FechaPago, FormaPago, Moneda, TipoCambio, MontoPago, FechaRegistro, SerieFactura, FolioFactura, UUIDFactura,
                    FechaFacturacion, MonedaDR, TipoCambioDR, Parcialidad, ImporteFactura, ImportePagado, SaldoFactura, MetodoPago)
                    VALUES ('2.0', 'EMP010101AAA', 'P', 'P', 'PAGO-{i + 1}', 'P', '{i + 1}', 'C{i + 1}', '{rfc[i]}', 'Proveedor {i + 1}', '{fecha[i]}', '03', 'MXN', 1,
                    {monto[i]}, '{fecha[i]}', 'A', 'F{i + 1}', 'FACT-{i + 1}', '2024-02-10', 'MXN', 1, '1', {monto[i]}, {monto[i]}, 0, 'PPD')");
                // Payment 3's supplier gets no Proveedores row, so it has no e-mail address.
                // Notificar is expected to mark it "Correo no Definido".
                if (i != 2)
                    db.Execute($"INSERT INTO Proveedores (Rfc, RazonSocial, Correo) VALUES ('{rfc[i]}', 'Proveedor {i + 1}', 'prov{i + 1}@prov.test')");
                // Only payments 1 and 2 get a complement. The paid amount is monto - 100*i: 1234.5
                // for 1234.5 on PAGO-1 (equal), 1900 for 2000 on PAGO-2 (off by 100).
                if (i < 2)
                    TestData.ComplementoSAT(db, rfc[i], $"Proveedor {i + 1}", $"REP-{i + 1}", fecha[i], $"FACT-{i + 1}", "2024-02-10", "A", $"F{i + 1}", monto[i], monto[i] - 100 * i);
            }
            // The click runs the search handler synchronously, so the grids are filled when the
            // constructor returns.
            Campo<BarButtonItem>("SearchbarButtonItem").PerformClick();
        }

        public void Dispose()
        {
            // The form is released before the database it was reading.
            form.Dispose();
            db.Dispose();
        }

        /// <summary>
        /// GetField returns null for a misspelt name, and the GetValue call then throws
        /// NullReferenceException. A wrong T fails the cast.
        /// </summary>
        T Campo<T>(string nombre) => (T)typeof(xERP140011).GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        DataTable Pagos => (DataTable)form.ReportegridControl.DataSource;

        [Fact]
        public void Busqueda_LlenaRejillasYTotales()
        {
            // The grid keeps the insertion order PAGO-1 to PAGO-4.
            Assert.Equal(new[] { "PAGO-1", "PAGO-2", "PAGO-3", "PAGO-4" }, Pagos.AsEnumerable().Select(r => r["NoDocumentoPago"].ToString()));
            Assert.Equal(typeof(bool), Pagos.Columns["Plantilla1"].DataType);
            Assert.True(Pagos.Columns.Contains("CorreoEnviado") && Pagos.Columns.Contains("msg"));
            Assert.Equal(4, ((DataTable)form.ALLgridControl.DataSource).Rows.Count);
            Assert.Equal(4, form.ReportegridView.RowCount);
            // Two payments have a complement (PAGO-1 and PAGO-2). Only PAGO-1 also has equal
            // amounts, hence one correct row.
            Assert.Equal(new[] { 2, 2, 1, 0 }, new[] { "sumExisteSAT", "sumExisteEmpresa", "sumDatosCorrectos", "sumEstatus" }.Select(Campo<int>));
            // The search must add exactly one result panel, not one per click or none.
            Assert.Single(form.Controls.OfType<ResultControl>());
        }

        [Fact]
        public void Notificar_EnviaCorreosYMarcaFilas()
        {
            using (var sink = new SmtpSink())
            {
                // All client configuration rows send their mail to the sink's random port on
                // loopback.
                db.Execute($"UPDATE ClientConfiguration SET SmtpServer = '127.0.0.1', SmtpPort = {sink.Port}");
                foreach (DataRow r in Pagos.Rows)
                {
                    r["Notificar"] = true;
                    // Only template 1 is ticked, and PAGO-4 gets none at all. PAGO-3 has a
                    // template but no supplier address. That leaves two mails to send.
                    for (int i = 1; i <= 6; i++)
                        r["Plantilla" + i] = i == 1 && r["NoDocumentoPago"].ToString() != "PAGO-4";
                }
                Campo<BarButtonItem>("NotificarbarButtonItem").PerformClick();

                Assert.Equal(new object[] { true, true, false, false }, Pagos.AsEnumerable().Select(r => r["CorreoEnviado"]));
                Assert.Equal(new[] { "Correo Enviado", "Correo Enviado", "Correo no Definido", "No se selecciono plantilla" }, Pagos.AsEnumerable().Select(r => r["msg"].ToString()));
                // Two messages, for PAGO-1 and PAGO-2. The other two rows never reach the SMTP
                // server.
                Assert.Equal(2, sink.Mensajes.Count);
                // The message is picked by its RCPT line, which the sink stores ahead of the data.
                string mensaje = sink.Mensajes.First(m => m.Contains("prov1@prov.test"));
                // Everything after the first "base64" token is decoded. Convert.FromBase64String
                // skips whitespace, so the blank line and line breaks in the encoded block do not
                // matter.
                string cuerpo = Encoding.UTF8.GetString(Convert.FromBase64String(mensaje.Substring(mensaje.IndexOf("base64") + 6)));
                // The body must carry the company name, an HTML table, the invoice, the amount
                // with thousands separator and two decimals, the amount in Spanish words and the
                // payment date as day/month/year.
                foreach (var texto in new[] { "Empresa Demostracion SA de CV", "<TABLE", "FACT-1", "1,234.50", "MIL DOSCIENTOS TREINTA Y CUATRO PESOS 50/100 M.N.", "05/03/2024" })
                    Assert.Contains(texto, cuerpo);
            }
        }

        [Fact]
        public void Exportar_XlsXlsxPdf()
        {
            // A random name in the temp folder keeps parallel runs from clashing.
            string ruta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // NPOI counts from 0: row 0 is the header, rows 1 to 4 are PAGO-1 to PAGO-4, and
                // cell 1 is the second column.
                form.ReportegridControl.ExportToXls(ruta + ".xls");
                using (var xls = File.OpenRead(ruta + ".xls"))
                    Assert.Equal("PAGO-4", new HSSFWorkbook(xls).GetSheetAt(0).GetRow(4).GetCell(1).StringCellValue);

                // TextExportMode.Value writes cell values rather than display text. ClosedXML
                // counts from 1, so Cell(5, 2) is the same position as the xls check.
                form.ReportegridControl.ExportToXlsx(ruta + ".xlsx", new DevExpress.XtraPrinting.XlsxExportOptions(DevExpress.XtraPrinting.TextExportMode.Value));
                using (var xlsx = new XLWorkbook(ruta + ".xlsx"))
                    Assert.Equal("PAGO-4", xlsx.Worksheet(1).Cell(5, 2).GetString());

                form.ReportegridControl.ExportToPdf(ruta + ".pdf");
                // The page content streams are read raw, and each literal string drawn with Tj is
                // collected.
                var pdf = new iTextSharp.text.pdf.PdfReader(ruta + ".pdf");
                // Narrow cells wrap the text: join the shown strings.
                string contenido = string.Concat(Enumerable.Range(1, pdf.NumberOfPages).SelectMany(p =>
                    Regex.Matches(Encoding.ASCII.GetString(pdf.GetPageContent(p)), @"\((.*?)\)Tj").Cast<Match>().Select(m => m.Groups[1].Value)));
                // The header text and the first and last payments must appear somewhere in the
                // joined page text.
                Assert.All(new[] { "DocumentoPago", "PAGO-1", "PAGO-4" }, t => Assert.Contains(t, contenido));
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also works when an
                // export failed partway.
                foreach (var ext in new[] { ".xls", ".xlsx", ".pdf" })
                    File.Delete(ruta + ext);
            }
        }

        /// <summary>Just enough SMTP on 127.0.0.1 to take the messages System.Net.Mail sends.</summary>
        sealed class SmtpSink : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS pick a free port. Port reads it only after Start has bound the
            /// listener.
            /// </summary>
            readonly TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Mensajes = new List<string>();
            public int Port => ((IPEndPoint)escucha.LocalEndpoint).Port;

            public SmtpSink()
            {
                escucha.Start();
                // Accepting runs in the background so the constructor returns and the test can
                // send.
                Task.Run(Atender);
            }

            async Task Atender()
            {
                while (true)
                {
                    TcpClient cliente;
                    // Stop makes the pending accept throw, which ends the loop.
                    try { cliente = await escucha.AcceptTcpClientAsync(); } catch { return; }
                    using (cliente)
                    using (var flujo = cliente.GetStream())
                    using (var lector = new StreamReader(flujo))
                    using (var escritor = new StreamWriter(flujo) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        // SMTP clients wait for this 220 greeting before sending any command.
                        escritor.WriteLine("220 sink");
                        var mensaje = new StringBuilder();
                        for (string linea; (linea = lector.ReadLine()) != null;)
                        {
                            string orden = linea.ToUpperInvariant();
                            // RCPT lines are kept in the message text so a test can find a message
                            // by its recipient.
                            if (orden.StartsWith("RCPT")) mensaje.AppendLine(linea);
                            if (orden.StartsWith("DATA"))
                            {
                                escritor.WriteLine("354 fin con <CRLF>.<CRLF>");
                                // Reads the message until a line holding a single dot, the
                                // end-of-data marker.
                                for (; (linea = lector.ReadLine()) != "."; ) mensaje.AppendLine(linea);
                                // Mensajes is locked because the test thread reads it. The message
                                // is added before the 250 reply below, so it is already stored
                                // when the client's send returns.
                                lock (Mensajes) Mensajes.Add(mensaje.ToString());
                                mensaje.Clear();
                            }
                            // QUIT ends the session before the generic reply is sent.
                            if (orden.StartsWith("QUIT")) { escritor.WriteLine("221 adios"); break; }
                            // Every other command, including EHLO and MAIL, gets 250, as does the
                            // end of the data block.
                            escritor.WriteLine("250 ok");
                        }
                    }
                }
            }

            public void Dispose() => escucha.Stop();
        }
    }
}
