namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Makes the client end of the connection to the application server: a net.tcp channel, with
    /// the session that the service contract requires, at net.tcp://host:port/{contract name}.
    /// </summary>
    /// <typeparam name="T">The service contract.</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Creates the channel to the application server.
        /// </summary>
        /// <param name="host">The application server's host name.</param>
        /// <param name="port">The application server's TCP port.</param>
        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        /// <summary>
        /// The channel that the calls are made on.
        /// </summary>
        public T Channel { get; private set; }
    }
}
