using System;
using System.Data;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.GLOBAL;
using WelteRix.Classes;
using WelteRix.Forms.ERP;
using Xunit;

namespace WelteRix.Tests
{
    /// <summary>
    /// Project selection, ANAE/CHKAUTO (book structure), ANDD and ANDW.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void SelectingAProjectFillsTheConnectionStringsAndAnUnknownOneIsRefused()
        {
            using (var db = new TestDb(bookStructure: false))
            {
                CONFIG.SystemConnectionString = null;
                var pagos = new CLS_PagosERP();

                pagos.VerifySelectProject("1");

                Assert.Equal(db.ConnectionString, CONFIG.SystemConnectionString);
                Assert.Equal(db.ConnectionString, CONFIG.EstuderConnectionString);
                Assert.Equal("1", CONFIG.ProjectCode);
                var ex = Assert.Throws<Exception>(() => pagos.VerifySelectProject("77"));
                Assert.Contains("No fue posible encontrar al proyecto [77] especificado en el Projects.sys", ex.Message);
            }
        }

        [Fact]
        public void AnaeCreatesTheBookStructureAndParametersAndASecondRunChangesNothing()
        {
            using (var db = new TestDb(bookStructure: false))
            {
                var xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParametrosAuditaNET.xml");
                File.Delete(xml);
                string tables = $"SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = '{db.Name}'";
                long platform = Convert.ToInt64(db.Scalar(tables));

                Assert.Equal(0, TestDb.RunProgram(Path.GetTempPath(), 120000, "ANAE", "0", "[ProjectId=]1").ExitCode);
                long created = Convert.ToInt64(db.Scalar(tables));
                Assert.True(created >= platform + 7, $"{created} tables");
                Assert.Contains("ANFE", File.ReadAllText(xml));
                Assert.Equal(1L, Convert.ToInt64(db.Scalar($"SELECT COUNT(*) FROM information_schema.routines WHERE routine_schema = '{db.Name}' AND routine_name = 'usp_PAGOSERP_CONCILIAR'")));

                Assert.Equal(0, TestDb.RunProgram(Path.GetTempPath(), 120000, "ANAE", "0", "[ProjectId=]1").ExitCode);
                Assert.Equal(created, Convert.ToInt64(db.Scalar(tables)));
                Assert.Equal(1L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM ConfigERP")));
            }
        }

        [Fact]
        public void ChkAutoReportsProgressOverThePipe()
        {
            using (var db = new TestDb(bookStructure: false))
            {
                string messages = RunChkAuto();
                Assert.DoesNotContain("[ERROR]", messages);
                Assert.EndsWith("[PROGRESS]99", messages);
                Assert.True(messages.Split(new[] { "[PROGRESS]" }, StringSplitOptions.RemoveEmptyEntries).Length > 2, messages);
            }
        }

        [Fact]
        public void ChkAutoReportsAFailingCheckAsError()
        {
            using (var db = new TestDb(bookStructure: false))
            {
                // A login that may read the database but not create anything in it.
                foreach (var host in new[] { "127.0.0.1", "localhost" })
                    db.Execute($"CREATE USER IF NOT EXISTS 'wlector'@'{host}' IDENTIFIED BY 'wlector'; GRANT SELECT ON {db.Name}.* TO 'wlector'@'{host}';");
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys"),
                    $"<Projects><Project Id=\"1\" ConfigurationName=\"Lector\" PasswordServer=\"{TestDb.Server}\" PasswordUser=\"wlector\" PasswordPassword=\"wlector\" EbookDatabase=\"{db.Name}\" EstuderDatabase=\"{db.Name}\" PasswordDatabase=\"{db.Name}\" IdSerial=\"1\" LicenseObjectId=\"\" LicenseSerial=\"\" /></Projects>");

                string messages = RunChkAuto();

                Assert.Contains("[ERROR]:", messages);
                Assert.DoesNotContain("[PROGRESS]99", messages);
            }
        }

