namespace KNmRhituBD
{
    using System;
    using System.ServiceModel;
    using System.IO;
    using System.Xml.Serialization;
    using System.Runtime.InteropServices;
    using System.ServiceModel.Description;
    using Midas;
    
    /// <summary>
    /// Exposed to COM with a dual class interface so script clients can bind by name and compiled
    /// clients can bind early. The GUID and ProgId are the identity registered clients create the
    /// object by, so they must stay fixed.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("067DA888-D6E7-485E-950F-56FAC18A6043")]
    [System.Runtime.InteropServices.ProgId("KNmRhituBD.KNmRhitu")]
    public class KNmRhitu:IKactusComService, System.IDisposable, Midas.IAppServer
    {
        /// <summary>
        /// This is the service channel. Set_Appserver replaces it, both on first use and on every
        /// reconnect through InicializaServer.
        /// </summary>
        private KNmRhituBD.ServiceReference.IKNmRhituWCF com;
        /// <summary>
        /// This message is appended after the exception type name when a timeout or communication
        /// error is reported instead of retried.
        /// </summary>
        const String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 

        // Variables usadas para cuando se cierra el canal de comunicación y se vuelve a crear automáticamente
        private object g_data_in;
        /// <summary>
        /// Set by the last ProgramLogin call and replayed by InicializaServer, so a reconnect signs
        /// in with the same data.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Kept by Set_Appserver so InicializaServer can rebuild the channel against the same
        /// system and address.
        /// </summary>
        private string g_sistema;
        private string g_direccion;

        public KNmRhitu() 
        {
        }

