using AlveTo.Connector.Utils;
using System;

namespace AlveTo.Connector.Models
{
    /// <summary>
    /// Описывает пакет протокола Warcraft III
    /// </summary>
    public class WarcraftIIIPacket
    {
        /// <summary>
        /// Константа заголовка
        /// </summary>
        private HeaderConstants headerConstant;

        /// <summary>
        /// Тип заголовка
        /// </summary>
        private byte type;

        /// <summary>
        /// Полезная нагрузка пакета 
        /// </summary>
        private byte[] paylaod;

        #region Свойства

        /// <summary>
        /// Константа заголовка
        /// </summary>
        public HeaderConstants HeaderConstant { get => headerConstant; }

        /// <summary>
        /// Тип заголовка
        /// </summary>
        public byte Type { get => type; }

        /// <summary>
        /// Полезная нагрузка пакета 
        /// </summary>
        public byte[] Paylaod { get => paylaod; }

        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="header">константа пакета описывающая его протокол</param>
        /// <param name="type">тип пакета</param>
        /// <param name="paylaod">нагрузка</param>
        public WarcraftIIIPacket(HeaderConstants header, byte type, byte[] paylaod)
        {
            this.headerConstant = header;
            this.type = type;
            this.paylaod = paylaod;
        }

        /// <summary>
        /// Сборка пакета
        /// </summary>
        /// <returns>Готовый к отправке пакет</returns>
        public byte[] Assembly()
        {
            byte[] data = new byte[Paylaod == null ? 4 : 4 + Paylaod.Length];
            data[0] = (byte)HeaderConstant;
            data[1] = Type;
            ushort finalSize = (ushort)data.Length;
            if (!BitConverter.IsLittleEndian)
                finalSize = BitIntConverter.ReverseBytes(finalSize);
            Array.Copy(BitConverter.GetBytes(finalSize), 0, data, 2, 2);
            if(Paylaod != null)
                Array.Copy(Paylaod, 0, data, 4, Paylaod.Length);
            return data;
        }
    
        /// <summary>
        /// Тип пакета
        /// </summary>
        /// <param name="type">тип</param>
        /// <returns>Успех</returns>
        public bool IsType(W3GsTypes type)
        {
            return this.type == (byte)type;
        }

        /// <summary>
        /// Тип пакета
        /// </summary>
        /// <param name="type">тип</param>
        /// <returns>Успех</returns>
        public bool IsType(GpsTypes type)
        {
            return this.type == (byte)type;
        }      
    }
}
