/*
 * SWireTransfer's register reads and writes are handed to the private nested Phy, a
 * CmodTransferPhy whose only own step is Transact, which sends through the single-wire transaction
 * call of CmodComm. The public overrides below forward their arguments unchanged to the one Phy
 * instance held in m_Phy.
 */
using System.Collections.Generic;

using TelneVo.Cmod;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    /// <summary>
    /// Its transfers are the shared CMOD ones, on the single-wire transaction call.
    /// </summary>
    partial class SWireTransfer
    {
        /// <summary>
        /// Kept private so the shared CMOD transfer code is reached only through the forwarding
        /// overrides of SWireTransfer.
        /// </summary>
        private class Phy : CmodTransferPhy
        {
            public override BusType Bus => BusType.SWIRE;

            protected override byte[] Transact(CmodComm cmodcomm, Slave slave, byte[] tx, int rxLength)
            {
                // The slave supplies the address, the register address byte length and the byte
                // order; rxLength is passed on as given.
                return cmodcomm.SWireTransaction(slave.Address, tx, slave.RegisterAddressByteLength, slave.IsLittleEndian, rxLength);
            }
        }

        /// <summary>
        /// Created with the instance and never replaced, so every call of one SWireTransfer goes
        /// through the same Phy.
        /// </summary>
        private readonly Phy m_Phy = new Phy();

        /// <summary>
        /// Each override passes its arguments straight through, including the progress callback, so
        /// results, exceptions and progress reports are those of Phy.
        /// </summary>
        public override int VolatileReadRegister(CmodComm cmodcomm, Register register) => m_Phy.VolatileReadRegister(cmodcomm, register);
        public override void VolatileWriteRegister(CmodComm cmodcomm, Register register, int data) => m_Phy.VolatileWriteRegister(cmodcomm, register, data);
        public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback) => m_Phy.BurstReadRegisters(cmodcomm, registers_masks, progressCallback);
        public override void BurstReadRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback) => m_Phy.BurstReadRegisters(cmodcomm, registers, progressCallback);
        public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<RegisterValuePair<int>> registers_masks, IOProgressCallbackType progressCallback) => m_Phy.BurstWriteRegisters(cmodcomm, registers_masks, progressCallback);
        public override void BurstWriteRegisters(CmodComm cmodcomm, IEnumerable<Register> registers, IOProgressCallbackType progressCallback) => m_Phy.BurstWriteRegisters(cmodcomm, registers, progressCallback);
    }
}
