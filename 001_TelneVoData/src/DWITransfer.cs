/*
 * Behaves as SPITransfer in every respect except that its Bus property reports BusType.DWI.
 */
using TelneVo.Cmod;

namespace TelneVo.Data
{
    internal class DWITransfer : SPITransfer
    {
        public override BusType Bus
        {
            get
            {
                return BusType.DWI;
            }
        }
    }
}
