/*
 * Lets COM callers use a remote WCF service: each app-server or application call goes over one
 * shared channel, and any failure comes back as a COMException. Set_Appserver must run first,
 * since it stores the connection values and builds that channel. ProgramLogin keeps its input so
 * that InicializaServer can rebuild the channel and log in again. AS_ApplyUpdates, AS_GetRecords
 * and EjecutarSQL then retry once after a lost connection or a timeout, and several other calls
 * retry only after a lost connection. The remaining failures raise a COMException, mostly with a
 * fixed inactivity message, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KBpPeCapBD
{
    using KBpPeCapBD.ServiceReference;
    using System.ServiceModel;

    /// <summary>
    /// AutoDual exposes the class's public members to COM as a dual interface, and the ProgId lets
    /// late-bound callers create it by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("7D9CC404-5122-45D1-B231-902A708A6591")]
    [ProgId("KBpPeCapBD.KBpPeCap")]
    public class KBpPeCap : IKBpPeCap, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed text that follows the exception type name when a call times out, and in some
        /// methods when communication is lost, in place of the exception's own message.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Null until Set_Appserver runs, and replaced on every reconnect. A call made before then
        /// throws NullReferenceException, which the general handler rethrows as COMException.
        /// </summary>
        IWcfService canal;
        /// <summary>
        /// Last login input, replayed by InicializaServer; null until ProgramLogin has run once.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These receive the replayed login's output, and only g_Txterror is read, as the message
        /// when the replay fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Kept so that InicializaServer can rebuild the channel with the same arguments.
        /// </summary>
        string g_valueA;
        string g_valueB;

        public KBpPeCap()
        {

        }

        /// <summary>
        /// The order matters, because the new channel must exist before ProgramLogin runs over it.
        /// ProgramLogin returns 1 instead of throwing when communication fails or times out, so
        /// this check turns that result into a COMException.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }

        /// <summary>
        /// The values go unchanged to ServiceWrapper, and its Channel becomes the one that every
        /// method uses.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            canal = new ServiceWrapper<IWcfService>(valueA, valueB).Channel;
        }

        /// <summary>
        /// A null result becomes DBNull.Value, so COM callers get a null variant rather than a null
        /// reference. The retry runs inside the catch block, so if it fails again the raw exception
        /// leaves the method instead of a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object result;

            // FaultException derives from CommunicationException, so its catch must come first;
            // otherwise service faults would take the reconnect path.
            try
            {
                //Ejecutar el metodo del AppServer
                result = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                //Retornar
                if (result == null) return DBNull.Value;
                else return result;
            }
            catch (FaultException exptFlt)
            {
                //Ocurrio una excepcion en el metodo del AppServer y se le envia la excepcion como un mensaje
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                // InicializaServer throws if the re-login returns 1, so the retry runs only on a
                // channel whose login did not return 1.
                InicializaServer();
                result = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                //Retornar
                if (result == null) return DBNull.Value;
                else return result;
            }
            catch (TimeoutException te)
            {
                InicializaServer();
                result = canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                //Retornar
                if (result == null) return DBNull.Value;
                else return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The typed channel needs a non-null CommandText and an object[] for Params. For example,
        /// DBNull becomes "" and then [""], 5 becomes [5], and an object[] passes through
        /// unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] strParams;
            if (Params is object[] && !(Params is DBNull))
                strParams = (object[])Params;
            else
            {
                strParams = new object[1];
                strParams[0] = Params;
            }

            object result;
            try
            {
                result = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strParams, ref OwnerData);
                // The caller gets an empty string back in Params, not the array the service
                // returned through strParams.
                Params = "";
                return result;
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                // This retries with the strParams that were already normalized.
                InicializaServer();
                result = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException te)
            {
                InicializaServer();
                result = canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull, which becomes [""], or an object[]. The cast runs before the try,
        /// so any other type raises an InvalidCastException that is not wrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] par;
            if (!(Data is DBNull))
                par = (object[])Data;
            else
            {
                par = new object[1];
                par[0] = "";
            }

            try
            {
                return canal.AS_DataRequest(ProviderName, par);
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                // Only a lost connection is retried here; a timeout gets the inactivity message
                // instead.
                InicializaServer();
                return canal.AS_DataRequest(ProviderName, par);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This uses the same handling as AS_GetParams and AS_RowRequest: one reconnect and retry
        /// after a lost connection, and the inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try { return canal.AS_GetProviderNames(); }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                return canal.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// OwnerData is passed by reference, so the value the service puts in it reaches the COM
        /// caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return canal.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                return canal.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try { return canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                return canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

        /// <summary>
        /// This is the only app-server call with no retry. A lost connection reports the
        /// exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { canal.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The input is saved before the cast, so a reconnect replays the last input passed here,
        /// even if that login failed. A lost connection or a timeout does not throw; instead the
        /// method returns 1, the value InicializaServer treats as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                //Guarda los valores de los campos en las variables globales
                g_data_in = p_data_in;
                object[] data_in = (object[])p_data_in;

                //Llama el respectivo método
                object[] data_out;
                int regreso = canal.ProgramLogin(data_in, out data_out, out p_txtError);

                //Asigna los parámetros de salida
                p_data_out = data_out;

                //Retorna el parámetro de salida
                return regreso;
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                // On this path p_data_out is a boxed 0, not an array, and only the return value of
                // 1 marks the failure.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 1;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull becomes [""], and any other value must be an object[]; this cast also runs before
        /// the try. There is no retry, and a lost connection is reported with the inactivity
        /// message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] actual;
            if (pDataIN is DBNull)
            {
                actual = new object[1];
                actual[0] = "";
            }
            else
                actual = (object[])pDataIN;


            try
            {

                object[] ActualOut;
                int regreso = canal.Generic(actual, out ActualOut);
                pDataOUT = ActualOut;
                return regreso;
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// In this method and every one after it, the type name and the message are separated by
        /// two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return canal.BuscarFechaServidor();
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + MensajeInactividad);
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
                canal.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so an argument that is not an array becomes a COMException
        /// that names InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] p_arrPrograma = (object[])pArrPrograma;

                object[] ActualOut;
                canal.BuscarPathProgramaArreglo(p_arrPrograma, pStParams, pStTipUsua, pStCodUsua, out ActualOut);
                pDataOUT = ActualOut;
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object[], and the service's result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] p_arrInputs = (object[])pDataIN;

                return canal.GenerarRMT(p_arrInputs);
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region Dispose stuff
        /// <summary>
        /// A faulted WCF channel throws on Close, so it is aborted instead. The casts require the
        /// channel to implement IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (canal == null)
            {
                return;
            }
            else if (((IClientChannel)canal).State == System.ServiceModel.CommunicationState.Faulted)
            {
                ((IClientChannel)canal).Abort();
            }
            else
            {
                ((IClientChannel)canal).Close();
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        #endregion
        /// <summary>
        /// pDataIN must be an object[], and a lost connection is not retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] actual = (object[])pDataIN;

                canal.AsignaEmpresa(actual);
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The catch blocks cannot see the try block's locals, so they cast pDataIN again before
        /// the single retry. The return value and pStError come straight from the service.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] actual = (object[])pDataIN;
                object[] ActualOut;
                int regreso = canal.EjecutarSQL(actual, out ActualOut, out pStError);
                pDataOUT = ActualOut;
                return regreso;
            }
            catch (FaultException exptFlt)
            {
                throw new COMException(exptFlt.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                object[] actual = (object[])pDataIN;
                object[] ActualOut;
                int regreso = canal.EjecutarSQL(actual, out ActualOut, out pStError);
                pDataOUT = ActualOut;
                return regreso;
            }
            catch (TimeoutException te)
            {
                InicializaServer();
                object[] actual = (object[])pDataIN;
                object[] ActualOut;
                int regreso = canal.EjecutarSQL(actual, out ActualOut, out pStError);
                pDataOUT = ActualOut;
                return regreso;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
