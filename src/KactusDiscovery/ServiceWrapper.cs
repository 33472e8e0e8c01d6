namespace KNmRhituBD.KactusDiscovery
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Crea el canal de comunicación con el WCF de un sistema.
    /// </summary>
    /// <typeparam name="T">Contrato del servicio.</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal creado por la fábrica; implementa IClientChannel.
        /// </summary>
        public T Channel { get; private set; }

        #region ServiceWrapper
        /// <summary>
        /// Arma la dirección del servicio y crea el canal.
        /// </summary>
        /// <param name="sistema">Nombre del sistema</param>
        /// <param name="direccion">Dirección del WCF o IP (host:puerto)</param>
        public ServiceWrapper(string sistema, string direccion)
        {
            // Una dirección completa se usa tal cual; un host o IP se completa con el sistema.
            string destino = direccion.Contains("://") ? direccion : "net.tcp://" + direccion + "/" + sistema;
            // El contrato exige sesión; la seguridad de Windows no está disponible.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), destino).CreateChannel();
        }
        #endregion
    }
}
