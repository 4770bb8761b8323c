// Stand-in for the maker's cloud-save service ("Impala", on Azure), part of the game servers' stand-in (GameServer.cs).
// A get (POST api/{version}/savegame/{gameVersion}/get) answers with the device's player id and the save, inline as base64
// or, when ServeSavesAsFiles is set, as the address of a file (GET savegames/{playerId}) holding the save's JSON; a put
// (POST .../put) stores the save under the player id sent, or the device's. Each request id is echoed back.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Services
{
    public sealed partial class GameServer
    {
        private readonly Dictionary<string, Guid> m_players = new Dictionary<string, Guid>();
        private readonly Dictionary<Guid, string> m_saves = new Dictionary<Guid, string>();

        /// <summary>Host setting: a get answers with the save's file address instead of the save.</summary>
        public bool ServeSavesAsFiles { get; set; }

        /// <summary>The JSON of the save kept for the device's player (null if none); a test may put one there.</summary>
        public string this[string deviceId]
        {
            get
            {
                lock (m_lock)
                {
                    string save;
                    return m_saves.TryGetValue(PlayerOf(deviceId), out save) ? FromBase64(save) : null;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_saves[PlayerOf(deviceId)] = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
                }
            }
        }

        private Guid PlayerOf(string deviceId)
        {
            Guid player;
            if (!m_players.TryGetValue(deviceId, out player))
            {
                player = m_players[deviceId] = Guid.NewGuid();
            }
            return player;
        }

        private string AnswerCloudSaves(string method, string path, string body)
        {
            string[] parts = path.Trim('/').Split('/');
            string save;
            if (method == "GET" && parts.Length == 2 && parts[0] == "savegames")
            {
                Guid player;
                return Guid.TryParse(parts[1], out player) && m_saves.TryGetValue(player, out save) ? FromBase64(save) : null;
            }
            if (method != "POST" || parts.Length != 5 || parts[0] != "api" || parts[2] != "savegame")
            {
                return null;
            }

            JsonElement request = JsonDocument.Parse(body).RootElement;
            string requestId = request.GetProperty("RequestId").GetString();
            Guid playerId = PlayerOf(request.GetProperty("DeviceId").GetString());
            if (parts[4] == "get")
            {
                m_saves.TryGetValue(playerId, out save);
                string fileUrl = save != null && ServeSavesAsFiles ? Address + "savegames/" + playerId : null;
                return JsonSerializer.Serialize(new
                {
                    RequestId = requestId,
                    UserId = playerId,
                    Data = fileUrl == null ? save : null,
                    FileUrl = fileUrl,
                    FileUrlBase64 = fileUrl == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(fileUrl)),
                });
            }
            if (parts[4] == "put")
            {
                Guid sentId = request.GetProperty("UserId").GetGuid();
                m_saves[sentId == Guid.Empty ? playerId : sentId] = request.GetProperty("SaveData").GetString();
                return JsonSerializer.Serialize(new
                {
                    RequestId = requestId,
                    UserId = sentId == Guid.Empty ? playerId : sentId,
                    HasSaved = true,
                    SavedAsUserId = sentId != Guid.Empty,
                });
            }
            return null;
        }

        private static string FromBase64(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
