/*
 * Tests SHA-256 against the digest of abc, and checks the properties of the substitution box
 * derived from a hash.
 */
using System.Linq;
using System.Text;
using HashGenSboxEncoder.BinOps;
using Xunit;

namespace HashGenSboxEncoder.Tests
{
    public class HashTests
    {
        [Fact]
        public void StandardSha256_GivesTheSha256Digest()
        {
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD",
                ByteLogic.Conversions.ToHexString(Hash.StandardSha256(Encoding.ASCII.GetBytes("abc"))));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void CreateSboxFromHash_GivesPermutationWithoutFixedPointsBeforeTheLast(int countStartZeroes)
        {
            byte[] key = Hash.StandardSha256(Encoding.ASCII.GetBytes("key"));
            byte[] sbox = Hash.CreateSboxFromHash(key, countStartZeroes);

            // Sorted, the box must equal 0 to 255, so every byte value appears once and the box
            // can be inverted.
            Assert.Equal(Enumerable.Range(0, 256), sbox.Select(b => (int)b).OrderBy(b => b));
            // Indices 0 to 254 must not map to themselves; index 255 is left unchecked.
            Assert.All(Enumerable.Range(0, 255), i => Assert.NotEqual(i, sbox[i]));
            // The same key must always give the same box.
            Assert.Equal(sbox, Hash.CreateSboxFromHash(key, countStartZeroes));
            Assert.NotEqual(sbox, Hash.CreateSboxFromHash(Hash.StandardSha256(Encoding.ASCII.GetBytes("other")), countStartZeroes));
        }
    }
}
