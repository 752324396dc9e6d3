using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using System.IO;
using System.Text;

namespace AlveTo.Connector.Models.Packets
{
    /// <summary>
    /// Request to change nickname in game.
    /// </summary>
    public class CysalixChangeNickname : IBinaryStructure
    {
        /// <summary>
        /// New nickname
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// Вспомогательный метод для сбора данных.
        /// <para>Берет данные из свойств</para>
        /// </summary>
        /// <returns>Пакет для отправки</returns>
        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            UTF8Encoding encoding = new UTF8Encoding();

            writer.Write(encoding.GetBytes(Nickname));
            writer.Write((byte)0);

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
            // Reads up to the first zero byte.
            Nickname = reader.ReadNullTerminated();
        }
    }
}
