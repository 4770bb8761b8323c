namespace Belviro.Social.Requests
{
    using System;
    using System.Collections.Generic;
    using Common;
    using Network;

    /// <summary>
    /// A--Game Request Manager.
    /// Serialisable representation of a server call.
    /// </summary>
    [Serializable]
    public class MessageRequestContent : BasicRequestContent
    {
        /// <summary>
        /// The version of the message envelope that this class represents.
        /// </summary>
        public const string ExpectedVersion = "1";

        /// <summary>
        /// Player friendly name.
        /// </summary>
        public ProfileFriendlyName ProfileFriendlyName;

        /// <summary>
        /// The current regionalised country of the player. Currently only used for territory restrictions.
        /// </summary>
        public string CountryCode;

        /// <summary>
        /// The requests that should be sent to the server. Often only null or empty in the event of a get request.
        /// </summary>
        public List<ServerSocialRequest> RequestsToSend;

        /// <summary>
        /// The requests that should be deleted on the server.
        /// </summary>
        public List<Guid> RequestsToDelete;

        /// <summary>
        /// The current locale string of the game.
        /// </summary>
        public string Locale;
    }

    /// <summary>
    /// A--Game Request Manager.
    /// Server's response to a message request.
    /// </summary>
    [Serializable]
    public class MessageRequestResponse
    {
        /// <summary>
        /// Unique identifier for the client-server communication.
        /// Should be the same as the one sent from the client originally.
        /// </summary>
        public string RequestId;
        
        /// <summary>
        /// The new requests that the message contains.
        /// </summary>
        public List<ServerSocialRequest> Requests;

        /// <summary>
        /// How many messages were handled from the messages envelop that the client sent.
        /// </summary>
        public int NumberOfMessagesHandled;
    }

    /// <summary>
    /// A--Game Request Manager.
    /// ServerSocialRequestData exists to provide a target for the JSON request data property.
    /// Would not be necessary if that could be passed in as an object.
    /// </summary>
    [Serializable]
    public class ServerSocialRequestData
    {
        /// <summary>
        /// Request type as an int.
        /// </summary>
        public int RT;

        /// <summary>
        /// Context string for the challenge.
        /// </summary>
        public string C;
    }

    /// <summary>
    /// A--Game Request Manager.
    /// ServerChallengeRequestData exists to provide a target for the JSON request data property.
    /// Would not be necessary if that could be passed in as an object.
    /// </summary>
    [Serializable]
    public class ServerChallengeRequestData
    {
        public int Id;

        /// <summary>
        /// Client-provided worldId for player A. (Starter world.)
        /// </summary>
        public int A;

        /// <summary>
        /// Client-provided worldId for player B. (Challenged world.)
        /// </summary>
        public int B;

        /// <summary>
        /// Client-provided moonId that locates player B's challenged world.
        /// </summary>
        public int M;

        /// <summary>
        /// Level of player B's challenged world.
        /// </summary>
        public int L;
    }

    /// <summary>
    /// A--Game Request Manager.
    /// The serialised representation of client and server social requests.
    /// </summary>
    [Serializable]
    public class ServerSocialRequest
    {
        /// <summary>
        /// Serialisable part of the unique descriptor.
        /// </summary>        
        public string UniqueId;

        /// <summary>
        /// Unique id assigned by the server. Used for deletion of the message.
        /// </summary>
        public Guid ServerUniqueId;

        /// <summary>
        /// Not currently used.
        /// Locale of the recipient of the message.
        /// </summary>
        public string Locale;

        /// <summary>
        /// The moment the message was created.
        /// </summary>
        public DateTime CreatedTimestampUTC;

        /// <summary>
        /// The type of message this is.
        /// </summary>
        public SocialRequestType SocialRequestType;

        /// <summary>
        /// Used to describe context of certain social requests. If it was a "post share" this could be the social network (facebook/twitter/googleplus) the message was shared on.
        /// If this was a "gift" message this could be something like GoodWill.
        /// This should match the external id as exposed in the json/database so that a player may localise a server response.
        /// </summary>
        public string Context;

        /// <summary>
        /// Has the intended recipient of the message accepted the request?
        /// </summary>
        public bool Accepted;

        /// <summary>
        /// Not currently used.
        /// </summary>
        public string LocalisedPushMessage;

        /// <summary>
        /// Not currently used.
        /// </summary>
        public string LocalisedPushActionText;

        /// <summary>
        /// The sender.
        /// </summary>
        public System.Guid FromId = System.Guid.Empty;

        /// <summary>
        /// The recipient.
        /// </summary>
        public System.Guid ToId = System.Guid.Empty;
    }
}
