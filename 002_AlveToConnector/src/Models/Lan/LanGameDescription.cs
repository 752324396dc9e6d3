/*
 * Holds the name, version and id shared by every LAN game kind. The values are fixed after
 * construction, and outside code reads them through get-only properties.
 */
namespace AlveTo.Connector.Models.Lan
{
    public class LanGameDescription
    {
        /// <summary>
        /// Имя игры (комнаты)
        /// </summary>
        protected string gameName;

        /// <summary>
        /// Версия игры
        /// </summary>
        protected string gameVersion;

        /// <summary>
        /// Идентификатор игры
        /// </summary>
        protected ulong gameId;

        #region Свойства

        public string GameName { get => gameName;}
        public string GameVersion { get => gameVersion; }

        public ulong GameId { get => gameId; }
        #endregion

        /// <summary>
        /// gameId stays 0 here; the LanGame constructor computes it from the local keys.
        /// </summary>
        public LanGameDescription(IncomingConnectorGame incomingGame)
        {
            this.gameName = incomingGame.GameName;
            this.gameVersion = incomingGame.GameVersion;
        }
    }
}
