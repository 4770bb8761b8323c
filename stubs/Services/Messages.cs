// Stand-in for the maker's messages service ("Kepler"), part of the game servers' stand-in (GameServer.cs). A call
// (POST api/{version}/messages/{gameVersion}/{0 get|1 send|2 delete}) comes from a device, whose player is the one the
// cloud saves know it by; a send keeps each message for its recipient (ToId), stamped with a new server id and the sender
// (FromId), a delete removes the player's messages named, and every answer holds the messages waiting for the player and
// echoes the request id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Services
{
    public sealed partial class GameServer
    {
        private readonly Dictionary<Guid, List<JsonObject>> m_messages = new Dictionary<Guid, List<JsonObject>>();

        /// <summary>The player id the servers give the device (as in a message's FromId or ToId).</summary>
        public Guid PlayerId(string deviceId)
        {
            lock (m_lock)
            {
                return PlayerOf(deviceId);
            }
        }

        private string AnswerMessages(string method, string path, string body)
        {
            string[] parts = path.Trim('/').Split('/');
            if (method != "POST" || parts.Length != 5 || parts[0] != "api" || parts[2] != "messages")
            {
                return null;
            }

            JsonObject request = JsonNode.Parse(body).AsObject();
            Guid player = PlayerOf(request["DeviceId"].GetValue<string>());
            int handled = 0;
            if (parts[4] == "1")
            {
                foreach (JsonObject message in request["RequestsToSend"].AsArray().Select(node => node.DeepClone().AsObject()))
                {
                    message["ServerUniqueId"] = Guid.NewGuid().ToString();
                    message["FromId"] = player.ToString();
                    MessagesOf(Guid.Parse(message["ToId"].GetValue<string>())).Add(message);
                    handled++;
                }
            }
            else if (parts[4] == "2")
            {
                var deleted = new HashSet<string>(request["RequestsToDelete"].AsArray().Select(node => node.GetValue<string>()));
                handled = MessagesOf(player).RemoveAll(message => deleted.Contains(message["ServerUniqueId"].GetValue<string>()));
            }
            else if (parts[4] != "0")
            {
                return null;
            }

            return new JsonObject
            {
                ["RequestId"] = request["RequestId"].GetValue<string>(),
                ["Requests"] = new JsonArray(MessagesOf(player).Select(message => (JsonNode)message.DeepClone()).ToArray()),
                ["NumberOfMessagesHandled"] = handled,
            }.ToJsonString();
        }

        private List<JsonObject> MessagesOf(Guid player)
        {
            List<JsonObject> messages;
            if (!m_messages.TryGetValue(player, out messages))
            {
                messages = m_messages[player] = new List<JsonObject>();
            }
            return messages;
        }
    }
}
