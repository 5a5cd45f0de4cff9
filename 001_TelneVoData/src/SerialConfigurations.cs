/*
 * Holds the bus settings for I2C, SPI and DWI, read from a comma-separated list of NAME=VALUE
 * pairs. Create picks the subclass by BusType. The shared constructor stores each named pair in
 * Items and, if SPEED is present, sends it through the Speed setter. That setter resolves to a
 * rate in hertz, and the subclass SpeedHz setter checks the rate and stores it as a multiplier
 * index and a frequency index. Config then pushes the stored speed byte to a CmodComm.
 */
using TelneVo.Cmod;
using TelneVo.Library;
using System;
using System.Text.RegularExpressions;

namespace TelneVo.Data
{
    /// <summary>
    /// Keeps the speed as two indexes into CmodComm.SpeedMultipliers and CmodComm.SpeedFrequencies
    /// rather than as a rate, so every accepted speed is one the device tables can express.
    /// </summary>
    public abstract class BusConfig
    {
        /// <summary>
        /// Both indexes are set together or cleared together by SpeedConfig; when either is null,
        /// no speed is configured.
        /// </summary>
        private int? m_SpeedConfigMulID = null;
        private int? m_SpeedConfigFreqID = null;

        public abstract BusType Type { get; }

        /// <summary>
        /// Any BusType other than I2C, SPI or DWI gives null rather than an exception, so callers
        /// must check the result.
        /// </summary>
        public static BusConfig Create(BusType type, string expr)
        {
            switch (type)
            {
                case BusType.I2C:
                    return new I2CConfig(expr);
                case BusType.SPI:
                    return new SPIConfig(expr);
                case BusType.DWI:
                    return new DWIConfig(expr);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converts between the packed byte used by CmodComm and the two stored indexes; assigning
        /// null clears the speed.
        /// </summary>
        public byte? SpeedConfig
        {
            get
            {
                return m_SpeedConfigMulID.HasValue && m_SpeedConfigFreqID.HasValue ?
                    CmodComm.SpeedConfigByte(m_SpeedConfigMulID.Value, m_SpeedConfigFreqID.Value) :
                    default(byte?);
            }
            set
            {
                if (value == null)
                {
                    m_SpeedConfigMulID = null;
                    m_SpeedConfigFreqID = null;
                }
                else
                {
                    int mulID, freqID;
                    CmodComm.SpeedConfigByteSplit(value.Value, out mulID, out freqID);
                    m_SpeedConfigMulID = mulID;
                    m_SpeedConfigFreqID = freqID;
                }
            }
        }

        /// <summary>
        /// The rate is the multiplier entry times the frequency entry picked by the two indexes, or
        /// null when no speed is set.
        /// </summary>
        public virtual double? SpeedHz
        {
            get
            {
                return m_SpeedConfigMulID.HasValue && m_SpeedConfigFreqID.HasValue ?
                    CmodComm.SpeedMultipliers[m_SpeedConfigMulID.Value] * CmodComm.SpeedFrequencies[m_SpeedConfigFreqID.Value] :
                    default(double?);
            }
            // The base setter throws, so a rate is only accepted through a subclass override that
            // checks it against its allowed list.
            set => throw Exceptions.TBD;
        }

        /// <summary>
        /// Formats the rate with the largest unit that divides it evenly: 2000000 gives "2MHz",
        /// 400000 gives "400KHz", 32000 gives "32KHz", and other values are shown in Hz.
        /// </summary>
        public virtual string Speed
        {
            get
            {
                if (SpeedHz == null)
                {
                    return null;
                }
                double speedHz = SpeedHz.Value;
                return speedHz % 1000000.0 == 0.0 ?
                    $"{speedHz / 1000000.0}MHz" :
                    speedHz % 1000.0 == 0.0 ?
                        $"{speedHz / 1000.0}KHz" :
                        $"{speedHz}Hz";
            }
            set
            {
                // The MHz pattern is tried first. For "2MHz" the number 2 is scaled to 2000000 and
                // handed to the virtual SpeedHz setter, which checks it.
                Match match = value.RegexMatch("(?<hz>\\S+)MHz", true);
                if (match.Success)
                {
                    SpeedHz = match.Groups["hz"].Value.ConvertSignedOrDouble() * 1000.0 * 1000.0;
                    return;
                }
                match = value.RegexMatch("(?<hz>\\S+)KHz", true);
                if (match.Success)
                {
                    SpeedHz = match.Groups["hz"].Value.ConvertSignedOrDouble() * 1000.0;
                    return;
                }
                // Only the MHz and KHz suffixes are parsed; plain Hz text or any other form
                // throws.
                throw Exceptions.New<ArgumentException>();
            }
        }

        private PublicStringIndexedDictionaryType<string> m_Items = new PublicStringIndexedDictionaryType<string>(true);

        protected PublicStringIndexedDictionaryType<string> Items => m_Items;

        /// <summary>
        /// Pairs without a name are dropped. SPEED is applied here through the virtual Speed
        /// setter, so the subclass override already checks it before the subclass constructor body
        /// runs.
        /// </summary>
        protected BusConfig(string expr)
        {
            foreach (NameableValue item in NameableValue.ParseCommaed(expr))
            {
                if (item.HasName)
                {
                    Items.SetValue(item.Name, item.Value, true);
                }
            }
            if (Items.ContainsKey("SPEED"))
            {
                Speed = Items["SPEED"];
            }
        }

        /// <summary>
        /// The base does nothing; subclasses override this to send their settings to the device.
        /// </summary>
        public virtual void Config(CmodComm cmodcomm)
        {
        }
    }

    /// <summary>
    /// I2C accepts only 32 kHz, 100 kHz (STANDARD) and 400 kHz (FAST).
    /// </summary>
    public class I2CConfig : BusConfig
    {
        public const uint SPEED_HZ_32K = 32000u;
        public const uint SPEED_HZ_STANDARD = 100000u;
        public const uint SPEED_HZ_FAST = 400000u;

        public override BusType Type => BusType.I2C;

        public override double? SpeedHz
        {
            get => base.SpeedHz;
            set
            {
                if (value == null)
                {
                    SpeedConfig = null;
                    return;
                }
                // The double is cast to uint before matching, so any fractional part is dropped.
                uint hz = (uint)value.Value;
                switch (hz)
                {
                    case SPEED_HZ_32K:
                    case SPEED_HZ_STANDARD:
                    case SPEED_HZ_FAST:
                        // CmodComm packs the rate into a byte, and the SpeedConfig setter then
                        // splits that byte into the two stored indexes.
                        SpeedConfig = CmodComm.SpeedConfigByte((uint)value.Value);
                        return;
                }
                throw Exceptions.New<ArgumentOutOfRangeException>();
            }
        }

        public override string Speed
        {
            // 100000 is shown as "STANDARD" and 400000 as "FAST"; 32000 falls through to the base
            // and gives "32KHz".
            get => SpeedHz == null ? null : SpeedHz == SPEED_HZ_STANDARD ? "STANDARD" : SpeedHz == SPEED_HZ_FAST ? "FAST" : base.Speed;
            set
            {
                if (value.InsensitivelyEquals("FAST"))
                {
                    SpeedHz = SPEED_HZ_FAST;
                }
                else if (value.InsensitivelyEquals("STANDARD"))
                {
                    SpeedHz = SPEED_HZ_STANDARD;
                }
                else
                {
                    base.Speed = value;
                }
            }
        }

        public I2CConfig(string expr)
            : base(expr)
        {
        }

        /// <summary>
        /// The I2C speed is written only when one was configured; otherwise the device setting is
        /// left as it is.
        /// </summary>
        public override void Config(CmodComm cmodcomm)
        {
            base.Config(cmodcomm);
            if (SpeedConfig != null)
            {
                cmodcomm.I2CSpeed = SpeedConfig.Value;
            }
        }
    }

    /// <summary>
    /// SPI accepts seven fixed rates from 32 kHz to 8 MHz, plus clock polarity and phase and
    /// chip-select options read from the same expression.
    /// </summary>
    public class SPIConfig : BusConfig
    {
        public const uint SPEED_HZ_32K = 32000u;
        public const uint SPEED_HZ_100K = 100000u;
        public const uint SPEED_HZ_400K = 400000u;
        public const uint SPEED_HZ_1M = 1000000u;
        public const uint SPEED_HZ_2M = 2000000u;
        public const uint SPEED_HZ_4M = 4000000u;
        public const uint SPEED_HZ_8M = 8000000u;

        public override BusType Type => BusType.SPI;

        public override double? SpeedHz
        {
            get => base.SpeedHz;
            set
            {
                if (value == null)
                {
                    SpeedConfig = null;
                    return;
                }
                switch ((uint)value.Value)
                {
                    case SPEED_HZ_32K:
                    case SPEED_HZ_100K:
                    case SPEED_HZ_400K:
                    case SPEED_HZ_1M:
                    case SPEED_HZ_2M:
                    case SPEED_HZ_4M:
                    case SPEED_HZ_8M:
                        SpeedConfig = CmodComm.SpeedConfigByte((uint)value.Value);
                        return;
                }
                throw Exceptions.New<ArgumentOutOfRangeException>();
            }
        }

        public virtual int? CPOL { get; set; }

        public virtual int? CPHA { get; set; }

        public virtual bool? CSActiveHigh { get; set; }

        public virtual SPICSShape? CSShape { get; set; }

        public virtual SPICSPinID? CSPinID { get; set; }

        /// <summary>
        /// The base constructor has already parsed SPEED when these keys are read.
        /// </summary>
        public SPIConfig(string expr)
            : base(expr)
        {
            // CPOL and CPHA become null unless their text converts to an integer; no range check
            // is made.
            if (Items["CPOL"].TryConvertSigned(out int cpol))
            {
                CPOL = cpol;
            }
            else
            {
                CPOL = null;
            }
            if (Items["CPHA"].TryConvertSigned(out int cpha))
            {
                CPHA = cpha;
            }
            else
            {
                CPHA = null;
            }
            // CSACTIVEHIGH is null only when the key is absent; a present value that StringToBool
            // cannot read gives false.
            CSActiveHigh = !Items.ContainsKey("CSACTIVEHIGH") ?
                            new bool?() :
                            new bool?(SyntaxTool.StringToBool(Items["CSACTIVEHIGH"], false));
            // CSSHAPE and CSPIN are parsed as enum names; text that does not parse leaves the
            // property null.
            CSShape = EnumTool.TryParse<SPICSShape>(Items["CSSHAPE"], out SPICSShape csShape) ?
                            new SPICSShape?(csShape) :
                            new SPICSShape?();
            CSPinID = EnumTool.TryParse<SPICSPinID>(Items["CSPIN"], out SPICSPinID csPin) ?
                            new SPICSPinID?(csPin) :
                            new SPICSPinID?();
        }
    }

    /// <summary>
    /// Parses and checks settings exactly as SPI does and differs only in the reported bus type.
    /// </summary>
    public class DWIConfig : SPIConfig
    {
        public override BusType Type => BusType.DWI;

        public DWIConfig(string expr)
            : base(expr)
        {
        }
    }
}
