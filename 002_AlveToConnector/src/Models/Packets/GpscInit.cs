using AlveTo.Connector.Services.Interfaces;
using System.IO;

namespace AlveTo.Connector.Models.Packets
{
    /// <summary>
    /// Инициализация соединения
    /// </summary>
    internal class GpscInit : IBinaryStructure
    {
        /// <summary>
        /// Custom packet format version
        /// </summary>
        public uint Version { get; set; }

        /// <summary>
        /// Вспомогательный метод для сбора данных.
        /// <para>Берет данные из свойств</para>
        /// </summary>
        /// <returns>Пакет для отправки</returns>
        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(Version);

            return stream.ToArray();
        }

        /// <summary>
        /// Вспомогательный метод для разбора данных.
        /// <para>Результат помещает информацию в свойства.</para>
        /// </summary>
        /// <param name="data">Полученный пакет</param>
        public void Parse(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data, false));

            // Needs at least four bytes or the read throws.
            Version = reader.ReadUInt32();
        }

        /// <summary>
        /// Метод для перевода в пакет
        /// </summary>
        /// <returns>WW3 пакет сформированный в соответствии со своим игровым заголовком</returns>
        public WarcraftIIIPacket ToPacket()
        {
            return new WarcraftIIIPacket(HeaderConstants.Gps, (byte)GpsTypes.Init, Assembly());
        }
    }
}
