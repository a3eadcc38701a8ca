/*
 * Declares the WCF contract for push registration and a client that reports each call through the
 * RegisterPushCompleted event instead of a task. Once the channel task ends, the event carries the
 * inner exception of a failed call, or a null error when the task holds none; the bool the service
 * answers is not passed on.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using MobileCMS_DTO.Objects;

namespace MobileCMSServiceReference
{
    [ServiceContract]
    public interface IMobileCMSService
    {
        [OperationContract]
        Task<bool> RegisterPushAsync(RegisterPushRequest request);
    }

    public class RegisterPushCompletedEventArgs : AsyncCompletedEventArgs
    {
        public RegisterPushCompletedEventArgs(Exception error) : base(error, false, null) { }
    }

    public class MobileCMSServiceClient : ClientBase<IMobileCMSService>
    {
        public MobileCMSServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public event EventHandler<RegisterPushCompletedEventArgs> RegisterPushCompleted;

        public void RegisterPushAsync(RegisterPushRequest request) =>
            Channel.RegisterPushAsync(request).ContinueWith(call => RegisterPushCompleted?.Invoke(this,
                new RegisterPushCompletedEventArgs(call.Exception?.InnerException)));
    }
}
