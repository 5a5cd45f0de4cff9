using System;
using System.Collections.Generic;
using System.Linq;

using TelneVo.Cmod;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    /// <summary>
    /// The calls that CmodTransfer makes on the transfer object of a bus.
    /// </summary>
    interface ITransferPhy
    {
        int VolatileReadRegister(CmodComm cmodcomm, Register register);
        void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data);

        bool IsBurstReadSupported(IEnumerable<Register> registers);
        bool IsBurstWriteSupported(IEnumerable<Register> registers);

        void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
        void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);
        void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback);
        void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback);
    }

    /// <summary>
    /// The transfers of every bus, over the bus's one CMOD transaction call. A register is read and
    /// written with its own message format for the bus, or else with DefaultMessageFormat; bursts
    /// always use the default.
    /// </summary>
    abstract class CmodTransferPhy : TransferPhy
    {
        /// <summary>
        /// The register address, then the data: one message for the whole span with sequential
        /// multi-access, else one message per register.
        /// </summary>
        private const string DefaultMessageFormat = "$REG,$DATA";

        /// <summary>
        /// Sends tx to the slave, then reads rxLength bytes back.
        /// </summary>
        protected abstract byte[] Transact(CmodComm cmodcomm, Slave slave, byte[] tx, int rxLength);

        public override int VolatileReadRegister(CmodComm cmodcomm, Register register)
        {
            return read(cmodcomm, register.HasReadMessageFormat(Bus) ? register.ReadMessageFormat(Bus) : DefaultMessageFormat, new[] { register }.OrderByAddress())[0];
        }

        public override void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data)
        {
            write(cmodcomm, register.HasWriteMessageFormat(Bus) ? register.WriteMessageFormat(Bus) : DefaultMessageFormat, new[] { register }.OrderByAddress(), new[] { data });
        }

        public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback) => burstRead(cmodcomm, registers_masks.Select(_pair => _pair.Register), registers_masks, progressCallback);
        public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback) => burstRead(cmodcomm, registers, null, progressCallback);
        public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback) => burstWrite(cmodcomm, registers_masks.Select(_pair => _pair.Register), registers_masks, progressCallback);
        public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback) => burstWrite(cmodcomm, registers, null, progressCallback);

        /// <summary>
        /// A chunk may hold gaps: their bytes are read and dropped. Without masks the whole
        /// buffered value is replaced.
        /// </summary>
        private void burstRead(CmodComm cmodcomm, IEnumerable<Register> registers, IEnumerable<RegisterValuePair<int>> masks, IOProgressCallbackType progressCallback)
        {
            var maskOf = maskLookup(masks);
            BurstRegistersTransfer(cmodcomm, GetBurstReadBufferSize, registers, (_cur, _nxt) => false,
                _regs => read(cmodcomm, DefaultMessageFormat, _regs),
                (_regs, _values) => update(_regs, _values, (_register, _value) => _register.UpdateBufferredOnRead(_value, maskOf(_register))),
                progressCallback);
        }

        /// <summary>
        /// A gap closes the chunk, since the write buffer holds the registers' own bytes only. With
        /// masks each chunk is read first and the buffered values go in under the masks.
        /// </summary>
        private void burstWrite(CmodComm cmodcomm, IEnumerable<Register> registers, IEnumerable<RegisterValuePair<int>> masks, IOProgressCallbackType progressCallback)
        {
            var maskOf = maskLookup(masks);
            BurstRegistersTransfer(cmodcomm, GetBurstWriteBufferSize, registers, (_cur, _nxt) => _cur.ByteDistanceTo(_nxt) > _cur.Slave.RegisterDataByteLength,
                _regs => masks == null ? _regs.Select(_register => _register.IntValue) :
                    read(cmodcomm, DefaultMessageFormat, _regs).Zip(_regs, (_value, _register) => _value.UpdateBits(maskOf(_register).Value, _register.IntValue)),
                (_regs, _values) =>
                {
                    write(cmodcomm, DefaultMessageFormat, _regs, _values);
                    update(_regs, _values, (_register, _value) => _register.UpdateBufferredOnWrite(_value, maskOf(_register)));
                },
                progressCallback);
        }

        private static Func<Register, int?> maskLookup(IEnumerable<RegisterValuePair<int>> masks)
        {
            var dict = masks?.ToDictionary(_pair => _pair.Register, _pair => _pair.Value);
            return _register => dict == null ? default(int?) : dict[_register];
        }

        private static void update(IEnumerable<Register> registers, IEnumerable<int> values, Action<Register, int> updater)
        {
            registers.Zip(values, (_register, _value) => new RegisterValuePair<int>(_register, _value)).ForEach(_pair => updater(_pair.Register, _pair.Value));
        }

        /// <summary>
        /// With sequential multi-read one answer spans the registers (each at its byte distance
        /// from the first); otherwise each register has its own answer.
        /// </summary>
        private int[] read(CmodComm cmodcomm, string format, IOrderedEnumerable<Register> registers)
        {
            var slave = SelectSlave(cmodcomm, registers);
            var answers = ProcessRdMessageFormat(format, registers, (_tx, _rxLength) => Transact(cmodcomm, slave, _tx, _rxLength)).Where(_answer => _answer.Length > 0).ToArray();
            return registers.Select((_register, _index) => slave.BytesToValue(IsSequentialMultiReadSupported(slave) ?
                answers.SelectMany(_answer => _answer).Skip(registers.First().ByteDistanceTo(_register)).Take(slave.RegisterDataByteLength) :
                answers[_index])).ToArray();
        }

        private void write(CmodComm cmodcomm, string format, IOrderedEnumerable<Register> registers, IEnumerable<int> data)
        {
            var slave = SelectSlave(cmodcomm, registers);
            // The messages are made lazily: ToArray sends them all.
            ProcessWrMessageFormat(format, new RegisterDataPairCollection(slave, registers, data), _tx => Transact(cmodcomm, slave, _tx, 0)).ToArray();
        }
    }
}