        /// <summary>
        /// Plays the platform shell: listens on the pipe, starts CHKAUTO and collects what it sends.
        /// </summary>
        static string RunChkAuto()
        {
            using (var server = new NamedPipeServerStream(CLS_MenuOptions.Server, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                var run = Task.Run(() => TestDb.RunProgram(Path.GetTempPath(), 120000, "CHKAUTO", "[ProjectId=]1"));
                Assert.True(server.WaitForConnectionAsync().Wait(60000), "CHKAUTO did not connect");
                var received = new StringBuilder();
                var buffer = new byte[4096];
                int n;
                while ((n = server.Read(buffer, 0, buffer.Length)) > 0)
                    received.Append(Encoding.ASCII.GetString(buffer, 0, n));
                Assert.Equal(0, run.Result.ExitCode);
                return received.ToString();
            }
        }

        [Fact]
        public void AnddValidatesTheStoredPaymentsOfItsTipo()
        {
            using (var db = new TestDb())
            {
                var rfc = db.Scalar("SELECT Rfc FROM Compania").ToString();
                // The first row's version is unknown: it is skipped and the rest still shown.
                db.Execute($@"INSERT INTO PagosERP (Version, RFCEmisor, OrigenComprobante, TipoComprobante, NoDocumentoPago, SeriePago, FolioPago, UUIDPago, ClaveProveedor, RFCProveedor, RazonSocialProveedor, FechaPago, FormaPago, Moneda, TipoCambio, MontoPago, FechaRegistro, SerieFactura, FolioFactura, UUIDFactura, FechaFacturacion, MonedaDR, TipoCambioDR, Parcialidad, ImporteFactura, ImportePagado, SaldoFactura, Departamento, ReferenciaERP, MetodoPago, Comentarios) VALUES
                    ('3.3', '{rfc}', 'P', 'P', 'DOC-0', 'A', '0', '', 'PRV1', 'PRO010101AAA', 'Proveedor Uno', '2026-11-09', '03', 'MXN', 1, 10, '2026-11-09', 'F', '9', '00000000-0000-0000-0000-000000000000', '2026-10-01', 'MXN', 1, '1', 10, 10, 0, 'Compras', 'R0', 'PPD', ''),
                    ('1.0', '{rfc}', 'P', 'P', 'DOC-1', 'A', '1', '', 'PRV1', 'PRO010101AAA', 'Proveedor Uno', '2026-11-10', '03', 'MXN', 1, 100, '2026-11-10', 'F', '10', '11111111-1111-1111-1111-111111111111', '2026-10-01', 'MXN', 1, '1', 100, 100, 0, 'Compras', 'R1', 'PPD', ''),
                    ('1.0', '{rfc}', 'P', 'P', '', 'A', '2', '', 'PRV1', 'PRO010101AAA', 'Proveedor Uno', '2026-11-11', '03', 'MXN', 1, 50, '2026-11-11', 'F', '11', '22222222-2222-2222-2222-222222222222', '2026-10-02', 'MXN', 1, '1', 50, 50, 0, 'Compras', 'R2', 'PPD', ''),
                    ('1.0', '{rfc}', 'C', 'P', 'DOC-3', 'A', '3', '', 'CLI1', 'CLI010101AAA', 'Cliente Uno', '2026-11-12', '03', 'MXN', 1, 70, '2026-11-12', 'F', '12', '33333333-3333-3333-3333-333333333333', '2026-10-03', 'MXN', 1, '1', 70, 70, 0, 'Ventas', 'R3', 'PPD', '')");

                using (var form = new xERP130010() { Tipo = "P" })
                {
                    form.Show();
                    var shown = (DataTable)form.PagosgridControl.DataSource;
                    Assert.Equal(2, shown.Rows.Count);
                    Assert.False((bool)shown.Rows[0]["HasError"], shown.Rows[0]["Observaciones"].ToString());
                    Assert.True((bool)shown.Rows[1]["HasError"]);
                    Assert.Contains("No. Documento de Pago", shown.Rows[1]["Observaciones"].ToString());
                }
            }
        }

        [Fact]
        public void AndwSavesTheSettingsThatTheReconciliationReads()
        {
            using (var db = new TestDb())
            {
                var bal = new CLS_ConfigERP_BAL();
                var config = bal.GetEntityObjectTopOne();
                config.TxtPath = "/tmp/txt";
                config.ErroresPath = "/tmp/errores";
                config.ExitososPath = "/tmp/exitosos";
                config.DiferenciaCantidades = 0.5m;
                config.FechaEntradaVigor = new DateTime(2024, 1, 1);
                for (int i = 0; i < 6; i++)
                {
                    config.Plantillas[i].DiasMinimo = i * 10;
                    config.Plantillas[i].DiasMaximo = i * 10 + 5;
                }

                bal.Save(config);

                var read = new CLS_ConfigERP_DAL().GetEntityObjectTopOne();
                Assert.Equal(("/tmp/txt", "/tmp/errores", "/tmp/exitosos", 0.5m, new DateTime(2024, 1, 1)),
                    (read.TxtPath, read.ErroresPath, read.ExitososPath, read.DiferenciaCantidades, read.FechaEntradaVigor));
                Assert.Equal(6, read.Plantillas.Count);
                Assert.Equal(new[] { 50, 55 }, new[] { read.Plantillas[5].DiasMinimo, read.Plantillas[5].DiasMaximo });
                Assert.Equal(1L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM ConfigERP")));
            }
        }
    }
}
