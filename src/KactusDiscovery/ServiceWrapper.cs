using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server from its host name (valueA) and port (valueB).
    /// NetTcpBinding without security carries the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + ":" + valueB + "/");
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel to the server. It opens on its first call.
        /// </summary>
        public T Channel { get; private set; }
    }
}
