/*
 * Runs the ANFE option end to end as a separate program started with AUTOSTART, then checks what
 * the run left behind: the rows in PagosERP, the reconciliation headers, the output files in the
 * success folder and the folder each input file was moved to. Each test first seeds the database,
 * points ConfigERP at its own folders through Carpetas and writes the input text files built with
 * Linea. The folders are deleted only when every assertion has passed.
 */
using System;
using System.IO;
using MySqlConnector;
using Xunit;

namespace WelteRix.Tests
{
    /// <summary>
    /// ANFE (xERP120011) run as the shell runs it: AUTOSTART loads TxtPath, stores, reconciles, writes the files and ends.
    /// </summary>
    public class AnfeTests
    {
        /// <summary>
        /// Name of the dated subfolder that processed input files are expected in, under either the
        /// success or the error folder. It is computed once from today's date.
        /// </summary>
        static readonly string Hoy = "TXT_" + DateTime.Today.ToString("yyyyMMdd");

        [Fact]
        public void AutostartStoresReconcilesWritesTheFilesAndMovesThem()
        {
            using (var db = new TestDb())
            {
                // Project 1 is the project the run is started with through its last argument.
                db.WriteProjectsSys(1);
                string dir = Carpetas(db, "txt", "err", "ok");
                // SAT side: invoice F-1 of 1160 (PPD), and payment complement P-1, whose
                // related-document row pays F-1 in full (previous balance 1160, paid 1160,
                // remaining 0). Of the loaded payments, only DOC1, which pays F-1, can therefore
                // match.
                db.Execute("INSERT INTO SAT_Comprobantes (UUID, TipoComprobante, RFCEmisor, RFCReceptor, FechaEmision, FechaTimbrado, Moneda, Total, MetodoPago, EnArchivoEmpresa) VALUES "
                    + "('F-1', 'I', 'PRO010101AAA', 'EMP010101AAA', '2024-03-01', '2024-03-01', 'MXN', 1160, 'PPD', 1), ('P-1', 'P', 'PRO010101AAA', 'EMP010101AAA', '2024-03-20', '2024-03-20', 'XXX', 0, NULL, 1)");
                db.Execute("INSERT INTO SAT_PagosDoctoRelacionado (UUIDPago, FechaPago, FormaPago, MonedaP, TipoCambioP, Monto, UUIDFactura, SerieFactura, FolioFactura, MonedaDR, TipoCambioDR, NumParcialidad, ImpSaldoAnt, ImpPagado, ImpSaldoInsoluto) "
                    + "VALUES ('P-1', '2024-03-15', '03', 'MXN', 1, 1160, 'F-1', 'A', '100', 'MXN', 1, 1, 1160, 1160, 0)");
                // DOC1 pays F-1 and matches SAT. DOC2 pays F-2, which has no complement. For DOC4,
                // the first "|P|P|" becomes "|C|P|", so its third field (OrigenComprobante) is C.
                // The assertions below expect DOC4 to be stored and reconciled anyway.
                File.WriteAllLines(Path.Combine(dir, "txt", "pagos.txt"), new[] { Linea("EMP010101AAA", "DOC1", "F-1", "100"), Linea("EMP010101AAA", "DOC2", "F-2", "101"), Linea("EMP010101AAA", "DOC4", "F-4", "103").Replace("|P|P|", "|C|P|") });
                // Replace only hits the first field group (Moneda, TipoCambio, MontoPago). The
                // second MXN is followed by "|1|1|1160|" and stays. DOC3 is left without Moneda
                // and is rejected.
                File.WriteAllLines(Path.Combine(dir, "txt", "errores.txt"), new[] { Linea("EMP010101AAA", "DOC3", "F-3", "102").Replace("|MXN|1|1160|", "||1|1160|") });

                var run = TestDb.RunProgram(dir, 180000, "ANFE", "0", "1", "1", "1", "AUTOSTART", "[ProjectId=]1");

                Assert.Equal(0, run.ExitCode);
                // Three stored payments: DOC1, DOC2 and DOC4. The rejected DOC3 is not among them.
                Assert.Equal(3L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM PagosERP")));
                Assert.Equal("DOC1", db.Scalar("SELECT GROUP_CONCAT(NoDocumentoPago) FROM PagosConciliadosEnc WHERE ExisteSAT = 1 AND ExisteEmpresa = 1"));
                // One header per stored payment. Only DOC1 is found on both the SAT and the
                // company side.
                Assert.Equal(3L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM PagosConciliadosEnc")));
                // The file named after the company RFC is expected to hold the unmatched DOC2 but
                // not the matched DOC1.
                string noEmitidos = File.ReadAllText(Path.Combine(dir, "ok", "EMP010101AAA.txt"));
                Assert.Contains("DOC2", noEmitidos);
                Assert.DoesNotContain("DOC1", noEmitidos);
                string resumen = File.ReadAllText(Path.Combine(dir, "ok", "ResumenGlobal.csv"));
                Assert.Contains("DOC1", resumen);
                Assert.Contains("DOC4", resumen);
                string detallado = File.ReadAllText(Path.Combine(dir, "ok", "DetalladoGlobal.csv"));
                Assert.Contains("F-2", detallado);
                Assert.Contains("F-4", detallado);
                // The log file name has a variable suffix, so it is found by pattern. Its totals
                // line must count 3 payments, 1 found on each side.
                Assert.Contains("Total de Pagos: 3, Encontrados SAT: 1, Encontrados Guardata: 1", File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "ok"), "Bitacora_*.txt")[0]));
                // pagos.txt held only valid rows and goes to the dated success subfolder.
                // errores.txt held only the rejected row and goes to the error one. Nothing may
                // stay in the input folder.
                Assert.True(File.Exists(Path.Combine(dir, "ok", Hoy, "pagos.txt")));
                Assert.True(File.Exists(Path.Combine(dir, "err", Hoy, "errores.txt")));
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "txt")));
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MultiempresaLoadsEachBranchFromItsProjectAndAcceptsItsRfc()
        {
            using (var db = new TestDb())
            using (var sucursal = new TestDb())
            {
                // Projects.sys sits in the test binaries' folder, and each WriteProjectsSys
                // rewrites it. Project 2's text is therefore read back before project 1's write
                // replaces the file.
                string sys = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys");
                sucursal.WriteProjectsSys(2);
                // Dropping the opening tag leaves project 2's entries followed by its own closing
                // tag.
                string proyecto2 = File.ReadAllText(sys).Replace("<Projects>", "");
                db.WriteProjectsSys(1);
                // Replacing project 1's closing tag with that text yields one file whose root
                // lists both projects.
                File.WriteAllText(sys, File.ReadAllText(sys).Replace("</Projects>", proyecto2));
                // The branch company gets an RFC of its own, which must be accepted for rows read
                // from its folder.
                sucursal.Execute("UPDATE Compania SET Rfc = 'SUC020202BBB'");
                string dir = Carpetas(db, "txt1", "err", "ok");
                Directory.CreateDirectory(Path.Combine(dir, "txt2"));
                // The branch reads its input from txt2. Only its TxtPath is set, in the branch's
                // own database.
                Ejecutar(sucursal, "UPDATE ConfigERP SET TxtPath = @p0", Path.Combine(dir, "txt2"));
                // The companies file lists projects 1 and 2 as branches.
                File.WriteAllText(Path.Combine(dir, "EmpresasAuditaNETConfig.xml"), "<Config><Empresas><Sucursal><Proyecto>1</Proyecto></Sucursal><Sucursal><Proyecto>2</Proyecto></Sucursal></Empresas></Config>");
                File.WriteAllLines(Path.Combine(dir, "txt1", "a.txt"), new[] { Linea("EMP010101AAA", "DOC1", "F-1", "100") });
                // AJE990101XXX belongs to neither company, so DOC9 is rejected. DOC2 carries the
                // branch's RFC and is stored.
                File.WriteAllLines(Path.Combine(dir, "txt2", "b.txt"), new[] { Linea("AJE990101XXX", "DOC9", "F-9", "109"), Linea("SUC020202BBB", "DOC2", "F-2", "101") });

                var run = TestDb.RunProgram(dir, 180000, "ANFE", "1", "0", "0", "0", "AUTOSTART", "[ProjectId=]1");

                Assert.Equal(0, run.ExitCode);
                // Both accepted payments land in project 1's PagosERP. The result is sorted by
                // document so the expected string is fixed, and DOC9 is absent.
                Assert.Equal("EMP010101AAA:DOC1,SUC020202BBB:DOC2", db.Scalar("SELECT GROUP_CONCAT(CONCAT(RFCEmisor, ':', NoDocumentoPago) ORDER BY NoDocumentoPago) FROM PagosERP"));
                Assert.True(File.Exists(Path.Combine(dir, "ok", Hoy, "a.txt")));
                // b.txt came from txt2 and holds DOC9, a rejected row of another company. It is
                // still expected in project 1's dated success folder.
                Assert.True(File.Exists(Path.Combine(dir, "ok", Hoy, "b.txt")));
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A layout line: the 29 fields from Version to ReferenciaERP, a supplier payment (P) of 1160 for one invoice.
        /// </summary>
        static string Linea(string rfcEmpresa, string documento, string uuidFactura, string folioFactura) =>
            $"2.0|{rfcEmpresa}|P|P|{documento}||||PRV1|PRO010101AAA|Proveedor Uno|2024-03-15|03|MXN|1|1160|2024-03-15|A|{folioFactura}|{uuidFactura}|2024-03-01|MXN|1|1|1160|1160|0|Compras|REF1";

        /// <summary>
        /// A folder of the test's own with the given subfolders; the first is TxtPath, the others ErroresPath and ExitososPath.
        /// </summary>
        static string Carpetas(TestDb db, string txt, string errores, string exitosos)
        {
            // The folder name comes from the database name, so tests with different TestDb
            // instances never share folders.
            string dir = Path.Combine(Path.GetTempPath(), "anfe_" + db.Name);
            foreach (var sub in new[] { txt, errores, exitosos })
                Directory.CreateDirectory(Path.Combine(dir, sub));
            // ConfigERP is updated without a WHERE clause, so every row gets these paths.
            Ejecutar(db, "UPDATE ConfigERP SET TxtPath = @p0, ErroresPath = @p1, ExitososPath = @p2", Path.Combine(dir, txt), Path.Combine(dir, errores), Path.Combine(dir, exitosos));
            return dir;
        }

        static void Ejecutar(TestDb db, string sql, params object[] valores)
        {
            using (var c = new MySqlConnection(db.ConnectionString))
            {
                c.Open();
                var cmd = new MySqlCommand(sql, c);
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valores[i]);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
