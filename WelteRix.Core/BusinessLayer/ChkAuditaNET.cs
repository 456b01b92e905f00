/*
 * Builds an ordered list of named steps from the embedded BookStructure.sql script, then runs them
 * against the system database and creates only the objects that a check reports as missing. The
 * constructor parses the script into Pasos and adds one "Pendiente" row per step to ProgressTable
 * in the same order, so row i always describes step i. ExecuteAssemblyBookStructure works through
 * that list on one open connection, updating the matching row and raising ProgressPercent after
 * each step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LORVAVEX.PROCNASA.GLOBAL;
using MySqlConnector;

namespace LORVAVEX.MINETRA.Satelites.WelteRix.Core.BusinessLayer
{
    /// <summary>
    /// Verifica la estructura de libros del producto (recurso BookStructure.sql) en la base de CONFIG.SystemConnectionString:
    /// lo que existe se deja igual y lo que falta se crea. Cada paso del recurso empieza con "-- STEP Nombre TABLE|PROCEDURE|DATA objeto".
    /// </summary>
    public class ChkAuditaNET
    {
        #region "Atributos"

        private readonly List<(string Nombre, string Tipo, string Objeto, string Sql)> Pasos = new List<(string, string, string, string)>();

        /// <summary>Un renglón por paso: Paso, Estado (Pendiente, Verificado, Creado, Error).</summary>
        public DataTable ProgressTable { get; } = new DataTable("Progress");

        /// <summary>Porcentaje avanzado, uno por paso terminado.</summary>
        public event Action<int> ProgressPercent;

        #endregion
        #region "Constructores"

        public ChkAuditaNET()
        {
            try
            {
                ProgressTable.Columns.Add("Paso", typeof(string));
                ProgressTable.Columns.Add("Estado", typeof(string));
                string script;
                // The resource must be embedded under exactly this name. Otherwise
                // GetManifestResourceStream returns null, StreamReader throws, and the constructor
                // fails with a wrapped exception.
                using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("BookStructure.sql")))
                    script = reader.ReadToEnd().Replace("\r\n", "\n");

                // Splitting at each line that starts with "-- STEP " leaves the header as the
                // first line of every block, and Skip(1) drops whatever text comes before the
                // first marker. Line endings are normalized first, so each header ends at a single
                // '\n'.
                foreach (var bloque in Regex.Split(script, "^-- STEP ", RegexOptions.Multiline).Skip(1))
                {
                    var linea = bloque.IndexOf('\n');
                    // A header "Paso1 TABLE Tabla1" gives Nombre "Paso1", Tipo "TABLE" and Objeto
                    // "Tabla1". A block with no newline, or a header with fewer than three words,
                    // throws here.
                    var encabezado = bloque.Substring(0, linea).Trim().Split(' ');
                    Pasos.Add((encabezado[0], encabezado[1], encabezado[2], bloque.Substring(linea + 1).Trim()));
                    ProgressTable.Rows.Add(encabezado[0], "Pendiente");
                }
            }
            catch (Exception ex) { throw new Exception(string.Format("ChkAuditaNET: {0}", ex.Message)); }
        }

        #endregion
        #region "Métodos Públicos"

        public void ExecuteAssemblyBookStructure()
        {
            var paso = "Conexion";
            try
            {
                using (var connection = new MySqlConnection(CONFIG.SystemConnectionString))
                {
                    connection.Open();
                    for (var i = 0; i < Pasos.Count; i++)
                    {
                        paso = Pasos[i].Nombre;
                        // The row is marked "Error" before any work starts, so if the check or the
                        // script throws, the row keeps that state and the wrapped message names
                        // the failing step.
                        ProgressTable.Rows[i]["Estado"] = "Error";
                        var existe = Existe(connection, Pasos[i].Tipo, Pasos[i].Objeto);
                        if (!existe)
                            using (var command = new MySqlCommand(Pasos[i].Sql, connection))
                                command.ExecuteNonQuery();
                        ProgressTable.Rows[i]["Estado"] = existe ? "Verificado" : "Creado";
                        // Integer division: with three steps the values raised are 33, 66 and 100.
                        // With no steps the loop never runs and no event is raised.
                        ProgressPercent?.Invoke((i + 1) * 100 / Pasos.Count);
                    }
                }
            }
            catch (Exception ex) { throw new Exception(string.Format("ExecuteAssemblyBookStructure: Paso {0}: {1}", paso, ex.Message)); }
        }

        #endregion
        #region "Métodos Privados"

        /// <summary>TABLE/PROCEDURE: el objeto está en information_schema; DATA: la tabla ya tiene renglones.</summary>
        private bool Existe(MySqlConnection connection, string tipo, string objeto)
        {
            string sql;
            switch (tipo)
            {
                // Only TABLE, PROCEDURE and DATA are accepted as kinds; any other Tipo in a header
                // stops the run at that step with the wrapped message.
                case "TABLE": sql = "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @Objeto"; break;
                case "PROCEDURE": sql = "SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_NAME = @Objeto"; break;
                case "DATA": sql = string.Format("SELECT COUNT(*) FROM `{0}`", objeto); break;
                default: throw new Exception(string.Format("Tipo de paso desconocido: {0}", tipo));
            }
            using (var command = new MySqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@Objeto", objeto);
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
        }

        #endregion
    }
}
