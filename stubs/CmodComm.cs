// Stand-in for the CMOD USB adapter's library (TelneVo.Cmod), which cannot be had here, and for a
// register-memory chip behind the adapter. It holds the adapter's speed tables, its I2C speed and
// GPIO pins, and one transaction call per bus. The chip keeps one byte memory per bus and slave
// address: a message begins with a register address, the bytes after it are stored from that
// address on, and the bytes asked for are read back from there (0 where never written).
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Cmod
{
    /// <summary>
    /// How chip select frames a transfer: held over the whole frame, or toggled around each word.
    /// </summary>
    public enum SPICSShape
    {
        Frame,
        Word,
    }

    public enum SPICSPinID
    {
        CS0,
        CS1,
        CS2,
        CS3,
    }

    public class CmodComm
    {
        #region Speed

        /// <summary>
        /// A speed is SpeedMultipliers[mulID] * SpeedFrequencies[freqID] Hz. Its config byte holds
        /// mulID in the high nibble and freqID in the low one.
        /// </summary>
        public static readonly double[] SpeedMultipliers = { 1000.0, 100000.0, 1000000.0 };
        public static readonly double[] SpeedFrequencies = { 1.0, 2.0, 4.0, 8.0, 32.0 };

        public static byte SpeedConfigByte(int mulID, int freqID) => (byte)((mulID << 4) | freqID);

        /// <summary>
        /// The first multiplier and frequency whose product is hz; a rate the adapter cannot make
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static byte SpeedConfigByte(uint hz)
        {
            for (int mulID = 0; mulID < SpeedMultipliers.Length; mulID++)
                for (int freqID = 0; freqID < SpeedFrequencies.Length; freqID++)
                    if (SpeedMultipliers[mulID] * SpeedFrequencies[freqID] == hz)
                        return SpeedConfigByte(mulID, freqID);
            throw new ArgumentOutOfRangeException(nameof(hz));
        }

        public static void SpeedConfigByteSplit(byte config, out int mulID, out int freqID)
        {
            mulID = config >> 4;
            freqID = config & 0x0F;
        }

        public byte I2CSpeed { get; set; } = SpeedConfigByte(100000u);

        #endregion

        // After the tables, which the constructor uses.
        public static CmodComm Current { get; } = new CmodComm();

        public bool[] GPIO { get; } = new bool[8];

        #region Transactions

        private readonly Dictionary<(string, int, int), byte> m_Memory = new Dictionary<(string, int, int), byte>();

        /// <summary>
        /// Sends tx to the slave, then reads rxLength bytes. The first addressLength bytes of tx are
        /// the register address, in the given byte order.
        /// </summary>
        public byte[] I2CTransaction(int slave, byte[] tx, int addressLength, bool littleEndian, int rxLength) => transact("I2C", slave, tx, addressLength, littleEndian, rxLength);

        public byte[] SPITransaction(int slave, byte[] tx, int addressLength, bool littleEndian, int rxLength) => transact("SPI", slave, tx, addressLength, littleEndian, rxLength);

        public byte[] SWireTransaction(int slave, byte[] tx, int addressLength, bool littleEndian, int rxLength) => transact("SWIRE", slave, tx, addressLength, littleEndian, rxLength);

        private byte[] transact(string bus, int slave, byte[] tx, int addressLength, bool littleEndian, int rxLength)
        {
            var addressBytes = tx.Take(addressLength);
            int address = (littleEndian ? addressBytes.Reverse() : addressBytes).Aggregate(0, (_address, _byte) => (_address << 8) | _byte);
            var data = tx.Skip(addressLength).ToArray();
            for (int i = 0; i < data.Length; i++)
                m_Memory[(bus, slave, address + i)] = data[i];
            return Enumerable.Range(address, rxLength).Select(_address => m_Memory.TryGetValue((bus, slave, _address), out var b) ? b : (byte)0).ToArray();
        }

        #endregion
    }
}
