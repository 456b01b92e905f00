// Stand-in for the platform's LORVAVEX.PROCNASA.BusinessLayer library: CLS_Encryption.Encrypt, here a
// one-way SHA-256 digest (hex). Its only readers are the licence service's credentials, and that
// stand-in always refuses, so nothing ever decrypts it.
using System;
using System.Security.Cryptography;
using System.Text;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_Encryption
    {
        #region Métodos

        public static string Encrypt(string text)
        {
            try
            {
                using (SHA256 sha = SHA256.Create())
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Encrypt: {0}", ex.Message));
            }
        }

        #endregion
    }
}
