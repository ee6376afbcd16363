// The COM client's part, as the Delphi client plays it: Ejemplo host port usuario clave fila...
using System;
using KNmDpasfBD;
using Midas;

namespace Ejemplo
{
    public static class Ejemplo
    {
        public static void Main(string[] args)
        {
            // The same KNmDpasf object is used through both interfaces, so the provider calls go
            // through the instance that logged in.
            KNmDpasf componente = new KNmDpasf();
            IGatewayComponent gateway = componente;
            IAppServer appServer = componente;
            gateway.Set_Appserver(args[0], args[1]);
            object datosSesion;
            string error;
            // args[2] and args[3] go as user and password; a result of 1 means the login was
            // refused, and error says why.
            if (gateway.ProgramLogin(new object[] { args[2], args[3] }, out datosSesion, out error) == 1)
            {
                Console.WriteLine("Ingreso rechazado: " + error);
                componente.Dispose();
                return;
            }
            // Arguments from index 4 on become the rows: "Ejemplo localhost 8080 ana clave x y"
            // applies {"x", "y"}, and with no rows the array is empty.
            object[] filas = new object[args.Length - 4];
            Array.Copy(args, 4, filas, 0, filas.Length);
            object ownerData = null;
            object parametros = DBNull.Value;
            int errores;
            int leidos;
            appServer.AS_ApplyUpdates("dspEjemplo", filas, -1, out errores, ref ownerData);
            // A Count of -1 asks for all the rows of dspEjemplo, read back after the apply above.
            object[] registros = (object[])appServer.AS_GetRecords("dspEjemplo", -1, out leidos, 0, "", ref parametros, ref ownerData);
            foreach (object registro in registros)
                Console.WriteLine(registro);
            Console.WriteLine("Fecha del servidor: " + gateway.BuscarFechaServidor());
            componente.Dispose();
        }
    }
}
