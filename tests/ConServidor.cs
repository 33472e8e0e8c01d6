// La configuración de WCF en Mono no tolera que dos hilos la lean por primera vez a la vez.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KNmRhituBD.Tests
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using KNmRhituBD.KNmRhituWCF;

    /// <summary>
    /// Abre el stand-in del servidor en una carpeta temporal nueva, en un puerto propio de cada clase.
    /// </summary>
    public abstract class ConServidor : IDisposable
    {
        protected readonly string Carpeta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly string Direccion;
        private ServiceHost host;

        protected ConServidor(int puerto)
        {
            Directory.CreateDirectory(Carpeta);
            Direccion = "net.tcp://127.0.0.1:" + puerto + "/SISTEMA";
            host = Servidor.Abrir(Direccion, Carpeta);
        }

        #region Reiniciar
        /// <summary>
        /// Detiene el stand-in y lo abre de nuevo en la misma dirección: las sesiones se pierden.
        /// </summary>
        protected void Reiniciar()
        {
            host.Abort();
            host = Servidor.Abrir(Direccion, Carpeta);
        }
        #endregion

        #region Cliente
        /// <summary>
        /// Crea KNmRhitu como un cliente COM: Set_Appserver y ProgramLogin.
        /// </summary>
        protected KNmRhitu Cliente(string usuario = "ADMIN", string clave = "admin1")
        {
            var cliente = new KNmRhitu();
            cliente.Set_Appserver("SISTEMA", Direccion);
            object datos;
            string error;
            cliente.ProgramLogin(new object[] { usuario, clave }, out datos, out error);
            return cliente;
        }
        #endregion

        public void Dispose()
        {
            host.Abort();
            Directory.Delete(Carpeta, true);
        }
    }
}
