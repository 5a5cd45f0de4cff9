/*
 * Transfer layer variant that reports the SWIRE bus type.
 */
namespace TelneVo.Data
{
    partial class SWireTransfer : TransferPhy
    {
        public override BusType Bus => BusType.SWIRE;
    }
}
