/*
 * "_value" parses its second argument as a signed integer and converts it to the type named by the
 * first argument, matched case-insensitively. The result is returned boxed as that type. Fewer
 * than two arguments, or a name outside the list, throws.
 */
using TelneVo.Library;
using System;

namespace TelneVo.Data
{
    public class InlineValue : InlineFunction
	{
		public const string MyName = "_value";

		public static new InlineFunction Function
		{
			get
			{
				return InlineFunction.Find(MyName);
			}
		}

		public InlineValue()
			: base(MyName)
		{

		}

		override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
		{
			if (args.Length < 2)
			{
				throw Library.Exceptions.New<ArgumentOutOfRangeException>();
			}

			args = TranslateArgs(args, callback, cbdata);

			string dataType = args[0].ToString().ToLowerInvariant();
			string value = args[1].ToString();

			switch (dataType)
			{
				// Each Convert call throws OverflowException when the value does not fit, so
				// "byte" with 300 or "uint" with -1 fails.
				case "sbyte": return Convert.ToSByte(value.ConvertSigned());
				case "byte": return Convert.ToByte(value.ConvertSigned());
				case "int16": return Convert.ToInt16(value.ConvertSigned());
				case "uint16": return Convert.ToUInt16(value.ConvertSigned());
				case "int32": return Convert.ToInt32(value.ConvertSigned());
				case "uint32": return Convert.ToUInt32(value.ConvertSigned());
				case "int": return Convert.ToInt32(value.ConvertSigned());
				case "uint": return Convert.ToUInt32(value.ConvertSigned());
				case "half":
				// Only the low 16 bits reach the cast: 0x12345 becomes 0x2345 first.
				case "float16": return (Half)(UInt16)(value.ConvertSigned() & 0xffff);
			}

			throw Library.Exceptions.New<NotSupportedException>("\"{0}\" conversion is not supported", dataType);
		}
	}
}
