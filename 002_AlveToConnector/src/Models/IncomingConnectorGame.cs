/*
 * Carries one game announced to the connector: the remote endpoint and token, the server's host
 * counter and entry key, map fields kept as raw byte arrays, and display data such as name,
 * version and slot count. It is a plain get/set holder with no checks. LanGame copies the endpoint
 * and keys from it, and LanGame.Create reads Broadcast to build either an mDNS-advertised game or
 * a UDP broadcast one. Each of those copies the remaining fields into its own wire format.
 */
namespace AlveTo.Connector.Models
{
    public class IncomingConnectorGame
    {
        /// <summary>
        /// Идентификатор игры
        /// </summary>
        private string _token;

        /// <summary>
        /// Внешний адрес для связи
        /// </summary>
        private string _remoteHost;

        /// <summary>
        /// Внешний порт для связи
        /// </summary>
        private ushort _remotePort;

        /// <summary>
        /// Ключ хоста
        /// </summary>
        private uint _hostCounter;

        /// <summary>
        /// Код входа
        /// </summary>
        private uint _entryKey;

        /// <summary>
        /// Карта
        /// </summary>              
        private byte[] _mapFlags;

        /// <summary>
        /// Карта
        /// </summary>        
        private byte[] _mapGameType;

        /// <summary>
        /// Карта
        /// </summary>        
        private byte[] _mapWidth;

        /// <summary>
        /// Карта
        /// </summary>        
        private byte[] _mapHeight;

        /// <summary>
        /// Карта
        /// </summary>        
        private byte[] _mapCrc;

        /// <summary>
        /// Карта
        /// </summary>        
        private string _mapPath;

        /// <summary>
        /// Имя хоста
        /// </summary>        
        private string _hostName;

        /// <summary>
        /// Карта
        /// </summary>        
        private byte[] _mapFileSha1;

        /// <summary>
        /// Название игры
        /// </summary>
        private string _gameName;

        /// <summary>
        /// Игровая версия
        /// </summary>
        private string _gameVersion;

        /// <summary>
        /// Максимальное количество игроков
        /// </summary>
        private uint _maxPlayers;

        /// <summary>
        /// Нужно ли отправлять данные пакеты в широковещательную сеть
        /// </summary>
        private bool _broadcast;

        /// <summary>
        /// Префикс версии версия
        /// </summary>
        private byte[] _versionPrefix;

        /// <summary>
        /// Идентификатор продукта
        /// </summary>
        private byte[] _productID;

        /// <summary>
        /// Тип матчмейкинга
        /// </summary>
        private string _domain;

        #region Свойства

        /// <summary>
        /// Copied unchanged into LanGame.Token.
        /// </summary>
        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        public string RemoteHost
        {
            get { return _remoteHost; }
            set { _remoteHost = value; }
        }

        public ushort RemotePort
        {
            get { return _remotePort; }
            set { _remotePort = value; }
        }

        /// <summary>
        /// LanGame stores this as RemoteHostCounter; the game id and the advertised keys come
        /// instead from the local counter and entry key passed to LanGame.Create.
        /// </summary>
        public uint HostCounter
        {
            get { return _hostCounter; }
            set { _hostCounter = value; }
        }

        /// <summary>
        /// LanGame keeps this as RemoteEntryKey, separate from the locally made entry key that is
        /// advertised.
        /// </summary>
        public uint EntryKey
        {
            get { return _entryKey; }
            set { _entryKey = value; }
        }          

        /// <summary>
        /// On the mDNS path StatString.Parse reads width and height back as two bytes each, so
        /// arrays of other lengths shift every later field.
        /// </summary>
        public byte[] MapWidth
        {
            get { return _mapWidth; }
            set { _mapWidth = value; }
        }

        public byte[] MapHeight
        {
            get { return _mapHeight; }
            set { _mapHeight = value; }
        }

        /// <summary>
        /// StatString.Parse reads this back as four bytes.
        /// </summary>
        public byte[] MapCrc
        {
            get { return _mapCrc; }
            set { _mapCrc = value; }
        }

        public string MapPath
        {
            get { return _mapPath; }
            set { _mapPath = value; }
        }

        public string HostName
        {
            get { return _hostName; }
            set { _hostName = value; }
        }

        /// <summary>
        /// The mDNS stat string writes this and reads it back as twenty bytes; UdpLanGame does not
        /// copy it.
        /// </summary>
        public byte[] MapFileSha1
        {
            get { return _mapFileSha1; }
            set { _mapFileSha1 = value; }
        }

        /// <summary>
        /// MdnsLanGame replaces dots with underscores for the service name; UdpLanGame shows it
        /// prefixed with GameVersion in square brackets.
        /// </summary>
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }

        public string GameVersion
        {
            get { return _gameVersion; }
            set { _gameVersion = value; }
        }

        /// <summary>
        /// Becomes the total slot count in both advertisements; UdpLanGame also reports it as the
        /// open slot count.
        /// </summary>
        public uint MaxPlayers
        {
            get { return _maxPlayers; }
            set { _maxPlayers = value; }
        }

        /// <summary>
        /// True makes LanGame.Create build a UdpLanGame and false an MdnsLanGame, whose constructor
        /// throws ArgumentException when this is true.
        /// </summary>
        public bool Broadcast
        {
            get { return _broadcast; }
            set { _broadcast = value; }
        }

        /// <summary>
        /// UdpLanGame copies this into W3gsGameInfo.Version, alongside ProductId.
        /// </summary>
        public byte[] VersionPrefix
        {
            get { return _versionPrefix; }
            set { _versionPrefix = value; }
        }

        public byte[] ProductId
        {
            get { return _productID; }
            set { _productID = value; }
        }

        /// <summary>
        /// Added as the mDNS service subtype. The value "_w3xp272f" makes MdnsLanGame use the 1.31
        /// game-data layout, and any other value the 1.33 one; Equals is called on it, so it must
        /// not be null on the mDNS path.
        /// </summary>
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        /// <summary>
        /// Sent as GameFlags in the mDNS data and as MapFlags in the UDP packet; StatString.Parse
        /// reads it back as four bytes.
        /// </summary>
        public byte[] MapFlags
        {
            get
            {
                return _mapFlags;
            }
            set
            {
                _mapFlags = value;
            }
        }

        public byte[] MapGameType
        {
            get
            {
                return _mapGameType;
            }
            set
            {
                _mapGameType = value;
            }
        }

        #endregion
    }
}
