using TelneVo.Cmod;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    /// <summary>
    /// DWI derives it and sends through the same SPI transaction call.
    /// </summary>
    internal class SPITransfer : CmodTransferPhy
    {
        public override BusType Bus => BusType.SPI;

        protected override byte[] Transact(CmodComm cmodcomm, Slave slave, byte[] tx, int rxLength)
        {
            return cmodcomm.SPITransaction(slave.Address, tx, slave.RegisterAddressByteLength, slave.IsLittleEndian, rxLength);
        }
    }
}
