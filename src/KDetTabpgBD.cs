/*
 * Exposes a COM object that forwards each call from a COM client to a WCF channel of type
 * IKNmTabpgWCF, converting COM variants to and from object arrays along the way. Set_Appserver
 * must run first, because it builds the channel and stores the two values needed to rebuild it.
 * ProgramLogin stores its input so that InicializaServer can rebuild the channel and log in again
 * after a failure. Every method maps WCF exceptions to COMException: fault messages pass straight
 * through, while communication failures and timeouts either trigger a reconnect and a single
 * repeat of the call, or are reported with the inactivity text appended. Dispose closes the
 * channel, or aborts it if the channel is faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmTabpgBD.ServiceReference;

namespace KNmTabpgBD
{
    /// <summary>
    /// Holds the members COM clients call alongside the IAppServer ones. The fixed Guid keeps the
    /// COM interface identity stable across builds.
    /// </summary>
    [ComVisible(true)]
    [Guid("54260C70-B9CC-4B70-A208-AE29346C91EE")]
    public interface IProxyService
    {
        /// <summary>
        /// Must be called before any other member, because every call goes through the channel it
        /// creates.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// InicializaServer treats a result of 1 as a failed login. On a communication failure or
        /// timeout, the proxy returns 0 instead.
        /// </summary>
        int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes the class members to COM for both early and late binding. The ProgId is the
    /// name a late-binding client uses to create the object.
    /// </summary>
    [Guid("DFA51EE0-7AB7-4E8D-88C1-3AB47D8A7F8D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]        
    [ProgId("KNmTabpgBD.KNmTabpg")]
    public class KNmTabpg : IProxyService, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Is null until Set_Appserver runs. A call made before that hits a NullReferenceException
        /// inside the method's try block and surfaces as a COMException that carries the type name.
        /// </summary>
        private KNmTabpgBD.ServiceReference.IKNmTabpgWCF com;
        /// <summary>
        /// Holds the last input given to ProgramLogin, which InicializaServer replays to log in
        /// again.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Receives the error text from a replayed login, and becomes the COMException message when
        /// that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Holds the values last given to Set_Appserver, which InicializaServer reuses to rebuild
        /// the channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// The AS_ methods append this user-facing text directly after the exception type name with
        /// no separator. The proxy methods put two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";       

        //---------------- METODOS IMPLEMENTACION MIDAS -------------------------------------                
        #region IAPPSERVER Members

        public KNmTabpg() 
        {
        }

        /// <summary>
        /// Requires an earlier Set_Appserver and ProgramLogin, since it reuses their stored values.
        /// ProgramLogin returns 0 rather than throwing when the server is still unreachable, so an
        /// unsuccessful relogin goes unnoticed here. The caller's repeated call then raises its own
        /// exception.
        /// </summary>
        private void InicializaServer()
        {
            //vuelve a localizar el servidor Kactus
            Set_Appserver(g_valueA, g_valueB);
            //vuelve a iniciar sesión
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // The caller invokes this from inside a catch block, so this exception goes to the
                // COM client without being wrapped again.
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Every later call uses this channel. A second Set_Appserver call replaces the stored
            // values and the channel reference.
            com = new ServiceWrapper<IKNmTabpgWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// Retries once after a communication failure, following a reconnect and a new login. An
        /// exception thrown by the retry is not caught here, so it reaches the caller unwrapped. A
        /// timeout also reconnects and logs in again, but is reported instead of retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reference would reach COM as an empty variant. DBNull.Value reaches it as
                // a database null instead.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (System.ServiceModel.FaultException objException)
            {
                // A fault carries a server-side error, so only its message is passed on, without
                // the type name.
                throw new COMException(objException.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The repeat rewrites ErrorCount and OwnerData. If it fails, its exception
                // propagates as is.
                object retryResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retryResult == null)
                {
                    return DBNull.Value;
                }
                return retryResult;
            }
            catch (TimeoutException objException)
            {
                // The server may have applied the delta before the reply was lost, so it is not sent again.
                InicializaServer();
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                // Any other failure, such as a null channel, reports the full type name followed
                // directly by the message.
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count,
            out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
           
            object records;
            // A null command is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull parameter is first turned into an empty string and then wrapped below. For
            // example, DBNull becomes { "" }, 5 becomes { 5 }, and an object[] such as { a, b } is
            // sent unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }


            object[] marLocalParametros;
            if ((Params is object[]) && (!(Params is System.DBNull)))
                marLocalParametros = (object[])Params;
            else
            {
                marLocalParametros = new object[1];
                marLocalParametros[0] = Params;
            }
            try
            {
                // The service may rewrite the array through ref, but that array is not copied
                // back. After a successful call, Params is reset to an empty string, so the caller
                // never sees returned parameters.
                records = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref marLocalParametros, ref OwnerData);
                Params = "";
                return records;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object retryRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref marLocalParametros, ref OwnerData);
                Params = "";
                return retryRecords;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                // The repeat reuses the same array and OwnerData. An exception from it is not
                // wrapped.
                object retryRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref marLocalParametros, ref OwnerData);
                Params = "";
                return retryRecords;
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] marObjParametros;

            // Any value other than DBNull must be an object[]. This cast sits outside the try, so
            // a scalar raises InvalidCastException unwrapped. A null reference passes through as a
            // null array.
            if (!(Data is System.DBNull))
            {
                marObjParametros = (object[])Data;//Asigna el arreglo al objeto          
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                marObjParametros = new object[1];
                marObjParametros[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, marObjParametros);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and logs in again, then sends the same array once more.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, marObjParametros);
            }
            catch (TimeoutException objException)
            {
                // A timeout is reported with the inactivity text and does not trigger a reconnect.
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// Takes no input, so the reconnect-and-repeat path simply calls the service again.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException objException)
            {
                // A timeout is reported without a reconnect, so the next call still uses the
                // current channel.
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // The service can rewrite OwnerData through ref, and the new value reaches the
                // caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The repeat passes the OwnerData the caller supplied, because a failed call does
                // not assign it.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row goes to the service unchanged, without the array conversion the other
                // methods apply.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Reconnects and repeats the request once. A failure in the repeat is not wrapped.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData come back to the caller through ref.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // This is the only IAppServer method where a communication failure causes no
                // reconnect. The failure is reported with its own message, and the channel is left
                // as it is.
                throw new COMException(exception.Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

              
        #endregion

        // Inicio Metodos Proxy
    #region Metodos Proxy
             public int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even input that fails the cast is what
                // InicializaServer later replays.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException. The final catch reports it with
                // only its message, without the type name.
                object[] marLocalEntrada = (object[])p_data_in;
                object[] marLocalSalida;
                // The return code and error text come from the server. The output array is handed
                // to COM as the out variant.
                int intProgramLogin = com.ProgramLogin(marLocalEntrada, out marLocalSalida, out p_txtError);
                p_data_out = marLocalSalida;
                return intProgramLogin;
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // Communication failures and timeouts do not throw here. They return 0, with a
                // boxed 0 as output and the exception message as the error text.
                p_data_out = 0;
                p_txtError = exception.Message;
                return 0;
            }
            catch (TimeoutException objException)
            {
                p_data_out = 0;
                p_txtError = objException.Message;
                return 0;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.Message);
            }
        }

        #region metodos llamados por kactus
        public int Generic(object pDataIN , out object pDataOUT)
        {
            object[] marLocalEntrada;
            // DBNull becomes a one-element array holding an empty string. Any other non-array
            // fails this cast outside the try and reaches the caller unwrapped.
            if (pDataIN is System.DBNull)
            {
                marLocalEntrada = new object[1];
                marLocalEntrada[0] = "";                
            }
            else
	            marLocalEntrada = (object[])pDataIN;		

            try
            {
            object[] marLocalSalida ;   
            // The result code and output array come back from the service unchanged.
            int intGeneric = com.Generic(marLocalEntrada, out  marLocalSalida);
            pDataOUT = marLocalSalida;
            return intGeneric;
            
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // A communication failure is reported without a reconnect. The caller has to
                // rebuild the channel itself.
                throw new COMException(exception.GetType().FullName + Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

         
        public DateTime BuscarFechaServidor()
        {
            try
            {
              // The date comes from the server, not from the local clock.
              return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                // The proxy methods separate the type name from the text with two spaces.
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }


        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                 // Has no result to return. Only exceptions tell the caller that something went
                 // wrong.
                 com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array argument becomes a COMException
                // that names InvalidCastException.
                object[] marObjEntrada = (object[])pArrPrograma;                

                object[] marObjSalida;

                com.BuscarPathProgramaArreglo(marObjEntrada, pStParams, pStTipUsua, pStCodUsua, out marObjSalida);
                // The service's output array is handed back to the caller as the out variant.
                pDataOUT = marObjSalida;
                
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }


        public int GenerarRMT(object pDataIN)
        {
            try
            {         
                // A wrong input type is reported as a COMException, as in the other proxy methods.
                object[] marObjEntrada = (object[])pDataIN;                
                // Returns the service's integer result unchanged.
                return com.GenerarRMT(marObjEntrada);

            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                
                // Input that is not an array fails here and is reported as a COMException.
                object[] marObjEntrada = (object[])pDataIN;                

                // Sends the array as is. No reconnect is attempted on any failure.
                com.AsignaEmpresa(marObjEntrada);                
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        /// <summary>
        /// A communication failure leads to a reconnect and one repeat of the same query. A failure
        /// during that repeat is not wrapped. A timeout also reconnects, but is reported instead of
        /// repeated.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] marObjEntrada  ;             
                // The cast is inside the try, so a non-array input is reported through the final
                // catch.
                marObjEntrada = (object[])pDataIN;   

                object[] marObjSalida;
            int intExecuteSQL = com.EjecutarSQL(marObjEntrada, out marObjSalida, out pStError);
            pDataOUT = marObjSalida;
            return intExecuteSQL;
              
            }
            catch (System.ServiceModel.FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                //ejecutar método otra vez
                object[] marObjEntrada;        
                // Casts the same input again because the first array's scope ended with the try
                // block.
                marObjEntrada = (object[])pDataIN;
                object[] marObjSalida;
                // The repeat assigns pStError and the output again.
                int intExecuteSQL = com.EjecutarSQL(marObjEntrada, out marObjSalida, out pStError);
                pDataOUT = marObjSalida;
                return intExecuteSQL;
            }
            catch (TimeoutException objException)
            {
                // The statement may have run on the server before the reply was lost, so it is not sent again.
                InicializaServer();
                throw new COMException(objException.GetType().FullName + "  " + Message);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        
        #endregion
    #endregion
    // Fin Metodos Proxy


        #region IDisposable Members

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Does nothing when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
        if (com != null)
            {
                    // Calling Close on a faulted WCF channel throws, so a faulted channel is
                    // aborted instead and only a healthy one is closed.
                    if (((System.ServiceModel.ICommunicationObject)com).State ==  System.ServiceModel.CommunicationState.Faulted)
                            ((System.ServiceModel.ICommunicationObject)com).Abort();
                    else
                        ((System.ServiceModel.ICommunicationObject)com).Close();
            }
        }
        #endregion

        #endregion
    }
}
