/*
 * Turns an incoming non-broadcast game into an mDNS service profile from Makaretu.Dns, ready to be
 * advertised under "_blizzard._udp" on the given host port. The constructor fills an MdnsLanData
 * from the game and the local keys, then picks its game-data layout from the domain. It attaches
 * the encoded data as a custom-type record, plus an A record for the loopback address, both named
 * after the service instance.
 */
using System;

using Makaretu.Dns;
using System.Net;

namespace AlveTo.Connector.Models.Lan
{
    internal class MdnsLanGame : LanGame
    {

        /// <summary>
        /// Дескриптор сервиса для бесклассовоой сети
        /// </summary>
        private ServiceProfile serviceProfile;

        #region Свойства
        public ServiceProfile ServiceProfile { get => serviceProfile; }
        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="incomingGame"></param>
        /// <param name="hostPort"></param>
        internal MdnsLanGame(IncomingConnectorGame incomingGame, uint localHostCounter, uint localEntryKey, ushort hostPort) : base(incomingGame, localHostCounter, localEntryKey)
        {
            // Broadcast games belong to UdpLanGame; LanGame.Create never routes them here.
            if (incomingGame.Broadcast)
                throw new ArgumentException("this game for broadcast");

            // Dots separate DNS labels, so a dot left in the game name would split the instance
            // name.
            string peerName = incomingGame.GameName.Replace('.', '_');

            this.serviceProfile = new ServiceProfile(peerName, "_blizzard._udp", hostPort);
            serviceProfile.Subtypes.Add(incomingGame.Domain);

            var lanData = new MdnsLanData()
            {
                MapGameType = incomingGame.MapGameType,
                GameName = incomingGame.GameName,
                UpTime = (uint)DateTimeOffset.Now.ToUnixTimeSeconds(),
                SlotsTotal = incomingGame.MaxPlayers,
                SlotsOccupied = 1,
                HostPort = hostPort,
                HostCounter = localHostCounter,
                EntryKey = localEntryKey,
                GameFlags = incomingGame.MapFlags,
                MapWidth = incomingGame.MapWidth,
                MapHeight = incomingGame.MapHeight,
                MapCrc = incomingGame.MapCrc,
                MapPath = incomingGame.MapPath,
                HostName = incomingGame.HostName,
                MapFileSha1 = incomingGame.MapFileSha1,
            };
            // The builder is chosen here because lanData.Assembly below invokes it.
            if (incomingGame.Domain.Equals("_w3xp272f"))
            {
                lanData.GameDataBuilder = MdnsLanData.GameData1_31.Assembly;
            }
            else
            {
                lanData.GameDataBuilder = MdnsLanData.GameData1_33.Assembly;
            }

            // This record carries the encoded lobby data under the instance's full DNS name, with
            // a 600-second TTL.
            var lanDataRecord = new UnknownRecord
            {
                Type = MdnsLanData.RecordType,
                Data = lanData.Assembly(),
                Name = peerName + "._blizzard._udp.local",
                TTL = TimeSpan.FromSeconds(600)
            };
            serviceProfile.Resources.Add(lanDataRecord);

            serviceProfile.Resources.Add(new ARecord
            {
                Address = IPAddress.Loopback,
                Name = peerName + "._blizzard._udp.local",
                TTL = TimeSpan.FromSeconds(600)
            });
        }        
    }
}
