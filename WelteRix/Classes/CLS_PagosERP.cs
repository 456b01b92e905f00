/*
 * Reads payment layout records from pipe-delimited text files, spreadsheets or a DataTable into
 * dtLayoutPagos, and marks missing or unparsable fields in its HasError and Observaciones columns.
 * LoadFiles picks single-company loading or multi-company loading. Multi-company loading switches
 * the process-wide Config to each company's project with VerifySelectProject. Both paths hand
 * files to TextToRow, which splits lines or sheet rows into arrays for CreateRow. resultInfo
 * carries flags from CreateRow to ProcesarArchivos, which may queue each file in FilesToMove for
 * MoverArchivos to move later. Progress and errors reach the host as CallBack events, and other
 * members write the table to text and export reconciliation reports to CSV.
 */
using ClosedXML.Excel;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.GLOBAL;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Config = LORVAVEX.PROCNASA.GLOBAL.CONFIG;

namespace WelteRix.Classes
{
    /// <summary>
    /// Holds the state of one load in public fields, so one instance serves one load at a time.
    /// CallBack, ConfigInfo and CompanyInfo are read without null checks. CallBack is read by every
    /// load method, ConfigInfo when files are queued and when the text file is written, and
    /// CompanyInfo in single-company RFC checks and for the output file name.
    /// </summary>
    class CLS_PagosERP
    {
        /// <summary>
        /// Replaced by a new, empty DataTable at the start of each load through
        /// CargarEstructuraTabla. CreateRow and CreateRowSQL write columns 0 to 32 by position, so
        /// the column order here is also the input field order.
        /// </summary>
        public DataTable dtLayoutPagos;
        /// <summary>
        /// The Sucursal table from CargarEmpresas with its added RFC column, or null when the XML
        /// file is absent. In multi-company mode it lists the projects to load and the RFCs that
        /// are accepted.
        /// </summary>
        public DataTable dtEmpresas { get; set; }
        /// <summary>
        /// Supplies ExitososPath and ErroresPath for queued files and for the output text file. It
        /// is not switched per company in multi-company mode, so files from every company are
        /// queued against these folders.
        /// </summary>
        public CLS_ConfigERPInfo ConfigInfo { get; set; }
        /// <summary>
        /// Its Rfc is compared with each record's field 2 in single-company mode, and it names the
        /// file written by CreateTXTPagosERPNoEmitidos.
        /// </summary>
        public CLS_CompaniaInfo CompanyInfo { get; set; }
        /// <summary>
        /// Every load method rebuilds this object. CreateRow sets IsItCompany and HasError,
        /// ProcesarArchivos reads them once per file, and ErrorLoad collects failures over one
        /// load.
        /// </summary>
        public CLS_Result_Info resultInfo;
        /// <summary>
        /// Receives every progress, result and error event. The load methods report their own
        /// exceptions through it instead of throwing, except CreateRowSQL, which rethrows.
        /// </summary>
        public CLS_BackgroundCallBack CallBack { get; set; }
        /// <summary>
        /// Maps a source file path to the folder it will be moved to. Nothing in this class clears
        /// it, so files from several loads gather here until MoverArchivos runs. Dictionary.Add
        /// throws on a path that is already present, and that exception ends the load with an ERROR
        /// event.
        /// </summary>
        public Dictionary<string,string> FilesToMove = null;
        /// <summary>
        /// Chooses the loader in LoadFiles. In CreateRow and CreateRowSQL it also decides whether
        /// RFCs are matched against dtEmpresas or against CompanyInfo. With no companies loaded,
        /// the RFC check falls back to CompanyInfo even when this flag is set.
        /// </summary>
        public bool EsMultiempresa = false;

