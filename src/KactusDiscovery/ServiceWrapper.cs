using System.ServiceModel;

namespace KactusDiscovery
{
	// Abre el canal cliente WCF (net.tcp, con sesion) hacia el servicio del servidor de aplicaciones Kactus.
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		// valueA: host:puerto del servidor; valueB: nombre del servicio.
		public ServiceWrapper(string valueA, string valueB)
		{
			// No transport security, so the server endpoint has to use SecurityMode.None as well.
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
			this.Channel = factory.CreateChannel();
		}
	}
}
