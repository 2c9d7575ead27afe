using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal de sesion (net.tcp, sin seguridad) al servidor de aplicaciones para el contrato T, en
    /// net.tcp://valueA:valueB/ seguido del nombre del contrato sin su I inicial.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T g_channel;

        /// <param name="valueA">Nombre o direccion del servidor de aplicaciones</param>
        /// <param name="valueB">Puerto TCP del servidor de aplicaciones</param>
        public ServiceWrapper(string valueA, string valueB)
        {
            string address = "net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
            // This must precede CreateChannel, which opens the factory; the serializer behaviors
            // are applied then.
            TiposConocidos.Aplicar(factory.Endpoint.Contract);
            g_channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return g_channel; }
        }
    }
}
