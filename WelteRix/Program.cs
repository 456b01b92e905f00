using System;
using System.Linq;
using System.Windows.Forms;
using WelteRix.Classes;

namespace WelteRix
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada: el shell de la plataforma inicia el programa con la clave de la opción
        /// del menú (args[0]) seguida de sus parámetros, p. ej. ANAE 1 "[ProjectId=]1".
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length == 0)
            {
                Console.WriteLine("Uso: WelteRix.exe OPCION [parametros...]");
                return;
            }

            CLS_MenuOptions menu = new CLS_MenuOptions(args[0]) { ParameterList = args.Skip(1).ToList() };
            menu.PerformOption();
        }
    }
}
