namespace Belviro.Social.Requests
{
    using System.Collections.Generic;
    using System.Threading;
    
    /// <summary>
    /// A--Game Request Manager.
    /// MessagesServerCallCoroutineParameters is used to transmit any new challenges to the server.
    /// </summary>
    public class MessagesServerCallParameters
    {
        /// <summary>
        /// Contains any new challenges that the server sent to the client.
        /// </summary>
        public List<ServerSocialRequest> MessagesReceived { get; set; }

        public ServerCallCoroutineParameters Parameters;

        public bool Succeeded;

        public readonly ManualResetEvent FinishedEvent = new ManualResetEvent(false);
    }

    /// <summary>
    /// A--Game Request Manager.
    /// ServerCallCoroutineParameters is used to transmit any new requests to the server.
    /// </summary>
    public class ServerCallCoroutineParameters
    {
        /// <summary>
        /// Triggered when server is done sending and receiving requests.
        /// </summary>
        public ServerRequestManager.OnServerCallCompleteHandler OnCompleteCallback;
        
        /// <summary>
        /// What action do we wish to perform?
        /// </summary>
        public MessagesAction Action;
    }

    /// <summary>
    /// A--Game Request Manager.
    /// GetMessagesServerCallCoroutineParameters is used to transmit any new requests to the server.
    /// </summary>
    public class GetMessagesServerCallCoroutineParameters : ServerCallCoroutineParameters
    {
    }

    /// <summary>
    /// A--Game Request Manager.
    /// SendMessagesServerCallCoroutineParameters is used to transmit any new requests to the server.
    /// </summary>
    public class SendMessagesServerCallCoroutineParameters : ServerCallCoroutineParameters
    {
        /// <summary>
        /// The requests that we send to the server.
        /// </summary>
        public List<ServerSocialRequest> Messages { get; set; }
    }

    /// <summary>
    /// A--Game Request Manager.
    /// DeleteMessagesServerCallCoroutineParameters is used to transmit any new requests to the server.
    /// </summary>
    public class DeleteMessagesServerCallCoroutineParameters : ServerCallCoroutineParameters
    {
        /// <summary>
        /// The requests that we want the server to delete.
        /// </summary>
        public List<System.Guid> Messages { get; set; }
    }

    /// <summary>
    /// A--Game Request Manager.
    /// MessagesRequestBuilder is a utility class which builds a request string which may be used with REST from the
    /// provided details.
    /// </summary>
    public class MessagesRequestBuilder
    {
        /// <summary>
        /// The protocol that should be used to send the request to the local server.
        /// </summary>
        public StaticRequestDetails StaticRequestDetails;

        /// <summary>
        /// What action should we perform?
        /// </summary>
        public MessagesAction Action;

        /// <summary>
        /// Provides a string representation of the MessagesRequestBuilder. This string is used with REST.
        /// </summary>
        public override string ToString()
        {
            var actionAsInt = 0;

            switch (Action)
            {
                case MessagesAction.Get:
                    actionAsInt = 0;
                    break;

                case MessagesAction.Send:
                    actionAsInt = 1;
                    break;

                case MessagesAction.Delete:
                    actionAsInt = 2;
                    break;
            }

            return string.Format(
                "{0}://{1}/api/{2}/messages/{3}/{4}",
                    StaticRequestDetails.Protocol,
                    StaticRequestDetails.ServerName,
                    StaticRequestDetails.ApiVersion,
                    StaticRequestDetails.GameVersion,
                    actionAsInt);
        }
    }
}
