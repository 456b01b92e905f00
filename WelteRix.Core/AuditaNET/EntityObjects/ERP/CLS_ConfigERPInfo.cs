using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP
{
    /// <summary>Configuración de la conciliación de pagos ERP (tabla ConfigERP).</summary>
    public class CLS_ConfigERPInfo
    {
        public int Id { get; set; }
        public string TxtPath { get; set; }
        public string ErroresPath { get; set; }
        public string ExitososPath { get; set; }
        /// <summary>Tolerancia aceptada entre importes ERP y SAT.</summary>
        public decimal DiferenciaCantidades { get; set; }
        /// <summary>Facturas desde esta fecha requieren complemento de pago.</summary>
        public DateTime FechaEntradaVigor { get; set; }
        /// <summary>Las seis plantillas de aviso, ordenadas por Numero.</summary>
        public List<CLS_PlantillaERPInfo> Plantillas { get; set; } = new List<CLS_PlantillaERPInfo>();
    }
}
