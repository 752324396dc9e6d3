/*
 * Resolves CORE_-prefixed variables for a player, either by computing built-in values from the
 * live lobby state or by returning values stored for that player. Per-player dictionaries are
 * created and removed as the slot data reports joins and leaves, and AddPlayerVariables fills
 * them, raising Updated for non-zero players. A lookup that finds nothing for a player falls back
 * to the values of player 0, which acts as a shared default set. Dispose detaches from the
 * player-state event subscribed in the constructor.
 */
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace AlveTo.Connector.Features.CustomSlotDataVariableResolver
{
    public class CoreVariableResolver: ISlotVariablesResolver, IDisposable
    {
        public string Prefix => "CORE";

        public event VariablesUpdatedDelegate Updated;

        private CustomSlotData _customSlotData;

        /// <summary>
        /// Stored variables for each player, keyed by bare name; entry 0 holds the defaults used by
        /// the fallback at the end of ResolveVariable.
        /// </summary>
        private ConcurrentDictionary<byte, ConcurrentDictionary<string, string>> _playerVariables = new ConcurrentDictionary<byte, ConcurrentDictionary<string, string>>();
        private ConnectorProxyService connectorProxyService;

        public VariableResolversEnum Type => VariableResolversEnum.Unknown;

        public CoreVariableResolver(CustomSlotData customSlotData, ConnectorProxyService connectorProxyService)
        {
            _customSlotData = customSlotData;
            this.connectorProxyService = connectorProxyService;
            customSlotData.PlayerStateChanged += OnPlayerStateChange;
        }

        private void OnPlayerStateChange(byte playerId, PlayerStateType state)
        {
            switch (state)
            {
                case PlayerStateType.Joined:
                    // TryAdd keeps any dictionary that AddPlayerVariables already created before
                    // the join was seen.
                    _playerVariables.TryAdd(playerId, new ConcurrentDictionary<string, string>());
                    break;
                case PlayerStateType.Left:
                    _playerVariables.TryRemove(playerId, out _);
                    break;
            }
        }

        public string ResolveVariable(byte playerId, string variableName)
        {
            if (!variableName.StartsWith(Prefix + "_"))
            {
                return null;
            }

            variableName = variableName.Substring(this.Prefix.Length + 1);

            // Built-in names are tried first. A built-in that cannot find the player's slot or
            // name breaks out of the switch and continues to the stored values and the player-0
            // fallback instead of returning null.
            switch(variableName)
            {
                case "PLAYER_ID":
                    return playerId.ToString();

                case "SLOT_ID":
                    var slot = this.connectorProxyService.LobbyState.GetSlotFromPlayerId(playerId);
                    if (slot != null)
                    {
                        // The slot id is the slot's position in the lobby's Slots array, so the
                        // third slot gives "2".
                        return Array.IndexOf(this.connectorProxyService.LobbyState.Slots, slot).ToString();
                    }
                    break;

                case "DOWNLOAD_STATUS":
                    var slotDownload = this.connectorProxyService.LobbyState.GetSlotFromPlayerId(playerId);
                    if (slotDownload != null)
                    {
                        return slotDownload.DownloadStatus.ToString();
                    }
                    break;

                case "RACE":
                    var slotRace = this.connectorProxyService.LobbyState.GetSlotFromPlayerId(playerId);
                    if (slotRace != null)
                    {
                        return slotRace.Race.ToString();
                    }
                    break;

                case "TEAM":
                    var slotTeam = this.connectorProxyService.LobbyState.GetSlotFromPlayerId(playerId);
                    if (slotTeam != null)
                    {
                        return slotTeam.Team.ToString();
                    }
                    break;

                case "HANDICAP":
                    var slotHandicap = this.connectorProxyService.LobbyState.GetSlotFromPlayerId(playerId);
                    if (slotHandicap != null)
                    {
                        return slotHandicap.Handicap.ToString();
                    }
                    break;

                case "COLOUR":
                    var slotColour = this.connectorProxyService.LobbyState.GetSlotFromPlayerId(playerId);
                    if (slotColour != null)
                    {
                        return slotColour.Colour.ToString();
                    }
                    break;


                case "DATETIME":
                    // Local clock time such as "14:05:09", the same for every player.
                    return DateTime.Now.ToString("HH:mm:ss");
                case "DISPLAYED_PLAYER_NAME":
                    // Resolves the prefix recursively. A prefix longer than 10 characters is
                    // returned alone; otherwise the result is the literal placeholder text for
                    // prefix and name, not their values.
                    string nicknamePrefix = ResolveVariable(playerId, "CORE_NICKNAME_PREFIX");
                    if (nicknamePrefix != null && nicknamePrefix.Length > 10)
                    {
                        return nicknamePrefix + "|r";
                    }
                    return "${CORE_NICKNAME_PREFIX}${CORE_PLAYER_NAME}" + "|r";
                case "PLAYER_NAME":
                    // The local player's name comes from the join request; other players' names
                    // come from their PlayerInfo nickname.
                    if (playerId == this.connectorProxyService.LobbyState.PlayerId)
                    {
                        return this.connectorProxyService.LobbyState.PlayerName;
                    }
                    else if (this.connectorProxyService.LobbyState.Players.TryGetValue(playerId, out var playerInfo))
                    {
                        return playerInfo.Nickname;
                    }
                    break;
            }

            if (_playerVariables.TryGetValue(playerId, out var dictionary))
            {
                if (dictionary.TryGetValue(variableName, out var value))
                {
                    return value;
                }
            }

            // Example: CORE_TEAM for player 3 with no slot and no stored TEAM is retried as player
            // 0. Player 0 ends with null, so the recursion stops after one step.
            if (playerId != 0)
            {
                return this.ResolveVariable(0, Prefix + "_" + variableName);
            }

            return null;
        }

        /// <summary>
        /// Returns only this player's stored variables, re-prefixed, without built-ins or player-0
        /// defaults.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
        {
            Dictionary<string, string> variables = new Dictionary<string, string>();

            if (_playerVariables.TryGetValue(playerId, out var dictionary))
            {
                foreach (var variable in dictionary)
                {
                    variables.Add(Prefix + "_" + variable.Key, variable.Value);
                }
            }

            return variables;
        }

        public void OnSlotsUpdate()
        {
            // Raises Updated once for the local player id and once for each entry in Players.
            Updated?.Invoke(this, this.connectorProxyService.LobbyState.PlayerId);
            foreach (var player in this.connectorProxyService.LobbyState.Players)
            {
                Updated?.Invoke(this, player.Value.PlayerId);
            }
        }

        public void AddPlayerVariables(byte playerId, IDictionary<string, string> variables)
        {
            // GetOrAdd lets variables be stored before a join event, or without one; existing keys
            // are overwritten.
            var dictionary = _playerVariables.GetOrAdd(playerId, new ConcurrentDictionary<string, string>());

            foreach(var variable in variables)
            {
                dictionary[variable.Key] = variable.Value;
            }

            // Writes for player 0 change the shared defaults and raise no Updated event.
            if (playerId > 0)
            {
                Updated?.Invoke(this, playerId);
            }
        }

        public void Dispose()
        {
            _customSlotData.PlayerStateChanged -= OnPlayerStateChange;
        }
    }
}
