/*
 * Encodes and decodes the lobby data carried in the custom mDNS record. That data is a
 * length-prefixed game name, a fixed pair of bytes, and ten tagged key/value text blocks; the
 * game_data value is Base64 of a version-specific binary block. Callers set the GameDataBuilder
 * and GameDataParser delegates to the Assembly and Parse methods of GameData1_31 or GameData1_33,
 * and both layouts nest a stat string built by StatString and passed through StatStringUtils.
 * Assembly and Parse therefore need the matching delegate set first, and Parse fills the same
 * properties that Assembly reads.
 */
using AlveTo.Connector.Services.Interfaces;
using AlveTo.Connector.Utils;
using Makaretu.Dns;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlveTo.Connector.Models
{
    public class MdnsLanData : IBinaryStructure
    {
        /// <summary>
        /// DNS type of the record that MdnsLanGame builds from Assembly output.
        /// </summary>
        public static readonly DnsType RecordType = (DnsType)66;

        private byte[] _mapGameType;
        private string _gameName;
        private uint _upTime;
        private uint _slotsTotal;
        private uint _slotsOccupied;
        private ushort _hostPort;
        private uint _hostCounter;
        private uint _entryKey;
        private byte[] _gameFlags;
        private byte[] _mapWidth;
        private byte[] _mapHeight;
        private byte[] _mapCrc;
        private string _mapPath;
        private string _hostName;
        private byte[] _mapFileSha1;
        private uint _unknown3;

        /// <summary>
        /// Assembly invokes this with the current instance; it must be set before Assembly runs, or
        /// the call throws NullReferenceException.
        /// </summary>
        private GameDataBuilder _gameDataBuilder;
        /// <summary>
        /// Parse invokes this with the current instance and the decoded game_data bytes; it must be
        /// set before Parse reaches that key.
        /// </summary>
        private GameDataParser _gameDataParser;

        public byte[] MapGameType { get => _mapGameType; set => _mapGameType = value; }
        public string GameName { get => _gameName; set => _gameName = value; }
        public uint UpTime { get => _upTime; set => _upTime = value; }
        public uint SlotsTotal { get => _slotsTotal; set => _slotsTotal = value; }
        public uint SlotsOccupied { get => _slotsOccupied; set => _slotsOccupied = value; }
        public ushort HostPort { get => _hostPort; set => _hostPort = value; }
        public uint HostCounter { get => _hostCounter; set => _hostCounter = value; }
        public uint EntryKey { get => _entryKey; set => _entryKey = value; }
        /// <summary>
        /// StatString.Assembly writes the byte-array fields verbatim, and StatString.Parse reads
        /// them back at fixed sizes: flags 4, width 2, height 2, CRC 4, SHA-1 20.
        /// </summary>
        public byte[] GameFlags { get => _gameFlags; set => _gameFlags = value; }
        public byte[] MapWidth { get => _mapWidth; set => _mapWidth = value; }
        public byte[] MapHeight { get => _mapHeight; set => _mapHeight = value; }
        public byte[] MapCrc { get => _mapCrc; set => _mapCrc = value; }
        public string MapPath { get => _mapPath; set => _mapPath = value; }
        public string HostName { get => _hostName; set => _hostName = value; }
        public byte[] MapFileSha1 { get => _mapFileSha1; set => _mapFileSha1 = value; }

        public GameDataBuilder GameDataBuilder { get => _gameDataBuilder; set => _gameDataBuilder = value; }
        public GameDataParser GameDataParser { get => _gameDataParser; set => _gameDataParser = value; }
        public uint Unknown3 { get => _unknown3; set => _unknown3 = value; }

        /// <summary>
        /// GameData1_31.Parse overwrites this with the first four bytes it reads;
        /// GameData1_31.Assembly writes the literal 9 rather than this field.
        /// </summary>
        private uint _unknown1 = 9;
        /// <summary>
        /// GameData1_31.Parse stores here the byte it reads right after the game name.
        /// </summary>
        private byte _unknown2 = 23;
        public uint Unknown1 { get => _unknown1; set => _unknown1 = value; }
        public byte Unknown2 { get => _unknown2; set => _unknown2 = value; }

        /// <summary>
        /// Layout: tag 10 with the name length (written like the block lengths) and the name, then
        /// bytes 16 and 0, then ten key/value blocks.
        /// </summary>
        public byte[] Assembly()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            UTF8Encoding encoding = new UTF8Encoding();

            // Header: tag 10, the name length, then the UTF-8 name. For "Lobby" that gives 10, 5,
            // then five bytes.
            writer.Write((byte)10);
            byte[] gn = encoding.GetBytes(GameName);
            AppendLength(writer, gn.Length);
            writer.Write(gn);

            // A fixed pair that Parse checks byte by byte.
            writer.Write((byte)16);
            writer.Write((byte)0);

            // Numbers are written as decimal text. Parse switches on the key, so order does not
            // matter to it, but it expects exactly ten blocks.
            AppendStringKeyValueBlock(writer, "game_secret", EntryKey.ToString());
            AppendStringKeyValueBlock(writer, "_type", "1");
            AppendStringKeyValueBlock(writer, "_subtype", "0");
            AppendStringKeyValueBlock(writer, "game_id", HostCounter.ToString());
            AppendStringKeyValueBlock(writer, "_name", GameName);
            AppendStringKeyValueBlock(writer, "players_max", SlotsTotal.ToString());
            AppendStringKeyValueBlock(writer, "_flags", "0");
            AppendStringKeyValueBlock(writer, "players_num", SlotsOccupied.ToString());
            AppendStringKeyValueBlock(writer, "game_create_time", UpTime.ToString());
            // game_data is binary, so it travels as Base64 text; a value longer than 127 bytes
            // takes the two-byte length form.
            AppendStringKeyValueBlock(writer, "game_data", Convert.ToBase64String(GameDataBuilder(this)));

            return stream.ToArray();
        }

        #region Утилиты протокола связи

        /// <summary>
        /// Добавляем к протокольному пакету строковое значение 
        /// </summary>
        /// <param name="writer">Пишущий</param>
        /// <param name="key">ключ</param>
        /// <param name="value">значение</param>
        private void AppendStringKeyValueBlock(BinaryWriter writer, string key, string value)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] binKey = encoding.GetBytes(key);
            byte[] binValue = encoding.GetBytes(value);

            // Outer tag 26, then the inner size. The 4 counts tag 10, the key-length byte, tag 18
            // and the value-length byte, plus 1 when the value length needs two bytes. For "_type"
            // = "1": 4 + 5 + 1 = 10. The key length is counted as one byte, which holds for keys
            // under 128 bytes.
            writer.Write((byte)26);
            AppendLength(writer, 4 + binKey.Length + binValue.Length + (binValue.Length > 127 ? 1 : 0));

            writer.Write((byte)10);
            AppendLength(writer, binKey.Length);
            writer.Write(binKey);

            writer.Write((byte)18);
            AppendLength(writer, binValue.Length);
            writer.Write(binValue);
        }


        /// <summary>
        /// Ассемблирем из протокольно обьекта пары ключ значение
        /// </summary>
        /// <param name="reader">Читающий бинарщик</param>
        private KeyValuePair<string, string> ParseStringKeyValueBlock(BinaryReader reader)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            string key, value;
            byte b = reader.ReadByte();
            if (b != 26)
                throw new ArgumentException(string.Format("Unexpected constant by position {0}. Excepted 26 got {1}", reader.BaseStream.Position, b));
            // The outer length is only read past; the inner key and value lengths drive the
            // reading.
            int len = ParseLength(reader);
            b = reader.ReadByte();
            if (b != 10)
                throw new ArgumentException(string.Format("Unexpected constant by position {0}. Excepted 10 got {1}", reader.BaseStream.Position, b));
            len = ParseLength(reader);
            // ReadBytes returns fewer bytes instead of throwing when the stream ends early, so a
            // truncated key yields a shorter string.
            byte[] bk = reader.ReadBytes(len);
            key = encoding.GetString(bk);

            b = reader.ReadByte();
            if (b != 18)
                throw new ArgumentException(string.Format("Unexpected constant by position {0}. Excepted 18 got {1}", reader.BaseStream.Position, b));
            len = ParseLength(reader);
            bk = reader.ReadBytes(len);
            value = encoding.GetString(bk);
            return new KeyValuePair<string, string>(key, value);
        }

        private void AppendLength(BinaryWriter writer, int length)
        {
            // Values up to 127 fit in one byte. Larger values write the low 7 bits with the high
            // bit set, then length / 128: 300 gives 172 (128 + 44), then 2. The second byte holds
            // values up to 255, which covers lengths up to 32767.
            if (length > 127)
            {
                byte hd = (byte)(length / 128);
                byte nd = (byte)(length % 128);
                writer.Write((byte)(128 + nd));
                writer.Write(hd);
            }
            else
                writer.Write((byte)length);
        }

        private int ParseLength(BinaryReader reader)
        {
            // Reverses AppendLength: for 172, 2 it returns 172 + (2 - 1) * 128 = 300. The -1
            // removes the 128 flag added to the first byte.
            int firstByte = reader.ReadByte();
            if (firstByte > 127)
            {
                byte seconndByte = reader.ReadByte();
                firstByte += (seconndByte - 1) * 128;
            }
            return firstByte;
        }
        #endregion

        public void Parse(byte[] data)
        {
            // Reads a read-only stream over the record data; any mismatch in the fixed tags throws
            // ArgumentException carrying the stream position.
            BinaryReader reader = new BinaryReader(new MemoryStream(data, false));
            UTF8Encoding encoding = new UTF8Encoding();
            byte b = reader.ReadByte();
            if (b != 10)
                throw new ArgumentException(string.Format("Unexpected constant by position {0}. Excepted 10 got {1}", reader.BaseStream.Position, b));
            int len = ParseLength(reader);
            byte[] bgn = reader.ReadBytes(len);
            GameName = encoding.GetString(bgn);
            b = reader.ReadByte();
            if (b != 16)
                throw new ArgumentException(string.Format("Unexpected constant by position {0}. Excepted 16 got {1}", reader.BaseStream.Position, b));
            b = reader.ReadByte();
            if (b != 0)
                throw new ArgumentException(string.Format("Unexpected constant by position {0}. Excepted 0 got {1}", reader.BaseStream.Position, b));
            // Exactly ten blocks are read. Fewer make ReadByte throw EndOfStreamException, extra
            // ones are left unread, and unknown keys are ignored just like _type, _subtype and
            // _flags.
            for (int i = 0; i < 10; i++)
            {
                var kv = ParseStringKeyValueBlock(reader);
                switch (kv.Key)
                {
                    case "_type": break;
                    case "_subtype": break;
                    case "_flags": break;
                    case "players_num":
                        {
                            // uint.Parse throws on text that is not a non-negative number in
                            // range.
                            SlotsOccupied = uint.Parse(kv.Value);
                            break;
                        }
                    case "_name":
                        {
                            // Replaces the name read from the header with the block's value.
                            GameName = kv.Value;
                            break;
                        }
                    case "players_max":
                        {
                            SlotsTotal = uint.Parse(kv.Value);
                            break;
                        }
                    case "game_create_time":
                        {
                            UpTime = uint.Parse(kv.Value);
                            break;
                        }
                    case "game_secret":
                        {
                            EntryKey = uint.Parse(kv.Value);
                            break;
                        }
                    case "game_data":
                        {
                            Console.WriteLine(kv.Value);
                            // The parser may overwrite GameName, SlotsTotal, HostPort and the map
                            // fields read earlier.
                            GameDataParser(this, Convert.FromBase64String(kv.Value));
                            break;
                        }
                    case "game_id":
                        {
                            HostCounter = uint.Parse(kv.Value);
                            break;
                        }
                }
            }
        }

        #region Методы сборки строк

        /// <summary>
        /// Сборка блока игровых данных v1.31
        /// </summary>
        public class GameData1_31
        {
            /// <summary>
            /// 1.31 layout: a four-byte 9, the stat string, a zero, the slot count, the name, two
            /// zeros, then the host port.
            /// </summary>
            public static byte[] Assembly(MdnsLanData data)
            {
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stream);
                UTF8Encoding encoding = new UTF8Encoding();
                writer.Write(9);
                writer.Write(StatStringUtils.Encode(StatString.Assembly(data)));
                // This zero ends the stat string. Parse stops at the first zero, so the encoded
                // stat string must contain none.
                writer.Write((byte)0);
                writer.Write(data.SlotsTotal);
                writer.Write(encoding.GetBytes(data.GameName));
                writer.Write((byte)0);
                // Parse reads the name with ReadNullTerminated and then reads one byte into
                // Unknown2.
                writer.Write((byte)0);
                // BitConverter follows machine order, so on big-endian machines the port is
                // reversed first; the bytes then come out little-endian, the order ReadUInt16
                // expects.
                writer.Write(BitConverter.IsLittleEndian ? BitConverter.GetBytes(data.HostPort) : BitConverter.GetBytes(BitIntConverter.ReverseBytes(data.HostPort)));
                return stream.ToArray();
            }

            public static void Parse(MdnsLanData instance, byte[] data)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(data, true));
                // Stores the leading four-byte value, which Assembly writes as 9.
                instance.Unknown1 = reader.ReadUInt32();
                List<byte> statString = new List<byte>();
                byte b;
                while ((b = reader.ReadByte()) > 0) statString.Add(b);
                StatString.Parse(instance, StatStringUtils.Decode(statString.ToArray()));
                instance.SlotsTotal = reader.ReadUInt32();
                instance.GameName = reader.ReadNullTerminated();
                instance.Unknown2 = reader.ReadByte();
                instance.HostPort = reader.ReadUInt16();
            }
        }

        /// <summary>
        /// Сборка блока игровых данных v1.33
        /// </summary>
        public class GameData1_33
        {
            /// <summary>
            /// 1.33 layout: the name, a zero, an empty string, the stat string, a zero, the slot
            /// count, a four-byte 1, then the host port.
            /// </summary>
            public static byte[] Assembly(MdnsLanData data)
            {
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stream);
                UTF8Encoding encoding = new UTF8Encoding();
                writer.Write(encoding.GetBytes(data.GameName));
                writer.Write((byte)0);
                // An empty second string, which Parse reads with ReadNullTerminated and discards.
                writer.Write((byte)0);
                writer.Write(StatStringUtils.Encode(StatString.Assembly(data)));
                writer.Write((byte)0);
                writer.Write(BitConverter.IsLittleEndian ? BitConverter.GetBytes(data.SlotsTotal) : BitConverter.GetBytes(BitIntConverter.ReverseBytes(data.SlotsTotal)));
                // A constant 1 that Parse skips with a four-byte seek.
                writer.Write(BitConverter.IsLittleEndian ? BitConverter.GetBytes(1) : BitConverter.GetBytes(BitIntConverter.ReverseBytes(1u)));
                writer.Write(BitConverter.IsLittleEndian ? BitConverter.GetBytes(data.HostPort) : BitConverter.GetBytes(BitIntConverter.ReverseBytes(data.HostPort)));
                return stream.ToArray();
            }

            public static void Parse(MdnsLanData instance, byte[] data)
            {
                MemoryStream stream = new MemoryStream(data, true);
                BinaryReader reader = new BinaryReader(stream);
                instance.GameName = reader.ReadNullTerminated();
                reader.ReadNullTerminated();
                List<byte> statString = new List<byte>();
                byte b;
                while ((b = reader.ReadByte()) > 0) statString.Add(b);
                StatString.Parse(instance, StatStringUtils.Decode(statString.ToArray()));
                instance.SlotsTotal = reader.ReadUInt32();
                // Skips the constant 1 written by Assembly.
                stream.Seek(4, SeekOrigin.Current);
                instance.HostPort = reader.ReadUInt16();
            }
        }


        internal class StatString
        {
            /// <summary>
            /// Stat string layout: flags, zero, width, height, CRC, map path, zero, host name, two
            /// zeros, SHA-1. BinaryWriter.Write throws ArgumentNullException for a null array, so
            /// every byte-array field must be set.
            /// </summary>
            public static byte[] Assembly(MdnsLanData data)
            {
                MemoryStream stateStream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stateStream);
                UTF8Encoding encoding = new UTF8Encoding();
                writer.Write(data.GameFlags);
                writer.Write((byte)0);
                writer.Write(data.MapWidth);
                writer.Write(data.MapHeight);
                writer.Write(data.MapCrc);
                writer.Write(encoding.GetBytes(data.MapPath));
                writer.Write((byte)0);
                writer.Write(encoding.GetBytes(data.HostName));
                writer.Write((byte)0);
                // An extra zero after the host name's terminator, which StatString.Parse skips
                // with one ReadByte.
                writer.Write((byte)0);
                writer.Write(data.MapFileSha1);
                return stateStream.ToArray();
            }

            public static void Parse(MdnsLanData instance, byte[] data)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(data, true));
                // Sizes are fixed here, so arrays of other sizes on the writing side shift every
                // later field.
                instance.GameFlags = reader.ReadBytes(4);
                reader.ReadByte();
                instance.MapWidth = reader.ReadBytes(2);
                instance.MapHeight = reader.ReadBytes(2);
                instance.MapCrc = reader.ReadBytes(4);
                instance.MapPath = reader.ReadNullTerminated();
                instance.HostName = reader.ReadNullTerminated();
                reader.ReadByte();
                instance.MapFileSha1 = reader.ReadBytes(20);
            }
        }

        #endregion
    }
}
