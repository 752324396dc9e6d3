using AlveTo.Connector.Models.Lan;

namespace AlveTo.Connector.Models
{
    /// <summary>
    /// A game as shown on the local network: it pairs the server's keys with locally made ones, and
    /// its GameId is built only from the local pair.
    /// </summary>
    public class LanGame : LanGameDescription
    {
        /// <summary>
        /// Идентификатор игры
        /// </summary>
        protected string token;        

        /// <summary>
        /// Хост
        /// </summary>
        protected string remoteHost;

        /// <summary>
        /// Порт
        /// </summary>
        protected ushort remotePort;

        /// <summary>
        /// Созданная мной локальная часть ключа хоста
        /// </summary>
        protected uint localHostCounter;

        /// <summary>
        /// Созданный мной локальный ключ входа
        /// </summary>
        protected uint localEntryKey;

        /// <summary>
        /// Часть ключа хоста полученная от сервера
        /// </summary>
        protected uint remoteHostCounter;

        /// <summary>
        /// Ключ входа полученный от сервера
        /// </summary>
        protected uint remoteEntryKey;

        #region Свойства

        public string Token
        {
            get { return token; }
        }

        public string RemoteHost
        {
            get { return remoteHost; }
        }

        public ushort RemotePort
        {
            get { return remotePort; }
        }

        public uint LocalHostCounter
        {
            get { return localHostCounter; }
        }

        public uint LocalEntryKey
        {
            get { return localEntryKey; }
        }

        public uint RemoteHostCounter
        {
            get { return remoteHostCounter; }
        }

        public uint RemoteEntryKey
        {
            get { return remoteEntryKey; }
        }
        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="incomingGame">Входящая игра</param>
        /// <param name="localHostCounter">локальная часть ключа хоста</param>
        /// <param name="localEntryKey">локальный ключ входа</param>
        internal LanGame(IncomingConnectorGame incomingGame, uint localHostCounter, uint localEntryKey) : base(incomingGame)
        {            
            this.token = incomingGame.Token;
            this.remoteHost = incomingGame.RemoteHost;
            this.remotePort = incomingGame.RemotePort;
            this.localHostCounter = localHostCounter;
            this.localEntryKey = localEntryKey;
            this.remoteHostCounter = incomingGame.HostCounter;
            this.remoteEntryKey = incomingGame.EntryKey;
            // GameId comes only from the local keys, so two games given the same local pair get
            // the same id.
            this.gameId = ToGameId(this.localHostCounter, this.localEntryKey);
        }

        /// <summary>
        /// Фабричный метод (Начало строительства)
        /// </summary>
        /// <param name="incomingGame">новая входящая игра</param>
        /// <param name="localHostCounter">локальная часть ключа хоста</param>
        /// <param name="localEntryKey">локальный ключ входа</param>
        /// <param name="hostPort">порт</param>
        /// <returns>Новый игровой объект</returns>
        public static LanGame Create(IncomingConnectorGame incomingGame, uint localHostCounter, uint localEntryKey, ushort hostPort)
        {
            // The announcement's Broadcast flag picks the subclass; each subclass constructor
            // expects that choice.
            if (!incomingGame.Broadcast)
                return new MdnsLanGame(incomingGame, localHostCounter, localEntryKey, hostPort);
            else
                return new UdpLanGame(incomingGame, localHostCounter, localEntryKey, hostPort);
        }

        /// <summary>
        /// Преобразуем ключевые константы в идентификатор игры
        /// </summary>
        /// <param name="localHostCounter">локальная часть ключа хоста</param>
        /// <param name="localEntryKey">локальный ключ входа</param>
        public static ulong ToGameId(uint localHostCounter, ulong localEntryKey)
        {
            // Counter in the high 32 bits, key in the low 32. Example: counter 1 and key 2 give
            // 0x0000000100000002. A key above uint range would spill into the counter bits.
            return (ulong)localHostCounter << 32 | localEntryKey;
        }
    }
}
