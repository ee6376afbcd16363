/*
 * Exposes a COM-visible gateway that forwards each call from a COM client to a WCF service channel
 * and turns WCF faults, communication errors and timeouts into COMExceptions. Set_Appserver must
 * run first: it stores host and port and builds the channel held in com, and ProgramLogin then
 * records the login payload. On a CommunicationException, several forwarding methods call
 * InicializaServer, which rebuilds the channel from the stored host, port and payload, replays the
 * login and lets the call be retried once. COM variants are reshaped into object arrays first
 * because the service contract takes object[] parameters, and Dispose closes or aborts the
 * channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;

namespace KNmDpasfBD
{
    /// <summary>
    /// The fixed GUID is the COM identity of this interface, and as a dual interface its member
    /// order defines the vtable, so reordering or removing members breaks clients bound to it.
    /// </summary>
    [Guid("77CA1599-CE08-427B-BEAF-022D9A10A8B9")]
    [ComVisible(true)]
    public interface IGatewayComponent
    {
        void Set_Appserver(string pStServidor, string pStPuerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas( string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// The fixed CLSID and ProgID let COM clients create the class by name; AutoDual publishes a
    /// class interface usable both early and late bound, so its member layout is part of the
    /// contract too.
    /// </summary>
    [Guid("4F0806DE-3381-4B7E-A706-9FAF5CD28896")]
    [ProgId("KNmDpasfBD.KNmDpasf")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmDpasf:IGatewayComponent, IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel to the service: null until Set_Appserver runs and replaced whenever
        /// InicializaServer rebuilds it, so every forwarding method depends on Set_Appserver having
        /// been called first.
        /// </summary>
        private  KNmDpasfBD.ServiceReference.IKNmDpasfWCF com = null;
        /// <summary>
        /// Fixed user-facing text appended to the exception type name when a timeout or
        /// communication failure is reported to the COM client.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login payload captured by ProgramLogin and sent again by InicializaServer whenever the
        /// channel is rebuilt.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only g_Txterror is read, as the message of
        /// the exception thrown when that login fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port kept by Set_Appserver so InicializaServer can build an equivalent channel
        /// later.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Builds a fresh channel and logs in again; the contract requires sessions, and a new
        /// channel starts a new session, so the login must be repeated before any retried call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // ProgramLogin returns 1 when the server is still unreachable or times out, with the
            // error text in g_Txterror; throwing here stops the caller's retry. For example, if
            // the host is still down, the caught CommunicationException becomes a COMException
            // carrying its message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror)  == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);        
        }

        #region IAppServer Members

        /// <summary>
        /// Forwards a delta to the service; a null result is returned as DBNull.Value so the COM
        /// client receives a Null variant rather than an Empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object valueR;
                valueR = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (valueR==null)
                    return System.DBNull.Value;
                else
                    return valueR;
                
            }
            catch (System.ServiceModel.FaultException err)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the next one; otherwise service-side faults would trigger a reconnect
                // and retry instead of being reported.
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {             
                // The retry runs inside the catch block, so if it fails again, that exception
                // leaves the method as thrown; the later catch clauses of this try do not handle
                // it.
                InicializaServer();
                object valueRC;
                valueRC = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (valueRC == null)
                    return System.DBNull.Value;
                else
                    return valueRC;
            }
            catch (System.TimeoutException err)
            {
                // On a timeout the channel is rebuilt for later calls, but this call is not
                // retried; the client gets the type name followed directly by the fixed message,
                // with no separator.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + err.Message);
            }
            
        }

        /// <summary>
        /// Normalizes the COM inputs before forwarding, because the contract needs a non-null
        /// command text and an object[] for Params.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            
            // DBNull becomes "" and is then wrapped by the next step, so the service always
            // receives an array: DBNull gives [""], a scalar 5 gives [5], and an existing object[]
            // passes through unchanged.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            
            object[] objModel;
            if (Params is object[])
            {
                objModel = (object[])Params;
            }
            else
            {
                objModel = new object[1];
                objModel[0] = Params;
            }

            try
            {
                // objModel is passed by ref, but the service's updated array is not copied back:
                // Params is reset to "", so the client never sees returned parameters.
                object valueR = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objModel, ref OwnerData);
                Params = "";
                return valueR;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object valueRC = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objModel, ref OwnerData);
                Params = "";
                return valueRC;
            }
            catch (System.TimeoutException)
            {
                // Unlike most other forwarding methods, a timeout here also rebuilds the channel
                // and retries the call once.
                InicializaServer();
                object valueRTO = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objModel, ref OwnerData);
                Params = "";
                return valueRTO;
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// A non-DBNull Data must already be an object[]; this cast runs outside the try, so an
        /// InvalidCastException reaches the client unwrapped, while a null Data is passed on as a
        /// null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objModel;
            if (!(Data is System.DBNull))
            {
                objModel =(object[]) Data;
            }
            else
            {
                objModel = new object[1];
                objModel[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objModel);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objModel);
            }
            catch (System.TimeoutException err)
            {
                // Timeouts here are reported without rebuilding the channel.
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Returns the service's provider names, reconnecting and retrying once only on a
        /// communication failure.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + err.Message);
            }
            
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {          
                // OwnerData is passed by ref, so whatever the service writes back returns to the
                // COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + err.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                // Row and RequestType are forwarded untouched; only the channel error handling is
                // added.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + err.Message);
            }
        }

        /// <summary>
        /// Unlike the other provider calls, a communication failure here is neither reconnected nor
        /// retried; only its message is passed on in a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref  Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + err.Message);
            }
        }

        #endregion

        #region IGatewayComponent Members

        /// <summary>
        /// Must be called before any other member, since every forwarding method dereferences com;
        /// the host and port are kept for later reconnects.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            com = new ServiceWrapper<ServiceReference.IKNmDpasfWCF>(pStServidor, pStPuerto).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer replays exactly what the client
                // passed.
                g_data_in = p_data_in;
                // A payload that is not an object[] fails this cast, and the general catch reports
                // it as a COMException.
                object[] objModelIn = ( object[])p_data_in;
                object [] objModelOut;
                int valueR;
                valueR = com.ProgramLogin(objModelIn, out objModelOut, out p_txtError);
                p_data_out = objModelOut;
                return valueR;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {                
                // Communication failures and timeouts are reported through a return value of 1,
                // with p_data_out set to 0 and the error text in p_txtError; InicializaServer
                // relies on this value. Service faults are still thrown.
                p_data_out = 0;
                p_txtError = err.Message;
                return 1;
            }
            catch (System.TimeoutException err)
            {
                p_data_out = 0;
                p_txtError = err.Message;
                return 1;
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
        }

        /// <summary>
        /// Forwards a generic request; a DBNull input is sent as [""], and any other input must be
        /// an object[], since this cast sits outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objModelin; 
            if (pDataIN is System.DBNull)
            {
                objModelin = new object[1];
                objModelin[0] = "";
            }
            else
            {
                objModelin = (object[])pDataIN;
            }
            
            try
            {
                object[] dataOUT;
                int valueR = com.Generic(objModelin, out dataOUT);
                pDataOUT = dataOUT;
                return valueR;
            }       
            catch (System.ServiceModel.FaultException err)
            {
                    throw new System.Runtime.InteropServices.COMException (err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                    // Communication errors and timeouts here are reported without reconnecting.
                    throw new System.Runtime.InteropServices.COMException (err.GetType().FullName + Message);
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                    throw new System.Runtime.InteropServices.COMException (err.GetType().FullName + err.Message);
            } 
        }

        /// <summary>
        /// Returns the service's date and time; errors are reported as the type name, two spaces
        /// and either the fixed message or the original message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return  com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException err)
            {
                    throw new System.Runtime.InteropServices.COMException (err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ err.Message );
            }
        }

        public void ActualizarSalidas( string pStCodProg)
        {
            try
            {
                // The program code is forwarded as is; no reconnect is attempted on any error.
                com.ActualizarSalidas(pStCodProg);

            }
            catch (System.ServiceModel.FaultException err)
            {
                    throw new System.Runtime.InteropServices.COMException (err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ err.Message );
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Inside the try, so a non-array argument is reported as a COMException by the
                // general catch.
                object[] valueArrPrograma = ( object[])pArrPrograma;
                object[] dataOUT;
                com.BuscarPathProgramaArreglo(valueArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ err.Message );
            }
        }

        public int GenerarRMT(object pDataIN)
        {            
            try
            {
                // Returns the service's integer result directly; a non-array input is reported
                // through the general catch.
                object[] valueDataIN = ( object[])pDataIN;
                return com.GenerarRMT( valueDataIN);

            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+Message );
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+Message );
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ err.Message );
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same array requirement as GenerarRMT; nothing is returned to the client.
                object[] valueDataIN = (object[])pDataIN;
                com.AsignaEmpresa(valueDataIN);
            }
            catch (System.ServiceModel.FaultException err)
            {
                    throw new System.Runtime.InteropServices.COMException (err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (System.TimeoutException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ err.Message );
            }
        }

        /// <summary>
        /// Forwards an SQL request and returns the service's status, output array and error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] valueDataIN = (object[])pDataIN;
                object[] dataOUT;
                int valueR;
                valueR = com.EjecutarSQL( valueDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return valueR;
            }
            catch (System.ServiceModel.FaultException err)
            {
                throw new System.Runtime.InteropServices.COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry repeats the cast and the call on the rebuilt channel; a second failure
                // escapes from the catch block as thrown.
                InicializaServer();
                object[] valueDataIN = (object[])pDataIN;
                object[] dataOUT;
                int valueR;
                valueR = com.EjecutarSQL(valueDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return valueR;                
            }
            catch (System.TimeoutException err)
            {
                // A timeout rebuilds the channel for later calls but reports this call as failed
                // without retrying it.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ Message );
            }
            catch (Exception err)
            {
                throw new System.Runtime.InteropServices.COMException(err.GetType().FullName +"  "+ err.Message );
            }
        }

        #endregion

        /// <summary>
        /// Releases the channel: Close on a faulted WCF channel throws, so a faulted channel is
        /// aborted and any other one is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
    }
}
