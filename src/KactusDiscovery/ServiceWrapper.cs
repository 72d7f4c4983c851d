using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Locates the application server by its host name and TCP port. The service is named after
    /// the contract type without its leading "I", and the channel is a session-bound net.tcp
    /// channel, as the contracts' SessionMode.Required needs.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        public T Channel { get; }
    }
}
