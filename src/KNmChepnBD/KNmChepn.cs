/*
 * Lets COM clients, including Midas-style data clients through IAppServer, call a remote WCF
 * service through the channel held in com. Most members turn variant-style object arguments into
 * object[] and forward them to the channel. They turn service faults, timeouts and other errors
 * into COMException, so the COM caller sees an HRESULT failure rather than a .NET exception.
 * Set_Appserver must run first, because it creates the channel. ProgramLogin records the login
 * input, so that InicializaServer can later rebuild the channel and log in again. Several members
 * do this when a CommunicationException occurs and then retry the call once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmChepnBD
{   
    /// <summary>
    /// The fixed Guid identifies this interface to COM, so registered clients bind to these member
    /// signatures.
    /// </summary>
    [ComVisible(true)]
    [Guid("F145BD3C-5C4F-496A-B51B-6EA631539693")]
    public interface IKNmChepn
    {
        /// <summary>
        /// Must be called before any other member: it stores the endpoint and creates the channel
        /// that every other member uses.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns 1 with p_txtError filled when the server cannot be reached, instead of throwing;
        /// other results come from the service.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int UpdateNmConch(object pDataIn, out object pDataOut, out string pStError);
        int InsertNmConch(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// AutoDual builds a class interface that supports both early and late binding. The ProgId lets
    /// COM clients create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("3811CDF4-8095-4C75-94EB-D76857E500EA")]
    [ProgId("KNmChepnBD.KNmChepn")]
    public class KNmChepn : IKNmChepn, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs. A member called earlier then gets a
        /// NullReferenceException inside its try, which the general handler turns into a
        /// COMException.
        /// </summary>
        private ServiceReference.IKNmChepnWCF com;
        /// <summary>
        /// Holds the last input passed to ProgramLogin, so InicializaServer can replay the same
        /// login after reconnecting.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output of the login replayed by InicializaServer; no other shown code reads
        /// them.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Kept so InicializaServer can rebuild the channel against the same server and port.
        /// </summary>
        string g_servidor;
        string g_puerto;
        /// <summary>
        /// Spanish user text saying the idle time was exceeded and asking the user to log in again.
        /// It is appended after the exception type name for timeouts and for the communication
        /// failures that are not retried.
        /// </summary>
        string Message= "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmChepn() { }

        #region Reinicio de Sesion

        /// <summary>
        /// Rebuilds the channel, then repeats the stored login. ProgramLogin returns 1 instead of
        /// throwing when the server is still unreachable. That result is raised here as a
        /// COMException carrying the login's error text, so the caller's retry never runs.
        /// </summary>
        private void InicializaServer()
        {           
            this.Set_Appserver(g_servidor, g_puerto);            
            // ProgramLogin stores g_data_in again. Replaying it leaves the saved login input
            // unchanged.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }
        #endregion

        public void Set_Appserver(string pStServidor, string pStPuerto) 
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Each call replaces the previous channel reference with a new channel built for the
            // given server and port.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmChepnWCF>(pStServidor, pStPuerto).Channel;
        }


        #region Midas
        /// <summary>
        /// Forwards a delta to the service. A communication failure triggers one reconnect and
        /// retry; a timeout is reported without a retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object oRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is mapped to DBNull.Value, so the COM caller receives a variant
                // Null instead of an empty reference.
                if (oRes == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return oRes;
                }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the CommunicationException one. Otherwise a fault reported by the
                // service would trigger a reconnect instead of passing its message through.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {                   
                    // The retry runs inside the catch clause, so an exception from the reconnect
                    // or the second call is not caught by the handlers below. It reaches the
                    // caller in its original type.
                    InicializaServer();
                    object oRes = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    if (oRes == null)
                    {
                        return DBNull.Value;
                    }
                    else
                    {
                        return oRes;
                    }
            
               
            }
            catch (TimeoutException ex)
            {              
                    // TimeoutException does not derive from CommunicationException, so it needs
                    // its own handler. Here it gives the type name followed directly by the
                    // idle-time text, with no separator.
                    throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Normalizes the COM arguments before forwarding, and retries once after either a
        /// communication failure or a timeout. This is the only member that also retries on
        /// timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service contract takes a string, so a null command becomes an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Example: DBNull becomes "" and is then wrapped as {""}; the number 5 becomes {5}; a
            // null reference is not object[], so it becomes {null}.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] l_Params;
            if (Params is object[])
            {
                l_Params = (object[])Params;
            }
            else
            {
                l_Params = new object[1];
                l_Params[0] = Params;
            }
            try
            {
                object oRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_Params, ref OwnerData);
                // Params is reset to an empty string after the call, so the COM caller never
                // receives the array in l_Params.
                Params = "";
                return oRes;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {                 
                    // l_Params was built before the try, so the retry reuses the same normalized
                    // array.
                    InicializaServer();
                    object oRes = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_Params, ref OwnerData);
                    Params = "";
                    return oRes;
               
            }
            catch (TimeoutException)
            {              
                    InicializaServer();
                    object oRes= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_Params, ref OwnerData);
                    Params = "";
                    return oRes;              
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Sends an object[] payload. DBNull becomes the one-element array {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] l_data;
            if (!(Data is DBNull))
            {
                // This cast runs before the try. A value that is neither DBNull nor an array
                // throws InvalidCastException straight to the caller without a COMException
                // wrapper; null passes as a null array.
                l_data = (object[])Data;
            }
            else
            {
                l_data = new object[1];
                l_data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, l_data);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                
                    // Reconnects and retries once. As in the other retries, a second failure
                    // escapes these handlers.
                    InicializaServer();
                    return com.AS_DataRequest(ProviderName, l_data);
            
            }
            catch (TimeoutException ex)
            {              
                    throw new COMException(ex.GetType().FullName + Message);              
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Follows the same pattern as AS_DataRequest: the fault message is passed through, a
        /// communication failure gets one reconnect and retry, and a timeout raises the idle-time
        /// text.
        /// </summary>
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
                    throw new COMException(ex.GetType().FullName + Message);              
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Passes OwnerData by ref, so any value the service sets reaches the COM caller. The retry
        /// passes along whatever value the failed attempt left.
        /// </summary>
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
                    throw new COMException(ex.GetType().FullName + Message);         
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Forwards Row unchanged, with no array conversion, and otherwise follows the same error
        /// handling as AS_GetParams.
        /// </summary>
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
                    throw new COMException(ex.GetType().FullName + Message);              
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other Midas members, this one does not reconnect on a communication failure.
        /// It raises only the exception's message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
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
                    throw new COMException(ex.GetType().FullName + Message);              
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Temporales

        /// <summary>
        /// Stores the raw input before casting, so a later reconnect can replay it even if this
        /// attempt fails. Unreachable-server and timeout cases return 1 rather than throwing, which
        /// InicializaServer relies on to detect a failed relogin.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // This cast is inside the try, so a non-array input ends in the general handler.
                // That handler raises only the message, without the type name.
                object[] l_data_in = (object[])p_data_in;
                object[] l_data_out;
                int l_nReturn = com.ProgramLogin(l_data_in, out l_data_out, out p_txtError);
                p_data_out = l_data_out;
                return l_nReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The out value becomes a boxed 0 rather than an array, so callers should check
                // the return code before reading it.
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
        /// <summary>
        /// DBNull input becomes {""}, and any other value is cast to object[] before the try. A
        /// communication failure here is not retried; it raises the idle-time text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_data_IN;
            if (pDataIN is DBNull)
            {
                l_data_IN = new object[1];
                l_data_IN[0] = "";
            }
            else
            {
                l_data_IN = (object[])pDataIN;
            }
            try
            {
                object[] l_data_OUT;
                int l_nReturn = com.Generic(l_data_IN, out l_data_OUT);
                pDataOUT = l_data_OUT;
                return l_nReturn;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                    throw new COMException(ex.GetType().FullName + Message ) ;
                               
            }
            catch (TimeoutException ex)
            {               
                    throw new COMException(ex.GetType().FullName + Message) ;               
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's DateTime. Its error texts put two spaces between the exception
        /// type name and the message.
        /// </summary>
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
                throw new COMException(ex.GetType().FullName +"  " + Message);
                
            }
            catch (TimeoutException ex)
            {               
                    throw new COMException(ex.GetType().FullName + "  "  + Message );              
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  "  + ex.Message);
            }
        }
        /// <summary>
        /// Forwards one program code. Communication failures and timeouts both raise the idle-time
        /// text without reconnecting.
        /// </summary>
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
                throw new COMException(ex.GetType().FullName + "  "  + Message );
                
            }
            catch (TimeoutException ex)
            {               
                    throw new COMException(ex.GetType().FullName + "  " + Message);
                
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
                // Because the cast is inside the try, a non-array pArrPrograma ends up as a
                // COMException that starts with the InvalidCastException type name.
                object[] l_pArrPrograma = (object[])pArrPrograma;
                object[] l_pDataOUT;
                com.BuscarPathProgramaArreglo(l_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out l_pDataOUT);
                pDataOUT = l_pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Casts the input inside the try and returns the service's integer result. It never
        /// reconnects.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] l_pDataIN = (object[])pDataIN;
                return com.GenerarRMT(l_pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
                
            }
            catch (TimeoutException ex)
            {               
                throw new COMException(ex.GetType().FullName + "  " + Message);
                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the array with no result. Errors follow the same mapping as GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] l_pDataIN = (object[])pDataIN;
                com.AsignaEmpresa(l_pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message );
               
            }
            catch (TimeoutException ex)
            {               
                throw new COMException(ex.GetType().FullName + "  " + Message);
                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards an array and returns the service's code, output array and error text. A
        /// communication failure triggers one reconnect and retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] l_pDataIN = (object[])pDataIN;
                object[] l_pDataOUT;
                int iVal = com.EjecutarSQL(l_pDataIN, out l_pDataOUT, out  pStError);
                pDataOUT = l_pDataOUT;
                return iVal;
            }
            catch (FaultException ex)
            { 
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                   InicializaServer();
                   // Variables declared inside the try are out of scope in the catch, so the input
                   // is cast again for the retry.
                   object[] l_pDataIN = (object[])pDataIN;
                    object[] l_pDataOUT;
                    int iVal = com.EjecutarSQL(l_pDataIN, out l_pDataOUT, out  pStError);
                    pDataOUT = l_pDataOUT;
                    return iVal;
               
            }
            catch (TimeoutException ex)
            {               
                    throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Same shape as EjecutarSQL, but without a reconnect. Communication failures and timeouts
        /// both raise the idle-time text.
        /// </summary>
        public int UpdateNmConch(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] l_pDataIN = (object[])pDataIn;
                object[] l_pDataOUT;
                int iVal = com.UpdateNmConch(l_pDataIN, out l_pDataOUT, out  pStError);
                pDataOut = l_pDataOUT;
                return iVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {               
                    throw new COMException(ex.GetType().FullName + "  " + Message);               
                
            }
            catch (TimeoutException ex)
            {              
                    throw new COMException(ex.GetType().FullName + "  " + Message);                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Mirrors UpdateNmConch for the insert operation, with the same casting and error mapping.
        /// </summary>
        public int InsertNmConch(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] l_pDataIN = (object[])pDataIn;
                object[] l_pDataOUT;
                int iVal = com.InsertNmConch(l_pDataIN, out l_pDataOUT, out  pStError);
                pDataOut = l_pDataOUT;
                return iVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                    throw new COMException(ex.GetType().FullName + "  " + Message );               
            }
            catch (TimeoutException ex)
            {               
                    throw new COMException(ex.GetType().FullName + "  " + Message);               
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Aborts a faulted channel, because calling Close on a faulted WCF channel throws. Any
        /// other state gets a normal Close. The cast throws InvalidCastException if the channel
        /// object does not implement IClientChannel.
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