        /// <summary>
        /// Loads dtEmpresas while the object is built. CargarEmpresas may select every listed
        /// company's project in turn, and it ends by reselecting the project that was current, so
        /// construction already opens database connections.
        /// </summary>
        public CLS_PagosERP()
        {
            try
            {
                // If CargarEmpresas throws, the constructor throws too and FilesToMove is never
                // assigned. When its XML file is absent, CargarEmpresas returns null instead of
                // throwing.
                dtEmpresas = CargarEmpresas();
                FilesToMove = new Dictionary<string, string>();
            }
            catch (Exception ex)
            {

                // Only ex.Message is carried, with the method name put in front. The same wrapping
                // in the methods below builds chained texts such as "TextToRow: CreateRow: Index
                // was outside the bounds of the array."
                throw new Exception(string.Format("CLS_PagosERP: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Queues the file for moving according to the result of its company rows.
        /// </summary>
        private void ProcesarArchivos(string FileName)
        {
            try
            {
                // When IsItCompany is false the file is not queued at all. It stays in its source
                // folder, and a later load of that folder reads it again.
                if (resultInfo.IsItCompany)
                {
                    // resultInfo.HasError is true when any company row of the file was rejected, and
                    // then the whole file goes to the error folder.
                    if (resultInfo.HasError)
                        FilesToMove.Add(FileName, ConfigInfo.ErroresPath);
                    else
                        FilesToMove.Add(FileName, ConfigInfo.ExitososPath);

                    // ORing with the previous value keeps ErrorLoad true for the rest of the load
                    // once one file has failed. With files A (good), B (rejected row) and C
                    // (good), it is false after A and true after B and after C.
                    resultInfo.ErrorLoad = (resultInfo.HasError || resultInfo.ErrorLoad);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ProcesarArchivos: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Moves each queued file into a dated subfolder of its target folder. The subfolder is
        /// named TXT_ followed by the four-digit year and the zero-padded month and day, eight
        /// digits in all. The date is taken when this method runs, not when the file was loaded.
        /// </summary>
        public void MoverArchivos()
        {
            // Any exception ends the loop and is discarded without an event, so queued files after
            // the failing one stay where they are.
            try
            {
                // Entries are not removed from FilesToMove here. On a later call, sources that
                // were already moved fail the File.Exists check below and are passed over.
                foreach (KeyValuePair<string,string> item in FilesToMove)
                {
                    string Sfile = item.Key;
                    string Tfolder = item.Value;
                    string subDir = "";
                    string targetFile = "";

                    if (!string.IsNullOrEmpty(Sfile))
                    {
                        if (!string.IsNullOrEmpty(Tfolder))
                        {
                            FileInfo file = new FileInfo(Sfile);

                            if (Tfolder.Trim() != string.Empty)
                                subDir = Path.Combine(Tfolder, string.Format("TXT_{0}{1}{2}",
                                    DateTime.Today.Year.ToString(),
                                    DateTime.Today.Month.ToString().PadLeft(2, '0'),
                                    DateTime.Today.Day.ToString().PadLeft(2, '0')));

                            // CreateDirectory also creates any missing parent folders of the
                            // target.
                            if (!Directory.Exists(subDir))
                                Directory.CreateDirectory(subDir);

                            targetFile = Path.Combine(subDir, file.Name);

                            // An existing file of the same name in today's folder is deleted
                            // first. Loading and moving the same file twice on one day therefore
                            // keeps only the newer copy.
                            if (File.Exists(Sfile))
                            {
                                if (File.Exists(targetFile))
                                    File.Delete(targetFile);
                                // If the move throws, a copy is made instead and the source file
                                // is left in place.
                                try { File.Move(Sfile, targetFile); }
                                catch { File.Copy(Sfile, targetFile); }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Entry point for loading. In single-company mode filesPath is a folder, or, with IsFile
        /// set, a pipe-separated list of file paths. In multi-company mode filesPath is read only
        /// as the IsFile list; otherwise each company's configured TxtPath is used.
        /// </summary>
        public void LoadFiles(string filesPath, bool IsFile = false)
        {
            try
            {
                if (EsMultiempresa)
                {
                    // With no companies loaded, multi-company mode returns without firing any
                    // event, so the host receives neither BEGIN nor FINISHED.
                    if (dtEmpresas != null &&  dtEmpresas.Rows.Count > 0)
                        CargarDatosMultiempresa(filesPath, IsFile); 
                }
                else
                {
                    // Single-company mode does not read dtEmpresas, so it runs even when the
                    // company list could not be loaded.
                    CargarDatos(filesPath, IsFile);
                }
            }
            catch (Exception ex) 
            {
                // Both loaders report their own failures as ERROR events. This catch mainly sees
                // exceptions that CargarDatosMultiempresa raises outside its try block, including
                // ones from its finally block.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "ERROR",
                    MssgError = string.Format("LoadFiles: {0}", ex.Message),
                });
            }
            
        }

        /// <summary>
        /// Single-company loading. It resets the table and the result flags, fires BEGIN, feeds the
        /// files to TextToRow, then fires REFRESHSOURCE with the table and FINISHED. Any exception
        /// becomes an ERROR event instead, and REFRESHSOURCE and FINISHED are then skipped.
        /// </summary>
        public  void CargarDatos(string filesPath, bool IsFile = false)
        {
                try
                {
                    #region v2
                        // The table is rebuilt before the path is checked, so even a blank path
                        // leaves an empty table behind.
                        CargarEstructuraTabla();

                        // A fresh CLS_Result_Info per load means ErrorLoad covers only the files
                        // of this call.
                        resultInfo = new CLS_Result_Info();

                        // A null filesPath makes Trim throw, which is reported as an ERROR event.
                        // A blank one returns with no event.
                        if (!string.IsNullOrEmpty(filesPath.Trim()))
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                            {
                                StepCustom = "BEGIN",
                            });
                            int Count = 0;
                            if (!IsFile)
                            {
                                DirectoryInfo d = new DirectoryInfo(filesPath);
                                // Only the folder's top level is searched. All text files are read
                                // before the spreadsheets, and the "*.xls*" pattern covers both
                                // .xls and .xlsx.
                                if (d.GetFiles("*.txt").Length != 0 || d.GetFiles("*.xls*").Length != 0)
                                {
                                    // Count only chooses the FINISHED message, so what matters is
                                    // whether it is zero or not.
                                    Count = (d.GetFiles("*.txt").Length);
                                    // All files append to the same dtLayoutPagos. An exception
                                    // from one file stops the remaining ones and no REFRESHSOURCE
                                    // is fired, while files already processed stay queued in
                                    // FilesToMove.
                                    foreach (FileInfo file in d.GetFiles("*.txt"))
                                    {
                                        TextToRow(CallBack, file.FullName, file.Name);
                                    }
                                    Count = (Count + d.GetFiles("*.xls").Length);
                                    foreach (FileInfo file in d.GetFiles("*.xls*"))
                                    {
                                        TextToRow(CallBack, file.FullName, file.Name);
                                    }
                                }
                            }
                            else
                            {
                                // Count here is the number of pieces in the list, for example 2
                                // for "a.txt|b.xlsx". Each piece's extension decides how TextToRow
                                // reads it.
                                string[] files = filesPath.Split('|');
                                Count = files.Length;
                                foreach (string file in files)
                                {
                                    FileInfo file_info = new FileInfo(file);
                                    TextToRow(CallBack, file, file_info.Name);
                                }
                            }

                            // The table reference itself is passed. The next load assigns a new
                            // DataTable instead of clearing this one, so a table already handed to
                            // the host keeps its rows.
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                            {
                                StepCustom = "REFRESHSOURCE",
                                TableValue = dtLayoutPagos,
                            });
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                            {
                                StepCustom = "FINISHED",
                                MssgGral = Count > 0 ? "Archivo(s) cargados(s) correctamente." : "No se encontraron archivos válidos"
                            });
                        }
                    #endregion
                }
                catch (Exception ex)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                    {
                        StepCustom = "ERROR",
                        MssgError = string.Format("CargarDatos: {0}", ex.Message)
                    });
                }
                finally
                {

                }
        }
      
        /// <summary>
        /// Loads one file, given its full path and the name to record as its origin. It uses the
        /// same reset and events as CargarDatos, except that it ends with a SHOWPLASH event naming
        /// the file instead of FINISHED.
        /// </summary>
        public  void CargarDatosAuto(string FullName, string Name)
        {
            try
            {
                #region v2
                CargarEstructuraTabla();

                // resultInfo is rebuilt for each call, so ErrorLoad reflects only this file.
                resultInfo = new CLS_Result_Info();

                // A null FullName makes Trim throw, which is reported as an ERROR event. As in the
                // folder loads, TextToRow queues the file, and MoverArchivos still has to be
                // called to move it.
                if (!string.IsNullOrEmpty(FullName.Trim()))
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                    {
                        StepCustom = "BEGIN",
                    });

                    TextToRow(CallBack, FullName, Name);

                    CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                    {
                        StepCustom = "REFRESHSOURCE",
                        TableValue = dtLayoutPagos,
                    });
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                    {
                        StepCustom = "SHOWPLASH",
                        MssgGral = string.Format("Archivo {0} cargados correctamente.",Name)
                    });
                }
                #endregion
            }
            catch (Exception ex)
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "ERROR",
                    MssgError = string.Format("CargarDatos: {0}", ex.Message)
                });
            }
            finally
            {

            }
        }

        /// <summary>
        /// Reads one file into dtLayoutPagos through CreateRow. The row counter starts at 1 for
        /// each file, so the No column restarts for each file of a multi-file load.
        /// </summary>
        private void TextToRow(CLS_BackgroundCallBack Callback, string path, string archivo)
        {
            try
            {
                int count = 1;
                // Resetting HasError for each file limits the error decision in ProcesarArchivos
                // to this file's rows. IsItCompany is not reset here; each CreateRow call sets it.
                resultInfo.HasError = false;
                // The extension comparison ignores case, so ".TXT" is read as text too. Every
                // other extension goes to the spreadsheet branch.
                if (new FileInfo(path).Extension.Equals(".txt", StringComparison.OrdinalIgnoreCase))
                {
                    #region Archivo tipo Texto
                    // StreamReader decodes as UTF-8 unless the file starts with a byte order mark
                    // for another Unicode encoding.
                    using (StreamReader reader = new StreamReader(path))
                    {
                    string line = string.Empty;

                    while ((line = reader.ReadLine()) != null)
                    {
                        // A SHOWSPLASH event fires for every line, blank ones included. Its number
                        // is count, which advances only when CreateRow adds a row.
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                        {
                            StepCustom = "SHOWSPLASH",
                            MssgGral = string.Format("Procesando archivos...{0} ",count),
                            MssgDet = new FileInfo(path).Name,
                        });
                        // Blank or whitespace-only lines add no row and do not advance count.
                        if (!string.IsNullOrWhiteSpace(line))
                        {

                            // A pipe is added at each end if missing, so that Split puts field n
                            // of the line at index n; index 0 holds whatever precedes the first
                            // pipe. For example, "1.0|X|Y" becomes "|1.0|X|Y|" and splits into "",
                            // "1.0", "X", "Y", "".
                            if (!line.Trim().Substring(0, 1).Equals("|"))
                            {
                                line = string.Format("|{0}", line);
                            }
                            // With both pipes in place, a line of N fields splits into N+2
                            // elements. CreateRow needs more than 30 elements, so at least 29
                            // fields, and more than 32, so at least 31 fields, to read MetodoPago
                            // and Comentarios.
                            if (!line.Substring(line.Trim().Length - 1, 1).Equals("|"))
                            {
                                line = string.Format("{0}|", line);
                            }
                            var values = line.Split('|');

                            CreateRow(values, archivo, ref count);

                        }

                    }
                    reader.Close();
                    }
                    #endregion
                }
                else
                {
                    #region Archivo tipo Excel
                    // Any extension other than .txt is read as a workbook. Each worksheet becomes
                    // a DataTable, read by SpreadsheetGear or, if that throws, by ClosedXML.
                    DataSet ds = GetExcelDataSet(path);

                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Every sheet of the workbook is read, and every row of each sheet becomes
                        // one CreateRow call.
                        foreach (DataTable TableExcel in ds.Tables)
                        {
                            foreach (DataRow drExcel in TableExcel.Rows)
                            {
                                // Each cell is followed by a pipe and a leading pipe is then
                                // added, which gives the layout of a text line: the first cell
                                // lands at index 1, the second at 2, and so on. Empty cells give
                                // empty fields. A header row is dropped by CreateRow's version
                                // check as long as its first cell contains none of the version
                                // texts.
                                string datarow = string.Empty;
                                for (int i = 0; i < drExcel.ItemArray.Length; i++)
                                    datarow = datarow + string.Format("{0}|", drExcel.ItemArray[i].ToString());

                                if (!datarow.Trim().Substring(0, 1).Equals("|"))
                                {
                                    datarow = string.Format("|{0}", datarow);
                                }
                                if (!datarow.Trim().Substring(datarow.Trim().Length - 1, 1).Equals("|"))
                                {
                                    datarow = string.Format("{0}|", datarow);
                                }

                                string[] column = datarow.Split('|');
                                CreateRow(column, archivo, ref count);
                            }
                        }
                    }
                    #endregion
                }
                // Queues the file for moving once all its rows are read. The decision uses the
                // last row's company and whether any company row was rejected.
                ProcesarArchivos(path);
            }
            catch (Exception ex)
            {

                throw new Exception(string.Format("TextToRow: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Validates one split record and appends it to dtLayoutPagos. Index n of datos goes to
        /// column n for 1 to 29, and each missing required field or failed number adds a note to
        /// txt_campos_req. A record with errors is still added, with HasError true; only a record
        /// that fails the version check is left out.
        /// </summary>
        private void CreateRow(string[] datos, string archivo, ref int count)
        {
            try
            {
                DataRow row;
                // This HasError is the record's own flag; resultInfo.HasError is the file-wide
                // flag, updated from it at the end of the method.
                bool HasError = false;
                string txt_campos_req = "";
                // IsItCompany is set before the version check. A line skipped by that check
                // therefore also leaves it true, and a file whose last line is skipped is treated
                // as a company file.
                resultInfo.IsItCompany = true;

                double _Number;
                string[] _validVersion = new[] { "1.0", "1.2", "2.0" };
                // The version passes when it contains any of the three texts as a substring.
                // "1.0", "V2.0" and "1.20" pass, while "3.3" or an empty field does not.
                if (!_validVersion.Any(datos[1].Contains))
                {
                    // A skipped record adds no row, advances no counter and leaves no message.
                    return;
                }

                // Records of 29 fields or more get full validation. Shorter ones with a valid
                // version become a bare error row in the else branch.
                if (datos.Length > 30)
                {

                    row = dtLayoutPagos.NewRow();
                    // Post-increment: this row takes the current number, and the caller's counter,
                    // passed by ref, moves on for the next record.
                    row[0] = count++;

                    // The company check runs first, so its note comes before the field notes
                    // appended later; conversion notes are still put in front of it.
                    if (datos[2] != null && datos[10] != null)
                    {
                        if (EsMultiempresa && dtEmpresas != null && dtEmpresas.Rows.Count > 0)
                        {
                            // The RFC in field 2 is trimmed, upper-cased, and has single quotes
                            // doubled for the Select filter syntax. It must equal the RFC column
                            // of some dtEmpresas row. Select compares without case by default, and
                            // company rows whose RFC lookup failed hold DBNull and match nothing.
                            DataRow[] rcol = dtEmpresas.Select(string.Format("RFC = '{0}'", datos[2].ToString().Trim().ToUpper().Replace("'", "''")));
                            if (rcol == null || rcol.Length == 0)
                            {
                                HasError = true;
                                txt_campos_req += "RFC no pertenece a la empresa, ";
                                // Clearing IsItCompany also keeps this record out of
                                // resultInfo.HasError at the end. A foreign RFC alone therefore
                                // does not send the file to the error folder; if this is the
                                // file's last record, the file is left unqueued.
                                resultInfo.IsItCompany = false;
                            }
                        }
                        else
                        {
                            // Single-company mode compares field 2 with CompanyInfo.Rfc, both
                            // trimmed and upper-cased.
                            if (CompanyInfo.Rfc.ToUpper().Trim() != datos[2].ToString().Trim().ToUpper())
                            {
                                HasError = true;
                                txt_campos_req += "RFC no pertenece a la empresa, ";
                                resultInfo.IsItCompany = false;
                            }
                        }
                    }
                    else
                    {
                        HasError = true;
                        txt_campos_req += "RFC Empresa Obligatorio, ";
                    }


                    if (datos[1] != null)
                        if (!string.IsNullOrEmpty(datos[1].ToString().Trim()))
                            row[1] = datos[1].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req = "Version, ";
                        }

                    // Field 2 has no missing-value note of its own; an empty RFC is caught only by
                    // the company match above.
                    if (datos[2] != null)
                        if (!string.IsNullOrEmpty(datos[2].ToString().Trim()))
                            row[2] = datos[2].ToString().Trim().ToUpper();

                    if (datos[3] != null)
                        if (!string.IsNullOrEmpty(datos[3].ToString().Trim()))
                            row[3] = datos[3].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Origen Comprobante, ";
                        }

                    if (datos[4] != null)
                        if (!string.IsNullOrEmpty(datos[4].ToString().Trim()))
                            row[4] = datos[4].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "TipoComprobante, ";
                        }

                    if (datos[5] != null)
                        if (!string.IsNullOrEmpty(datos[5].ToString().Trim()))
                            row[5] = datos[5].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "No. Documento de Pago, ";
                        }


                    // Fields 6 to 9 are optional and stay DBNull when blank. Field 8 (UUIDPago) is
                    // upper-cased.
                    if (datos[6] != null)
                        if (!string.IsNullOrEmpty(datos[6].ToString().Trim()))
                            row[6] = datos[6].ToString().Trim();

                    if (datos[7] != null)
                        if (!string.IsNullOrEmpty(datos[7].ToString().Trim()))
                            row[7] = datos[7].ToString().Trim();

                    if (datos[8] != null)
                        if (!string.IsNullOrEmpty(datos[8].ToString().Trim()))
                            row[8] = datos[8].ToString().Trim().ToUpper();

                    if (datos[9] != null)
                        if (!string.IsNullOrEmpty(datos[9].ToString().Trim()))
                            row[9] = datos[9].ToString().Trim();

                    // Field 10 is stored as RFCProveedor; it is required and upper-cased.
                    if (datos[10] != null)
                        if (!string.IsNullOrEmpty(datos[10].ToString().Trim()))
                            row[10] = datos[10].ToString().Trim().ToUpper();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "RFC Receptor, ";
                        }

                    if (datos[11] != null)
                        if (!string.IsNullOrEmpty(datos[11].ToString().Trim()))
                            row[11] = datos[11].ToString().Trim();

                    if (datos[12] != null)
                        if (!string.IsNullOrEmpty(datos[12].ToString().Trim()))
                            row[12] = datos[12].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Fecha Pago, ";
                        }

                    if (datos[13] != null)
                        if (!string.IsNullOrEmpty(datos[13].ToString().Trim()))
                            row[13] = datos[13].ToString().Trim();
                        else
                        {
                            // FormaPago is required only when the version contains "2.", as "2.0"
                            // does. For "1.0" and "1.2" a blank is accepted.
                            if (datos[1].ToString().Contains("2."))
                            {
                                HasError = true;
                                txt_campos_req += "Forma de pago, ";
                            }
                        }

                    // Moneda (14) and MonedaDR (22) are upper-cased, so "mxn" is stored as "MXN".
                    if (datos[14] != null)
                        if (!string.IsNullOrEmpty(datos[14].ToString().Trim()))
                            row[14] = datos[14].ToString().Trim().ToUpper();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Moneda, ";
                        }

                    if (datos[15] != null)
                        if (!string.IsNullOrEmpty(datos[15].ToString().Trim()))
                        {
                            _Number = 0;
                            // Double.TryParse uses the thread's current culture for separators and
                            // accepts surrounding spaces, so the untrimmed text parses as well. On
                            // failure, the note is put in front of the other notes rather than
                            // after them.
                            if (Double.TryParse(datos[15].ToString(), out _Number))
                                row[15] = _Number;
                            else
                            {
                                HasError = true;
                                // For example, with Moneda blank the text is "Moneda, ". A bad
                                // TipoCambio then makes it "[Error de conversion de Tipo de
                                // Cambio] Moneda, ".
                                txt_campos_req = "[Error de conversion de Tipo de Cambio] " + txt_campos_req;

                            }
                        }
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Tipo de Cambio, ";
                        }

                    if (datos[16] != null)
                        if (!string.IsNullOrEmpty(datos[16].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(datos[16].ToString(), out _Number))
                                row[16] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Monto Pago] " + txt_campos_req;

                            }
                        }
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Monto Pago, ";
                        }

                    if (datos[17] != null)
                        if (!string.IsNullOrEmpty(datos[17].ToString().Trim()))
                            row[17] = datos[17].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Fecha Registro, ";
                        }

                    // Serie (18) is required only when UUID (20) is blank. Together, the three
                    // checks below accept a record that has a UUID, or one that has both serie and
                    // folio.
                    if (datos[18] != null)
                        if (!string.IsNullOrEmpty(datos[18].ToString().Trim()))
                            row[18] = datos[18].ToString().Trim();
                        else
                        {
                            if (datos[20] == null || string.IsNullOrEmpty(datos[20].ToString().Trim()))
                            {
                                HasError = true;
                                txt_campos_req += "Al no tener valor el UUID Factura la Serie Factura es obligatorio, ";
                            }
                        }

                    if (datos[19] != null)
                        if (!string.IsNullOrEmpty(datos[19].ToString().Trim()))
                            row[19] = datos[19].ToString().Trim();
                        else
                        {
                            if (datos[20] == null || string.IsNullOrEmpty(datos[20].ToString().Trim()))
                            {
                                HasError = true;
                                txt_campos_req += "Al no tener valor el UUID Factura el Folio Factura es obligatorio, ";
                            }
                        }

                    if (datos[20] != null)
                        if (!string.IsNullOrEmpty(datos[20].ToString().Trim()))
                            row[20] = datos[20].ToString().Trim().ToUpper();
                        else
                        {
                            // For example, UUID and folio blank with serie "A" give two notes: the
                            // folio note above and this UUID note, because folio is blank. All
                            // three blank give three notes.
                            if (datos[18] == null || string.IsNullOrEmpty(datos[18].ToString().Trim()) || datos[19] == null || string.IsNullOrEmpty(datos[19].ToString().Trim()))
                            {
                                HasError = true;
                                txt_campos_req += "Al no tener valor Serie y Folio Factura el UUID Factura es obligatorio, ";
                            }
                        }

                    if (datos[21] != null)
                        if (!string.IsNullOrEmpty(datos[21].ToString().Trim()))
                            row[21] = datos[21].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Fecha,  ";
                        }

                    if (datos[22] != null)
                        if (!string.IsNullOrEmpty(datos[22].ToString().Trim()))
                            row[22] = datos[22].ToString().Trim().ToUpper();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "MonedaDR, ";
                        }

                    // TipoCambioDR is copied as text into a double column, so the DataTable
                    // converts it. Text it cannot convert makes the assignment throw, which ends
                    // the reading of the file, and in the loaders the whole load, rather than
                    // flagging the record.
                    if (datos[23] != null)
                        if (!string.IsNullOrEmpty(datos[23].ToString().Trim()))
                            row[23] = datos[23].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Tipo de Cambio DR, ";
                        }

                    if (datos[24] != null)
                        if (!string.IsNullOrEmpty(datos[24].ToString().Trim()))
                            row[24] = datos[24].ToString().Trim();

                    // ImporteFactura and SaldoFactura may be blank but must parse when present.
                    // ImportePagado must be present and must parse.
                    if (datos[25] != null)
                        if (!string.IsNullOrEmpty(datos[25].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(datos[25].ToString(), out _Number))
                                row[25] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Importe factura] " + txt_campos_req;
                            }
                        }

                    if (datos[26] != null)
                        if (!string.IsNullOrEmpty(datos[26].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(datos[26].ToString(), out _Number))
                                row[26] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Importe pagado] " + txt_campos_req;

                            }
                        }
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Importe Pagado, ";
                        }

                    if (datos[27] != null)
                        if (!string.IsNullOrEmpty(datos[27].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(datos[27].ToString(), out _Number))
                                row[27] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Saldo factura] " + txt_campos_req;
                            }
                        }

                    if (datos[28] != null)
                        if (!string.IsNullOrEmpty(datos[28].ToString().Trim()))
                            row[28] = datos[28].ToString().Trim();

                    if (datos[29] != null)
                        if (!string.IsNullOrEmpty(datos[29].ToString().Trim()))
                            row[29] = datos[29].ToString().Trim();

                    // Column 30 records the source file name, column 31 the error flag, and column
                    // 32 either "OK" or the joined notes.
                    row[30] = archivo;
                    row[31] = HasError;
                    // Substring drops only the last character, the trailing space, so the message
                    // keeps its final comma, e.g. "Campos requeridos faltantes: [Error de
                    // conversion de Tipo de Cambio] Moneda,". A conversion error on its own ends
                    // in "]".
                    row[32] = HasError ? string.Format("Campos requeridos faltantes: {0}", txt_campos_req.Substring(0, txt_campos_req.Length - 1)) : "OK";

                    // Rows loaded from files get NUM_DOC 0.
                    row["NUM_DOC"] = 0;

                    // A length above 32 means at least 31 fields: field 30 goes to MetodoPago as
                    // it is, and field 31, trimmed, to Comentarios. With exactly 30 fields both
                    // columns stay DBNull and field 30 is dropped.
                    if (datos.Length > 32)
                    {
                        row["MetodoPago"] = datos[30];

                        if (datos[31] != null)
                        {
                            row["Comentarios"] = datos[31].Trim();
                        }
                    }


                    dtLayoutPagos.Rows.Add(row);
                    // AcceptChanges after each add leaves every row Unchanged, so RowState cannot
                    // tell loaded rows apart.
                    dtLayoutPagos.AcceptChanges();
                    txt_campos_req = "";
                }
                else
                {
                    // Reached when the version passes but the record has fewer than 29 fields.
                    // Only No, the file name, HasError set to true and "Valores incompletos" are
                    // filled.
                    row = dtLayoutPagos.NewRow();
                    row[0] = count++;
                    row[30] = archivo;
                    row[31] = true;
                    row[32] = "Valores incompletos";



                    dtLayoutPagos.Rows.Add(row);
                    dtLayoutPagos.AcceptChanges();
                }

                // HasError accumulates over the file's company rows, so one rejected row sends the
                // whole file to the error folder.
                if (resultInfo.IsItCompany)
                {
                    // row[31] is read back from the row itself, so this covers both the full
                    // record and the short one.
                    if (Convert.ToBoolean(row[31]))
                    {
                        resultInfo.HasError = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CreateRow: {0}", ex.Message));
            }
           
        }

        /// <summary>
        /// Validates rows already held in a DataTable that uses the same index layout as a split
        /// line. Column 1 is the version, 2 to 29 are the fields, 30 is MetodoPago and 31 is
        /// Comentarios, so the input needs at least 32 columns. Unlike the file path, it has no
        /// length check, records no source file, queues no file and fires only REFRESHSOURCE;
        /// errors are rethrown rather than reported as events.
        /// </summary>
        public void CreateRowSQL (DataTable datos)
        {
            try
            {
                resultInfo = new CLS_Result_Info();
                CargarEstructuraTabla();

                DataRow row;
                bool HasError;
                string txt_campos_req;
                double _Number;
                string[] _validVersion = new[] { "1.0", "1.2", "2.0" };
                // count starts at 0 and is raised before use. Numbering therefore starts at 1 as
                // in the file path, and skipped rows leave no gaps.
                int count = 0;

                foreach (DataRow dr in datos.Rows)
                {
                    // A row with an unknown version is skipped without a row or a number; the
                    // remaining rows are still read.
                    if (!_validVersion.Any(dr[1].ToString().Contains))
                    {
                        continue;
                    }

                    // These resets are needed here because the variables live across loop
                    // iterations, whereas in CreateRow they are locals of each call.
                    HasError = false;
                    txt_campos_req = "";
                    resultInfo.IsItCompany = true;
                    count++;

                    row = dtLayoutPagos.NewRow();
                    row[0] = count;



                    // Database nulls arrive as DBNull.Value, not null, and their ToString is
                    // empty, so the blank tests below treat them as missing values.
                    if (dr[2] != null && dr[10] != null)
                    {
                        if (EsMultiempresa && dtEmpresas != null && dtEmpresas.Rows.Count > 0)
                        {
                            // Same RFC rule as in CreateRow. In multi-company mode the trimmed,
                            // upper-cased value must match an RFC in dtEmpresas; otherwise it must
                            // match CompanyInfo.Rfc.
                            DataRow[] rcol = dtEmpresas.Select(string.Format("RFC = '{0}'", dr[2].ToString().Trim().ToUpper().Replace("'", "''")));
                            if (rcol == null || rcol.Length == 0)
                            {
                                HasError = true;
                                txt_campos_req += "RFC no pertenece a la empresa, ";
                                resultInfo.IsItCompany = false;
                            }
                        }
                        else
                        {
                            if (CompanyInfo.Rfc.ToUpper().Trim() != dr[2].ToString().Trim().ToUpper())
                            {
                                HasError = true;
                                txt_campos_req += "RFC no pertenece a la empresa, ";
                                resultInfo.IsItCompany = false;
                            }
                        }
                    }
                    else
                    {
                        HasError = true;
                        txt_campos_req += "RFC Empresa Obligatorio, ";
                    }

                    if (dr[1] != null)
                        if (!string.IsNullOrEmpty(dr[1].ToString().Trim()))
                            row[1] = dr[1].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req = "Version, ";
                        }

                    if (dr[2] != null)
                        if (!string.IsNullOrEmpty(dr[2].ToString().Trim()))
                            row[2] = dr[2].ToString().Trim().ToUpper();

                    if (dr[3] != null)
                        if (!string.IsNullOrEmpty(dr[3].ToString().Trim()))
                            row[3] = dr[3].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Origen Comprobante, ";
                        }

                    if (dr[4] != null)
                        if (!string.IsNullOrEmpty(dr[4].ToString().Trim()))
                            row[4] = dr[4].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "TipoComprobante, ";
                        }

                    if (dr[5] != null)
                        if (!string.IsNullOrEmpty(dr[5].ToString().Trim()))
                            row[5] = dr[5].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "No. Documento de Pago, ";
                        }


                    if (dr[6] != null)
                        if (!string.IsNullOrEmpty(dr[6].ToString().Trim()))
                            row[6] = dr[6].ToString().Trim();

                    if (dr[7] != null)
                        if (!string.IsNullOrEmpty(dr[7].ToString().Trim()))
                            row[7] = dr[7].ToString().Trim();

                    if (dr[8] != null)
                        if (!string.IsNullOrEmpty(dr[8].ToString().Trim()))
                            row[8] = dr[8].ToString().Trim().ToUpper();

                    if (dr[9] != null)
                        if (!string.IsNullOrEmpty(dr[9].ToString().Trim()))
                            row[9] = dr[9].ToString().Trim();

                    if (dr[10] != null)
                        if (!string.IsNullOrEmpty(dr[10].ToString().Trim()))
                            row[10] = dr[10].ToString().Trim().ToUpper();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "RFC Receptor, ";
                        }

                    if (dr[11] != null)
                        if (!string.IsNullOrEmpty(dr[11].ToString().Trim()))
                            row[11] = dr[11].ToString().Trim();

                    if (dr[12] != null)
                        if (!string.IsNullOrEmpty(dr[12].ToString().Trim()))
                            row[12] = dr[12].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Fecha Pago, ";
                        }

                    if (dr[13] != null)
                        if (!string.IsNullOrEmpty(dr[13].ToString().Trim()))
                            row[13] = dr[13].ToString().Trim();
                        else
                        {
                            if (dr[1].ToString().Contains("2."))
                            {
                                HasError = true;
                                txt_campos_req += "Forma de pago, ";
                            }
                        }

                    if (dr[14] != null)
                        if (!string.IsNullOrEmpty(dr[14].ToString().Trim()))
                            row[14] = dr[14].ToString().Trim().ToUpper();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Moneda, ";
                        }

                    if (dr[15] != null)
                        if (!string.IsNullOrEmpty(dr[15].ToString().Trim()))
                        {
                            _Number = 0;
                            // A numeric source column is turned into text with the current culture
                            // and parsed back with the same culture.
                            if (Double.TryParse(dr[15].ToString(), out _Number))
                                row[15] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Tipo de Cambio] " + txt_campos_req;

                            }
                        }
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Tipo de Cambio, ";
                        }

                    if (dr[16] != null)
                        if (!string.IsNullOrEmpty(dr[16].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(dr[16].ToString(), out _Number))
                                row[16] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Monto Pago] " + txt_campos_req;

                            }
                        }
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Monto Pago, ";
                        }

                    if (dr[17] != null)
                        if (!string.IsNullOrEmpty(dr[17].ToString().Trim()))
                            row[17] = dr[17].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Fecha Registro, ";
                        }

                    if (dr[18] != null)
                        if (!string.IsNullOrEmpty(dr[18].ToString().Trim()))
                            row[18] = dr[18].ToString().Trim();
                        else
                        {
                            if (dr[20] == null || string.IsNullOrEmpty(dr[20].ToString().Trim()))
                            {
                                HasError = true;
                                txt_campos_req += "Al no tener valor el UUID Factura la Serie Factura es obligatorio, ";
                            }
                        }

                    if (dr[19] != null)
                        if (!string.IsNullOrEmpty(dr[19].ToString().Trim()))
                            row[19] = dr[19].ToString().Trim();
                        else
                        {
                            if (dr[20] == null || string.IsNullOrEmpty(dr[20].ToString().Trim()))
                            {
                                HasError = true;
                                txt_campos_req += "Al no tener valor el UUID Factura el Folio Factura es obligatorio, ";
                            }
                        }

                    if (dr[20] != null)
                        if (!string.IsNullOrEmpty(dr[20].ToString().Trim()))
                            row[20] = dr[20].ToString().Trim().ToUpper();
                        else
                        {
                            if (dr[18] == null || string.IsNullOrEmpty(dr[18].ToString().Trim()) || dr[19] == null || string.IsNullOrEmpty(dr[19].ToString().Trim()))
                            {
                                HasError = true;
                                txt_campos_req += "Al no tener valor Serie y Folio Factura el UUID Factura es obligatorio, ";
                            }
                        }

                    if (dr[21] != null)
                        if (!string.IsNullOrEmpty(dr[21].ToString().Trim()))
                            row[21] = dr[21].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Fecha,  ";
                        }

                    if (dr[22] != null)
                        if (!string.IsNullOrEmpty(dr[22].ToString().Trim()))
                            row[22] = dr[22].ToString().Trim().ToUpper();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "MonedaDR, ";
                        }

                    if (dr[23] != null)
                        if (!string.IsNullOrEmpty(dr[23].ToString().Trim()))
                            row[23] = dr[23].ToString().Trim();
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Tipo de Cambio DR, ";
                        }

                    if (dr[24] != null)
                        if (!string.IsNullOrEmpty(dr[24].ToString().Trim()))
                            row[24] = dr[24].ToString().Trim();

                    if (dr[25] != null)
                        if (!string.IsNullOrEmpty(dr[25].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(dr[25].ToString(), out _Number))
                                row[25] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Importe factura] " + txt_campos_req;
                            }
                        }

                    if (dr[26] != null)
                        if (!string.IsNullOrEmpty(dr[26].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(dr[26].ToString(), out _Number))
                                row[26] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Importe pagado] " + txt_campos_req;

                            }
                        }
                        else
                        {
                            HasError = true;
                            txt_campos_req += "Importe Pagado, ";
                        }

                    if (dr[27] != null)
                        if (!string.IsNullOrEmpty(dr[27].ToString().Trim()))
                        {
                            _Number = 0;
                            if (Double.TryParse(dr[27].ToString(), out _Number))
                                row[27] = _Number;
                            else
                            {
                                HasError = true;
                                txt_campos_req = "[Error de conversion de Saldo factura] " + txt_campos_req;
                            }
                        }
                       
                    if (dr[28] != null)
                        if (!string.IsNullOrEmpty(dr[28].ToString().Trim()))
                            row[28] = dr[28].ToString().Trim();

                    if (dr[29] != null)
                        if (!string.IsNullOrEmpty(dr[29].ToString().Trim()))
                            row[29] = dr[29].ToString().Trim();
                    
                    // No source file is recorded for rows that come from a table.
                    row[30] = "";
                    row[31] = HasError;
                    row[32] = HasError ? string.Format("Campos requeridos faltantes: {0}", txt_campos_req.Substring(0, txt_campos_req.Length - 1)) : "OK";
                    // dr[30] is copied without a blank check, so DBNull stays DBNull. Comentarios
                    // is trimmed text, which is empty for a database null.
                    row["MetodoPago"] = dr[30];
                    if (dr[31] != null)
                    {
                        row["Comentarios"] = dr[31].ToString().Trim();
                    }

                    dtLayoutPagos.Rows.Add(row);
                    dtLayoutPagos.AcceptChanges();
                    txt_campos_req = "";

                    if (resultInfo.IsItCompany)
                    {
                        if (Convert.ToBoolean(row[31]))
                        {
                            resultInfo.HasError = true;
                        }
                    }

                }
                // ErrorLoad is true when any company row was rejected, combined with any earlier
                // load.
                resultInfo.ErrorLoad = (resultInfo.HasError || resultInfo.ErrorLoad);

                // Only REFRESHSOURCE is fired. The caller receives no BEGIN or FINISHED, and
                // errors surface as the rethrown exception.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "REFRESHSOURCE",
                    TableValue = dtLayoutPagos,
                });

            }
            catch (Exception ex)
            {

                throw new Exception(string.Format("CreateRow: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds a new 36-column table. Columns 0 to 32 are written by position in CreateRow and
        /// CreateRowSQL and the last three by name, so inserting a column before position 33 shifts
        /// every positional write.
        /// </summary>
        private void CargarEstructuraTabla()
        {
            dtLayoutPagos = new DataTable();
            dtLayoutPagos.Columns.Add("No", typeof(int));
            dtLayoutPagos.Columns.Add("Version");
            dtLayoutPagos.Columns.Add("RFCEmisor");
            dtLayoutPagos.Columns.Add("OrigenComprobante");
            dtLayoutPagos.Columns.Add("TipoComprobante");
            dtLayoutPagos.Columns.Add("NoDocumentoPago");
            dtLayoutPagos.Columns.Add("SeriePago");
            dtLayoutPagos.Columns.Add("FolioPago");
            dtLayoutPagos.Columns.Add("UUIDPago");
            dtLayoutPagos.Columns.Add("ClaveProveedor");
            dtLayoutPagos.Columns.Add("RFCProveedor");
            dtLayoutPagos.Columns.Add("RazonSocialProveedor");
            dtLayoutPagos.Columns.Add("FechaPago");
            dtLayoutPagos.Columns.Add("FormaPago");
            dtLayoutPagos.Columns.Add("Moneda");
            // Columns without a type hold strings. The six double columns convert what is assigned
            // to them and reject text they cannot convert.
            dtLayoutPagos.Columns.Add("TipoCambio", typeof(double));
            dtLayoutPagos.Columns.Add("MontoPago", typeof(double));
            dtLayoutPagos.Columns.Add("FechaRegistro");
            dtLayoutPagos.Columns.Add("SerieFactura");
            dtLayoutPagos.Columns.Add("FolioFactura");
            dtLayoutPagos.Columns.Add("UUIDFactura");
            dtLayoutPagos.Columns.Add("FechaFacturacion");
            dtLayoutPagos.Columns.Add("MonedaDR");
            dtLayoutPagos.Columns.Add("TipoCambioDR", typeof(double));
            dtLayoutPagos.Columns.Add("Parcialidad");
            dtLayoutPagos.Columns.Add("ImporteFactura", typeof(double));
            dtLayoutPagos.Columns.Add("ImportePagado", typeof(double));
            dtLayoutPagos.Columns.Add("SaldoFactura", typeof(double));
            dtLayoutPagos.Columns.Add("Departamento");
            dtLayoutPagos.Columns.Add("ReferenciaERP");
            dtLayoutPagos.Columns.Add("NombreArchivoOrigen");
            // HasError is typed bool; CreateRow reads it back with Convert.ToBoolean.
            dtLayoutPagos.Columns.Add("HasError", typeof(bool));
            dtLayoutPagos.Columns.Add("Observaciones");
            dtLayoutPagos.Columns.Add("NUM_DOC", typeof(int));
            dtLayoutPagos.Columns.Add("MetodoPago");
            dtLayoutPagos.Columns.Add("Comentarios");
        }
        
        /// <summary>
        /// Writes every row of dtPagos, pipe-joined in column order and with no header, to a file
        /// named after CompanyInfo.Rfc in ExitososPath, replacing its previous content. A null or
        /// empty table writes nothing and leaves any earlier file as it was.
        /// </summary>
        public void CreateTXTPagosERPNoEmitidos(DataTable dtPagos)
        {
            try
            {
                if (dtPagos != null && dtPagos.Rows.Count > 0)
                {
                    // For example, with ExitososPath "out" and RFC "ABC" the file is out\ABC.txt.
                    string _fileTXT = string.Format("{0}\\{1}.txt", ConfigInfo.ExitososPath, CompanyInfo.Rfc);


                    try
                    {
                        // If the delete fails, the error is ignored; the StreamWriter below still
                        // truncates the file when it can open it.
                        if (File.Exists(_fileTXT))
                            File.Delete(_fileTXT);
                    }
                    catch { /*Si existe algun conflicto al tratar de eliminar el txt avanzara sin verificar*/ }

                    CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                    {
                        StepCustom = "PROGRAMMESSAGE",
                        MssgGral = "Generando Archivo TXT",
                    });

                    #region V0.3
                    // StreamWriter writes UTF-8 without a byte order mark.
                    using (StreamWriter sw = new StreamWriter(_fileTXT))
                    {
                        int count_sv = 1;
                        foreach (DataRow dr in dtPagos.Rows)
                        {
                            // A SHOWSPLASH event fires for each row with its position, such as
                            // "Guardando registros 3 de 10".
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                            {
                                StepCustom = "SHOWSPLASH",
                                MssgGral = "Por favor espere...",
                                MssgDet = string.Format("Guardando registros {0} de {1}",count_sv, dtPagos.Rows.Count)
                            });
                            // String.Join turns each item into text: DBNull becomes empty, doubles
                            // use the current culture, and the bool flag becomes True or False.
                            string line = String.Join("|", dr.ItemArray);
                            sw.WriteLine(line);
                            count_sv++;
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {

                throw new Exception(string.Format("CreateTXTPagosERPNoEmitidos: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Fetches reconciliation data for Tipo. It writes ResumenGlobal.csv from the first table
        /// and DetalladoGlobal.csv from the second, both in the ExitososPath of the configuration
        /// read from the current project, not the ConfigInfo field. Nothing is caught here, so any
        /// failure reaches the caller.
        /// </summary>
        public void CreateFileCsv(string Tipo)
        {
            CLS_PagoConciliado_BAL objPagoConciliadoBAL = new CLS_PagoConciliado_BAL();
            CLS_ConfigERP_BAL objConfigERPBAL = new CLS_ConfigERP_BAL();
            CLS_ConfigERPInfo objConfigERPInfo = objConfigERPBAL.GetEntityObjectTopOne();
            // The dataset must hold the summary at index 0 and the detail at index 1.
            DataSet _ds_Conciliacion = objPagoConciliadoBAL.GetConciliacionPagos("", "", Tipo, "", "","NO");

            // The summary is reshaped first, and that step removes the Facturas relation, so the
            // relation is already gone when the detail table drops its NUM_DOC column.
            DataTable table = OrderTablesResumen(_ds_Conciliacion.Tables[0], "Resumen");
            var _path = string.Format("{0}\\{1}.csv", objConfigERPInfo.ExitososPath, "ResumenGlobal");
            CSVResumenPagos(table, _path, "R");

            DataTable table2 = OrderTablesResumen(_ds_Conciliacion.Tables[1], "Detalle");
            var _path2 = string.Format("{0}\\{1}.csv", objConfigERPInfo.ExitososPath, "DetalladoGlobal");
            CSVResumenPagos(table2, _path2, "D");
        }

        /// <summary>
        /// Writes a CSV whose first line holds the column names and whose rows are comma-joined
        /// ItemArray values without quoting. Commas in the listed columns are replaced by spaces in
        /// the rows of Dt itself, so "Alfa, Beta" becomes "Alfa  Beta". A tipo of "R" selects the
        /// summary column list and any other value the detail list; a listed column missing from Dt
        /// makes the call throw.
        /// </summary>
        public void CSVResumenPagos(DataTable Dt, string path, string tipo)
        {
            StringBuilder _sb = new StringBuilder();
            // The header uses the column names in their current order, which OrderTablesResumen
            // has set.
            IEnumerable<string> _columnNames = Dt.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            _sb.AppendLine(string.Join(",", _columnNames));
            foreach (DataRow row in Dt.Rows)
            {
                if (tipo == "R")
                {
                    row["Selection"] = row["Selection"].ToString().Replace(",", " ");
                    row["No"] = row["No"].ToString().Replace(",", " ");
                    row["NoDocumentoPago"] = row["NoDocumentoPago"].ToString().Replace(",", " ");
                    row["RFCEmpresa"] = row["RFCEmpresa"].ToString().Replace(",", " ");
                    row["Clave"] = row["Clave"].ToString().Replace(",", " ");
                    row["RFC"] = row["RFC"].ToString().Replace(",", " ");
                    row["RazonSocial"] = row["RazonSocial"].ToString().Replace(",", " ");
                    row["FechaPago"] = row["FechaPago"].ToString().Replace(",", " ");
                    row["FormaPago"] = row["FormaPago"].ToString().Replace(",", " ");
                    row["Moneda"] = row["Moneda"].ToString().Replace(",", " ");
                    row["TipoComprobante"] = row["TipoComprobante"].ToString().Replace(",", " ");
                    row["TipoCambio"] = row["TipoCambio"].ToString().Replace(",", " ");
                    row["SeriePago"] = row["SeriePago"].ToString().Replace(",", " ");
                    row["FolioPago"] = row["FolioPago"].ToString().Replace(",", " ");
                    row["UUIDPago"] = row["UUIDPago"].ToString().Replace(",", " ");
                    row["RFCReceptorSAT"] = row["RFCReceptorSAT"].ToString().Replace(",", " ");
                    row["RFCEmisorSAT"] = row["RFCEmisorSAT"].ToString().Replace(",", " ");
                    row["NombreEmisorSAT"] = row["NombreEmisorSAT"].ToString().Replace(",", " ");
                    row["UUIDPagoSAT"] = row["UUIDPagoSAT"].ToString().Replace(",", " ");
                    row["FechaPagoSAT"] = row["FechaPagoSAT"].ToString().Replace(",", " ");
                    row["FechaFacturacionSAT"] = row["FechaFacturacionSAT"].ToString().Replace(",", " ");
                    row["FechaTimbradoSAT"] = row["FechaTimbradoSAT"].ToString().Replace(",", " ");
                    row["MonedaSAT"] = row["MonedaSAT"].ToString().Replace(",", " ");
                    row["ExisteSAT"] = row["ExisteSAT"].ToString().Replace(",", " ");
                    row["DatosCorrectos"] = row["DatosCorrectos"].ToString().Replace(",", " ");
                    row["ExisteEmpresa"] = row["ExisteEmpresa"].ToString().Replace(",", " ");
                    row["Notificar"] = row["Notificar"].ToString().Replace(",", " ");
                    row["CorreoProveedor"] = row["CorreoProveedor"].ToString().Replace(",", " ");
                    row["Plantilla1"] = row["Plantilla1"].ToString().Replace(",", " ");
                    row["Plantilla2"] = row["Plantilla2"].ToString().Replace(",", " ");
                    row["Plantilla3"] = row["Plantilla3"].ToString().Replace(",", " ");
                    row["Plantilla4"] = row["Plantilla4"].ToString().Replace(",", " ");
                    row["Plantilla5"] = row["Plantilla5"].ToString().Replace(",", " ");
                    row["Plantilla6"] = row["Plantilla6"].ToString().Replace(",", " ");
                    row["Mensajes"] = row["Mensajes"].ToString().Replace(",", " ");
                    row["Errores"] = row["Errores"].ToString().Replace(",", " ");
                    row["EstatusPagoSAT"] = row["EstatusPagoSAT"].ToString().Replace(",", " ");
                    _sb.AppendLine(string.Join(",", row.ItemArray));
                }
                else
                {
                    row["Selection"] = row["Selection"].ToString().Replace(",", " ");
                    row["NoDocumentoPago"] = row["NoDocumentoPago"].ToString().Replace(",", " ");
                    row["RFCEmpresa"] = row["RFCEmpresa"].ToString().Replace(",", " ");
                    row["Clave"] = row["Clave"].ToString().Replace(",", " ");
                    row["RFC"] = row["RFC"].ToString().Replace(",", " ");
                    row["RazonSocial"] = row["RazonSocial"].ToString().Replace(",", " ");
                    row["FechaPago"] = row["FechaPago"].ToString().Replace(",", " ");
                    row["FormaPago"] = row["FormaPago"].ToString().Replace(",", " ");
                    row["Moneda"] = row["Moneda"].ToString().Replace(",", " ");
                    row["TipoComprobante"] = row["TipoComprobante"].ToString().Replace(",", " ");
                    row["MetodoPago"] = row["MetodoPago"].ToString().Replace(",", " ");
                    row["TipoCambio"] = row["TipoCambio"].ToString().Replace(",", " ");
                    row["SeriePago"] = row["SeriePago"].ToString().Replace(",", " ");
                    row["FolioPago"] = row["FolioPago"].ToString().Replace(",", " ");
                    row["UUIDPago"] = row["UUIDPago"].ToString().Replace(",", " ");
                    row["SerieFactura"] = row["SerieFactura"].ToString().Replace(",", " ");
                    row["FolioFactura"] = row["FolioFactura"].ToString().Replace(",", " ");
                    row["UUIDFactura"] = row["UUIDFactura"].ToString().Replace(",", " ");
                    row["MonedaDR"] = row["MonedaDR"].ToString().Replace(",", " ");
                    row["Parcialidad"] = row["Parcialidad"].ToString().Replace(",", " ");
                    row["Departamento"] = row["Departamento"].ToString().Replace(",", " ");
                    row["ReferenciaERP"] = row["ReferenciaERP"].ToString().Replace(",", " ");
                    row["FechaRegistro"] = row["FechaRegistro"].ToString().Replace(",", " ");
                    row["FechaFacturacion"] = row["FechaFacturacion"].ToString().Replace(",", " ");
                    row["Comentarios"] = row["Comentarios"].ToString().Replace(",", " ");
                    row["RFCReceptorSAT"] = row["RFCReceptorSAT"].ToString().Replace(",", " ");
                    row["RFCEmisorSAT"] = row["RFCEmisorSAT"].ToString().Replace(",", " ");
                    row["NombreEmisorSAT"] = row["NombreEmisorSAT"].ToString().Replace(",", " ");
                    row["UUIDPagoSAT"] = row["UUIDPagoSAT"].ToString().Replace(",", " ");
                    row["FechaPagoSAT"] = row["FechaPagoSAT"].ToString().Replace(",", " ");
                    row["MonedaSAT"] = row["MonedaSAT"].ToString().Replace(",", " ");
                    row["UUIDFacturaSAT"] = row["UUIDFacturaSAT"].ToString().Replace(",", " ");
                    row["FechaFacturacionSAT"] = row["FechaFacturacionSAT"].ToString().Replace(",", " ");
                    row["FechaTimbradoSAT"] = row["FechaTimbradoSAT"].ToString().Replace(",", " ");
                    row["MonedaDRSAT"] = row["MonedaDRSAT"].ToString().Replace(",", " ");
                    row["ValidarExistencia"] = row["ValidarExistencia"].ToString().Replace(",", " ");
                    row["DatosCorrectos"] = row["DatosCorrectos"].ToString().Replace(",", " ");
                    row["ExisteEmpresa"] = row["ExisteEmpresa"].ToString().Replace(",", " ");
                    row["Errores"] = row["Errores"].ToString().Replace(",", " ");
                    row["Mensajes"] = row["Mensajes"].ToString().Replace(",", " ");
                    row["EstatusPagoSAT"] = row["EstatusPagoSAT"].ToString().Replace(",", " ");
                    _sb.AppendLine(string.Join(",", row.ItemArray));
                }   
            }
            // Encoding.UTF8 makes File.WriteAllText start the file with a byte order mark, and an
            // existing file is overwritten.
            File.WriteAllText(path, _sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Reshapes a reconciliation table in place and returns the same instance. It adds a
        /// Selection column set to "False", puts columns in report order and drops helper columns.
        /// In the summary it also numbers the rows and adds six Plantilla flags. Any named column
        /// that is absent, apart from the two checked with Contains, makes the call throw.
        /// </summary>
        public DataTable OrderTablesResumen(DataTable tmp, string TipoReporte)
        {
            // Any TipoReporte other than "Resumen" takes the detail branch.
            if (TipoReporte=="Resumen")
            {
                // The SetOrdinal calls run from position 0 upward. Moving a column to position k
                // only shifts columns at k and above, so positions already placed stay put.
                // Removals in between, such as OrigenComprobante, work because the removed column
                // sits above the placed ones.
                tmp.Columns.Add("Selection").SetOrdinal(0);
                tmp.Columns.Add("No", typeof(int)).SetOrdinal(1);
                tmp.Columns["NoDocumentoPago"].SetOrdinal(2);
                tmp.Columns["RFCEmpresa"].SetOrdinal(3);
                tmp.Columns["Clave"].SetOrdinal(4);
                tmp.Columns["RFC"].SetOrdinal(5);
                tmp.Columns["RazonSocial"].SetOrdinal(6);
                tmp.Columns["FechaPago"].SetOrdinal(7);
                tmp.Columns["FormaPago"].SetOrdinal(8);
                tmp.Columns["Moneda"].SetOrdinal(9);
                tmp.Columns["TipoComprobante"].SetOrdinal(10);
                tmp.Columns.Remove("OrigenComprobante");
                tmp.Columns["TipoCambio"].SetOrdinal(11);
                tmp.Columns["MontoPago"].SetOrdinal(12);
                tmp.Columns["SeriePago"].SetOrdinal(13);
                tmp.Columns["FolioPago"].SetOrdinal(14);
                tmp.Columns["UUIDPago"].SetOrdinal(15);
                tmp.Columns["RFCReceptorSAT"].SetOrdinal(16);
                tmp.Columns["RFCEmisorSAT"].SetOrdinal(17);
                tmp.Columns["NombreEmisorSAT"].SetOrdinal(18);
                tmp.Columns["UUIDPagoSAT"].SetOrdinal(19);
                tmp.Columns["FechaPagoSAT"].SetOrdinal(20);
                tmp.Columns["FechaFacturacionSAT"].SetOrdinal(21);
                tmp.Columns["FechaTimbradoSAT"].SetOrdinal(22);
                tmp.Columns["MonedaSAT"].SetOrdinal(23);
                tmp.Columns["MontoPagoSAT"].SetOrdinal(24);
                tmp.Columns["ExisteSAT"].SetOrdinal(25);
                tmp.Columns["DatosCorrectos"].SetOrdinal(26);
                tmp.Columns["ExisteEmpresa"].SetOrdinal(27);
                tmp.Columns["Notificar"].SetOrdinal(28);
                tmp.Columns["CorreoProveedor"].SetOrdinal(29);
                tmp.Columns.Add("Plantilla1", typeof(string)).SetOrdinal(30);
                tmp.Columns.Add("Plantilla2", typeof(string)).SetOrdinal(31);
                tmp.Columns.Add("Plantilla3", typeof(string)).SetOrdinal(32);
                tmp.Columns.Add("Plantilla4", typeof(string)).SetOrdinal(33);
                tmp.Columns.Add("Plantilla5", typeof(string)).SetOrdinal(34);
                tmp.Columns.Add("Plantilla6", typeof(string)).SetOrdinal(35);
                tmp.Columns["Mensajes"].SetOrdinal(36);
                tmp.Columns.Add("Errores", typeof(string)).SetOrdinal(37);
                tmp.Columns["EstatusPagoSAT"].SetOrdinal(38);

                int no = 0;
                foreach (DataRow dr in tmp.Rows)
                {
                    // No counts rows from 1 in their current order.
                    dr["No"] = ++no;
                    dr["Selection"] = "False";

                    // Each flag tests whether Plantillas contains the digit anywhere. "2,5" gives
                    // SI for Plantilla2 and Plantilla5 and NO for the rest, and a value such as
                    // "12" sets both 1 and 2.
                    dr["Plantilla1"] = dr["Plantillas"].ToString().Contains("1") ? "SI" : "NO";
                    dr["Plantilla2"] = dr["Plantillas"].ToString().Contains("2") ? "SI" : "NO";
                    dr["Plantilla3"] = dr["Plantillas"].ToString().Contains("3") ? "SI" : "NO";
                    dr["Plantilla4"] = dr["Plantillas"].ToString().Contains("4") ? "SI" : "NO";
                    dr["Plantilla5"] = dr["Plantillas"].ToString().Contains("5") ? "SI" : "NO";
                    dr["Plantilla6"] = dr["Plantillas"].ToString().Contains("6") ? "SI" : "NO";
                    // Errores gets the same text as Mensajes.
                    dr["Errores"] = dr["Mensajes"];
                }
                // Plantillas is removed only after the loop, because the loop still reads it.
                tmp.Columns.Remove("TipoCambioSAT"); 
                tmp.Columns.Remove("CambioEstatus");
                tmp.Columns.Remove("Obligatorio");
                tmp.Columns.Remove("SustitucionPago");
                tmp.Columns.Remove("Plantillas");
                // The Facturas child relation is removed before NUM_DOC is dropped, since
                // DataColumnCollection.Remove refuses a column that takes part in a relation.
                // Removing a relation name that the table does not have throws.
                tmp.Columns["NUM_DOC"].ColumnMapping = MappingType.Hidden;
                tmp.Columns["NUM_DOC"].Table.ChildRelations.Remove("Facturas");
                tmp.Columns.Remove("NUM_DOC"); 
            }          
            else
            {
                // The detail keeps no No column; Selection is added at position 0 as in the
                // summary.
                tmp.Columns.Add("Selection").SetOrdinal(0);
                tmp.Columns["NoDocumentoPago"].SetOrdinal(1);
                tmp.Columns["RFCEmpresa"].SetOrdinal(2);
                tmp.Columns["Clave"].SetOrdinal(3);
                tmp.Columns["RFC"].SetOrdinal(4);
                tmp.Columns["RazonSocial"].SetOrdinal(5);
                tmp.Columns["FechaPago"].SetOrdinal(6);
                tmp.Columns["FormaPago"].SetOrdinal(7);
                tmp.Columns["Moneda"].SetOrdinal(8);
                tmp.Columns["TipoComprobante"].SetOrdinal(9);
                tmp.Columns.Remove("OrigenComprobante");
                tmp.Columns["MetodoPago"].SetOrdinal(10);
                tmp.Columns["TipoCambio"].SetOrdinal(11);
                tmp.Columns["MontoPago"].SetOrdinal(12);
                tmp.Columns["SeriePago"].SetOrdinal(13);
                tmp.Columns["FolioPago"].SetOrdinal(14);
                tmp.Columns["UUIDPago"].SetOrdinal(15);
                tmp.Columns["SerieFactura"].SetOrdinal(16);
                tmp.Columns["FolioFactura"].SetOrdinal(17);
                tmp.Columns["UUIDFactura"].SetOrdinal(18);
                tmp.Columns.Remove("Obligatorio");
                tmp.Columns.Remove("CorreoProveedor");
                tmp.Columns.Remove("Plantillas");
                tmp.Columns["MonedaDR"].SetOrdinal(19);
                tmp.Columns["Parcialidad"].SetOrdinal(20);
                tmp.Columns["Departamento"].SetOrdinal(21);
                tmp.Columns["ReferenciaERP"].SetOrdinal(22);
                tmp.Columns["FechaRegistro"].SetOrdinal(23);
                tmp.Columns["FechaFacturacion"].SetOrdinal(24);
                tmp.Columns["ImporteFactura"].SetOrdinal(25);
                tmp.Columns["ImportePagado"].SetOrdinal(26);
                tmp.Columns["SaldoFactura"].SetOrdinal(27);
                tmp.Columns["Comentarios"].SetOrdinal(28);
                tmp.Columns["RFCReceptorSAT"].SetOrdinal(29);
                tmp.Columns["RFCEmisorSAT"].SetOrdinal(30);
                tmp.Columns["NombreEmisorSAT"].SetOrdinal(31);
                tmp.Columns["UUIDPagoSAT"].SetOrdinal(32);
                tmp.Columns["FechaPagoSAT"].SetOrdinal(33);
                tmp.Columns["MonedaSAT"].SetOrdinal(34);
                tmp.Columns["UUIDFacturaSAT"].SetOrdinal(35);
                tmp.Columns["FechaFacturacionSAT"].SetOrdinal(36);
                tmp.Columns["FechaTimbradoSAT"].SetOrdinal(37);
                tmp.Columns["MonedaDRSAT"].SetOrdinal(38);
                tmp.Columns["ImportePagadoSAT"].SetOrdinal(39);
                tmp.Columns["ImporteFacturaSAT"].SetOrdinal(40);
                tmp.Columns.Remove("MetodoPagoSAT");
                // The original Errores column is dropped here, and a new one filled from Mensajes
                // is added at position 46, so the detail's own Errores values are not exported.
                tmp.Columns.Remove("Errores");
                tmp.Columns.Remove("TipoCambioDRSAT");
                tmp.Columns["DiferenciaFactura"].SetOrdinal(41);
                tmp.Columns["DiferenciaPago"].SetOrdinal(42);
                // ExisteSAT is renamed to ValidarExistencia before it is placed, and
                // CSVResumenPagos looks it up by the new name.
                tmp.Columns["ExisteSAT"].ColumnName = "ValidarExistencia";
                tmp.Columns["ValidarExistencia"].SetOrdinal(43);
                tmp.Columns["DatosCorrectos"].SetOrdinal(44);
                tmp.Columns["ExisteEmpresa"].SetOrdinal(45);
                tmp.Columns.Remove("FacturaObligatoria");
                tmp.Columns.Remove("EstatusFacturaSAT");
                tmp.Columns.Remove("EstatusFacturaERPEnSAT");
                tmp.Columns.Remove("SustitucionFactura");
                tmp.Columns.Remove("Notificar");
                tmp.Columns.Remove("ExistePagoSAT");
                tmp.Columns.Remove("TipoCambioSAT");
                // Only these two removals are guarded; every other removal throws when its column
                // is absent.
                if (tmp.Columns.Contains("FacturaObligatoria1"))
                {
                    tmp.Columns.Remove("FacturaObligatoria1");
                }
                if (tmp.Columns.Contains("CambioEstatus1"))
                {
                    tmp.Columns.Remove("CambioEstatus1");
                }
                tmp.Columns.Remove("CambioEstatus");
                tmp.Columns.Remove("ExisteEmpresaPago");
                tmp.Columns.Remove("DatosCorrectosPago");
                tmp.Columns.Remove("NUM_DOC");
                tmp.Columns.Remove("TipoCambioDR");
                tmp.Columns.Remove("MontoPagoSAT");
                tmp.Columns.Add("Errores").SetOrdinal(46);
                tmp.Columns["Mensajes"].SetOrdinal(47);
                tmp.Columns["EstatusPagoSAT"].SetOrdinal(48);
                // Unlike in the summary, detail rows get no sequence number.
                foreach (DataRow dr in tmp.Rows)
                {
                    dr["Selection"] = "False";
                    dr["Errores"] = dr["Mensajes"].ToString();
                }
            }            
            return tmp;
        }

        /// <summary>
        /// Picks the reader by trial rather than by extension, so a file SpreadsheetGear can open
        /// never reaches ClosedXML. When both readers fail, only the ClosedXML message is passed
        /// on.
        /// </summary>
        private DataSet GetExcelDataSet(string FileName)
        {
            try
            {
                try
                {//Primero intentara extraer datos de la extensión xls
                    return GetExcelData(FileName);
                }
                catch
                {//Si falla intentará extraer datos de la extensión xlsx
                    return GetExcelDataXLSX(FileName);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetExcelDataSet: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reads the workbook through SpreadsheetGear's GetDataSet with the NoColumnTypes flag and
        /// closes it before returning the set. On failure only the message is rethrown.
        /// </summary>
        private DataSet GetExcelData(string FileName)
        {
            IWorkbook workbook = null;
            try
            {
                //Abrimos el excel
                workbook = Factory.GetWorkbook(FileName);

                //Retornamos la extracción de SpreadSheetGear.Data y cerramos el libro
                DataSet ds = workbook.GetDataSet(SpreadsheetGear.Data.GetDataFlags.NoColumnTypes);
                workbook.Close();
                return ds;
            }
            catch (Exception ex)
            {
                workbook = null;
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds one text-only DataTable per worksheet, named after the sheet, inside a DataSet
        /// named after the file. Cell values are stored as their ToString text.
        /// </summary>
        private DataSet GetExcelDataXLSX(string FileName)
        {
            try
            {
                DataSet _dsExcel = null;
                using (var workbook = new XLWorkbook(FileName, XLEventTracking.Disabled))
                {
                    // ClosedXML numbers worksheets from 1, hence the loop bounds below.
                    int worksheetCount = workbook.Worksheets.Count();
                    _dsExcel = new DataSet(Path.GetFileName(FileName));

                    //For a cada worksheet
                    for (int i = 1; i <= worksheetCount; i++)
                    {

                        var worksheet = workbook.Worksheet(i);

                        //nos posicionamos en las celdas con datos
                        int minColumn = 0;
                        int maxColumn = 0;
                        DataTable dtsheet = new DataTable(worksheet.Name); //Create our single table for Excel Sheet

                        //For a cada renglon
                        foreach (var row in worksheet.Rows())
                        {
                            //For a cada celda
                            foreach (var cell in row.Cells())
                            {
                                // minColumn is the column of the first cell the scan meets;
                                // maxColumn is the highest column seen in any row.
                                if (minColumn == 0)
                                    minColumn = cell.Address.ColumnNumber;

                                if (cell.Address.ColumnNumber > maxColumn)
                                    maxColumn = cell.Address.ColumnNumber;
                            }
                        }

                        //creamos las columnas
                        for (int j = 0; j < maxColumn; j++)
                        {
                            dtsheet.Columns.Add("Column_" + j);
                        }

                        //Fill our table with cell data, from minColumn to maxColumn
                        foreach (var row in worksheet.Rows())
                        {
                            // Rows.Add() with no values appends an empty row, which the cell loop
                            // then fills.
                            dtsheet.Rows.Add();
                            int x = 0;
                            foreach (var cell in row.Cells(minColumn, maxColumn))
                            {
                                dtsheet.Rows[dtsheet.Rows.Count - 1][x] = cell.Value.ToString(); //Now the last Row in DataTable is Current Excel Row
                                x++;
                            }
                        }
                        worksheet = null;
                        _dsExcel.Tables.Add(dtsheet);
                    }
                    workbook.Dispose();
                }
                return _dsExcel;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetExcelDataXLSX: {0}", ex.Message));
            }
        }
    
        /// <summary>
        /// Reads the company list from EmpresasAuditaNETConfig.xml. It fills an RFC column for each
        /// Sucursal row by selecting that row's Proyecto and reading the project's company info. It
        /// returns null when the file is absent, when the XML gives fewer than two tables, or when
        /// Sucursal has no rows. A dataset without a Sucursal table makes the indexer return null
        /// and the call throw.
        /// </summary>
        public DataTable CargarEmpresas()
        {
            string _projectid = Config.ProjectCode;
            try
            {
                string _strConfigFile = "EmpresasAuditaNETConfig.xml";
                // A relative name is resolved against the process's current directory, so starting
                // the program from another folder makes the list come back null.
                if (!File.Exists(_strConfigFile))
                    return null;


                DataSet dsConfig = new DataSet();
                dsConfig.ReadXml(_strConfigFile);

                if (dsConfig != null && dsConfig.Tables.Count > 1)
                {
                    if (dsConfig.Tables["Sucursal"].Rows.Count > 0)
                    {
                        // RFC is added to the XML table itself; rows whose lookup below fails keep
                        // DBNull in it.
                        dsConfig.Tables["Sucursal"].Columns.Add("RFC", typeof(string));

                        foreach (DataRow drsuc in dsConfig.Tables["Sucursal"].Rows)
                        {
                            // Proyecto must hold a numeric project id, since VerifySelectProject
                            // converts it with Convert.ToInt32. The company lookup below then runs
                            // while that project's settings are in Config.
                            VerifySelectProject(drsuc["Proyecto"].ToString());
                            CLS_CompaniaBAL objCompaniaBAL = new CLS_CompaniaBAL();
                            CLS_CompaniaInfo objCompaniaInfo = objCompaniaBAL.GetCompaniaInfo();

                            // A null result, or an Id of zero or less, leaves this company without
                            // an RFC, so no record can match it.
                            if (objCompaniaInfo != null && objCompaniaInfo.Id > 0)
                            {
                                drsuc["RFC"] = objCompaniaInfo.Rfc;
                            }
                        }
                        // The table returned is the one inside dsConfig, including its added RFC
                        // column.
                        return dsConfig.Tables["Sucursal"];
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("LoadEmpresas: {0}", ex.Message));
            }
            finally
            {
                // This finally block also runs on the early null returns, so the current project
                // is reselected and its connection tested even when the XML file is missing. An
                // exception thrown here replaces the method's result.
                VerifySelectProject(_projectid.ToString()); //Espre retornar al proyecto principal de multiempresa
            }
        }

        /// <summary>
        /// Multi-company loading. For each row of dtEmpresas it selects that company's project,
        /// reads its ERP configuration, and loads the top-level text files and spreadsheets in its
        /// TxtPath into the one shared table. The project that was current on entry is reselected
        /// in finally.
        /// </summary>
        public void CargarDatosMultiempresa(string filesPath, bool IsFile = false)
        {
            // Captured before anything changes Config, so the finally block can return to this
            // project.
            string _projectid = Config.ProjectCode;
            CargarEstructuraTabla();

            resultInfo = new CLS_Result_Info();

            try {
                    int Count = 0;
                    foreach (DataRow dr in dtEmpresas.Rows)
                    {
                        // Selecting the project rewrites the static Config, and the
                        // CLS_ConfigERP_BAL lookup below then runs under this company's settings.
                        VerifySelectProject(dr["Proyecto"].ToString());

                        CLS_ConfigERP_BAL objConfigBAL = new CLS_ConfigERP_BAL();
                        // A null result or a null TxtPath throws at the Trim below. That ends the
                        // loop for all remaining companies and produces an ERROR event.
                        CLS_ConfigERPInfo Info =  objConfigBAL.GetEntityObjectTopOne();

                        if (!IsFile)
                        {
                        
                            // A company with a blank TxtPath is skipped without any event.
                            if (!string.IsNullOrEmpty(Info.TxtPath.Trim()))
                            {
                                DirectoryInfo d = new DirectoryInfo(Info.TxtPath);
                                // BEGIN fires once for each company that has a folder, so the host
                                // may see several BEGIN events before one FINISHED.
                                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                                {
                                    StepCustom = "BEGIN",
                                });
                                if (d.GetFiles("*.txt").Length != 0 || d.GetFiles("*.xls*").Length != 0)
                                {
                                    // Count adds up over the companies, so FINISHED reports
                                    // success if any company's folder had files.
                                    Count +=  (d.GetFiles("*.txt").Length);
                                    foreach (FileInfo file in d.GetFiles("*.txt"))
                                    {                               
                                        TextToRow(CallBack, file.FullName, file.Name);                             
                                    }

                                    Count = Count + d.GetFiles("*.xls").Length;
                                    foreach (FileInfo file in d.GetFiles("*.xls*"))
                                    {                                                                         
                                        TextToRow(CallBack, file.FullName, file.Name);                                 
                                    }
                                }                           
                            }
                        }
                        else
                        {
                            // With IsFile set, the path list is loaded once, under the first company;
                            // the RFC check accepts every company of dtEmpresas. Count is the list
                            // length.
                            string[] files = filesPath.Split('|');
                            Count = files.Length;
                            foreach (string file in files)
                            {
                                FileInfo file_info = new FileInfo(file);
                                TextToRow(CallBack, file, file_info.Name);
                            }
                            break;
                        }
                    }

                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "REFRESHSOURCE",
                    TableValue = dtLayoutPagos,
                });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "FINISHED",
                    MssgGral = Count > 0 ? "Archivo(s) importado(s) correctamente." : "No se encontraron archivos validos"
                });

            }
            catch (Exception ex)
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo()
                {
                    StepCustom = "ERROR",
                    MssgError = string.Format("CargarDatos: {0}", ex.Message)
                });
            }
            finally
            {
                VerifySelectProject(_projectid.ToString()); //Espre retornar al proyecto principal de multiempresa
            }
        }
    
        /// <summary>
        /// Makes ProjectId the active project for the whole process. It finds the project through
        /// GetProjectFromSys or, failing that, through the license web service, copies its settings
        /// into the static Config, rebuilds the three connection strings and their aliases, and
        /// tests the system connection. A non-numeric ProjectId makes Convert.ToInt32 throw, and an
        /// unknown one throws with the id in the message.
        /// </summary>
        public void VerifySelectProject(string ProjectId)
        {
            CLS_Project objProjectBAL = new CLS_Project();
            CLS_ProjectInfo infoProject = objProjectBAL.GetProjectFromSys(Convert.ToInt32(ProjectId));

            if (infoProject == null)
            {
                // The web service is asked only when the local lookup returns null. Its SOAP
                // header carries a user name and a password produced by CLS_Encryption.Encrypt.
                using (LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.Service _service = new LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.Service())
                {
                    _service.AuthSoapHdValue = new LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.AuthSoapHd();
                    _service.AuthSoapHdValue.UserName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt("LICENSE_SERVICE_USER");
                    _service.AuthSoapHdValue.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt("LICENSE_SERVICE_PASSWORD");

                    // A null reply from the service throws the not-found exception below.
                    LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.CLS_ProjectInfo info = _service.GetProject(Convert.ToInt32(ProjectId));
                    if (info == null)
                    {
                        throw new Exception(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", ProjectId));
                    }
                    else
                    {
                        // Projects that come from the service get IdSerial 0 and an empty
                        // LicenseSerial, so Config.LicenseCode becomes "0" and
                        // Config.LicenseSerial is empty.
                        infoProject = new CLS_ProjectInfo();
                        infoProject.EstuderDatabase = info.EstuderDatabsase;
                        infoProject.PasswordDatabase = info.PasswordDatabase;
                        infoProject.EbookDatabase = info.EbookDatabase;
                        infoProject.PasswordPassword = info.PasswordPassword;
                        infoProject.ConfigurationName = info.ConfigurationName;
                        infoProject.PasswordServer = info.PasswordServer;
                        infoProject.PasswordUser = info.PasswordUser;
                        infoProject.IdSerial = 0;
                        infoProject.Id = info.Id;
                        infoProject.LicenseObjectId = info.LicenseObjectId;
                        infoProject.LicenseSerial = string.Empty;
                    }

                }
            }

            // Config is written field by field before the connection test. If the test fails,
            // Config is left pointing at this project until another call selects one.
            Config.DbEstuder = infoProject.EstuderDatabase;
            Config.DbPass = infoProject.PasswordDatabase;
            Config.DbSystem = infoProject.EbookDatabase;
            Config.Password = infoProject.PasswordPassword;
            Config.ProjectName = infoProject.ConfigurationName;
            Config.Server = infoProject.PasswordServer;
            Config.Username = infoProject.PasswordUser;
            Config.LicenseCode = infoProject.IdSerial.ToString();
            Config.ProjectCode = infoProject.Id.ToString();
            Config.LicenseObjectId = infoProject.LicenseObjectId;
            Config.LicenseSerial = infoProject.LicenseSerial;

            // A non-empty user name selects SQL authentication, as in
            // "server=S;uid=U;pwd=...;database=D". An empty or null one selects Windows integrated
            // security, which connects as the account running the process.
            if (!string.IsNullOrEmpty(Config.Username))
            {
                Config.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                    Config.Server.ToString().Trim(),
                    Config.Username.ToString().Trim(),
                    Config.Password.ToString().Trim(),
                    Config.DbSystem.ToString().Trim());

                Config.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                    Config.Server.ToString().Trim(),
                    Config.Username.ToString().Trim(),
                    Config.Password.ToString().Trim(),
                    Config.DbPass.ToString().Trim());

                Config.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                    Config.Server.ToString().Trim(),
                    Config.Username.ToString().Trim(),
                    Config.Password.ToString().Trim(),
                    Config.DbEstuder.ToString().Trim());
            }
            else
            {
                Config.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                    Config.DbSystem.ToString().Trim(),
                    Config.Server.ToString().Trim());


                Config.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                    Config.DbPass.ToString().Trim(),
                    Config.Server.ToString().Trim());

                Config.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}",
                        Config.DbEstuder.ToString().Trim(),
                        Config.Server.ToString().Trim());
            }
            // CONN_STRING_SIST takes the Estuder string and CONN_STRING_BOOK the DbSystem string,
            // so code that uses these aliases reaches those databases.
            Config.CONN_STRING_SIST = Config.EstuderConnectionString;
            Config.CONN_STRING_PASS = Config.PassConnectionString;
            Config.CONN_STRING_BOOK = Config.SystemConnectionString;

            Config.CLAVE_SISTEMA = WelteRix.Properties.Resources.ProgramName;

            // Only the DbSystem connection is tested; the Pass and Estuder databases are not
            // checked here.
            if (!LORVAVEX.PROCNASA.DataAccess.SqlHelper.VerifyDatabaseConnection(Config.SystemConnectionString))
            {
                throw new Exception(string.Format("No fue posible contectarse al proyecto especificado: {0}", ProjectId));
            }

        }
    }
}
