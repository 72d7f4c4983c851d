using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Locates the application server: valueA is its host name and valueB its TCP port. The
    /// service is named after the contract type without its leading "I", and the channel is a
    /// session-bound net.tcp channel, as the contracts' SessionMode.Required needs.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        public T Channel { get; }
    }
}
