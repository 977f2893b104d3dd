/*
 * xUnit tests for the ByteLogic helpers: whole-array checks and comparisons, slicing and joining,
 * pattern search, substitution boxes and their inverse, text, hex, Base64 and binary conversions,
 * object serialization to bytes and XML, and block padding with its removal. The expected values
 * serve as a worked spec of each helper's edge cases.
 */
using System;
using System.Text;
using HashGenSboxEncoder.BinOps;
using Xunit;
using static HashGenSboxEncoder.BinOps.ByteLogic.PadHelper;

namespace HashGenSboxEncoder.Tests
{
    public class ByteLogicTests
    {
        [Fact]
        public void IsZeroAndCountNotZero_LookAtEveryByte()
        {
            Assert.True(ByteLogic.Bin.IsZero(new byte[3]));
            Assert.False(ByteLogic.Bin.IsZero(new byte[] { 0, 0, 1 }));
            Assert.Equal(2, ByteLogic.Bin.Bin_CountNotZero(new byte[] { 0, 1, 0, 7 }));
        }

        [Fact]
        public void BinEquals_ComparesWholeArraysOrAPrefix()
        {
            // Arrays of different length count as equal when the longer one only adds zero bytes.
            Assert.True(ByteLogic.Bin.Bin_Equals(new byte[] { 1, 2 }, new byte[] { 1, 2, 0 }));
            Assert.False(ByteLogic.Bin.Bin_Equals(new byte[] { 1, 2 }, new byte[] { 1, 3 }));

            Assert.True(ByteLogic.Bin.Bin_Equals(new byte[] { 1, 2, 3 }, new byte[] { 1, 2, 4 }, 2));
            Assert.False(ByteLogic.Bin.Bin_Equals(new byte[] { 1, 2, 3 }, new byte[] { 1, 2, 4 }, 3));
            // A length of 0 compares the whole arrays, and a length past either array's end gives
            // false.
            Assert.True(ByteLogic.Bin.Bin_Equals(new byte[] { 1, 2 }, new byte[] { 1, 2 }, 0));
            Assert.False(ByteLogic.Bin.Bin_Equals(new byte[] { 1, 2 }, new byte[] { 1, 2, 3 }, 0));
            Assert.False(ByteLogic.Bin.Bin_Equals(new byte[] { 1, 2 }, new byte[] { 1, 2 }, 3));
        }

        [Fact]
        public void ExtractAppendAndNormalizeTo_BuildNewArrays()
        {
            Assert.Equal(new byte[] { 2, 3 }, ByteLogic.Bin.Bin_Extract(new byte[] { 1, 2, 3, 4 }, 1, 2));
            // Reading past the end yields zero bytes rather than an exception.
            Assert.Equal(new byte[2], ByteLogic.Bin.Bin_Extract(new byte[] { 1, 2 }, 2, 2));
            Assert.Equal(new byte[] { 1, 2, 3 }, ByteLogic.Bin.Append(new byte[] { 1 }, new byte[] { 2, 3 }));
            Assert.Equal(new byte[] { 2 }, ByteLogic.Bin.Append(null, new byte[] { 2 }));
            // NormalizeTo repeats the input cyclically up to the requested length, or truncates it
            // when the length is shorter.
            Assert.Equal(new byte[] { 1, 2, 3, 1, 2, 3, 1 }, ByteLogic.Bin.NormalizeTo(new byte[] { 1, 2, 3 }, 7));
            Assert.Equal(new byte[] { 1, 2 }, ByteLogic.Bin.NormalizeTo(new byte[] { 1, 2, 3 }, 2));
            Assert.Throws<ArgumentNullException>(() => ByteLogic.Bin.NormalizeTo(null, 2));
        }

        [Theory]
        [InlineData("abd", 3)]
        [InlineData("cab", 2)]
        [InlineData("cbd", -1)]
        public void SearchPattern_GivesFirstIndexOrMinusOne(string pattern, int expected)
        {
            // In abcabdabe, abd first starts at index 3 and cab at index 2.
            Assert.Equal(expected, ByteLogic.Bin.SearchPattern(Encoding.ASCII.GetBytes("abcabdabe"), Encoding.ASCII.GetBytes(pattern)));
        }

        [Fact]
        public void InvertArrayBox_UndoesApplySubstitution()
        {
            byte[] sbox = { 2, 0, 1 };
            // Each byte b becomes sbox[b], so 0, 1, 2, 2 maps to 2, 0, 1, 1.
            byte[] substituted = ByteLogic.Bin.ApplySubstitution(new byte[] { 0, 1, 2, 2 }, sbox);

            Assert.Equal(new byte[] { 2, 0, 1, 1 }, substituted);
            // The inverse sets inv[sbox[i]] = i, so inv[2] = 0, inv[0] = 1 and inv[1] = 2.
            Assert.Equal(new byte[] { 1, 2, 0 }, ByteLogic.Bin.InvertArrayBox(sbox));
            Assert.Equal(new byte[] { 0, 1, 2, 2 }, ByteLogic.Bin.ApplySubstitution(substituted, ByteLogic.Bin.InvertArrayBox(sbox)));
        }

