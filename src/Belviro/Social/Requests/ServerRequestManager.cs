/*
 * Queues message calls to a game server and runs them one at a time, each on a background thread,
 * while a Unity coroutine waits without blocking the frame. CheckForRequests, SendRequests and
 * DeleteRequests only append a parameter object to m_serverCalls under m_lock.
 * ServerCallCoroutine, started at the end of CoroutineInitialise, takes the oldest entry, hands it
 * to ServerCallThread, and polls that entry's FinishedEvent each frame up to a timeout.
 * ServerCallWorker builds a JSON POST from the entry plus the locale, country code, friendly name
 * and game version fields, and accepts a reply only if it echoes the request id. Completion
 * callbacks run from the coroutine after the entry is removed from the queue.
 */
namespace Belviro.Social.Requests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Text;
    using Core;
    using Network.Analytics;
    using GooglePlay;
    using Localisation;
    using Network;
    using Network.Security;
    using PlayerPrefs;
    using UnityEngine;
    
    /// <summary>
    /// A--Game Request Manager.
    /// Utility class which provides methods for interacting with the local server by using a RESTful API.
    /// </summary>
    public class ServerRequestManager : SingletonBehaviour
    {
        /// <summary>
        /// Lock guarding the list of outstanding requests and the message list.
        /// </summary>
        private static object m_lock = new object();

        /// <summary>
        /// Will be fired when the server returns any new requests.
        /// </summary>
        public event RequestsReceivedHandler RequestsReceived;

        /// <summary>
        /// Handler for the OnCompleteCallback of all action that trigger server calls.
        /// </summary>
        public delegate void OnActionCompleteHandler(bool succeeded);

        /// <summary>
        /// Which server should all new requests be sent to.
        /// </summary>
        [SerializeField]
        private Servers m_server = Servers.None;

        /// <summary>
        /// List of outstanding requests.
        /// </summary>
        private List<ServerCallCoroutineParameters> m_serverCalls = new List<ServerCallCoroutineParameters>();
        /// <summary>
        /// ServerCallCoroutine reads this at the top of each pass; while it stays true, the
        /// coroutine keeps polling the queue every frame.
        /// </summary>
        private bool m_shouldServerCallCoroutineRun = true;

        /// <summary>
        /// The name of the player as provided by the platform's social provider.
        /// </summary>
        private ProfileFriendlyName m_friendlyProfileName;

        /// <summary>
        /// The current version of the game.
        /// </summary>
        private string m_gameVersion;

        /// <summary>
        /// The current locale of the game.
        /// </summary>
        private string m_currentLocale;

        /// <summary>
        /// The current regionalised country of the player. Currently only used for territory restrictions.
        /// </summary>
        private string m_coutryCode;

        /// <summary>
        /// A maximum time that server calls may wait in seconds.
        /// </summary>
        private float m_requestWaitTimeInSeconds = 10.0f;
        
        /// <summary>
        /// Client side message list.
        /// </summary>
        private List<string> m_messages = new List<string>();

        /// <summary>
        /// Handler for the OnCompleteCallback of all server calls.
        /// </summary>
        public delegate void OnServerCallCompleteHandler(
            bool succeeded,
            List<ServerSocialRequest> requests);

        /// <summary>
        /// Handler for the RequestsReceived event.
        /// </summary>
        public delegate void RequestsReceivedHandler(List<ServerSocialRequest> requests);

        /// <summary>
        /// Fire the RequestsReceived event.
        /// </summary>
        private void FireRequestsReceived(List<ServerSocialRequest> requests)
        {
            // The handler is copied into a local first, so a subscriber removing itself between
            // the null check and the call cannot leave a null delegate to invoke.
            RequestsReceivedHandler requestsReceivedEventHandler = RequestsReceived;
            if (requestsReceivedEventHandler != null)
            {
                requestsReceivedEventHandler(requests);
            }
        }

        /// <summary>
        /// Initialises the SocialRequestManager when the scene starts. Adds a coroutine, which sends the oldest
        /// outstanding request to the server.
        /// </summary>
        public override IEnumerator CoroutineInitialise()
        {
            // Yielding once defers the rest of initialisation to the next frame, before any
            // dependency checks run.
            yield return null;

            // Each WaitingFor marker names the dependency being awaited, and the loop then yields
            // one frame at a time until SingletonManager reports it ready; the waits run in
            // sequence, so a later dependency is not checked until the earlier ones are ready.
            WaitingFor.SetIsWaitingFor<SetupNetworking>();
            while (!SingletonManager.IsReady<SetupNetworking>())
            {
                yield return null;
            }

            WaitingFor.SetIsWaitingFor<PlayerPrefsManager>();
            while (!SingletonManager.IsReady<PlayerPrefsManager>())
            {
                yield return null;
            }

            WaitingFor.SetIsWaitingFor<LocalisationBehaviour>();
            while (!SingletonManager.IsReady<LocalisationBehaviour>())
            {
                yield return null;
            }

            WaitingFor.SetIsWaitingFor<ISocialSettingData>();
            // This runs to completion before initialisation continues, so
            // m_requestWaitTimeInSeconds holds its final value before any server call can start.
            yield return StartCoroutine(WaitForGameDataAndGetTimeoutSettings());

            WaitingFor.SetIsWaitingFor<ServerRequestManager>();

            // The details returned for Servers.Kepler are not stored; ServerCallWorker looks up
            // details for m_server again on every call.
            SetupNetworking.GetServerDetails(Servers.Kepler);

            var applicationSettingsBehaviour = SingletonManager.Get<ApplicationSettingsBehaviour>();
            // The friendly name and bundle version are read once here and reused in every request
            // envelope the worker builds.
            m_friendlyProfileName = applicationSettingsBehaviour.ApplicationSettings.friendlyProfileName;
            m_gameVersion = applicationSettingsBehaviour.ApplicationSettings.bundleVersion;

            // Calls queued before this point stay in m_serverCalls and are only processed once
            // this coroutine begins; IsReady is set after it starts.
            StartCoroutine(ServerCallCoroutine());

            IsReady = true;
        }

        /// <summary>
        /// Checks to see if there are any challenges waiting for the player.
        /// </summary>
        public void CheckForRequests()
        {
            // Action is not assigned here, so the entry carries the enum's default value; the
            // callback fires RequestsReceived only when the call succeeded.
            var parameters = new GetMessagesServerCallCoroutineParameters
            {
                OnCompleteCallback = (succeeded, messages) =>
                {
                    Logging.Log("SocialRequestManager: CheckForRequests: " + succeeded);

                    if (succeeded)
                    {
                        FireRequestsReceived(messages);
                    }
                }
            };

            // The add happens under m_lock, the same lock the coroutine holds while reading and
            // removing entries; entries are appended, so calls run in the order they were queued.
            lock (m_lock)
            {
                m_serverCalls.Add(parameters);
            }
        }

        /// <summary>
        /// Sends a list of challenges to the server.
        /// </summary>
        public void SendRequests(
            List<ServerSocialRequest> requests,
            OnActionCompleteHandler onComplete)
        {
            // onComplete receives only the success flag; any messages the server returns with a
            // send are not passed on by this callback.
            var parameters = new SendMessagesServerCallCoroutineParameters
            {
                Action = MessagesAction.Send,
                Messages = requests,
                OnCompleteCallback = (succeeded, messages) =>
                {
                    Logging.Log("SocialRequestManager: SendRequests: " + succeeded);

                    if (onComplete != null)
                    {
                        onComplete(succeeded);
                    }
                }
            };

            lock (m_lock)
            {
                m_serverCalls.Add(parameters);
            }
        }

        /// <summary>
        /// Deletes a list of challenges to the server.
        /// </summary>
        public void DeleteRequests(
            List<Guid> requests,
            OnActionCompleteHandler onComplete)
        {
            // This has the same shape as SendRequests, but the payload is the server-assigned ids
            // to delete, and onComplete likewise gets only the flag.
            var parameters = new DeleteMessagesServerCallCoroutineParameters()
            {
                Action = MessagesAction.Delete,
                Messages = requests,
                OnCompleteCallback = (succeeded, messages) =>
                {
                    Logging.Log("SocialRequestManager: DeleteRequests: " + succeeded);

                    if (onComplete != null)
                    {
                        onComplete(succeeded);
                    }
                }
            };

            lock (m_lock)
            {
                m_serverCalls.Add(parameters);
            }
        }

        private IEnumerator WaitForGameDataAndGetTimeoutSettings()
        {
            // The fixed one-second delay comes before the readiness check, so this step always
            // takes at least that long.
            yield return new WaitForSeconds(1.0f);

            while (!SingletonManager.IsReadyFromInterface<ISocialSettingData>())
            {
                yield return null;
            }

            var settingData = SingletonManager.GetFromInterface<ISocialSettingData>();

            // Only a positive setting replaces the default. A value of 0 or -5 keeps 10 seconds,
            // while 15 makes the coroutine wait up to 15 seconds per call.
            if (settingData.SocialRequestsWaitTimeoutInSeconds > 0)
            {
                m_requestWaitTimeInSeconds = settingData.SocialRequestsWaitTimeoutInSeconds;
            }

            Logging.Log("SocialRequestManager: m_requestWaitTimeInSeconds = " + m_requestWaitTimeInSeconds);
        }

        private IEnumerator ServerCallCoroutine()
        {
            Logging.Log("SocialRequestManager: ServerCallCoroutine started");

            while (m_shouldServerCallCoroutineRun)
            {
                yield return null;

                var hasOutstandingCalls = false;

                lock (m_lock)
                {
                    // Only the count is read under the lock; with nothing queued, the loop yields
                    // again on the next frame.
                    hasOutstandingCalls = m_serverCalls.Count > 0;
                }

                if (!hasOutstandingCalls)
                {
                    continue;
                }

                var localisation = SingletonManager.Get<LocalisationBehaviour>();

                // Without localisation, the entry stays in the queue and is retried on the next
                // frame.
                if (localisation == null)
                {
                    continue;
                }

                // Locale and country code are copied into fields on the main thread just before
                // the thread starts; ServerCallWorker reads these fields, not their sources.
                m_currentLocale = localisation.CurrentLocaleString;

                m_coutryCode = SetupNetworking.CountryCodeFromServer;

                ServerCallCoroutineParameters serverCallCoroutineParameters = null;

                lock (m_lock)
                {
                    // The oldest entry is read but not removed, so it stays queued while in flight
                    // and later calls wait behind it.
                    serverCallCoroutineParameters = m_serverCalls[0];
                }

                var serverCallParameters = new MessagesServerCallParameters
                {
                    Parameters = serverCallCoroutineParameters,
                };

                // Each call gets a new thread, and the shared MessagesServerCallParameters object
                // is the only channel for results coming back.
                var serverCallThread = new Thread(ServerCallThread);

                serverCallThread.Start(serverCallParameters);

                var startedToWait = Time.time;

                // WaitOne(0) tests the event without blocking, so frames keep running. With the
                // default of 10 seconds, a call that finishes after 3 seconds ends the loop
                // through the event; a call still running when elapsed Time.time exceeds 10 ends
                // it through the break, and the thread is left to finish on its own.
                while (!serverCallParameters.FinishedEvent.WaitOne(0))
                {
                    yield return null;

                    var waitedForSeconds = Time.time - startedToWait;
                    
                    if (waitedForSeconds > m_requestWaitTimeInSeconds)
                    {
                        break;
                    }
                }

                lock (m_lock)
                {
                    // The entry is removed by reference once it finishes or times out, so the next
                    // pass moves on to the following entry even if this call failed.
                    m_serverCalls.Remove(serverCallCoroutineParameters);
                }
                
                // The callback runs on the main thread from the coroutine. After a timeout, it
                // gets whatever Succeeded and MessagesReceived held at that moment; Succeeded
                // stays false until the worker has returned true.
                if (serverCallCoroutineParameters.OnCompleteCallback != null)
                {
                    serverCallCoroutineParameters.OnCompleteCallback(
                        serverCallParameters.Succeeded,
                        serverCallParameters.MessagesReceived);
                }
            }

            Logging.Log("SocialRequestManager: ServerCallCoroutine complete", this);
        }

        /// <summary>
        /// Thread that will make the server call, which sends the request to the server using a http POST call
        /// and receives any new messages for the player in the response.
        /// </summary>
        private void ServerCallThread(object parameter)
        {
            // The parameter arrives as object because Thread.Start passes a single object
            // argument.
            var parameters = (MessagesServerCallParameters)parameter;

            try
            {
                // A failed call also clears MessagesReceived, so a false result is never paired
                // with a list.
                parameters.Succeeded = ServerCallWorker(parameters);

                if (!parameters.Succeeded)
                {
                    parameters.MessagesReceived = null;
                }
                
            }
            catch (Exception exception)
            {
                // Succeeded is not assigned when the worker throws, for example on the cast in the
                // action switch, so it keeps its default of false.
                parameters.MessagesReceived = null;
                
                Logging.LogError("SocialRequestManager: ServerCallThread: Failed with " + exception.ToString(), this);
            }
            finally
            {
                // The event is set in finally, so the coroutine's poll ends on every path,
                // exceptions included.
                parameters.FinishedEvent.Set();
            }
        }

        /// <summary>
        /// Worker method for the server call.
        /// Sends the messages to send or delete using a http POST call and receives new messages in the response.
        /// </summary>
        private bool ServerCallWorker(MessagesServerCallParameters messagesServerCallParameters)
        {
            // Gets the server settings.
            var staticRequestDetails = SetupNetworking.GetServerDetails(m_server);

            // When there are no server details, the call fails without making any network request.
            if (staticRequestDetails == null)
            {
                return false;
            }

            var requestBuilder = new MessagesRequestBuilder
            {
                StaticRequestDetails = staticRequestDetails,
                Action = messagesServerCallParameters.Parameters.Action
            };
                
            // For example, Send yields a URL ending in /messages/ followed by the game version and
            // /1; Delete ends in 2 and Get ends in 0.
            var requestUrl = requestBuilder.ToString();
            
            // The body is JSON, compressed and encrypted, and no client certificate is sent.
            var requestDetails = new RequestDetails
            {
                ContentType = ContentType.JSON,
                SendClientCertificate = false,
                Compress = true,
                Encrypt = true
            };

            // Only https checks the server certificate and uses the server's configured SSL
            // protocol; any other protocol skips validation.
            if (staticRequestDetails.Protocol == Protocol.https)
            {
                requestDetails.ValidateServerCertificate = ValidateServerCertificate.Check;
                requestDetails.SslProtocol = staticRequestDetails.ServerProtocol;
            }
            else
            {
                requestDetails.ValidateServerCertificate = ValidateServerCertificate.None;
            }
            
            var encoding = new UTF8Encoding();

            List<Guid> messagesToDelete = null;
            List<ServerSocialRequest> messagesToSend = null;

            // Get leaves both lists null. For Send and Delete, the parameters object is cast to
            // the subclass matching its Action, and a mismatch throws an exception that
            // ServerCallThread catches.
            switch (messagesServerCallParameters.Parameters.Action)
            {
                case MessagesAction.Send:
                    var messagesToSendParameters = (SendMessagesServerCallCoroutineParameters) messagesServerCallParameters.Parameters;
                    messagesToSend = messagesToSendParameters.Messages;
                    break;

                case MessagesAction.Delete:
                    var messagesToDeleteParameters = (DeleteMessagesServerCallCoroutineParameters) messagesServerCallParameters.Parameters;
                    messagesToDelete = messagesToDeleteParameters.Messages;
                    break;
            }

            // RequestId is the Base64 of the UTF-8 bytes of the local time text, and it is the
            // token the reply must echo back.
            var messageRequestContent = new MessageRequestContent
            {
                VersionNumber = MessageRequestContent.ExpectedVersion,
                RequestId = Convert.ToBase64String(encoding.GetBytes(DateTime.Now.ToString())),
                SessionId = TelemetryManager.SessionId,
                DeviceId = DeviceIdManager.DeviceId,
                ProfileFriendlyName = m_friendlyProfileName,
                GameVersion = m_gameVersion,
                Locale = m_currentLocale,
                CountryCode = m_coutryCode,
                RequestsToSend = messagesToSend,
                RequestsToDelete = messagesToDelete
            };

            // The field is cleared before the call, so every early return below leaves no received
            // messages.
            messagesServerCallParameters.MessagesReceived = null;
            var messageRequestResponse = RESTfulApi.GetItem<MessageRequestResponse, MessageRequestContent>(
                HttpVerb.POST,
                requestUrl,
                messageRequestContent,
                requestDetails);
            
            if (messageRequestResponse == null)
            {
                Logging.LogError("SocialRequestManager: ServerCallWorker: Did not receive a response from server.", this);
                return false;
            }

            // A reply is rejected unless it carries a non-empty RequestId that matches the one
            // sent, compared ordinally, character for character.
            if (string.IsNullOrEmpty(messageRequestResponse.RequestId))
            {
                Logging.LogError("SocialRequestManager: ServerCallWorker: Did not receive a RequestId back from server. " +
                                 "Not trusting this response.", this);
                return false;
            }
            
            if (string.CompareOrdinal(messageRequestResponse.RequestId, messageRequestContent.RequestId) != 0)
            {
                Logging.LogError("SocialRequestManager: ServerCallWorker: Received a different RequestId back from " +
                                 "server than the one we sent. Not trusting this response.", this);
                return false;
            }

            Logging.Log(
                "SocialRequestManager: ServerCallWorker: Requests handled = " +
                messageRequestResponse.NumberOfMessagesHandled);

            // Received messages are exposed only after all the checks pass; the coroutine then
            // hands them to the entry's callback.
            messagesServerCallParameters.MessagesReceived = messageRequestResponse.Requests;
            return true;
        }

        private void UpdateMessages(MessagesAction action, IEnumerable<ServerSocialRequest> messagesReceived)
        {
            // This clears the client-side list under m_lock; action and messagesReceived are not
            // read.
            lock (m_lock)
            {
                m_messages.Clear();
            }
        }
    }
}
