/*
 * Each Get builds a new BasicHttpBinding client for the ServiceUrl current at that call.
 */
using System.ServiceModel;
using MobileCMSServiceReference;

namespace Velrivel.AppLogic
{
    public static class WcfClient
    {
        public static MobileCMSServiceClient Get() =>
            new MobileCMSServiceClient(new BasicHttpBinding(), new EndpointAddress(Base.App.I.Config.ServiceUrl));
    }
}
