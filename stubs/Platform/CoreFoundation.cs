// Stand-in for the platform's LORVAVEX.MINETRA.CoreFoundation eBook libraries: the books, the company
// and the e-mail templates, read from the platform's tables (stubs/Platform.sql) on CONFIG.SystemConnectionString.
using System;
using System.Collections;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.GLOBAL;

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer
{
    public class CLS_BookInfo
    {
        public int Id { get; set; }
    }

    public class CLS_Book
    {
        #region Métodos

        /// <summary>The book with that name, or null when it does not exist.</summary>
        public CLS_BookInfo GetBook(string bookName)
        {
            try
            {
                DataTable dt = SqlHelper.GetTable("SELECT Id FROM Books WHERE Nombre = @Nombre", new Hashtable { { "@Nombre", bookName } }, CONFIG.SystemConnectionString);
                if (dt.Rows.Count == 0)
                    return null;
                return new CLS_BookInfo { Id = Convert.ToInt32(dt.Rows[0]["Id"]) };
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBook: {0}", ex.Message));
            }
        }

        #endregion
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks
{
    public class CLS_CompaniaInfo
    {
        public int Id { get; set; }
        public string Rfc { get; set; }
        public string RazonSocial { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;

    public class CLS_CompaniaBAL
    {
        #region Métodos

        /// <summary>The project's company (first row of Compania), or null when there is none.</summary>
        public CLS_CompaniaInfo GetCompaniaInfo()
        {
            try
            {
                DataTable dt = SqlHelper.GetTable("SELECT Id, Rfc, RazonSocial FROM Compania ORDER BY Id LIMIT 1", null, CONFIG.SystemConnectionString);
                if (dt.Rows.Count == 0)
                    return null;
                DataRow dr = dt.Rows[0];
                return new CLS_CompaniaInfo { Id = Convert.ToInt32(dr["Id"]), Rfc = dr["Rfc"].ToString(), RazonSocial = dr["RazonSocial"].ToString() };
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetCompaniaInfo: {0}", ex.Message));
            }
        }

        #endregion
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    public class CLS_EmailTemplateInfo
    {
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.Setup
{
    using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

    public class CLS_EmailTemplate
    {
        #region Métodos

        /// <summary>The e-mail template with that name, or null when it does not exist.</summary>
        public CLS_EmailTemplateInfo GetEmailTemplate(string name)
        {
            try
            {
                DataTable dt = SqlHelper.GetTable("SELECT Subject, Body FROM EmailTemplate WHERE Nombre = @Nombre", new Hashtable { { "@Nombre", name } }, CONFIG.SystemConnectionString);
                if (dt.Rows.Count == 0)
                    return null;
                return new CLS_EmailTemplateInfo { Subject = dt.Rows[0]["Subject"].ToString(), Body = dt.Rows[0]["Body"].ToString() };
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEmailTemplate: {0}", ex.Message));
            }
        }

        #endregion
    }
}
