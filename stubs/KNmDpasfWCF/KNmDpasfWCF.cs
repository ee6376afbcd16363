// Stand-in for the Kactus application server, which is not to be had here: it serves the
// contract IKNmDpasfWCF over net.tcp, with no database behind it; every answer comes from
// the call's own input, the session's login and the rows the sessions applied.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmDpasfBD.ServiceReference;

namespace KNmDpasfWCF
{
    // Mono's WCF sends a thrown FaultException's message only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmDpasfWCF : IKNmDpasfWCF
    {
        private static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        private string usuario;
        private string empresa;

        public static ServiceHost CrearHost(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KNmDpasfWCF));
            KactusDiscovery.KnownTypesOperationBehavior.Apply(host.AddServiceEndpoint(typeof(IKNmDpasfWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmDpasfWCF"));
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = CrearHost(int.Parse(args[0]));
            host.Open();
            Console.WriteLine("KNmDpasfWCF en el puerto " + args[0] + "; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        private void VerificarSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesión no ha iniciado: llame ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacío: ingrese usuario y contraseña";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificarSesion();
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                    registros[ProviderName] = new List<object>();
                if (Delta is object[])
                    registros[ProviderName].AddRange((object[])Delta);
                else
                    registros[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            VerificarSesion();
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                List<object> filas = registros[ProviderName];
                RecsOut = Count < 0 ? filas.Count : Math.Min(Count, filas.Count);
                return filas.GetRange(0, RecsOut).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificarSesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            VerificarSesion();
            lock (registros)
            {
                return new List<object>(registros.Keys).ToArray();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            VerificarSesion();
            lock (parametros)
            {
                return parametros.ContainsKey(ProviderName) ? parametros[ProviderName] : null;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificarSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            VerificarSesion();
            lock (parametros)
            {
                parametros[ProviderName] = Params;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarSesion();
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            VerificarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificarSesion();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarSesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = empresa + "\\" + pArrPrograma[i];
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarSesion();
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarSesion();
            pDataOUT = pDataIN;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            return 0;
        }
    }
}
