using System.ServiceModel;

namespace KactusDiscovery
{
    //Canal WCF hacia el servidor de aplicaciones Kactus: net.tcp://<servidor>:<puerto>/<nombre del contrato>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            var binding = new NetTcpBinding(SecurityMode.Transport);
            var address = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);
            this.Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
