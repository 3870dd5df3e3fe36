/*
 * Collects integer constants and P/Invoke declarations for three entry points of
 * VideoEngineCore.dll: xvid_global, xvid_decore and xvid_encore. Each entry point is declared
 * several times under different managed names. All versions share the same handle, opt and
 * trailing-pointer shape, but the third and fourth parameters are marshalled either as raw IntPtr
 * or as a struct passed by ref. A caller picks the version whose struct matches the opt value it
 * sends. The class keeps no state except PackedVersion, which the static constructor computes once
 * from PackVersion. The constants are plain ints that the caller builds into opt values and struct
 * fields before each native call.
 */
namespace VideoCodec
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows;

	class XvidNative
	{
		/// <summary>
		/// A standalone limit value of 50, unrelated to the flag groups below.
		/// </summary>
		public const int FrameRateLimit = 50;
		/// <summary>
		/// Negative codes from -1 to -5, each distinct, in the same int range the extern methods
		/// return. Note that -1 also equals ResultFailure.
		/// </summary>
		public const int ErrorInvalidHandle = -1;
		public const int ErrorOutOfMemory = -2;
		public const int ErrorInvalidArgument = -3;
		public const int ErrorNotImplemented = -4;
		public const int ErrorInternal = -5;

		/// <summary>
		/// Every flag here is a single power of two, or the sign bit, so flags can be combined with
		/// bitwise OR and tested with AND. FlagOne and FlagOneB are both 1, and Flag8 and Flag8B
		/// are both 8, so OR-ing each pair adds nothing.
		/// </summary>
		public const int FlagOne = 1;

		public const int FlagOneB = 1;
		public const int FlagTwo = 2;
		public const int Flag4 = 4;
		public const int Flag8 = 8;
		public const int Flag16 = 16;
		public const int Flag32 = 32;
		public const int Flag65536 = 65536;
		public const int Flag64 = 64;
		public const int Flag128 = 128;
		public const int Flag256 = 256;
		public const int Flag32768 = 32768;
		public const int Flag512 = 512;
		public const int Flag1024 = 1024;
		public const int Flag2048 = 2048;
		public const int Flag4096 = 4096;
		public const int Flag8192 = 8192;
		public const int Flag16384 = 16384;
		/// <summary>
		/// int.MinValue is the top bit alone (0x80000000), so a value with this flag set reads as
		/// negative when compared as a signed int.
		/// </summary>
		public const int FlagSignBit = int.MinValue;
		public const int Flag8B = 8;

		public const int OptionOne = 1;
		public const int OptionTwo = 2;
		public const int OptionThree = 3;

		/// <summary>
		/// Consecutive values, not bit flags: they must be compared with equality, not combined.
		/// </summary>
		public const int CodeA145 = 145;
		public const int CodeA146 = 146;
		public const int CodeA147 = 147;
		public const int CodeA148 = 148;

		/// <summary>
		/// Consecutive values 240 to 244, also meant for equality checks rather than masking.
		/// </summary>
		public const int CodeB240 = 240;
		public const int CodeB241 = 241;
		public const int CodeB242 = 242;

		public const int CodeB243 = 243;
		public const int CodeB244 = 244;

		/// <summary>
		/// Mode values 1 to 5 are consecutive and 15 stands apart; none are meant to be OR-ed
		/// together.
		/// </summary>
		public const int ModeOne = 1;
		public const int ModeTwo = 2;
		public const int ModeThree = 3;
		public const int ModeFour = 4;
		public const int ModeFive = 5;
		public const int Mode15 = 15;

		/// <summary>
		/// Success is 0 and failure is -1, matching the first error code's value.
		/// </summary>
		public const int ResultFailure = -1;
		public const int ResultSuccess = 0;
		public const int StateZero = 0;
		public const int StateOne = 1;

		public const int StateTwo = 2;
		public const int StateThree = 3;
		public const int StateFour = 4;
		/// <summary>
		/// Like FlagSignBit, this is the top bit alone, which makes any state value that includes
		/// it negative.
		/// </summary>
		public const int StateSignBit = int.MinValue;
		public const int Bit128 = 128;
		/// <summary>
		/// Capability, profile and level values are single bits for bitwise tests. ProfileOne and
		/// ProfileOneB share the value 1.
		/// </summary>
		public const int CapabilityOne = 1;
		public const int CapabilityTwo = 2;
		public const int CapabilityFour = 4;
		public const int CapabilityEight = 8;
		public const int CapabilityTwo56 = 256;
		public const int CapabilityFive12 = 512;
		public const int CapabilitySixteen = 16;
		public const int CapabilityThirtyTwo = 32;
		public const int CapabilitySixtyFour = 64;

		public const int ProfileOne = 1;

		public const int ProfileOneB = 1;

		public const int ProfileTwo = 2;
		public const int ProfileFour = 4;
		public const int ProfileEight = 8;
		public const int ProfileSixteen = 16;
		public const int ProfileThirtyTwo = 32;

		public const int ProfileSixtyFour = 64;
		public const int ProfileOneTwentyEight = 128;
		public const int ProfileSignBit = int.MinValue;
		public const int OptionZero = 0;

		public const int OptionOneC = 1;
		public const int OptionTwoB = 2;
		public const int LevelOne = 1;
		public const int LevelTwo = 2;
		public const int LevelFour = 4;
		public const int LevelEight = 8;
		public const int LevelSixteen = 16;
		public const int LevelThirtyTwo = 32;
		public const int LevelSixtyFour = 64;
		/// <summary>
		/// The two large levels are bits 29 and 30, and LevelSignBit is bit 31, so these three fill
		/// the top of the int.
		/// </summary>
		public const int LevelFiveHundredThirtySixMillion = 536870912;
		public const int LevelBillion = 1073741824;
		public const int LevelSignBit = int.MinValue;

		/// <summary>
		/// Colour, shape, type and kind values are small; ShapeOne through ShapeEightB repeat 1, 2,
		/// 4 and 8 under two names.
		/// </summary>
		public const int ColorOne = 1;
		public const int ColorTwo = 2;
		public const int ShapeOne = 1;
		public const int ShapeTwo = 2;
		public const int ShapeFour = 4;
		public const int ShapeEight = 8;
		public const int ShapeSixteen = 16;
		public const int ShapeThirtyTwo = 32;

		public const int ShapeOneB = 1;
		public const int ShapeTwoB = 2;
		public const int ShapeFourB = 4;
		public const int ShapeEightB = 8;
		public const int TypeZero = 0;
		public const int TypeOne = 1;

		public const int KindZero = 0;
		public const int KindOne = 1;
		public const int KindTwo = 2;

		/// <summary>
		/// Switch, channel and frame values are single bits. The frame set runs from 1 up to 8192.
		/// </summary>
		public const int SwitchOne = 1;
		public const int SwitchTwo = 2;
		public const int SwitchFour = 4;
		public const int SwitchThirtyTwo = 32;
		public const int ChannelOne = 1;
		public const int ChannelTwo = 2;
		public const int ChannelFour = 4;
		public const int ChannelEight = 8;
		public const int ChannelSixteen = 16;
		public const int ChannelThirtyTwo = 32;

		public const int FrameOne = 1;
		public const int FrameTwo = 2;
		public const int FrameFour = 4;
		public const int FrameEight = 8;
		public const int FrameSixteen = 16;
		public const int FrameThirtyTwo = 32;
		public const int FrameSixtyFour = 64;
		public const int FrameOneTwentyEight = 128;

		public const int FrameTwoFiftySix = 256;
		public const int FrameFourThousandNinetySix = 4096;
		public const int FrameEightThousandOneHundredNinetyTwo = 8192;
		public const int FrameFiveTwelve = 512;
		public const int FrameOneThousandTwentyFour = 1024;
		public const int FrameTwoThousandFortyEight = 2048;

		/// <summary>
		/// Mask values are each one bit, listed out of order, reaching as high as bit 29
		/// (536870912).
		/// </summary>
		public const int MaskOne = 1;
		public const int MaskTwo = 2;
		public const int MaskFour = 4;
		public const int MaskEight = 8;
		public const int MaskSixteen = 16;
		public const int MaskSixtyFour = 64;
		public const int MaskOneTwentyEight = 128;
		public const int MaskTwoFiftySix = 256;
		public const int MaskFiveTwelve = 512;
		public const int MaskOneThousandTwentyFour = 1024;
		public const int MaskTwoThousandFortyEight = 2048;
		public const int MaskFourThousandNinetySix = 4096;
		public const int MaskEightThousandOneHundredNinetyTwo = 8192;
		public const int MaskThirtyThreeMillion = 33554432;
		public const int MaskFiveHundredThirtySixMillion = 536870912;
		public const int MaskSixteenThousandThreeHundredEightyFour = 16384;
		public const int MaskThirtyTwoThousandSevenHundredSixtyEight = 32768;
		public const int MaskSixtyFiveThousandFiveHundredThirtySix = 65536;
		public const int MaskOneHundredThirtyOneThousand = 131072;
		public const int MaskTwoHundredSixtyTwoThousand = 262144;
		public const int MaskFiveHundredTwentyFourThousand = 524288;
		public const int MaskSixteenMillion = 16777216;
		public const int MaskSixtySevenMillion = 67108864;
		public const int MaskOneHundredThirtyFourMillion = 134217728;
		public const int MaskTwoHundredSixtyEightMillion = 268435456;
		public const int MaskOneMillion = 1048576;
		public const int MaskTwoMillion = 2097152;
		public const int MaskFourMillion = 4194304;
		public const int MaskEightMillion = 8388608;

		/// <summary>
		/// RateTwo and RateTwoB both equal 2.
		/// </summary>
		public const int RateTwo = 2;

		public const int RateZero = 0;
		public const int RateOne = 1;
		public const int RateTwoB = 2;

		/// <summary>
		/// Readonly and set only in the static constructor. Unlike the const fields, it is read at
		/// run time, which triggers that constructor first.
		/// </summary>
		public static readonly int PackedVersion;

		/// <summary>
		/// The IntPtr versions let a caller pass IntPtr.Zero or memory it has already marshalled
		/// itself.
		/// </summary>
		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_global")]
		public static extern int XvidGlobal(IntPtr handle, int opt, IntPtr param1, IntPtr param2);

		/// <summary>
		/// Passing the struct by ref lets the native function both read its fields and write
		/// results back into the caller's instance.
		/// </summary>
		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_global")]
		public static extern int XvidGlobalWithParam(IntPtr handle, int opt, ref XvidGlobalParam param1, IntPtr param2);

		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_global")]
		public static extern int XvidGlobalWithStats(IntPtr handle, int opt, ref XvidGlobalStats param1, IntPtr param2);

		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_decore")]
		public static extern int XvidDecore(IntPtr handle, int opt, IntPtr param1, IntPtr param2);

		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_decore")]
		public static extern int XvidDecoreWithFrame(IntPtr handle, int opt, ref XvidDecoreFrameParam param1, IntPtr param2);

		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_decore")]
		public static extern int XvidDecoreWithInfo(IntPtr handle, int opt, ref XvidDecoreInfo param1, IntPtr param2);

		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_encore")]
		public static extern int XvidEncore(IntPtr handle, int opt, IntPtr param1, IntPtr param2);

		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_encore")]
		public static extern int XvidEncoreWithParam(IntPtr handle, int opt, ref XvidEncoreParam param1, IntPtr param2);

		/// <summary>
		/// The only declaration with two ref structs. The native call fills both the frame
		/// parameters and the Counters.CounterSet passed as the fourth argument.
		/// </summary>
		[DllImport("VideoEngineCore.dll", EntryPoint = "xvid_encore")]
		public static extern int XvidEncoreWithStats(IntPtr handle, int opt, ref XvidEncoreFrameParam param1, ref Counters.CounterSet param2);

		/// <summary>
		/// Runs once, before PackedVersion is first read.
		/// </summary>
		static XvidNative()
		{
			PackedVersion = PackVersion(1, 2, 2);
		}

		/// <summary>
		/// Masks each part to 8 bits and packs them as major in bits 16 to 23, minor in bits 8 to
		/// 15 and patch in bits 0 to 7. For example, (1, 2, 2) gives 0x010202, which is 66050. A
		/// part above 255 keeps only its low 8 bits, so 256 becomes 0.
		/// </summary>
		public static int PackVersion(int major, int minor, int patch)
		{
			return ((major & 255) << 16) | ((minor & 255) << 8) | (patch & 255);
		}
	}
}