        [Fact]
        public void Conversions_TextHexAndBase64()
        {
            // Without an encoding argument, text is encoded as UTF-8, where ü takes two bytes.
            Assert.Equal(new byte[] { 0x47, 0xC3, 0xBC }, ByteLogic.Conversions.ToByteArray("Gü"));
            Assert.Equal("Gü", ByteLogic.Conversions.ToString(ByteLogic.Conversions.ToByteArray("Gü", Encoding.Unicode), Encoding.Unicode));
            Assert.Equal("0AFF", ByteLogic.Conversions.ToHexString(new byte[] { 0x0A, 0xFF }));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, ByteLogic.Conversions.ToByteArrayFromHexString("0aFf"));
            // An odd-length hex string gets its last digit as a high nibble. An invalid digit
            // gives null instead of throwing.
            Assert.Equal(new byte[] { 0xAB, 0xC0 }, ByteLogic.Conversions.ToByteArrayFromHexString("ABC"));
            Assert.Null(ByteLogic.Conversions.ToByteArrayFromHexString("0G"));
            Assert.Equal("AQID", ByteLogic.Conversions.ToBase64String(new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, ByteLogic.Conversions.ToByteArrayFrombase64String("AQID"));
        }

        [Fact]
        public void Conversions_BinaryStrings_PutTheLastByteFirstUnlessBigEndian()
        {
            byte[] ba = { 0x01, 0x80 };

            Assert.Equal("00000101", ByteLogic.Conversions.ToBinaryString((byte)5));
            // By default the last byte is written first, 0x80 then 0x01. With bigEndian the byte
            // order is kept and the separator follows each byte, including the last.
            Assert.Equal("1000000000000001", ByteLogic.Conversions.ToBinaryString(ba));
            Assert.Equal("00000001 10000000 ", ByteLogic.Conversions.ToBinaryString(ba, " ", true));
        }

        [Fact]
        public void Conversions_ObjectsToBytesAndXmlAndBack()
        {
            int[] data = { 1, 2, 3 };

            Assert.Equal(data, ByteLogic.Conversions.ToObjectFromByteArray(ByteLogic.Conversions.ToByteArrayFromObject(data)));

            string xml = ByteLogic.Conversions.ToStringXML(data);
            // The XML carries no declaration or namespace attributes, and null serializes to an
            // empty string.
            Assert.Equal("<ArrayOfInt><int>1</int><int>2</int><int>3</int></ArrayOfInt>", xml);
            Assert.Equal(data, ByteLogic.Conversions.FromStringXMLToObject<int[]>(xml));
            Assert.Equal("", ByteLogic.Conversions.ToStringXML<int[]>(null));
        }

        [Theory]
        [InlineData(Padding.CustomCountBytes, "0102030000000004")]
        [InlineData(Padding.PKCS7, "0102030505050505")]
        [InlineData(Padding.AnsiX923, "0102030000000005")]
        [InlineData(Padding.ISO_IEC_7816_4, "0102038000000000")]
        public void PadAndUnPad_FillToTheBlockAndTakeItOffAgain(Padding padding, string padded)
        {
            // Padding three bytes to 8 needs 5 more bytes. CustomCountBytes writes 4 zeros and a
            // count of 4, PKCS7 writes five 05 bytes, AnsiX923 writes 4 zeros then 05, and ISO/IEC
            // 7816-4 writes a 0x80 marker then zeros.
            byte[] ba = { 1, 2, 3 };

            Assert.True(Pad(ref ba, padding, 8));
            Assert.Equal(Convert.FromHexString(padded), ba);
            Assert.True(UnPad(ref ba, padding));
            Assert.Equal(new byte[] { 1, 2, 3 }, ba);
        }

        [Theory]
        [InlineData(Padding.NoPad_Xor)]
        [InlineData(Padding.NoPad_CPS)]
        public void PadAndUnPad_NoPadModesLeaveTheInput(Padding padding)
        {
            byte[] ba = { 1, 2, 3 };

            // The no-padding modes return false from both calls and leave the array as it was.
            Assert.False(Pad(ref ba, padding, 8));
            Assert.False(UnPad(ref ba, padding));
            Assert.Equal(new byte[] { 1, 2, 3 }, ba);
        }

        [Fact]
        public void PadAndUnPad_ErrorPaths()
        {
            byte[] ba = { 1, 2, 3 };
            // Each of the three schemes that end in a count byte rejects a block size of 256.
            Assert.Throws<Exception>(() => Pad(ref ba, Padding.CustomCountBytes, 256));
            Assert.Throws<Exception>(() => Pad(ref ba, Padding.PKCS7, 256));
            Assert.Throws<Exception>(() => Pad(ref ba, Padding.AnsiX923, 256));

            byte[] noMarker = { 1, 2, 3, 0 };
            // UnPad for ISO/IEC 7816-4 throws when no 0x80 marker precedes the trailing zeros.
            Assert.Throws<Exception>(() => UnPad(ref noMarker, Padding.ISO_IEC_7816_4));
        }
    }
}