        /// <summary>
        /// Inicializa la conexión con el WCF y se autentica nuevamente
        /// </summary>
        private void InicializaServer() 
        {
            // The channel must be rebuilt before the login is replayed, because the login travels
            // over the new channel. The service contract requires a session, so a new channel
            // starts unauthenticated.
            Set_Appserver(g_sistema, g_direccion);
            // Only a return of 1 counts as a failed login here. Any other value lets the caller's
            // retry go ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // The message comes from the replayed login, so the COM client sees the login
                // error rather than the original transport error.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// generales
        #region Set_Appserver
        /// <summary>
        /// Método llamado desde el crear objeto
        /// </summary>
        /// <param name="valueA">Nombre del sistema</param>
        /// <param name="valueB">Dirección del WCF o IP</param>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Store both values before creating the channel, so a later reconnect uses them even
            // if channel creation throws.
            g_sistema = valueA;
            g_direccion = valueB;
            // Each call builds a new channel. The previous one is aborted, as it may be faulted.
            if (com != null) ((IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<KNmRhituBD.ServiceReference.IKNmRhituWCF>(valueA, valueB).Channel;

        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// ----Metodos IAppServer de Midas----
        #region AS_ApplyUpdates
        /// <summary>
        /// Ingresar, modificar o eliminar datos desde un ClientDataSet de midas a SQL Server.
        /// </summary>
        /// <param name="ProviderName">Nombre de la consulta principal.</param>
        /// <param name="Delta">Datos para actualizar.</param>
        /// <param name="MaxErrors">(no se usa)</param>
        /// <param name="ErrorCount">(no se usa)</param>
        /// <param name="OwnerData">(no se usa)</param>
        /// <returns>Si el servicio no retorna datos se retorna DBNull.</returns>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object value;

            try
            {
                // FaultException derives from CommunicationException, so its clause must stay
                // ahead of the CommunicationException clause. Otherwise a service-side error would
                // trigger a reconnect and a second apply.
                value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned to COM callers as DBNull.
                if (value == null)
                    return DBNull.Value;
                else
                    return value;
            }
            catch (FaultException p_eflt)
            {
                /// Esto no esta mal, no se debe cerrar el canal. Solo retornar el mensaje de error
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                /// Aqui SI se debe cerrar el canal
                /// Actualiza o Ingresa datos a la base de datos desde el client dataset.
                InicializaServer();
                // Reconnect and retry exactly once. If the retry fails, its exception is not
                // caught by the clauses below and reaches the caller unwrapped.
                value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (value == null)
                    return DBNull.Value;
                else
                    return value;
            }
            catch (TimeoutException p_eTo)
            {
                /// Y AQUI tambien 
                /// Actualiza o Ingresa datos a la base de datos desde el client dataset.
                InicializaServer();
                // TimeoutException is not a CommunicationException, so it needs its own clause.
                // The server may already have applied the delta, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The full type name is prefixed so the COM client can tell the error source.
                // There is no separator, so for example "System.InvalidCastException" runs
                // straight into the message text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region AS_GetRecords
        /// <summary>
        /// Retornar datos de SQL Server desde VBScript a un ClientDataSet de Midas.
        /// </summary>
        /// <param name="ProviderName">Nombre de la consulta principal.</param>
        /// <param name="Count">(no se usa)</param>
        /// <param name="RecsOut">(no se usa)</param>
        /// <param name="Options">(no se usa)</param>
        /// <param name="CommandText">Nombre de la consulta o método, seguido de la sentencia SQL con parámetros.</param>
        /// <param name="Params">Vector de parámetros para la sentencia SQL.</param>
        /// <param name="OwnerData">(no se usa)</param>
        /// <returns>Datos retornados por el servicio.</returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // Null text is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // A DBNull parameter becomes "" and is then wrapped below, so the service always
            // receives an array of at least one element.
            if (Params is DBNull) Params = "";

            // The contract takes object[]. A single scalar such as 5 is sent as a one-element
            // array { 5 }, and an empty or DBNull value is sent as { "" }.
            object[] vParam;
            if (Params is Object[] && !(Params is DBNull))
                vParam = (object[])Params;
            else
            {
                vParam = new object[1];
                vParam[0] = Params;
            }

            object result;
            try
            {
                // The same vParam is reused on retry, so both attempts send identical parameters.
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                // On success the caller's ref Params is always replaced with "", never with what
                // the service returned.
                Params = "";
                return result;
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // Reconnect and retry once. A failure in the retry escapes unwrapped.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException p_eTo)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region AS_DataRequest
        /// <summary>
        /// Ejecutar metodo en el servidor desde un ClientDataset para que se fracture en el WCF.
        /// </summary>
        /// <param name="ProviderName">Nombre de la variable estática en el WCF.</param>
        /// <param name="Data">Vector de datos.</param>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] p_data;
            // Data must be DBNull or an object array. Any other type fails the cast before the
            // try, so the caller gets a raw InvalidCastException rather than a COMException.
            if (!(Data is DBNull))
                p_data = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array { "" }.
                p_data = new object[1];
                p_data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, p_data);
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // Only a communication error is retried here.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p_data);
            }
            catch (TimeoutException p_eTo)
            {
                // Unlike AS_GetRecords, a timeout here is reported to the client and not retried.
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region AS_GetProviderNames
        /// <summary>
        /// Cuando se hace una consulta en midas devuelve el nombre de las consultas contenidas dentro del WCF.
        /// </summary>
        /// <returns>Nombre de la consulta</returns>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // Reconnect and retry once.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region AS_GetParams
        /// <summary>
        /// Retornar los parámetros de la consulta en el ClientDataSet.
        /// </summary>
        /// <param name="ProviderName">Nombre de la consulta.</param>
        /// <param name="OwnerData">(no se usa).</param>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // Reconnect and retry once.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region AS_RowRequest
        /// <summary>
        /// Devuelve una fila de datos.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // Reconnect and retry once.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region AS_Execute
        /// <summary>
        /// Ejecutar una sentencia SQL.
        /// </summary>
        /// <param name="ProviderName">(no se usa)</param>
        /// <param name="CommandText">Sentencia SQL a ejecutar</param>
        /// <param name="Params">(no se usa)</param>
        /// <param name="OwnerData">(no se usa)</param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            // para el ExecuteQuery
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // AS_Execute never reconnects. A dropped channel surfaces to the client as a
                // COMException.
                throw new System.Runtime.InteropServices.COMException(p_eCom.Message);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion
        /// --- Fin Metodos IAppServer de Midas ---

        /// Metodos del Programa
        #region ProgramLogin
        /// <summary>
        /// Proceso de login de usuario.
        /// </summary>
        /// <param name="p_data_in">Vector con los datos para el login.</param>
        /// <param name="p_data_out">Vector con los datos del program_flow.</param>
        /// <param name="p_txtError">Mensaje de error cuando falla el login.</param>
        /// <returns>CERO login com exito y UNO con error.</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                /// Para reconectarse si el canal se ha cerrado por inactividad
                g_data_in = p_data_in;

                // p_data_in must be an object array. Anything else fails here and is rethrown as a
                // COMException by the last clause.
                object[] vParam = (object[])p_data_in;
                object[] vResult;

                int value = com.ProgramLogin(vParam, out vResult, out p_txtError);
                // The service's output array is handed back to COM as a plain object.
                p_data_out = vResult;

                return value;
            }

            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // Transport errors are not thrown here. The method returns 1, puts the error text
                // in p_txtError, and sets p_data_out to 0.
                p_data_out = 0;
                p_txtError = p_eCom.Message;
                return 1;
            }
            catch (TimeoutException p_eTo)
            {
                p_data_out = 0;
                p_txtError = p_eTo.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }
        #endregion

        #region Generic
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vDatos;
            // DBNull input is sent as { "" }. Any other input must be an object array.
            if (pDataIN is System.DBNull)
            {
                vDatos = new object[1];
                vDatos[0] = "";
            }
            else
                vDatos = (object[])pDataIN;

            try
            {
                object[] vData;
                int value = com.Generic(vDatos, out vData);
                pDataOUT = vData;

                return value;
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // There is no reconnect here. Communication errors and timeouts are both reported
                // with the inactivity message.
                throw new System.Runtime.InteropServices.COMException(p_eCom.GetType().FullName + Message);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region BuscarFechaServidor
        /// <summary>
        /// Retorna la fecha idiomatica del sistema.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // These methods use two spaces between the type name and the message, unlike the
                // AS_ methods.
                throw new System.Runtime.InteropServices.COMException(p_eCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region ActualizarSalidas
        /// <summary>
        /// Actualiza la cantidad de salidas y el enlace de la última salida, cuando se corre un programa.
        /// </summary>
        /// <param name="pStCodProg">Codigo del programa.</param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                throw new System.Runtime.InteropServices.COMException(p_eCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region BuscarPathProgramaArreglo
        /// <summary>
        /// Busca el ruta de ejecución de aplicación de el programa a ejecutar.
        /// </summary>
        /// <param name="pArrPrograma">Vector con datos de los programas, Código del Programa, Ruta de la Imagen.</param>
        /// <param name="pStParams">Parámetros del programa.</param>
        /// <param name="pStTipUsua">Tipo de usuario(O operario, C Cliente, J Jefe).</param>
        /// <param name="pStCodUsua">Código del usuario.</param>
        /// <param name="pDataOUT">Vector de retorno, donde;
        /// pDataOUT[0] = "0", No hay errores.
        /// pDataOUT[0] = "1", Hay errores.
        /// pDataOUT[1] = Path donde esta la aplicación.
        /// </param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object array. A wrong type is reported through the last
                // clause as a COMException.
                object[] vDatos = (object[])pArrPrograma;

                object[] vData;
                com.BuscarPathProgramaArreglo(vDatos, pStParams, pStTipUsua, pStCodUsua, out vData);

                pDataOUT = vData;
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                throw new System.Runtime.InteropServices.COMException(p_eCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region GenerarRMT
        /// <summary>
        /// Generar Reporte Médico en Archivo .RMT
        /// pDataIN[0].[1].[2] = Código del documento, Año y Número de Consecutivo
        /// </summary>
        /// <param name="pDataIN">Vector donde, pDataIN[0].[1].[2] = Código del documento, Año y Número de Consecutivo.</param>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // pDataIN must be an object array. A wrong type is reported as a COMException.
                object[] vDatos = (object[])pDataIN;

                return com.GenerarRMT(vDatos);
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                throw new System.Runtime.InteropServices.COMException(p_eCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region AsignaEmpresa
        /// <summary>
        /// Asigna el prefijo de la base de datos de una empresa especifíca
        /// </summary>
        /// <param name="pDataIN">Vector con prefijo de empresa</param>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // pDataIN must be an object array. A wrong type is reported as a COMException.
                object[] vDatos = (object[])pDataIN;
                com.AsignaEmpresa(vDatos);
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                throw new System.Runtime.InteropServices.COMException(p_eCom.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException p_eTo)
            {
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region EjecutarSQL
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // pDataIN must be an object array. The retry below casts it again.
                object[] vDatos = (object[])pDataIN;

                object[] vData; 
                int value = com.EjecutarSQL(vDatos, out vData, out pStError);

                pDataOUT = vData;
                return value;
            }
            catch (FaultException p_eflt)
            {
                throw new System.Runtime.InteropServices.COMException(p_eflt.Message);
            }
            catch (CommunicationException p_eCom)
            {
                // Reconnect and retry once. A failure in the retry escapes unwrapped.
                InicializaServer();
                object[] vData;
                int value = com.EjecutarSQL((object[])pDataIN, out vData, out pStError);
                pDataOUT = vData;
                return value;
            }
            catch (TimeoutException p_eTo)
            {
                // A timeout reconnects like a communication error, but the server may already
                // have run the statement, so it is not sent again.
                InicializaServer(); 
                throw new System.Runtime.InteropServices.COMException(p_eTo.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        /// --- Fin Metodos del programa ---

        public void Dispose()
        {
            // com is null until Set_Appserver has run.
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. The
                // proxy implements IClientChannel, which makes the casts valid.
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
