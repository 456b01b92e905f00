// Stand-in for SpreadsheetGear: opens .xls/.xlsx with ExcelDataReader and returns the workbook as a
// DataSet, one table per sheet (named like it), every sheet row a data row, every cell as text
// (Column_0.. as wide as the widest row): the same shape the ClosedXML reader of CLS_PagosERP gives.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ExcelDataReader;

namespace SpreadsheetGear
{
    public static class Factory
    {
        /// <summary>Reads the whole file; throws if it is not a readable .xls/.xlsx.</summary>
        public static IWorkbook GetWorkbook(string filename)
        {
            try
            {
                var datos = new DataSet(Path.GetFileName(filename));
                using (var fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var lector = ExcelReaderFactory.CreateReader(fs))
                {
                    do
                    {
                        var filas = new List<string[]>();
                        while (lector.Read())
                        {
                            var fila = new string[lector.FieldCount];
                            for (int i = 0; i < fila.Length; i++) fila[i] = lector.GetValue(i)?.ToString() ?? string.Empty;
                            filas.Add(fila);
                        }
                        var hoja = new DataTable(lector.Name);
                        int ancho = filas.Count == 0 ? 0 : filas.Max(f => Array.FindLastIndex(f, v => v.Length > 0) + 1);
                        for (int j = 0; j < ancho; j++) hoja.Columns.Add("Column_" + j);
                        foreach (string[] fila in filas) hoja.Rows.Add(fila.Take(ancho).ToArray<object>());
                        datos.Tables.Add(hoja);
                    } while (lector.NextResult());
                }
                return new Workbook(datos);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetWorkbook: {0}", ex.Message));
            }
        }
    }

    public interface IWorkbook
    {
        DataSet GetDataSet(Data.GetDataFlags flags);
        void Close();
    }

    internal class Workbook : IWorkbook
    {
        private readonly DataSet datos;
        internal Workbook(DataSet datos) { this.datos = datos; }
        public DataSet GetDataSet(Data.GetDataFlags flags) => datos.Copy();
        /// <summary>Releases the sheets read; the data sets already handed out stay.</summary>
        public void Close() => datos.Clear();
    }
}

namespace SpreadsheetGear.Data
{
    public enum GetDataFlags { None, NoColumnTypes }
}
