// Stand-in del servidor de aplicaciones: hace el trabajo real sobre bases SQLite, sin respuestas fijas.
namespace KNmRhituBD.KNmRhituWCF
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using Mono.Data.Sqlite;
    using KNmRhituBD.ServiceReference;

    /// <summary>
    /// Servicio de prueba; una instancia por sesión, que recuerda el ingreso y la base de la empresa.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmRhitu : IKNmRhituWCF
    {
        private bool ingreso;
        private string baseSesion = "sistema";

        #region Conectar
        /// <summary>
        /// Abre una base SQLite; la crea vacía cuando no existe.
        /// </summary>
        public static SqliteConnection Conectar(string archivo)
        {
            // Enlist=N: en Mono, con un ServiceHost abierto, la conexión se alistaba en una
            // transacción que nunca se confirmaba y sus cambios se perdían.
            var conexion = new SqliteConnection("Data Source=" + archivo + ";Enlist=N");
            conexion.Open();
            return conexion;
        }
        #endregion

        #region Archivo
        /// <summary>
        /// Ruta de un archivo en la carpeta de datos del host.
        /// </summary>
        private static string Archivo(string nombre)
        {
            return Path.Combine(((Servidor)OperationContext.Current.Host).Carpeta, nombre);
        }
        #endregion

        #region Verificar
        /// <summary>
        /// Rechaza la operación cuando la sesión no ha ingresado.
        /// </summary>
        private void Verificar()
        {
            if (!ingreso) throw new FaultException("Sesión sin ingreso");
        }
        #endregion

        #region Base
        /// <summary>
        /// Verifica el ingreso y abre la base dada.
        /// </summary>
        private SqliteConnection Base(string nombre)
        {
            Verificar();
            return Conectar(Archivo(nombre + ".db"));
        }
        #endregion

        #region Comando
        /// <summary>
        /// Crea el comando y liga los valores, en orden, a sus marcas ?; los sobrantes no se ligan.
        /// </summary>
        private static SqliteCommand Comando(SqliteConnection conexion, string sql, params object[] valores)
        {
            var comando = new SqliteCommand(sql, conexion);
            foreach (object valor in valores.Take(sql.Count(c => c == '?')))
                comando.Parameters.Add(new SqliteParameter { Value = valor });
            return comando;
        }
        #endregion

        #region Identificador
        /// <summary>
        /// Nombre de tabla o función enviado por el cliente, como identificador SQL.
        /// </summary>
        private static string Identificador(string nombre)
        {
            return "\"" + nombre.Replace("\"", "\"\"") + "\"";
        }
        #endregion

        #region Xml
        /// <summary>
        /// Filas de la consulta como XML de DataSet con su esquema, en una tabla con el nombre dado.
        /// </summary>
        private static string Xml(SqliteCommand comando, string tabla, out int filas)
        {
            var datos = new DataSet();
            filas = new SqliteDataAdapter(comando).Fill(datos, tabla);
            var texto = new StringWriter();
            datos.WriteXml(texto, XmlWriteMode.WriteSchema);
            return texto.ToString();
        }
        #endregion

        #region Ejecutar
        /// <summary>
        /// Ejecuta {sql, valores...}; devuelve la primera fila y las filas leídas, o las cambiadas.
        /// </summary>
        private int Ejecutar(object[] pDataIN, out object[] pDataOUT)
        {
            using (var conexion = Base(baseSesion))
            using (var lector = Comando(conexion, (string)pDataIN[0], pDataIN.Skip(1).ToArray()).ExecuteReader())
            {
                int filas = 0;
                pDataOUT = new object[0];
                for (; lector.Read(); filas++)
                    if (filas == 0)
                        pDataOUT = Enumerable.Range(0, lector.FieldCount).Select(i => lector.IsDBNull(i) ? null : lector.GetValue(i)).ToArray();
                return lector.FieldCount == 0 ? lector.RecordsAffected : filas;
            }
        }
        #endregion

        #region AS_ApplyUpdates
        /// <summary>
        /// Aplica a la tabla ProviderName el DiffGram de inserciones, cambios y borrados.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            using (var conexion = Base(baseSesion))
            using (var adaptador = new SqliteDataAdapter("SELECT * FROM " + Identificador(ProviderName), conexion))
            using (new SqliteCommandBuilder(adaptador))
            {
                var datos = new DataSet();
                adaptador.FillSchema(datos, SchemaType.Source, ProviderName);
                datos.ReadXml(new StringReader((string)Delta), XmlReadMode.DiffGram);
                adaptador.Update(datos, ProviderName);
            }
            ErrorCount = 0;
            return null;
        }
        #endregion

        #region AS_GetRecords
        /// <summary>
        /// Ejecuta la consulta con sus parámetros y devuelve las filas como XML.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            using (var conexion = Base(baseSesion))
                return Xml(Comando(conexion, CommandText, Params), ProviderName, out RecsOut);
        }
        #endregion

        #region AS_DataRequest
        /// <summary>
        /// Llama la función SQL ProviderName con los valores de Data.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            string sql = "SELECT " + Identificador(ProviderName) + "(" + string.Join(", ", Data.Select(d => "?")) + ")";
            using (var conexion = Base(baseSesion))
            {
                object valor = Comando(conexion, sql, Data).ExecuteScalar();
                return valor is DBNull ? null : valor;
            }
        }
        #endregion

        #region AS_GetProviderNames
        /// <summary>
        /// Nombres de las tablas de la base de la sesión, separados por comas.
        /// </summary>
        public object AS_GetProviderNames()
        {
            using (var conexion = Base(baseSesion))
            using (var lector = Comando(conexion, "SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").ExecuteReader())
            {
                var nombres = new System.Collections.Generic.List<string>();
                while (lector.Read()) nombres.Add(lector.GetString(0));
                return string.Join(",", nombres);
            }
        }
        #endregion

        #region AS_GetParams
        /// <summary>
        /// Nombres de las columnas de la tabla ProviderName, separados por comas.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            using (var conexion = Base(baseSesion))
            using (var lector = Comando(conexion, "SELECT * FROM " + Identificador(ProviderName) + " LIMIT 0").ExecuteReader())
                return string.Join(",", Enumerable.Range(0, lector.FieldCount).Select(lector.GetName));
        }
        #endregion

        #region AS_RowRequest
        /// <summary>
        /// La fila de la tabla ProviderName cuyo rowid es Row, como XML.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            int filas;
            using (var conexion = Base(baseSesion))
                return Xml(Comando(conexion, "SELECT * FROM " + Identificador(ProviderName) + " WHERE rowid = ?", Row), ProviderName, out filas);
        }
        #endregion

        #region AS_Execute
        /// <summary>
        /// Ejecuta CommandText; un error de SQL llega al cliente como falla.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            using (var conexion = Base(baseSesion))
                Comando(conexion, CommandText).ExecuteNonQuery();
        }
        #endregion

        #region ProgramLogin
        /// <summary>
        /// Ingreso con {usuario, clave} contra la tabla usuarios de sistema.db.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            using (var conexion = Conectar(Archivo("sistema.db")))
            using (var lector = Comando(conexion, "SELECT cod_usua, nom_usua, tip_usua FROM usuarios WHERE cod_usua = ? AND clave = ?", pDataIN).ExecuteReader())
            {
                ingreso = lector.Read();
                pDataOUT = ingreso ? new object[] { lector.GetString(0), lector.GetString(1), lector.GetString(2) } : new object[0];
                pStError = ingreso ? "" : "Usuario o clave no válidos";
                return ingreso ? 0 : 1;
            }
        }
        #endregion

        #region Generic
        /// <summary>
        /// Ejecuta {sql, valores...} en la base de la sesión.
        /// </summary>
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            return Ejecutar(pDataIN, out pDataOUT);
        }
        #endregion

        #region BuscarFechaServidor
        /// <summary>
        /// Fecha y hora del servidor.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            Verificar();
            return DateTime.Now;
        }
        #endregion

        #region ActualizarSalidas
        /// <summary>
        /// Suma una salida al programa y guarda la hora de la última.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            using (var conexion = Base("sistema"))
                Comando(conexion, "UPDATE programas SET salidas = salidas + 1, ult_salida = ? WHERE cod_prog = ?", DateTime.Now, pStCodProg).ExecuteNonQuery();
        }
        #endregion

        #region BuscarPathProgramaArreglo
        /// <summary>
        /// {"0", ruta} cuando el programa pArrPrograma[0] existe; si no, {"1", mensaje}.
        /// </summary>
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            using (var conexion = Base("sistema"))
            {
                object ruta = Comando(conexion, "SELECT ruta FROM programas WHERE cod_prog = ?", pArrPrograma[0]).ExecuteScalar();
                pDataOUT = ruta == null ? new object[] { "1", "El programa " + pArrPrograma[0] + " no existe" } : new object[] { "0", ruta };
            }
        }
        #endregion

        #region GenerarRMT
        /// <summary>
        /// Escribe {código}_{año}_{consecutivo}.RMT con los tres valores y la hora.
        /// </summary>
        public int GenerarRMT(object[] pDataIN)
        {
            Verificar();
            File.WriteAllLines(Archivo(string.Join("_", pDataIN.Take(3)) + ".RMT"),
                pDataIN.Take(3).Select(Convert.ToString).Concat(new[] { DateTime.Now.ToString("s") }));
            return 0;
        }
        #endregion

        #region AsignaEmpresa
        /// <summary>
        /// La sesión pasa a usar la base {prefijo}.db, creada vacía cuando no existe.
        /// </summary>
        public void AsignaEmpresa(object[] pDataIN)
        {
            Base((string)pDataIN[0]).Dispose();
            baseSesion = (string)pDataIN[0];
        }
        #endregion

        #region EjecutarSQL
        /// <summary>
        /// Como Generic, pero un error de SQL se devuelve como texto con resultado 1.
        /// </summary>
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                Ejecutar(pDataIN, out pDataOUT);
                pStError = "";
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }
        #endregion
    }
}
