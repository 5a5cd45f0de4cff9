/*
 * Base for bus-specific register transfer layers, with shared logic for building bus messages from
 * a textual message format and for splitting burst transfers into chunks. A format is split into
 * messages of comma-separated fields. Literal fields become register, slave or single-byte values,
 * while $SLAVE, $REG, $LEN and $DATA placeholders are filled from the slave, the register, the
 * transfer length and the data. ProcessRdMessageFormat and ProcessWrMessageFormat lazily yield one
 * handler result per built message. BurstRegistersTransfer groups address-ordered registers by the
 * configured, word-aligned buffer size before preparing and performing each group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using TelneVo.Cmod;
using TelneVo.Library;
using TelneVo.User;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    abstract class TransferPhy : ITransferPhy
    {
        public abstract BusType Bus { get; }

        public abstract int VolatileReadRegister(CmodComm cmodcomm, Register register);
        public abstract void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data);

        public abstract void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
        public abstract void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);
        public abstract void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
        public abstract void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);

        /// <summary>
        /// A burst read needs a non-empty list, burst support on the first register's slave, and no
        /// register with a read message format of its own for this bus; only the first register's
        /// slave is consulted.
        /// </summary>
        public virtual bool IsBurstReadSupported(IEnumerable<Register> registers)
        {
            if (registers.NullOrEmpty()) return false;
            if (!registers.First().Slave.BurstReadSupported) return false;
            if (registers.Any(_register => _register.HasReadMessageFormat(Bus))) return false;

            return true;
        }

        /// <summary>
        /// Same rules as burst read, using the slave's write support and the registers' write
        /// message formats.
        /// </summary>
        public virtual bool IsBurstWriteSupported(IEnumerable<Register> registers)
        {
            if (registers.NullOrEmpty()) return false;
            if (!registers.First().Slave.BurstWriteSupported) return false;
            if (registers.Any(_register => _register.HasWriteMessageFormat(Bus))) return false;

            return true;
        }

        /// <summary>
        /// The default picks the register's own slave; derived layers may choose another.
        /// </summary>
        protected virtual Slave SelectSlave(CmodComm cmodcomm, Register register)
        {
            return register.Slave;
        }

        /// <summary>
        /// Chooses by the first register of the sequence.
        /// </summary>
        protected Slave SelectSlave(CmodComm cmodcomm, IEnumerable<Register> registers)
        {
            return SelectSlave(cmodcomm, registers.First());
        }

        /// <summary>
        /// When true, read messages move all registers in one $DATA run instead of repeating a
        /// message per register.
        /// </summary>
        protected virtual bool IsSequentialMultiReadSupported(Slave slave)
        {
            return slave.SequentialMultiReadSupported;
        }

        protected virtual bool IsSequentialMultiWriteSupported(Slave slave)
        {
            return slave.SequentialMultiWriteSupported;
        }

        /// <summary>
        /// Runs lazily: nothing is built until the result is enumerated, and each built message is
        /// passed to eomHandler with its transmit bytes and the number of bytes to receive.
        /// </summary>
        protected IEnumerable<T> ProcessRdMessageFormat<T>(string format, IOrderedEnumerable<Register>  registers, Func<byte[], int, T> eomHandler)
        {
            var slave = registers.First().Slave;
            var sequentialMultiRead = IsSequentialMultiReadSupported(slave);
            var messages = splitMessageFormat(format);
            var msgIndex = 0; var msgRepeat = 0;
            while (msgIndex < messages.Length)
            {
                // msgRepeat selects the register while a message repeats once per register; it is
                // 0 for ordinary messages.
                var register = registers.ElementAt(msgRepeat);
                var msgCompleted = true;
                var msgTxData = new List<byte>();
                var msgRxLen = 0;
                // Once a $DATA field has set a receive length, any later field that adds transmit
                // bytes is rejected, so $DATA must come after every sent field.
                Action<IEnumerable<byte>> appender = _appends =>
                {
                    if (_appends.NullOrEmpty()) return;
                    if (msgRxLen > 0) throw Exceptions.New<FormatException>("Reading before writing not supported.");
                    msgTxData.AddRange(_appends);
                };
                foreach (var element in messages[msgIndex])
                {
                    if (element.StartsWith("$"))
                    {
                        var bitsSpecifier = getBitsSpecifier(element);
                        if (element.InsensitivelyPrefixed("$LEN"))
                        {
                            // The length is the byte span of all registers in sequential mode,
                            // otherwise one register's data width.
                            appender(messageElementHandler_LEN(bitsSpecifier, slave, sequentialMultiRead ? registers.SequentialMemorySize() : slave.RegisterDataByteLength));
                            continue;
                        }
                        if (element.InsensitivelyPrefixed("$DATA"))
                        {
                            if (sequentialMultiRead) msgRxLen = registers.SequentialMemorySize();
                            else
                            {
                                msgRxLen = slave.RegisterDataByteLength;
                                // Without sequential reads, the message is repeated for each
                                // following register before the next message starts.
                                if (registers.Count() > msgRepeat + 1) msgCompleted = false;
                            }
                            if (!bitsSpecifier.HasValue) continue;
                            // A width such as $DATA:12 for 2 data bytes is too small and throws;
                            // $DATA:24 instead reads 3 bytes.
                            if (bitsSpecifier.Value < msgRxLen * 8) throw Exceptions.New<FormatException>("All DATA bytes cannot be read to a message.");
                            msgRxLen = bitsSpecifier.Value.DivRoundUp(8);
                            continue;
                        }
                    }
                    appender(defMessageElementParser(element, slave, register));
                }
                yield return eomHandler(msgTxData.ToArray(), msgRxLen);

                if (msgCompleted) { msgRepeat = 0; msgIndex++; }
                else { msgRepeat++; }
            }
        }

        /// <summary>
        /// Mirrors ProcessRdMessageFormat for writes: data comes from the register-data buffer,
        /// either whole in sequential mode or one register's column per repeat, and eomHandler
        /// receives only the transmit bytes.
        /// </summary>
        protected IEnumerable<T> ProcessWrMessageFormat<T>(string format, RegisterDataPairCollection listRegDataPairs, Func<byte[], T> eomHandler)
        {
            var slave = listRegDataPairs.Slave;
            var registers = listRegDataPairs.Registers;
            var sequentialMultiWrite = IsSequentialMultiWriteSupported(slave);
            var messages = splitMessageFormat(format);
            var msgIndex = 0; var msgRepeat = 0;
            while (msgIndex < messages.Length)
            {
                var register = registers.ElementAt(msgRepeat);
                var msgCompleted = true;
                var msgTxData = new List<byte>();;
                foreach (var element in messages[msgIndex])
                {
                    if (element.StartsWith("$"))
                    {
                        var bitsSpecifier = getBitsSpecifier(element);
                        if (element.InsensitivelyPrefixed("$LEN"))
                        {
                            msgTxData.AddRange(messageElementHandler_LEN(bitsSpecifier, slave, sequentialMultiWrite ? listRegDataPairs.BufferLength : listRegDataPairs.BufferColumnByteWidth));
                            continue;
                        }
                        if (element.InsensitivelyPrefixed("$DATA"))
                        {
                            IEnumerable<byte> data;
                            if (sequentialMultiWrite) data = listRegDataPairs.Buffer;
                            else
                            {
                                data = listRegDataPairs.BufferColumn(register);
                                // Repeats this message for the next register until the column of
                                // the last register has been sent.
                                if (listRegDataPairs.LastRegister != register) msgCompleted = false;
                            }
                            var bytes = processBitsSpecifier(bitsSpecifier, slave, data);
                            // A width specifier may pad the data but may not drop bytes.
                            if (bitsSpecifier.HasValue && bytes.Count() < data.Count()) throw Exceptions.New<FormatException>("All DATA bytes cannot be written to a message.");
                            msgTxData.AddRange(bytes);
                            continue;
                        }
                    }
                    msgTxData.AddRange(defMessageElementParser(element, slave, register));
                }
                yield return eomHandler(msgTxData.ToArray());

                if (msgCompleted) { msgRepeat = 0; msgIndex++; }
                else { msgRepeat++; }
            }
        }

        /// <summary>
        /// The configured burst read size, aligned to the slave's word width.
        /// </summary>
        protected static int GetBurstReadBufferSize(Slave slave)
        {
            var size = UserConfigs.Current.ProgramConsts.BurstReadBufferSize;
            size = alignBurstBufferSize(slave, size);
            return size;
        }

        protected static int GetBurstWriteBufferSize(Slave slave)
        {
            var size = UserConfigs.Current.ProgramConsts.BurstWriteBufferSize;
            size = alignBurstBufferSize(slave, size);
            return size;
        }

        /// <summary>
        /// Sorts registers by address and cuts them into chunks; a chunk ends at the last register,
        /// when the next register lies burstSize or more bytes from the chunk head, or when
        /// forceTransfer asks for it. Each chunk is prepared, then transferred, and any failure
        /// there is rethrown as an IOException naming the chunk size and head register. Progress is
        /// reported after each chunk, a false return from the callback stops further chunks, and
        /// 100 percent is always reported on exit.
        /// </summary>
        protected static void BurstRegistersTransfer<T>(CmodComm cmodcomm, Func<Slave, int> getBurstSize,
            IEnumerable<Register> registers,
            Func<Register, Register, bool> forceTransfer,
            Func<IOrderedEnumerable<Register>, IEnumerable<T>> prepareTransfer,
            Action<IOrderedEnumerable<Register>, IEnumerable<T>> doTransfer,
            IOProgressCallbackType progressCallback)
        {
            try
            {
                var slave = registers.First().Slave;
                var burstSize = getBurstSize(slave);
                var count = registers.Count();
                var processed = 0;
                var regArr = registers.OrderByAddress().ToArray();
                var head = regArr.First();
                for (var i = 0; i < count; i++)
                {
                    var cur = regArr.ElementAt(i);
                    var nxt = regArr.ElementAtOrDefault(i + 1);
                    // The i == count - 1 test comes first, so the missing next register after the
                    // last one is never measured.
                    if (i == count - 1 || head.ByteDistanceTo(nxt) >= burstSize || forceTransfer(cur, nxt))
                    {
                        var regs = regArr.Skip(processed).Take(i - processed + 1).ToArray().OrderByAddress();
                        try
                        {
                            var v = prepareTransfer(regs).ToArray();
                            doTransfer(regs, v);
                        }
                        catch
                        {
                            throw Exceptions.New<IOException>("CMOD returns an error when I/O {0} bytes at \"{1}\".", regs.SequentialMemorySize(), head.FullID);
                        }

                        processed = i + 1;
                        head = regArr.ElementAtOrDefault(processed);

                        // Example: with 10 registers, a chunk ending at index 3 sets processed to
                        // 4 and reports 40 percent.
                        if (!ProgramData.CallbackIOProgress(progressCallback, processed * 100 / count)) return;
                    }
                }
            }
            finally
            {
                ProgramData.CallbackIOProgress(progressCallback, 100);
            }
        }

        /// <summary>
        /// A size that is not a multiple of the word width is aligned with AlignMaskable and one
        /// word is taken off; LimitMin keeps at least one word.
        /// </summary>
        private static int alignBurstBufferSize(Slave slave, int size)
        {
            if (!size.IsMultipleOf(slave.WordByteWidth)) size = size.AlignMaskable(slave.WordByteWidth) - slave.WordByteWidth;
            return size.LimitMin(slave.WordByteWidth);
        }

        /// <summary>
        /// Returns the number after the colon, e.g. 16 for "$DATA:16", or null when no colon is
        /// present.
        /// </summary>
        private static int? getBitsSpecifier(string element)
        {
            // "$LEN:BITS"
            // "$DATA:BITS"
            if (!element.Contains(":")) return null;
            return element.EmptyRemovedSplit(':').ElementAt(1).ConvertSigned();
        }

        /// <summary>
        /// No specifier keeps the bytes; up to 8 bits keeps only the first byte, masked to that
        /// width; a larger multiple of 8 resizes to that many bytes in the slave's byte order; any
        /// other width throws. Example: 16 gives 2 bytes, 12 throws.
        /// </summary>
        private static IEnumerable<byte> processBitsSpecifier(int? bitsSpecifier, Slave slave, IEnumerable<byte> bytes)
        {
            if (!bitsSpecifier.HasValue) return bytes;
            if (bitsSpecifier.Value <= 8) return new byte[] { bytes.First().GetMasked(bitsSpecifier.Value) };
            if (!bitsSpecifier.Value.IsMultipleOf(8)) throw Exceptions.New<ArgumentException>();
            return bytes.Resize(bitsSpecifier.Value / 8, slave.IsLittleEndian);
        }

        private static IEnumerable<byte> messageElementHandler_SLAVE(int? bitsSpecifier, Slave slave)
        {
            var bytes = slave.GetAddressBytes();
            var processed = processBitsSpecifier(bitsSpecifier, slave, bytes);
            // A specifier may not drop bytes, so a 2-byte slave address with $SLAVE:8 throws.
            if (bitsSpecifier.HasValue && processed.Count() < bytes.Count()) throw Exceptions.New<FormatException>("All SLAVE bytes cannot be written to a message.");
            return processed;
        }

        private static IEnumerable<byte> messageElementHandler_REG(int? bitsSpecifier, Register register)
        {
            var slave = register.Slave;
            var bytes = register.GetAddressBytes();
            var processed = processBitsSpecifier(bitsSpecifier, slave, bytes);
            if (bitsSpecifier.HasValue && processed.Count() < bytes.Count()) throw Exceptions.New<FormatException>("All REGISTER bytes cannot be written to a message.");
            return processed;
        }

        private static IEnumerable<byte> messageElementHandler_LEN(int? bitsSpecifier, Slave slave, int length)
        {
            // The length is encoded in the fewest bytes in the slave's byte order, then resized by
            // the specifier if one is given.
            var bytesFull = length.ToShortestBytes(slave.IsLittleEndian);
            var bytes = processBitsSpecifier(bitsSpecifier, slave, bytesFull);
            if (bitsSpecifier.HasValue && bytes.Count() < bytesFull.Count()) throw Exceptions.New<FormatException>("All LENGTH bytes cannot be written to a message.");
            return bytes;
        }

        /// <summary>
        /// Literal fields are tried as a register expression resolved against the slave, then as a
        /// slave expression, and otherwise as an integer cast to one byte, so 300 becomes 44; of
        /// the placeholders, only $SLAVE and $REG are handled here.
        /// </summary>
        private static IEnumerable<byte> defMessageElementParser(string element, Slave slave, Register register)
        {
            if (!element.StartsWith("$"))
            {
                // Register expression.
                if (ProgramData.TryParseRegisterExpression(element, out var reg, slave)) return reg.GetAddressBytes();
                // Slave expression.
                if (ProgramData.TryParseSlaveExpression(element, out var slv)) return slv.GetAddressBytes();
                // Interger expression.
                return new byte[] { (byte)element.ConvertSigned() };
            }

            var bitsSpecifier = getBitsSpecifier(element);
            if (element.InsensitivelyPrefixed("$SLAVE")) return messageElementHandler_SLAVE(bitsSpecifier, slave);
            if (element.InsensitivelyPrefixed("$REG")) return messageElementHandler_REG(bitsSpecifier, register);

            throw Exceptions.New<FormatException>("\"{0}\" is not a legal message field.", element);
        }

        /// <summary>
        /// Splits the format into messages, each a list of fields: when any top-level token is
        /// itself wrapped in array symbols, each token becomes its own message, otherwise all
        /// tokens form one message; an empty format gives no messages.
        /// </summary>
        private static string[][] splitMessageFormat(string format)
        {
            var tokens = format.TrimArraySymbols().NakedSplitByComma(StringExtension.NakedSplitOptions.Default);
            if (tokens.NullOrEmpty()) return new string[0][];

            if (tokens.Any(_token => _token.BetweenArraySymbols()))
            {
                return tokens.Select(_token => _token.TrimArraySymbols()).Select(_token => _token.NakedSplitByComma(StringExtension.NakedSplitOptions.Default)).ToArray();
            }
            else
            {
                return new[] { tokens };
            }
        }
    }
}
