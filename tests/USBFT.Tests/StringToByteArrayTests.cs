/*
 * Runs the same hex-conversion checks against the converters of the USBSTOR and setupapi scans.
 */
using System;
using USBFT.ViewModel;
using Xunit;

namespace USBFT.Tests
{
    public class StringToByteArrayTests
    {
        public static readonly TheoryData<Func<string, byte[]>> Converters = new TheoryData<Func<string, byte[]>>
        {
            USBSTORViewModel.StringToByteArray,
            SetupapiViewModel.StringToByteArray,
        };

        [Theory]
        [MemberData(nameof(Converters))]
        public void HexPairsBecomeBytes(Func<string, byte[]> convert)
        {
            // Each pair of hex digits becomes one byte, in either letter case: "0A" gives 0x0A and
            // "fF" gives 0xFF.
            Assert.Equal(new byte[] { 0x41, 0x00, 0x0A, 0xFF }, convert("41000AfF"));
        }

        [Theory]
        [MemberData(nameof(Converters))]
        public void OddLengthAndNonHexDigitsThrow(Func<string, byte[]> convert)
        {
            // Three digits leave a lone last digit, which throws, and G is not a hex digit.
            Assert.Throws<ArgumentOutOfRangeException>(() => convert("410"));
            Assert.Throws<FormatException>(() => convert("4G"));
        }
    }
}
