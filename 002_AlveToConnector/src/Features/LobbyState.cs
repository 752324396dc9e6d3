/*
 * Keeps a running picture of the joined game, built from the join handshake and updated by packets
 * passing through the proxy. Remote packets update the player list, slot table, loaded set and
 * lagging set. They move the status from Lobby to Loading on countdown and to Game once as many
 * players have loaded as are known. Local packets only record whether the client plugin has sent
 * data. The variable resolver and the Reforged helper read its slots, players and ids, and
 * SendMessageForLocalPlayer shows text to the local client within the size limit of the current
 * phase.
 */
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace AlveTo.Connector.Features
{
    public class LobbyState: IFeature,IPacketHandler
    {
        private W3gsSlotInfoJoin _slotInfoJoin;
        private W3gsReqJoin _reqJoin;
        private GameSlot[] _slots;
        private byte _playerId;
        private string _playerName;
        private LobbyStatus _state;
        private ConnectorProxyService _connectorProxyService;
        /// <summary>
        /// Raw packet of the latest slot update, kept alongside the parsed slots in _slots.
        /// </summary>
        private WarcraftIIIPacket _lastSlotInfo;
        /// <summary>
        /// Players announced by the host through PlayerInfo, keyed by player id; an entry is
        /// removed on PlayerLeaveOthers.
        /// </summary>
        private Dictionary<byte, W3gsPlayerInfo> _players = new Dictionary<byte, W3gsPlayerInfo>();
        /// <summary>
        /// Ids reported as loaded; their count is compared with _players to detect the end of
        /// loading.
        /// </summary>
        private HashSet<byte> _loadedPlayers = new HashSet<byte>();

        private HashSet<byte> _laggers = new HashSet<byte>();

        private bool _clientPluginEnabled;


        public int Order => 30;

        public int OrderFromLocal => 50;
        public int OrderFromRemote => 50;

        public string PlayerName => _playerName;
        public GameSlot[] Slots => _slots;
        /// <summary>
        /// Wraps the live dictionary in a new read-only view on each call, so the view shows later
        /// changes but allows no edits.
        /// </summary>
        public ReadOnlyDictionary<byte, W3gsPlayerInfo> Players => new ReadOnlyDictionary<byte, W3gsPlayerInfo>(_players);

        public byte PlayerId => _playerId;

        public W3gsSlotInfoJoin SlotInfoJoin => _slotInfoJoin;

        public W3gsReqJoin ReqJoin => _reqJoin;
        public LobbyStatus State => _state;

        public HashSet<byte> LoadedPlayers => _loadedPlayers;
        public HashSet<byte> Laggers => _laggers;
        public WarcraftIIIPacket LastSlotInfo => _lastSlotInfo;
        public bool ClientPluginEnabled => _clientPluginEnabled;

        public LobbyState(ConnectorProxyService connectorProxyService, W3gsSlotInfoJoin slotInfoJoin, W3gsReqJoin reqJoin)
        {
            _connectorProxyService = connectorProxyService;
            _slotInfoJoin = slotInfoJoin;
            _reqJoin = reqJoin;

            // The initial id, slots and name come from the join packets; the slots are later
            // replaced by SlotInfo updates.
            _playerId = slotInfoJoin.PlayerId;
            _slots = slotInfoJoin.Slots;
            _playerName = reqJoin.PlayerName;
            _state = LobbyStatus.Lobby;
        }

        public PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, Type source)
        {
            if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.ChatToHost))
            {
                var chatCannel = new W3gsChatToHost();
                chatCannel.Parse(packet.Paylaod);
                byte flags = chatCannel.Flag;

                switch(flags)
                {
                    case 0x10:
                        break;

                    case 0x20:
                        {
                            byte chatMessageType = chatCannel.ExtraFlags[0];
                            switch(chatMessageType)
                            {
                                case 0x00:
                                    break;

                                case 0x01:
                                    break;

                                case 0x02:
                                    break;

                                case 0x03:
                                    break;
                            }
                        }
                        break;
                }
            }
            else if(packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.CysalixPluginData))
            {
                // Set when any plugin data packet arrives from the local client and never cleared.
                _clientPluginEnabled = true;
            }
            return PacketContinueAction.None;
        }

        public PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, Type source)
        {
            if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.ChatFromHost))
            {
                var chatCannel = new W3gsChatFromHost();
                chatCannel.Parse(packet.Paylaod);
                String chatType;

                byte flags = chatCannel.Flag;

                switch (flags)
                {
                    case W3gsChatFromHost.LobbyMessage:
                        chatType = "Lobby";
                        break;

                    case W3gsChatFromHost.GameMessage:
                        {
                            // For in-game chat the first extra flag selects the audience; an
                            // unrecognised value is logged as Private.
                            byte chatMessageType = chatCannel.ExtraFlags[0];
                            switch (chatMessageType)
                            {
                                case W3gsChatFromHost.All:
                                    chatType = "All";
                                    break;

                                case W3gsChatFromHost.Allies:
                                    chatType = "Allies";
                                    break;

                                case W3gsChatFromHost.Private:
                                    chatType = "Private";
                                    break;

                                case W3gsChatFromHost.Observers:
                                    chatType = "Observers";
                                    break;

                                default:
                                    chatType = "Private";
                                    break;

                            }
                        }
                        break;

                    default:
                        chatType = "Unknown";
                        break;
                }

                // Host chat is only logged to the console with its resolved channel; the packet
                // passes on unchanged.
                Console.WriteLine($"[{chatType}]: {chatCannel.Message}");
            }
            else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.PlayerInfo))
            {
                var playerInfo = new W3gsPlayerInfo();
                playerInfo.Parse(packet.Paylaod);
                // Indexer assignment replaces earlier info for the same id instead of throwing on
                // a duplicate.
                _players[playerInfo.PlayerId] = playerInfo;
            }
            else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.PlayerLeaveOthers))
            {
                var playerLeaveOthers = new W3gsPlayerLeaveOthers();
                playerLeaveOthers.Parse(packet.Paylaod);
                _players.Remove(playerLeaveOthers.PlayerId);
                // Removing the leaver from the loaded set too keeps the count comparison in the
                // load handler consistent.
                _loadedPlayers.Remove(playerLeaveOthers.PlayerId);
            }
            else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.CountdownStart))
            {
                _state = LobbyStatus.Loading;

                if (_connectorProxyService.Connector.Settings.MaximizeWindowAfterStart)
                {
                   WindowUtils.SwitchToThisWindow("Warcraft III");
                }

                // A failure to unregister the advertised game is swallowed, so the Loading status
                // set above stands and packet handling goes on.
                try
                {
                    _connectorProxyService.Connector.UnregisterGame(_connectorProxyService.LanGame.GameId);
                }
                catch (Exception)
                {

                }
            }
            else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.GameLoadedOthers))
            {
                var gameLoadedOthers = new W3gsGameLoadedOthers();
                gameLoadedOthers.Parse(packet.Paylaod);
                _loadedPlayers.Add(gameLoadedOthers.PlayerId);

                // Example: with three players known, the third distinct GameLoadedOthers switches
                // the state to Game; a repeated id does not count twice because the set ignores
                // it.
                if (_loadedPlayers.Count == _players.Count)
                {
                    _state = LobbyStatus.Game;
                }
            }
            else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.StartLag))
            {
                var startLag = new W3gsStartLag();
                startLag.Parse(packet.Paylaod);
                foreach (var laggerData in startLag.Laggers)
                {
                    // Several laggers may start in one packet, but each StopLag clears a single
                    // id.
                    _laggers.Add(laggerData.PlayerId);
                }
                Console.WriteLine($"Total laggers {_laggers.Count}");
            }
            else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.StopLag))
            {
                var stopLag = new W3gsStopLag();
                stopLag.Parse(packet.Paylaod);
                _laggers.Remove(stopLag.PlayerId);
                Console.WriteLine($"Total laggers {_laggers.Count}");
            }
            else if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.SlotInfo))
            {
                var slotInfo = new W3gsSlotInfo();
                slotInfo.Parse(packet.Paylaod);

                // Replaces the whole slot table, so GetSlotFromPlayerId and the slot-based
                // variables use the newest layout.
                _slots = slotInfo.Slots;
                _lastSlotInfo = packet;
            }
            return PacketContinueAction.None;
        }


        public void SendMessageForLocalPlayer(Exception e, bool withTrace = false)
        {
            if(withTrace == false)
            {
                SendMessageForLocalPlayer(e.Message);
                return;
            }

            // With trace, each line of the exception text is sent as its own message and checked
            // separately against the length limit.
            string[] messages = e.ToString().Split('\n');

            foreach (string message in messages)
            {
                SendMessageForLocalPlayer(message);
            }
        }

        public void SendMessageForLocalPlayer(string message)
        {
            // Messages are sent only in Lobby or Game; while Loading nothing is sent.
            if(State == LobbyStatus.Lobby)
            {
                var utf8 = new UTF8Encoding();
                int byteCount = utf8.GetByteCount(message);
                // Lobby chat allows up to 254 UTF-8 bytes; a longer text is logged and replaced by
                // a fixed short notice rather than truncated.
                if (byteCount > 254 )
                {
                    Console.WriteLine($"Message {message} too long for send");
                    message = "Long message";
                }

                // Addressed from and to the local player id and written only to the local socket,
                // so only the local client receives it.
                _connectorProxyService.SendToLocalSocket(new W3gsChatFromHost
                {
                    Flag = W3gsChatFromHost.LobbyMessage,
                    ExtraFlags = Array.Empty<byte>(),
                    FromPlayerId = PlayerId,
                    ToPlayerIds = new byte[] { PlayerId },
                    Message = message,

                }.ToPacket());
            }
            else if(State == LobbyStatus.Game)
            {
                var utf8 = new UTF8Encoding();
                int byteCount = utf8.GetByteCount(message);
                // In game the limit is 126 bytes counted in UTF-8, so multi-byte characters reach
                // it sooner.
                if (byteCount > 126 )
                {
                    Console.WriteLine($"Message {message} too long for send");
                    message = "Long message";
                }
                _connectorProxyService.SendToLocalSocket(new W3gsChatFromHost
                {
                    Flag = W3gsChatFromHost.GameMessage,
                    ExtraFlags = new byte[]{0x03, 0x00, 0x00, 0x00},
                    FromPlayerId = PlayerId,
                    ToPlayerIds = new byte[] { PlayerId },
                    Message = message,

                }.ToPacket());
            }
        }

        public GameSlot GetSlotFromPlayerId(byte playerId)
        {
            // Linear scan that returns the first slot with that player id, or null when no slot
            // matches.
            foreach (var slot in Slots)
            {
                if (slot.PlayerId == playerId)
                {
                    return slot;
                }
            }
            return null;
        }
    }
}
