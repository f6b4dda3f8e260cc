/*
 * Exposes to COM clients a Midas IAppServer plus the IKGnUsdac operations by passing every call
 * through a WCF channel of type ServiceReference.IKGnUsdacWCF. Set_Appserver must run first
 * because it creates that channel and records the server and port; ProgramLogin records its input
 * so InicializaServer can later rebuild the channel and log in again with the same data. Some
 * methods answer a CommunicationException or TimeoutException by doing that and repeating the call
 * once, while others turn it into a COMException carrying the inactivity text. Every other failure
 * also reaches the COM caller as a COMException, and Dispose releases the channel.
 */
using System;
using Midas;
using System.ServiceModel;
using KactusDiscovery;

namespace KGnUsdacBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("FF706A31-79C7-4BA8-AB30-A8893C6A4387")]
    [System.Runtime.InteropServices.ProgId("KGnUsdacBD.KGnUsdac")]

    public class KGnUsdac : IKGnUsdac, IAppServer, IDisposable
    {
        /// <summary>
        /// User-facing Spanish text saying the inactivity time was exceeded and asking the user to
        /// log in again; it is appended to COMExceptions raised for communication and timeout
        /// failures in methods that do not reconnect.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Channel proxy created by Set_Appserver and replaced on each reconnect. It stays null
        /// until then, so a call made before Set_Appserver fails with a NullReferenceException,
        /// which the catch-all blocks turn into a COMException.
        /// </summary>
        private ServiceReference.IKGnUsdacWCF com;
        //Variables que almacenan los datos del logueo, para relogearse en caso de sobrepasar el tiempo de inactividad

        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the output of the repeated login in
        /// InicializaServer; g_data_in holds the input of the last ProgramLogin so it can be
        /// replayed.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Reconnects after a lost session by building a new channel from the stored server and
        /// port and replaying the stored login. It depends on Set_Appserver and ProgramLogin having
        /// been called before.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_servidor, this.g_puerto);
            // ProgramLogin returns 1 when the login fails over communication or timeout, and the
            // service may also return it; only 1 counts as failure here.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Public parameterless constructor that COM activation through the ProgId uses; no channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public KGnUsdac()
        {
            
        }
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// Stores server and port for InicializaServer and creates a new channel on every call,
        /// replacing any previous one.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            this.g_servidor = servidor;
            this.g_puerto = puerto;
            this.com = new ServiceWrapper<ServiceReference.IKGnUsdacWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender,EventArgs e)
        {
            
        }
        /// <summary>
        /// Sends a Delta to the named provider. A communication or timeout failure reconnects and
        /// repeats the call once with the same arguments; that repeat is outside the try, so its
        /// exceptions reach the caller unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so the COM caller receives a Null
                // variant.
                return result == null ? System.DBNull.Value : result;
            }
            catch (FaultException ex)
            {
                // A FaultException comes back from the service, so only its message is passed on.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The session or channel may have expired; reconnect and log in again before
                // repeating the request.
                InicializaServer();
                var result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? System.DBNull.Value : result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                var result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? System.DBNull.Value : result;
            }
            catch (Exception ex)
            {
                // For unexpected exceptions the type name is prefixed so the COM caller can tell
                // the kind of error.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Fetches records from a provider. The WCF contract needs Params as object[], so a
        /// non-array value is wrapped: DBNull.Value becomes "" and then the one-element array {""},
        /// while an object[] of two values is passed unchanged. Reconnects and retries once on
        /// communication or timeout failure.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is replaced with an empty string before sending.
            if (CommandText == null) CommandText = "";
            if (Params == System.DBNull.Value) Params = "";
            object[] parametros;
            if (Params is object[])
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }

            try
            {
                var result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // Params is reset to "" after each call, so the caller never sees the array the
                // service may return through ref parametros.
                Params = "";
                return result;
            }
            catch(FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Sends request data to a provider. Only communication failures reconnect and retry;
        /// timeouts are reported with the inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            
            if (!(Data is DBNull))
            {
                // This cast is outside the try, so Data that is neither DBNull nor object[] raises
                // InvalidCastException without conversion to COMException.
                datos = (object[])Data;
            }
            else
            {
                // DBNull becomes the one-element array {""}, giving the contract a non-null array.
                datos = new object[1];
                datos[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, datos);

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException ex)
            {
                // A timeout is not retried here; the caller receives the exception type name
                // followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the provider names, reconnecting and retrying once only on communication
        /// failure.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Fetches a provider's parameters, with the same handling as AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Sends a row request of the given type to a provider; only communication failures
        /// reconnect and retry.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Executes a command on a provider. It never reconnects: communication failures report
        /// their own message and timeouts the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in and returns the service result code. It does not reconnect, since
        /// InicializaServer calls it; communication and timeout failures instead return 1 with the
        /// exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call so a later InicializaServer replays the same
                // input even if this attempt fails.
                this.g_data_in = p_data_in;
                object[] datosSalida;
                // p_data_in must be an object[]; any other type throws InvalidCastException, which
                // the last catch turns into a COMException.
                var result= this.com.ProgramLogin((object[])p_data_in, out datosSalida, out p_txtError);
                p_data_out = datosSalida;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // Out parameters must be assigned; 0 is returned as the output data when the login
                // could not reach the service.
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// Runs a generic service request. DBNull input becomes {""}, other input must be an
        /// object[], and that cast sits outside the try. No reconnect is tried: communication and
        /// timeout failures are reported with the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datosEntrada;
            if (pDataIN is DBNull)
            {
                datosEntrada = new object[1];
                datosEntrada[0] = "";
            }
            else
            {
                datosEntrada = (object[])pDataIN;
            }
            
            try
            {
                object[] datosSalida;
                var result = this.com.Generic(datosEntrada, out datosSalida);
                pDataOUT = datosSalida;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the server's date and time. It does not reconnect, and the COMException messages
        /// here separate the type name from the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes the program code to the service; failures are converted as in
        /// BuscarFechaServidor, without reconnecting.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  "+ Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " +ex.Message);
            }
        }
        /// <summary>
        /// Sends the program array plus parameter and user strings and returns the service's output
        /// array through pDataOUT. pArrPrograma must be an object[], and the cast is inside the
        /// try.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                object[] datosSalida;
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out datosSalida);
                pDataOUT = datosSalida;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  "+Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes an object[] to the service and returns its integer result, without reconnecting
        /// on failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes an object[] to the service with no result, converting failures as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Runs a request through the service, returning its result code with the output array and
        /// error text. On communication or timeout failure it reconnects and repeats the call once;
        /// the cast of pDataIN runs again in that repeat.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] datosSalida;
                var result = this.com.EjecutarSQL((object[])pDataIN, out datosSalida, out pStError);
                pDataOUT = datosSalida;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] datosSalida;
                var result = this.com.EjecutarSQL((object[])pDataIN, out datosSalida, out pStError);
                pDataOUT = datosSalida;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] datosSalida;
                var result = this.com.EjecutarSQL((object[])pDataIN, out datosSalida, out pStError);
                pDataOUT = datosSalida;
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Releases the channel. A faulted WCF channel must be aborted because Close on it throws,
        /// so the state is checked first; this cast works because WCF channel proxies implement
        /// IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
