namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Makes the client end of the connection to the application server: a net.tcp channel, with
    /// the session that the service contract requires, at net.tcp://valueA:valueB/{contract name}.
    /// </summary>
    /// <typeparam name="T">The service contract.</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Creates the channel to the application server.
        /// </summary>
        /// <param name="valueA">The application server's host name.</param>
        /// <param name="valueB">The application server's TCP port.</param>
        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        /// <summary>
        /// The channel that the calls are made on.
        /// </summary>
        public T Channel { get; private set; }
    }
}
