/*
 * Loads and saves one configuration record from ConfigERP together with its child rows in
 * ConfigERPPlantillas, which are linked by ConfigERPId. Loading reads the parent first and then
 * queries the children with the parent's Id. Saving writes the parent first, so a newly inserted
 * parent already has its Id before any child row references it. Reads go through SqlHelper, while
 * Save opens its own MySqlConnection so that every write shares one transaction.
 */
using System;
using System.Collections;
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.GLOBAL;
using MySqlConnector;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP
{
    public class CLS_ConfigERP_DAL
    {
        #region "Métodos Públicos"

        /// <summary>Primer registro de ConfigERP con sus plantillas ordenadas por Numero; null si no hay ninguno.</summary>
        public CLS_ConfigERPInfo GetEntityObjectTopOne()
        {
            try
            {
                // ORDER BY Id LIMIT 1 picks the lowest Id when several records exist. Every
                // selected column must be non-null, because the Convert calls below throw on
                // DBNull.
                var dt = SqlHelper.GetTable("SELECT Id, TxtPath, ErroresPath, ExitososPath, DiferenciaCantidades, FechaEntradaVigor FROM ConfigERP ORDER BY Id LIMIT 1", null, CONFIG.SystemConnectionString);
                if (dt.Rows.Count == 0)
                    return null;

                var row = dt.Rows[0];
                var info = new CLS_ConfigERPInfo
                {
                    Id = Convert.ToInt32(row["Id"]),
                    TxtPath = row["TxtPath"].ToString(),
                    ErroresPath = row["ErroresPath"].ToString(),
                    ExitososPath = row["ExitososPath"].ToString(),
                    DiferenciaCantidades = Convert.ToDecimal(row["DiferenciaCantidades"]),
                    FechaEntradaVigor = Convert.ToDateTime(row["FechaEntradaVigor"])
                };
                // The children are fetched in a second query only after a parent row was found.
                // Ordering by Numero puts the lowest Numero at Plantillas[0], and the
                // configuration form relies on that, since it reads templates by position.
                var plantillas = SqlHelper.GetTable("SELECT Numero, DiasMinimo, DiasMaximo FROM ConfigERPPlantillas WHERE ConfigERPId = @ConfigERPId ORDER BY Numero",
                    new Hashtable { { "@ConfigERPId", info.Id } }, CONFIG.SystemConnectionString);
                foreach (DataRow plantilla in plantillas.Rows)
                    info.Plantillas.Add(new CLS_PlantillaERPInfo
                    {
                        Numero = Convert.ToInt32(plantilla["Numero"]),
                        DiasMinimo = Convert.ToInt32(plantilla["DiasMinimo"]),
                        DiasMaximo = Convert.ToInt32(plantilla["DiasMaximo"])
                    });
                return info;
            }
            catch (Exception ex) { throw new Exception(string.Format("GetEntityObjectTopOne: {0}", ex.Message)); }
        }

        /// <summary>Actualiza el registro y sus plantillas (por Numero); con Id = 0 lo inserta y asigna el Id nuevo.</summary>
        public void Save(CLS_ConfigERPInfo info)
        {
            try
            {
                using (var connection = new MySqlConnection(CONFIG.SystemConnectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        // Id 0 marks a record that is not yet stored and selects the INSERT. Any
                        // other Id runs the UPDATE, which changes nothing if no row has that Id.
                        using (var command = new MySqlCommand(info.Id == 0
                            ? "INSERT INTO ConfigERP (TxtPath, ErroresPath, ExitososPath, DiferenciaCantidades, FechaEntradaVigor) VALUES (@TxtPath, @ErroresPath, @ExitososPath, @DiferenciaCantidades, @FechaEntradaVigor)"
                            : "UPDATE ConfigERP SET TxtPath = @TxtPath, ErroresPath = @ErroresPath, ExitososPath = @ExitososPath, DiferenciaCantidades = @DiferenciaCantidades, FechaEntradaVigor = @FechaEntradaVigor WHERE Id = @Id",
                            connection, transaction))
                        {
                            command.Parameters.AddWithValue("@Id", info.Id);
                            command.Parameters.AddWithValue("@TxtPath", info.TxtPath ?? string.Empty);
                            command.Parameters.AddWithValue("@ErroresPath", info.ErroresPath ?? string.Empty);
                            command.Parameters.AddWithValue("@ExitososPath", info.ExitososPath ?? string.Empty);
                            command.Parameters.AddWithValue("@DiferenciaCantidades", info.DiferenciaCantidades);
                            command.Parameters.AddWithValue("@FechaEntradaVigor", info.FechaEntradaVigor);
                            command.ExecuteNonQuery();
                            // LastInsertedId is the auto-increment value MySQL generated for this
                            // INSERT. Copying it into info makes the child rows below point to the
                            // new record, and it makes a later Save of the same object run an
                            // UPDATE instead of inserting again.
                            if (info.Id == 0)
                                info.Id = (int)command.LastInsertedId;
                        }

                        foreach (var plantilla in info.Plantillas)
                        {
                            // Each template is upserted: when the insert collides on a unique key,
                            // only DiasMinimo and DiasMaximo change. Templates missing from the
                            // list keep their stored rows, because nothing is deleted here.
                            using (var command = new MySqlCommand("INSERT INTO ConfigERPPlantillas (ConfigERPId, Numero, DiasMinimo, DiasMaximo) VALUES (@ConfigERPId, @Numero, @DiasMinimo, @DiasMaximo) ON DUPLICATE KEY UPDATE DiasMinimo = VALUES(DiasMinimo), DiasMaximo = VALUES(DiasMaximo)",
                                connection, transaction))
                            {
                                command.Parameters.AddWithValue("@ConfigERPId", info.Id);
                                command.Parameters.AddWithValue("@Numero", plantilla.Numero);
                                command.Parameters.AddWithValue("@DiasMinimo", plantilla.DiasMinimo);
                                command.Parameters.AddWithValue("@DiasMaximo", plantilla.DiasMaximo);
                                command.ExecuteNonQuery();
                            }
                        }
                        // No other connection sees these writes until this commit. If any
                        // statement throws first, the transaction is disposed without a commit,
                        // and the parent and child writes are rolled back together.
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex) { throw new Exception(string.Format("Save: {0}", ex.Message)); }
        }

        #endregion
    }
}
