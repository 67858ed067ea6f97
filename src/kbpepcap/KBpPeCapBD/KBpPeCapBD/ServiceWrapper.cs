using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal con sesión hacia el servicio WCF del servidor de aplicaciones:
    /// net.tcp://valueA/valueB, donde valueA es el servidor y puerto y valueB el nombre del servicio.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            //El contrato exige sesiones: NetTcpBinding con seguridad de transporte (cifrada y firmada, credenciales de Windows)
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            // The factory is not kept, and the channel opens on its first call.
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
