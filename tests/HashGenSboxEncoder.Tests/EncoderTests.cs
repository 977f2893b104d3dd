/*
 * Tests the encoder only through IEncoder. Encode is checked against the same pipeline rebuilt
 * from its parts: UTF-8 bytes, a substitution box from the SHA-256 of the password with a count of
 * 1, and Base64 output.
 */
using System;
using System.Text;
using Encodings;
using HashGenSboxEncoder.BinOps;
using Xunit;

namespace HashGenSboxEncoder.Tests
{
    public class EncoderTests
    {
        private readonly IEncoder encoder = new EncoderHashGenSbox();

        [Fact]
        public void Encode_GivesBase64OfTextThroughSboxOfPasswordHash()
        {
            byte[] sbox = Hash.CreateSboxFromHash(Hash.StandardSha256(Encoding.UTF8.GetBytes("secret")), 1);
            byte[] expected = ByteLogic.Bin.ApplySubstitution(Encoding.UTF8.GetBytes("Hello, World"), sbox);

            Assert.Equal(Convert.ToBase64String(expected), encoder.Encode("Hello, World", "secret"));
        }

        [Fact]
        public void Decode_WithSamePasswordGivesTextBack_OtherPasswordDoesNot()
        {
            string encoded = encoder.Encode("Grüße, 世界", "secret");

            Assert.Equal("Grüße, 世界", encoder.Decode(encoded, "secret"));
            // A wrong password decodes to different text without throwing.
            Assert.NotEqual("Grüße, 世界", encoder.Decode(encoded, "other"));
        }

        [Fact]
        public void Decode_TextThatIsNotBase64_Throws()
        {
            // Invalid Base64 surfaces as FormatException, the one exception type the host program
            // catches.
            Assert.Throws<FormatException>(() => encoder.Decode("not base64!", "secret"));
        }

        [Fact]
        public void Host_SeesNameAndThatPasswordIsNeeded()
        {
            Assert.Equal("HashGenSbox", encoder.Name);
            Assert.True(encoder.NeedPassword);
        }
    }
}
