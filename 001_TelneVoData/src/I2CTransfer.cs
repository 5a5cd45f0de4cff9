/*
 * Sends each message that CmodTransferPhy builds as one CMOD I2C transaction, with the slave's
 * address, register-address width and byte order.
 */
using TelneVo.Cmod;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    internal class I2CTransfer : CmodTransferPhy
    {
        public override BusType Bus => BusType.I2C;

        protected override byte[] Transact(CmodComm cmodcomm, Slave slave, byte[] tx, int rxLength)
        {
            return cmodcomm.I2CTransaction(slave.Address, tx, slave.RegisterAddressByteLength, slave.IsLittleEndian, rxLength);
        }
    }
}
