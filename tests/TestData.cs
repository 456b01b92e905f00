using System;

namespace WelteRix.Tests
{
    /// <summary>Data shared by the reconciliation tests.</summary>
    static class TestData
    {
        /// <summary>The company of stubs/Platform.sql.</summary>
        public const string Empresa = "EMP010101AAA";

        /// <summary>
        /// What the platform downloads from SAT for one supplier invoice: the invoice (I, PPD) of <paramref name="total"/> and
        /// its payment complement (P) that pays <paramref name="pagado"/> of it on <paramref name="fecha"/>.
        /// </summary>
        public static void ComplementoSAT(TestDb db, string rfc, string nombre, string uuidPago, string fecha, string uuidFactura, string fechaFactura,
            string serie, string folio, double total, double pagado, bool cancelado = false)
        {
            db.Execute(FormattableString.Invariant($@"INSERT INTO SAT_Comprobantes (UUID, TipoComprobante, RFCEmisor, NombreEmisor, RFCReceptor, FechaEmision, FechaTimbrado, Moneda, Total, MetodoPago, Cancelado, EnArchivoEmpresa)
                VALUES ('{uuidPago}', 'P', '{rfc}', '{nombre}', '{Empresa}', '{fecha}', '{fecha}', 'XXX', 0, NULL, {(cancelado ? 1 : 0)}, 1),
                       ('{uuidFactura}', 'I', '{rfc}', '{nombre}', '{Empresa}', '{fechaFactura}', '{fechaFactura}', 'MXN', {total}, 'PPD', 0, 1);
                INSERT INTO SAT_PagosDoctoRelacionado (UUIDPago, FechaPago, FormaPago, MonedaP, TipoCambioP, Monto, UUIDFactura, SerieFactura, FolioFactura, MonedaDR,
                TipoCambioDR, NumParcialidad, ImpSaldoAnt, ImpPagado, ImpSaldoInsoluto)
                VALUES ('{uuidPago}', '{fecha}', '03', 'MXN', 1, {pagado}, '{uuidFactura}', '{serie}', '{folio}', 'MXN', 1, 1, {total}, {pagado}, {total - pagado})"));
        }
    }
}
