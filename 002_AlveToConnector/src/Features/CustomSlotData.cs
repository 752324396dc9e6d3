/*
 * Fills per-player custom cells in the lobby slot table from packets that arrive from the remote
 * side. A CysalixSlotsInit packet sets the templates, the undefined value and the extra resolvers,
 * and bind packets feed values into the core resolver. When any resolver reports an update,
 * Updated fires and the handler set in the constructor calls UpdateSlotTemplate. That method fills
 * each template for the player through ReplaceVariables, sends one SlotCellData packet per column
 * to the local socket and then resends the last slot info. The _processingSlotInfo flag, shared by
 * OnRemotePacket and RewriteSlotsData, holds back that resend while a slot info packet is being
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Connector.Models.Packets;
using AlveTo.Connector.Services;
using AlveTo.Connector.Services.Interfaces;

namespace AlveTo.Connector.Features
{
    public sealed class CustomSlotData : AbstractVariableProcessor, IFeature, IPacketHandler, IDisposable
    {
        /// <summary>
        /// Feature flag; CustomSlotDataFactory reports it as its FeatureFlag.
        /// </summary>
        public static readonly uint FeatureId = 0x2;

        private ConnectorProxyService connectorProxyService;

        /// <summary>
        /// Template from the init packet, possibly replaced through the client initializer; each
        /// cell it sets takes precedence over the one in _defaultTemplate.
        /// </summary>
        private TemplateHolder _template;

        private TemplateHolder _defaultTemplate;

        /// <summary>
        /// Backs DefaultValue. It is set from the init packet's UndefinedValue, and
        /// ReplaceVariables uses it when a variable resolves to null.
        /// </summary>
        private string _defaultValue;

        /// <summary>
        /// True only while OnRemotePacket handles a W3GS SlotInfo packet; the finally block resets
        /// it even if handling throws.
        /// </summary>
        private bool _processingSlotInfo;

        private CustomSlotDataVariableResolver.CoreVariableResolver _coreVariableResolver;

        /// <summary>
        /// Extra resolvers from the init packet, asked after the core resolver; null until an init
        /// packet arrives.
        /// </summary>
        private ISlotVariablesResolver[] _resolvers;

        /// <summary>
        /// Optional hook that may replace the parsed init data when the init packet enables user
        /// templates.
        /// </summary>
        private ClientSlotInitializer _clientSlotInitializer;

        public override string DefaultValue { get => _defaultValue; set => _defaultValue = value; }

        public override event VariablesUpdatedDelegate Updated;
        public override event PlayerStateChange PlayerStateChanged;

        public ClientSlotInitializer ClientSlotInitializer
        {
            get => _clientSlotInitializer;
            set => _clientSlotInitializer = value;
        }

        public int Order => 5;

        public int OrderFromLocal => 0;

        public int OrderFromRemote => 30;

        public override string Prefix => "";

        public override CustomSlotDataVariableResolver.VariableResolversEnum Type => CustomSlotDataVariableResolver.VariableResolversEnum.Unknown;

        /// <summary>
        /// The core resolver's updates are forwarded through Updated, and Updated itself triggers
        /// UpdateSlotTemplate, so any resolver update resends that player's cells.
        /// </summary>
        public CustomSlotData(ConnectorProxyService connectorProxyService, ClientSlotInitializer clientSlotInitializer)
        {
            this.connectorProxyService = connectorProxyService;
            _clientSlotInitializer = clientSlotInitializer;
            _coreVariableResolver = new CustomSlotDataVariableResolver.CoreVariableResolver(this, connectorProxyService);
            _coreVariableResolver.Updated += OnResolversVariablesUpdated;

            this.Updated += (ISlotVariablesResolver sender, byte playerId) =>
            {
                UpdateSlotTemplate(playerId);
            };
        }



        public PacketContinueAction OnLocalPacket(WarcraftIIIPacket packet, Type source)
        {
            return PacketContinueAction.None;
        }

        /// <summary>
        /// Bind-variable and init packets return Skip. Every other packet returns None, including
        /// the update-templates, player info, leave and slot info packets that this handler still
        /// acts on.
        /// </summary>
        public PacketContinueAction OnRemotePacket(WarcraftIIIPacket packet, Type source)
        {
            try
            {
                if (packet.HeaderConstant == HeaderConstants.W3Gs && packet.IsType(W3GsTypes.SlotInfo))
                {
                    _processingSlotInfo = true;
                }

                W3gsPlayerInfo info;
                if (packet.HeaderConstant == HeaderConstants.Gps)
                {
                    if (packet.IsType(GpsTypes.CysalixSlotsBindVariables))
                    {
                        CysalixSlotsBindVariables bindVariables = new CysalixSlotsBindVariables();
                        bindVariables.Parse(packet.Paylaod);
                        _coreVariableResolver.AddPlayerVariables(bindVariables.PlayerId, bindVariables.VariablesDictionary);
                        return PacketContinueAction.Skip;
                    }
                    else if (packet.IsType(GpsTypes.CysalixSlotsInit))
                    {
                        CysalixSlotsInit init = new CysalixSlotsInit(this, _coreVariableResolver, connectorProxyService.Connector);
                        init.Parse(packet.Paylaod);
                        _defaultTemplate = init.DefaultTemplateHolder;

                        // The client hook runs only when the init packet enables user templates
                        // and a hook is set; a null result keeps the parsed init.
                        if (init.EnableUserTemplate && _clientSlotInitializer != null)
                        {
                            var initResult = _clientSlotInitializer(init, this, _coreVariableResolver);
                            if (initResult != null)
                            {
                                init = initResult;
                            }
                        }

                        _template = init.TemplateHolder;
                        _defaultValue = init.UndefinedValue;
                        _resolvers = init.Resolvers;
                        // Each new resolver's updates take the same path as the core resolver's
                        // and end in UpdateSlotTemplate for the player concerned.
                        foreach (var resolver in _resolvers)
                        {
                            resolver.Updated += OnResolversVariablesUpdated;
                        }
                        // The resolvers made here missed the local player's join, so it is told
                        // now.
                        PlayerStateChanged?.Invoke(connectorProxyService.LobbyState.PlayerId, PlayerStateType.Joined);
                        return PacketContinueAction.Skip;
                    }
                    else if (packet.IsType(GpsTypes.CysalixSlotsUpdateTemplates))
                    {
                        this.UpdateSlotTemplate(connectorProxyService.LobbyState.PlayerId);
                    }
                }
                else if (packet.HeaderConstant == HeaderConstants.W3Gs)
                {
                    if (packet.IsType(W3GsTypes.PlayerInfo))
                    {
                        info = new W3gsPlayerInfo();
                        info.Parse(packet.Paylaod);
                        // Listeners hear of the join before the new player's cells are built and
                        // sent.
                        this.PlayerStateChanged?.Invoke(info.PlayerId, PlayerStateType.Joined);
                        this.UpdateSlotTemplate(info.PlayerId);
                    }
                    else if (packet.IsType(W3GsTypes.PlayerLeaveOthers))
                    {
                        W3gsPlayerLeaveOthers leave = new W3gsPlayerLeaveOthers();
                        leave.Parse(packet.Paylaod);
                        this.PlayerStateChanged?.Invoke(leave.PlayerId, PlayerStateType.Left);
                    }
                    else if (packet.IsType(W3GsTypes.SlotInfo))
                    {
                        // This runs while _processingSlotInfo is set, so any cell updates it
                        // triggers do not resend the stored slot info.
                        _coreVariableResolver.OnSlotsUpdate();
                    }
                }
            }
            finally
            {
                _processingSlotInfo = false;
            }

            return PacketContinueAction.None;
        }

        /// <summary>
        /// Names are upper-cased first, so "${race}" and "${RACE}" look up the same variable. The
        /// core resolver is asked first. After that the extra resolvers are tried in order, the
        /// first non-null answer wins, and null comes back if none knows the name.
        /// </summary>
        public override string ResolveVariable(byte playerId, string variableName)
        {
            variableName = variableName.ToUpper();

            string vl = _coreVariableResolver.ResolveVariable(playerId, variableName);
            if (vl != null)
            {
                return vl;
            }

            if (_resolvers != null)
            {
                foreach (var resolver in _resolvers)
                {
                    if (vl != null)
                    {
                        break;
                    }
                    vl = resolver.ResolveVariable(playerId, variableName);
                }
            }
            return vl;
        }

        private void OnResolversVariablesUpdated(ISlotVariablesResolver source, byte playerId)
        {
            this.Updated?.Invoke(source, playerId);
        }

        /// <summary>
        /// Cells are sent only when the client plugin is enabled. The columns are fixed as 0 load
        /// counter, 1 player name, 2 race, 3 team and 4 handicap, and the row is the player id.
        /// Each column uses the active template's text if it is set, otherwise the default
        /// template's, and a column with neither is not sent.
        /// </summary>
        private void UpdateSlotTemplate(byte playerId)
        {
            void SendVariables(string template, byte column)
            {
                this.connectorProxyService.SendToLocalSocket(new CysalixW3gsPluginServerData()
                {
                    SubType = SubPacketType.SlotCellData,
                    Payload = new PluginServerSlotCellData()
                    {
                        Type = 1,
                        Column = column,
                        Row = playerId,
                        Data = this.ReplaceVariables(playerId, template)
                    }
                }.ToPacket());
            }

            if (!connectorProxyService.LobbyState.ClientPluginEnabled)
            {
                return;
            }

            if (_template == null && _defaultTemplate == null)
            {
                return;
            }
            if (_template.LoadCounter != null || _defaultTemplate.LoadCounter != null)
            {
                SendVariables(_template.LoadCounter ?? _defaultTemplate.LoadCounter, 0);
            }
            if (_template.PlayerName != null || _defaultTemplate.PlayerName != null)
            {
                SendVariables(_template.PlayerName ?? _defaultTemplate.PlayerName, 1);
            }
            if (_template.Race != null || _defaultTemplate.Race != null)
            {
                SendVariables(_template.Race ?? _defaultTemplate.Race, 2);
            }
            if (_template.Team != null || _defaultTemplate.Team != null)
            {
                SendVariables(_template.Team ?? _defaultTemplate.Team, 3);
            }
            if (_template.Handicap != null || _defaultTemplate.Handicap != null)
            {
                SendVariables(_template.Handicap ?? _defaultTemplate.Handicap, 4);
            }

            // The stored slot info is resent after this player's cell packets.
            RewriteSlotsData();
        }

        private void RewriteSlotsData()
        {
            // Only while in the lobby and no slot info packet is in
            // progress, to avoid echoing the one being forwarded.
            if (this.connectorProxyService.LobbyState.LastSlotInfo != null && !_processingSlotInfo
                && this.connectorProxyService.LobbyState.State == LobbyStatus.Lobby)
            {
                this.connectorProxyService.SendToLocalSocket(this.connectorProxyService.LobbyState.LastSlotInfo);
            }
        }

        /// <summary>
        /// Merges the core resolver's variables with each extra resolver's, in that order.
        /// Dictionary.Add throws ArgumentException if two sources report the same key, so names
        /// must be unique across resolvers.
        /// </summary>
        public override IReadOnlyDictionary<string, string> GetPlayerVariables(byte playerId)
        {
            Dictionary<string, string> vars = new Dictionary<string, string>();
            foreach (var variable in this._coreVariableResolver.GetPlayerVariables(playerId))
            {
                vars.Add(variable.Key, variable.Value);
            }
            if (this._resolvers != null)
            {
                foreach (var resolver in this._resolvers)
                {
                    foreach (var variable in resolver.GetPlayerVariables(playerId))
                    {
                        vars.Add(variable.Key, variable.Value);
                    }
                }
            }

            return vars;
        }

        /// <summary>
        /// Only the core resolver is disposed; the extra resolvers and the event subscriptions are
        /// left as they are.
        /// </summary>
        public void Dispose()
        {
            _coreVariableResolver.Dispose();
        }
    }
}
