/*
 * Exposes a session-based WCF service contract to COM callers. Each public method forwards its
 * arguments to the channel held in com and turns WCF exceptions into COMException. Set_Appserver
 * must run first to build the channel, and then ProgramLogin. Both store their inputs in fields,
 * so InicializaServer can rebuild the channel and replay the login after a CommunicationException.
 * Seven methods do this reconnect-and-retry once (the six AS_ methods other than AS_Execute, plus
 * EjecutarSQL), while the others only report the failure. Variant inputs arrive as object and are
 * cast to object[] for the contract, and some methods first replace DBNull with a one-element
 * array holding an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerClient.ServiceReference;

namespace AppServerClient
{
    /// <summary>
    /// COM-creatable proxy class. With AutoDual, COM clients also get a generated dual class
    /// interface, so both early-bound and late-bound callers can reach these members.
    /// </summary>
    [Guid("C931B088-7D01-4C61-91DC-70A4D7385C78")]
    [ProgId("KNmHncdiBD.KNmHncdi")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AppServerComProxy: IAppServerComProxy, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Stays null until Set_Appserver runs. A call made earlier throws NullReferenceException
        /// inside the try, and the general catch reports it as a COMException. Set_Appserver and
        /// Dispose cast it to IClientChannel, so the wrapper's Channel must implement that
        /// interface.
        /// </summary>
        private AppServerClient.ServiceReference.IAppServerService com;
        /// <summary>
        /// Set by every ProgramLogin call, before the login is attempted. InicializaServer replays
        /// it so the new session is logged in with the same input.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Holds the outputs of the replayed login. Nothing here reads them except the error text,
        /// which InicializaServer uses when it throws.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Stored by Set_Appserver so InicializaServer can rebuild a channel to the same target
        /// without the caller passing the values again.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Appended after the exception type name when a timeout or communication failure is
        /// reported to the caller, instead of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation needs this public parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public AppServerComProxy()
        {
        }

        /// <summary>
        /// Reconnects after a CommunicationException. It rebuilds the channel from the stored
        /// values, which aborts the old one, then logs in again with the last login input. Callers
        /// run it inside their catch block, so anything it throws goes straight to the COM caller.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a result of 1 counts as a failed login here. ProgramLogin maps a communication
            // failure or timeout to a result of 0, so those cases do not throw at this point, and
            // the retried call runs next.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        #region Miembros de IAppServerComProxy

        /// <summary>
        /// Stores the two values before building the channel, so a later reconnect reaches the same
        /// server. The previous channel is aborted, which ends its server session.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA; 
            g_valueB = valueB;
            // The wrapper is built before the old channel is touched. If its constructor throws,
            // com still refers to the previous channel.
            KactusDiscovery.ServiceWrapper<AppServerClient.ServiceReference.IAppServerService> proxyHost = new KactusDiscovery.ServiceWrapper<AppServerClient.ServiceReference.IAppServerService>(valueA, valueB);
            // Abort works whatever state the channel is in, including Faulted, where Close would
            // throw. That is why a reconnect after a fault uses Abort.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = proxyHost.Channel;
        }

        #endregion

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }
        #region Miembros de Midas.IAppServer

        /// <summary>
        /// The FaultException catch must stay ahead of the CommunicationException catch.
        /// FaultException derives from CommunicationException, so moving it down would turn
        /// server-side errors into reconnects and resends. TimeoutException does not derive from
        /// CommunicationException and needs its own catch. This method reconnects and retries
        /// exactly once after a communication failure. A timeout is reported with Message and not
        /// resent, because the server may already have applied the delta. An exception thrown inside
        /// a catch block is not handled by the catches that follow it, so a failed retry reaches the
        /// COM caller unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object rs = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so COM interop hands the caller a Null
                // Variant rather than an Empty one.
                if (rs == null)
                    return DBNull.Value;
                else
                    return rs;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object rs = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rs == null)
                    return DBNull.Value;
                else
                    return rs;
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
        /// Normalizes CommandText and Params before the call, then retries after both communication
        /// failures and timeouts. Unlike the other methods, it resends after a timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes "", which the next step wraps. For example, DBNull ends up
            // as new object[] { "" }.
            if (Params == DBNull.Value)
                Params = "";

            object[] parameters;
            if ((Params is object[]) && !(Params is DBNull))
                parameters = (object[])Params;
            else
            {
                // A scalar is wrapped into a one-element array, so 5 becomes { 5 }. A null Params
                // becomes { null }.
                parameters = new object[] { Params };
            }

            try
            {
                object rs = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                // Params is set to "" after every successful call. Any array the server writes
                // back into parameters is therefore not returned to the caller through Params.
                Params = "";
                return rs;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object rs=com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return rs;
            }
            catch (TimeoutException ex)
            {
                // On a timeout the session is rebuilt and the read is sent again. A second failure
                // propagates unconverted, because it is thrown inside a catch.
                InicializaServer();
                object rs = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parameters, ref OwnerData);
                Params = "";
                return rs;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull must already be an object[]. The cast runs before the try, so
        /// an InvalidCastException is not turned into a COMException by the catches below.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parameters;
            if (!(Data == DBNull.Value))
                parameters = (object[])Data;
            else
            {
                // A DBNull input is sent as a one-element array holding an empty string.
                parameters = new object[1];
                parameters[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parameters);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parameters);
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
        /// Has no arguments, so the retry after reconnecting simply repeats the same call.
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
            catch (CommunicationException ex)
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
        /// Same pattern as AS_GetProviderNames. OwnerData is passed by ref to both attempts, so the
        /// caller sees what the successful attempt wrote.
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
            catch (CommunicationException ex)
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
        /// Row is forwarded as is, with no array cast or DBNull handling. It retries once after a
        /// communication failure.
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
            catch (CommunicationException ex)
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
        /// Does not reconnect. A communication failure is reported with only the exception's
        /// message, without the type name used in the other catches.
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call. A later reconnect therefore
                // replays this input even if this login failed.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException inside the try. The last catch
                // reports it as a COMException carrying only the message.
                object[] _p_data_in = (object[])p_data_in;
                object[] _p_data_out;
                int err = com.ProgramLogin(_p_data_in, out _p_data_out, out p_txtError);
                p_data_out = _p_data_out;
                return err;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts do not throw. They return 0, set p_data_out
                // to the boxed integer 0 and put the exception message in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
                                                                     
        /// <summary>
        /// DBNull input becomes { "" }. Any other input must be an object[]. That cast runs before
        /// the try, so a wrong type is not converted by these catches. There is no reconnect here.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;
            if (pDataIN is DBNull)
            {
                _pDataIN = new object[] { "" };
            }
            else
            {
                _pDataIN = (object[])pDataIN;
            }
            try
            {
                object[] _pDataOUT;
                int err = com.Generic(_pDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return err;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
        /// Does not reconnect. Every failure except a FaultException is reported as the exception
        /// type name, two spaces, and either Message or the exception's own text.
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
        /// Follows the same no-retry reporting pattern as BuscarFechaServidor.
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
        /// The cast is inside the try, so a non-array pArrPrograma is reported as a COMException.
        /// pDataOUT is assigned only when the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataIN = (object[])pArrPrograma;
                object[] _pDataOUT;
                com.BuscarPathProgramaArreglo(_pDataIN, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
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
        /// Passes the server's integer result straight through. Failures are reported without
        /// reconnecting.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                return com.GenerarRMT(_pDataIN);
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
        /// Same no-retry pattern. A wrong input type is reported through the general catch.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                com.AsignaEmpresa(_pDataIN);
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
        /// Reconnects and retries once on communication failures. A timeout is reported with Message
        /// and not resent, because the server may already have run the statement. The input is cast
        /// again in the catch because the variable from the try block is out of scope there. A
        /// failure during the retry is not converted to a COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;
                int err=com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return err;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The retry sends the same input on the new session. pStError and pDataOUT come
                // from the retried call.
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;
                int err = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return err;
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

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because Close would throw on it. Otherwise Close ends the
        /// session gracefully. com is not cleared, so later calls go to the closed channel and
        /// fail.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }

        #endregion

    }

    /// <summary>
    /// COM-visible interface for the members outside Midas.IAppServer. Its method signatures must
    /// match the class, because COM callers bind through it.
    /// </summary>
    [ComVisibleAttribute(true)]
    [Guid("DE8D178E-52BE-45EA-B8C1-C307D8AA1449")]
    public interface IAppServerComProxy
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
