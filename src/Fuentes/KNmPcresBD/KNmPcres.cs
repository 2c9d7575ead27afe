/*
 * Exposes a COM object that relays each client call to a WCF service proxy and reports every
 * failure to the client as a COMException. Set_Appserver must run first, because it builds the
 * proxy from its two strings; until then com is null and the forwarding methods fail.
 * Set_Appserver and ProgramLogin keep their inputs in fields, so InicializaServer can rebuild the
 * proxy and log in again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL reconnect and retry once
 * after a communication error or a timeout. AS_DataRequest, AS_GetProviderNames, AS_GetParams and
 * AS_RowRequest retry only after a communication error. Dispose closes or aborts the proxy.
 */
using System;
using System.Runtime.InteropServices;
using KNmPcresBD.ServiceReference;
using Midas;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmPcresBD
{
    /// <summary>
    /// AutoDual exposes the public members of the class, the IAppServer methods among them, through
    /// a dual interface, so both late-bound and early-bound COM clients can call them. The ProgId
    /// is the name clients use to create the object.
    /// </summary>
    [Guid("C91D5F20-50C6-4FE7-A43C-88681DB81EB8"),
    //IMPORTANTE : Agregado Soporte pra ActiveX y COM+ y debe ser elemnto Publico Para el 
    //Innterface de .Net
    ClassInterface(ClassInterfaceType.AutoDual),
    ComVisible(true),
    ProgId("KNmPcresBD.KNmPcres")
    ]

    public class KNmPcres : IKNmPcres, IAppServer, IDisposable
    {
        #region Manejador del Error
        /// <summary>
        /// Inactivity text shown in place of the exception's own message when a timeout ends a
        /// call, and in Generic and the business methods when a communication error does. It is
        /// appended to the exception type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #endregion
        #region Metodos para COM+

        /// <summary>
        /// Service proxy, replaced by each Set_Appserver call, including the one made while
        /// reconnecting in InicializaServer.
        /// </summary>
        private IKNmPcresWCF com = null;
        /// <summary>
        /// g_data_in holds the last login input so InicializaServer can replay it; g_data_out and
        /// g_Txterror receive the results of that replay.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused when reconnecting.
        /// </summary>
        private string g_valueA, g_valueB;

        // IAppServer Members
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first.
            // Otherwise the language rejects the order, and an error reported by the service would
            // reconnect and retry instead of reaching the client.
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands to the client
                // as a null variant rather than an empty one.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuild the proxy, log in again and retry once. This retry sits outside the try,
                // so a second failure propagates without COMException wrapping; ErrorCount and
                // OwnerData then come from the retry.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (System.TimeoutException)
            {
                // Same reconnect and single retry as for a communication error.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (Exception e)
            {
                // Any other exception is reported as its full type name followed directly by its
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalize COM-side empties: a null command becomes "", and DBNull parameters become
            // "".
            if (CommandText == null) CommandText = "";
            if (Params == DBNull.Value) Params = "";
            object[] myParams;
            // A variant array passes through as object[], and any single value is wrapped. For
            // example, Params 5 becomes [5], and DBNull becomes [""] after the step above.
            if (Params is object[] & Params != DBNull.Value) //Verifica si es array
                myParams = (object[])Params;
            else
            {
                myParams = new object[1];
                myParams[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParams, ref OwnerData);
                // Params is reset to "" on return, so whatever the service wrote back into
                // myParams through ref never reaches the caller.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParams, ref OwnerData);
                Params = "";
	  	        return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] myData;
            // DBNull becomes a one-element array holding "". Anything else must already be
            // object[]; because this cast is outside the try, a non-array throws
            // InvalidCastException directly to the caller.
            if (Data is DBNull)
            {
                myData = new object[1];
                myData[0] = "";
            }
            else
                myData = (object[])Data;
                         
            try
            {
                return com.AS_DataRequest(ProviderName, myData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a communication error reconnects and retries here; a timeout is reported
                // with the inactivity text instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, myData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
           try
            {
                return com.AS_GetProviderNames();
            }
           catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
           catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // InicializaServer throws a COMException if the replayed login returns 1;
                // otherwise the call is tried once more.
                return com.AS_GetProviderNames();
            }
           catch (System.TimeoutException e)
           {
               throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
           }
           catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Same single reconnect and retry as AS_GetParams; the retry's own exceptions are
                // not wrapped.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a communication error becomes a COMException carrying its own message,
        /// not the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// COM creation through the ProgId needs this public parameterless constructor. The object
        /// does nothing useful until Set_Appserver has been called.
        /// </summary>
        public KNmPcres()
        {
        }

        /// <summary>
        /// Re-creates the proxy from the saved endpoint values and replays the saved login. A
        /// ProgramLogin result of 1, which includes its own connection failures, becomes a
        /// COMException carrying the login's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) //Si error
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
        #region Metodos IKNmPcres
        /// <summary>
        /// Stores the endpoint values, then replaces com with a new proxy obtained from
        /// ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            com = new ServiceWrapper<IKNmPcresWCF>(valueA, valueB).Channel;   
        }
        
        /// <summary>
        /// Returns the service's code unchanged. Communication errors and timeouts are not thrown:
        /// they return 1, set p_data_out to 0 and put the exception message in p_txtError.
        /// InicializaServer depends on this to detect a failed relogin.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so a later reconnect replays exactly what the client
                // sent.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, and the last catch turns it
                // into a COMException.
                object[] data_in = (object[])p_data_in;
                object[] response;
                int c = com.ProgramLogin(data_in, out response, out p_txtError);
                p_data_out = response;
                return c;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// Normalizes input the same way as AS_DataRequest, with the cast likewise outside the try.
        /// It never retries: communication errors and timeouts both surface as the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] myData;
            if (pDataIN is DBNull)
            {
                myData = new object[1];
                myData[0] = "";
            }
            else
                myData = (object[])pDataIN;
            
            try
            {
                object[] response;
                
                int c = com.Generic(myData, out response);

                pDataOUT = response;

                return c;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

       

        /// <summary>
        /// Returns the service's date. Communication errors and timeouts are reported as the
        /// exception type name, two spaces and the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor() 
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
              
        /// <summary>
        /// Same error mapping as BuscarFechaServidor, with no retry.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma is inside the try, so a non-array input becomes a COMException
        /// naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, string pStCodUsua, out object pDataOUT) 
        {
            try
            {
                object[] data_in = (object[])pArrPrograma;
                object[] response;
                com.BuscarPathProgramaArreglo(data_in, pStParams, pStTipUsua, pStCodUsua, out response);
                pDataOUT = response;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged, with the same cast placement and error
        /// mapping as BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN) 
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                return com.GenerarRMT(data_in);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        /// <summary>
        /// Same pattern as GenerarRMT, but with no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN) 
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                com.AsignaEmpresa(data_in);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The only business method that reconnects: it retries once after a communication error or
        /// a timeout. The result code and pStError come from the service.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] values = (object[])pDataIN;
                object[] response;
                int c = com.EjecutarSQL(values, out response, out pStError);
                pDataOUT = response;
                return c;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect by replaying the saved login, then recast the input and run the
                // statement again outside the try.
                InicializaServer();
                object[] values = (object[])pDataIN;
                object[] response;
                int c = com.EjecutarSQL(values, out response, out pStError);
                pDataOUT = response;
                return c;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] values = (object[])pDataIN;
                object[] response;
                int c = com.EjecutarSQL(values, out response, out pStError);
                pDataOUT = response;
                return c;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion //Metodos IKNmPcres

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the proxy, or aborts it if faulted, because Close on a faulted channel throws.
        /// The casts require the proxy from ServiceWrapper to implement IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
