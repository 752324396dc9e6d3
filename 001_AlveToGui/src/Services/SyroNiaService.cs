/*
 * Wraps one connector instance for the GUI and ties its lifetime to application-wide messages.
 * Initialize builds the connector from saved settings and features, sets IsReady, announces the
 * ready state, refreshes the launcher's UDP versions and only then subscribes to game-state
 * events. Shutdown undoes this in reverse order. AddGameByUrl turns a URI query string into an
 * incoming game and registers it. Registration changes are moved onto the UI dispatcher and
 * republished as added or removed game messages.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlveTo.Connector;
using AlveTo.Connector.Models;
using AlveTo.Connector.Models.Enums;
using AlveTo.Gui.Models;
using AlveTo.Gui.Models.Messages;
using System;
using System.Windows;

namespace AlveTo.Gui.Services
{
    public class SyroNiaService: ReactiveUI.ReactiveObject
	{
        /// <summary>
        /// Null before Initialize and after Shutdown, so Games and Connections return null instead
        /// of throwing.
        /// </summary>
        private Connector.Connector _connector;

        [ReactiveUI.Fody.Helpers.Reactive]
        public bool IsReady { get; set; }

        public LanGame[] Games => _connector?.GetGames();

        public Connector.Services.ConnectorProxyService[] Connections => _connector?.GetConnections();

        public Connector.Connector Connector => _connector;

        public SyroNiaService()
        {
        }

        public void Initialize()
        {
            // IsReady is set only after a connector exists, so a second call throws, while a call
            // after Shutdown succeeds again.
            if (IsReady)
                throw new InvalidOperationException("Already initialized");
            _connector = new Connector.Connector(App.Current.SettingsService.GetConnectorSettings());
            _connector.EnabledFeatures.AddRange(App.Current.SettingsService.GetFeatures());
            IsReady = true;
            // IsReady is assigned first so the message carries true.
            App.Current.ApplicationMessenger.Send(new ConnectorReadyStateMessage() { NewState = IsReady });
            App.Current.GameLauncherService.UpdateEnabledUdpVersions();
            AttachEvents();
        }

        public void Shutdown()
        {
            // Calling Shutdown on a service that never started, or that was already shut down,
            // does nothing.
            if (_connector == null)
                return;
            // Unsubscribing before Dispose means this service's handler no longer runs for the
            // connector being discarded.
            DetachEvents();
            _connector.Dispose();
            _connector = null;
            IsReady = false;
            App.Current.ApplicationMessenger.Send(new ConnectorReadyStateMessage() { NewState = IsReady });
        }

        public LanGame AddGameByUrl(Uri uri)
        {
            if (_connector == null)
                throw new InvalidOperationException("ConnectorService not started");
            // A missing key reads as null, so each Parse or FromBase64String call throws on a
            // missing or malformed value.
            var url = System.Web.HttpUtility.ParseQueryString(uri.Query);
            var game = new IncomingConnectorGame();
            game.Token = url["token"];
            game.RemoteHost = url["connectHost"];
            game.RemotePort = ushort.Parse(url["connectPort"]);
            // Only the exact lowercase string "true" enables broadcast; any other value or a
            // missing key gives false.
            game.Broadcast = url["broadcast"] == "true";
            game.GameName = url["gameName"];
            game.HostCounter = uint.Parse(url["hostCounter"]);
            game.EntryKey = uint.Parse(url["entryKey"]);
            game.MapFlags = Convert.FromBase64String(url["mapGameFlags"]);
            // The decimal value becomes raw bytes in machine byte order, e.g. "1" gives {1,0,0,0}
            // on a little-endian machine.
            game.MapGameType = BitConverter.GetBytes(uint.Parse(url["mapGameType"]));
            game.MapWidth = Convert.FromBase64String(url["mapWidth"]);
            game.MapHeight = Convert.FromBase64String(url["mapHeight"]);
            game.MaxPlayers = uint.Parse(url["maxPlayers"]);
            game.MapCrc = Convert.FromBase64String(url["mapCrc"]);
            game.MapPath = url["mapPath"];
            game.HostName = url["hostName"];
            game.MapFileSha1 = Convert.FromBase64String(url["mapFileSha1"]);
            // Broadcast games read a version prefix and a product id, and other games read a
            // domain instead.
            if (game.Broadcast)
            {
                game.VersionPrefix = Convert.FromBase64String(url["versionPrefix"]);
                game.ProductId = Convert.FromBase64String(url["productId"]);
            }
            else
            {
                game.Domain = url["domain"];
            }
            game.GameVersion = url["version"];
            return _connector.RegisterGame(game);
        }

        public LanGame RemoveGame(ulong gameId)
        {
            return _connector.UnregisterGame(gameId);
        }

        public void UpdateSettings(Settings settings)
        {
            if (_connector == null)
                throw new InvalidOperationException("ConnectorService not started");
            _connector.Settings = settings;
        }

        private void AttachEvents()
        {
            _connector.RegisteredGameStateChanged += Connector_RegisteredGameStateChanged;
        }

        private void DetachEvents()
        {
            _connector.RegisteredGameStateChanged -= Connector_RegisteredGameStateChanged;
        }

        private void Connector_RegisteredGameStateChanged(LanGame lanGame, Connector.Models.Enums.LanGameState newState)
        {
            // Other states are ignored. Invoke blocks the raising thread until the message has
            // been sent on the UI thread.
            if(newState == LanGameState.Registered)
            {
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    App.Current.ApplicationMessenger.Send(new ConnectorGameMessage() { Action = ConnectorGameAction.Added, Game = lanGame, });
                }));
            }
            else if (newState == LanGameState.Unregistered)
            {
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    App.Current.ApplicationMessenger.Send(new ConnectorGameMessage() { Action = ConnectorGameAction.Removed, Game = lanGame, });
                }));
            }
        }
    }
}
