/*
 * Opens a WCF channel to a service by its URL, with the binding named by bing: a name containing
 * "nettcp" gives NetTcpBinding, "wshttp" WSHttpBinding, and anything else ("basicHttpBinding",
 * "BasicHttpBinding_IDbService") a BasicHttpBinding with the given transfer mode and the largest
 * message and reader quotas.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace OPHelper
{
    internal class WcfInvokeFactory
    {
        public static T CreateServiceByUrl<T>(string url, TransferMode mode, string bing)
        {
            Binding binding;
            string name = bing.ToLower();
            if (name.Contains("nettcp"))
            {
                binding = new NetTcpBinding();
            }
            else if (name.Contains("wshttp"))
            {
                binding = new WSHttpBinding();
            }
            else
            {
                binding = new BasicHttpBinding
                {
                    TransferMode = mode,
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    ReaderQuotas = XmlDictionaryReaderQuotas.Max
                };
            }
            return new ChannelFactory<T>(binding, new EndpointAddress(url)).CreateChannel();
        }
    }
}
