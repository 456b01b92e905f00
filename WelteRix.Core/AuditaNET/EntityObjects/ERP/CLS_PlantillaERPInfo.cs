namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP
{
    /// <summary>Ventana de días de una plantilla de aviso (tabla ConfigERPPlantillas); DiasMaximo 0 = sin límite.</summary>
    public class CLS_PlantillaERPInfo
    {
        public int Numero { get; set; }
        public int DiasMinimo { get; set; }
        public int DiasMaximo { get; set; }
    }
}
