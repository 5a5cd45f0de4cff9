namespace TelneVo.Data
{
    /// <summary>
    /// The buses a slave can sit on behind the CMOD.
    /// </summary>
    public enum BusType { I2C, SPI, DWI, SWIRE }
}
