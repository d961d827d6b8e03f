namespace KNmPigceBD
{
    using KactusDiscovery;
    using KNmPigceBD.ServiceReference;
    using Midas;
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    
    /// <summary>
    /// The GUID and ProgId are what COM clients register and bind to, so changing either breaks
    /// existing callers; AutoDual also exposes the class layout, so member order matters to
    /// early-bound clients.
    /// </summary>
    [Guid("A7BB4B1F-F133-4CA4-BB04-454F130D2A7E"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmPigceBD.KNmPigce")]
    public class KNmPigce : IKNmPigce, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced by every Set_Appserver call, including the silent one made during reconnection;
        /// it stays null until Set_Appserver runs, so every forwarding method needs that call
        /// first.
        /// </summary>
        private IKNmPigceWCF com;
        /// <summary>
        /// Kept so InicializaServer can repeat the last login after a reconnect; it is written on
        /// every ProgramLogin call, even when that login fails.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Cached connection values that InicializaServer reuses to rebuild the channel without
        /// asking the client.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Shown in place of the transport's own text whenever a timeout or lost connection is
        /// reported, so the user sees a session-expired prompt.
        /// </summary>
        private string SessionExpiredMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Default constructor .
        /// </summary>
        public KNmPigce()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved login data; it must run before any
        /// retry because the service contract requires a session. A login result of 1 becomes a COM
        /// error carrying the server's text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin also returns 1 on communication or timeout failures, so a reconnect
            // whose own login cannot reach the server raises the transport's text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region IAppServer Members

        /// <summary>
        /// This COM method stores the connection values and creates the channel
        /// to the WCF server.
        /// The COM call never knows there is a WCF/.Net server on the other side.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // The previous channel is aborted, as it may be faulted; Dispose closes the newest.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmPigceWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This COM method recieves data after the SetAppServer method is called.
        /// It consumes de ApplyUpdates fucntion in the remote server.
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Delta"></param>
        /// <param name="MaxErrors"></param>
        /// <param name="ErrorCount"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // Null becomes DBNull so the COM caller receives a VARIANT of Null rather than an
                // Empty value.
                return result == null ? DBNull.Value : result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Lost connection: reconnect and retry once. The retry sits outside the try, so a
                // second failure reaches the caller as a raw .NET exception, not a COMException.
                InicializaServer();

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again; the
                // channel is rebuilt for the next call.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// This function returns to the consumer object the records returned by the remote server.
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Count"></param>
        /// <param name="RecsOut"></param>
        /// <param name="Options"></param>
        /// <param name="CommandText"></param>
        /// <param name="Params"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // Null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params is wrapped as a one-element array holding an empty string, because
            // the service takes object[].
            if (Params is DBNull)
                Params = "";

            object[] obj;
            // A single non-array value is wrapped in a one-element array; Params of the same array
            // type pass through unchanged.
            if (Params is object[] && !(Params is DBNull))
                obj = (object[])Params;
            else
            {
                obj = new object[] { Params };
            }

            object result;

            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                // Params is cleared on success, so the caller never gets back the parameters the
                // server returned through obj.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException)
            {

                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                Params = "";
                return result;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref obj, ref OwnerData);
                Params = "";
                return result;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This COM method returns a Data set under the a pre defined method in the WCF/.Net server method "DataReQuest".
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] obj;
            // Any value other than DBNull must already be an object array or the cast fails, and
            // that InvalidCastException is thrown before the try block.
            if (!(Data is DBNull))
                obj = (object[])Data;
            else
                obj = new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, obj);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, obj);
            }
            catch (TimeoutException ex)
            {
                // Unlike the data and update calls, a timeout here does not reconnect; the caller
                // gets the session-expired message.
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// This typical IAppServer.GetProviderNames returns the available providers in the service.
        /// </summary>
        /// <returns></returns>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method asks the remote server for the params of a provider.
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {

                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// RowRequest handles row data requests on the remote server.
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="Row"></param>
        /// <param name="RequestType"></param>
        /// <param name="OwnerData"></param>
        /// <returns></returns>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {

                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method enables SQL DMLs execute in remote .Net logic.
        /// </summary>
        /// <param name="ProviderName"></param>
        /// <param name="CommandText"></param>
        /// <param name="Params"></param>
        /// <param name="OwnerData"></param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {

                // This call is never retried, even after a lost connection, perhaps to avoid
                // running a command twice.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Custom Functions


        /// <summary>
        /// Returns the server's result code; InicializaServer treats 1 as failure. Transport
        /// failures return 1 with the exception text in p_txtError instead of throwing.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] objArr2;
            try
            {
                int num;
                g_data_in = p_data_in;
                // p_data_in must be an object array; any other value fails the cast and becomes a
                // COMException.
                num = com.ProgramLogin((object[])p_data_in, out objArr2, out p_txtError);
                p_data_out = objArr2;
                return num;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] objArr;
            object[] objArr2;
            int num;

            // A DBNull input is sent as a one-element array holding an empty string; any other
            // value must be an object array.
            if (pDataIN is DBNull)
                objArr = new object[] { "" };
            else
                objArr = (object[])pDataIN;
            try
            {
                num = com.Generic(objArr, out objArr2);
                pDataOUT = objArr2;
                return num;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }


        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objArr;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objArr);
                pDataOUT = objArr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like the data calls, a lost connection triggers one reconnect and a retry; an exception
        /// during the retry is not converted to a COMException. A timeout reconnects without a retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] objArr;
            int num;

            try
            {
                num = com.EjecutarSQL((object[])pDataIN, out objArr, out pStError);
                pDataOUT = objArr;
                return num;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                num = com.EjecutarSQL((object[])pDataIN, out objArr, out pStError);
                pDataOUT = objArr;
                return num;

            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again; the
                // channel is rebuilt for the next call.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        #endregion

        /// <summary>
        /// A faulted channel must be aborted, because Close on it would throw; Set_Appserver has
        /// already aborted the channels made before the last one.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

    }
}
