// Stand-in for the CMS web service, SOAP 1.1 on this machine: RegisterPush keeps a device's token if its hash holds.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Velrivel.Core.PCL;

namespace MobileCMS
{
    public class MobileCMSService : IDisposable
    {
        readonly HttpListener listener = new();

        public ConcurrentDictionary<string, string> Registrations { get; } = new();

        public MobileCMSService(string address)
        {
            listener.Prefixes.Add(address + "/");
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var request = XDocument.Load(context.Request.InputStream);
                string Field(string name) => request.Descendants().First(e => e.Name.LocalName == name).Value;

                var valid = Field("Hash") == DataHelper.PasswordHash(Field("Device") + Field("PushToken") + Field("App") + Field("AppId") + Field("BranchId"));
                if (valid)
                    Registrations[Field("Device")] = Field("PushToken");
                var reply = valid
                    ? "<RegisterPushResponse xmlns='http://tempuri.org/'><RegisterPushResult>true</RegisterPushResult></RegisterPushResponse>"
                    : "<s:Fault><faultcode>s:Client</faultcode><faultstring>Wrong hash</faultstring></s:Fault>";
                context.Response.StatusCode = valid ? 200 : 500;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.Close(Encoding.UTF8.GetBytes($"<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body>{reply}</s:Body></s:Envelope>"), false);
            }
        }

        public void Dispose() => listener.Close();
    }
}
