using AlveTo.Connector.Services.Interfaces;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    /// <summary>
    /// Реконект
    /// </summary>
    internal class GpscReconnect : IBinaryStructure
    {
        /// <summary>
        /// Auto assigned
        /// </summary>
        public byte PlayerId { get; set; }

        /// <summary>
        /// Auto assigned
        /// </summary>
        public uint ReconnectKey { get; set; }

        /// <summary>
        /// Last received packet number
        /// </summary>
        public uint LastPacket { get; set; }

        /// <summary>
        /// Вспомогательный метод для сбора данных.
        /// <para>Берет данные из свойств</para>
        /// </summary>
        /// <returns>Пакет для отправки</returns>
        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            // Order must match Parse: byte, uint, uint.
            writer.Write(PlayerId);
            writer.Write(ReconnectKey);
            writer.Write(LastPacket);
            return stream.ToArray();
        }

        /// <summary>
        /// Метод для перевода в пакет
        /// </summary>
        /// <returns>WW3 пакет сформированный в соответствии со своим игровым заголовком</returns>
        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.Gps, (byte)GpsTypes.Reconnect, Assembly());
        }

        /// <summary>
        /// Вспомогательный метод для разбора данных.
        /// <para>Результат помещает информацию в свойства.</para>
        /// </summary>
        /// <param name="data">Полученный пакет</param>
        public void Parse(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data, false));

            PlayerId = reader.ReadByte();
            ReconnectKey = reader.ReadUInt32();
            LastPacket = reader.ReadUInt32();
        }
    }
}
