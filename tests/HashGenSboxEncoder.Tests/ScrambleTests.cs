/*
 * Tests the key-driven byte and bit permutations in Scramble. It uses small hand-traced cases and
 * checks that Decode undoes Encode for each of the six methods.
 */
using System;
using HashGenSboxEncoder.BinOps;
using Xunit;

namespace HashGenSboxEncoder.Tests
{
    public class ScrambleTests
    {
        private static readonly byte[] Data = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200 };
        private static readonly byte[] Key = { 0b10110010, 0x5A };

        [Fact]
        public void ByteLeftAndByteRight_MoveBytesOfSetKeyBitsToTheFront()
        {
            byte[] data = { 10, 20, 30, 40 };
            byte[] key = { 0b0101 };

            // Key bits 0 and 2 pick bytes 10 and 30 to lead. ByteRight gives both groups in
            // reverse order.
            Assert.Equal(new byte[] { 10, 30, 20, 40 }, Scramble.ByteLeft(data, key, CryAction.Encode));
            Assert.Equal(new byte[] { 30, 10, 40, 20 }, Scramble.ByteRight(data, key, CryAction.Encode));
        }

        [Fact]
        public void BitLeft_MovesBitsOfSetKeyBitsToTheFront()
        {
            // Key 0x55 selects bits 0, 2, 4 and 6 of 0x0F, which land in bits 0 to 3 as 1, 1, 0,
            // 0. Bits 1, 3, 5 and 7 land in bits 4 to 7 the same way, giving 0x33.
            Assert.Equal(new byte[] { 0x33 }, Scramble.BitLeft(new byte[] { 0x0F }, new byte[] { 0x55 }, CryAction.Encode));
        }

        public static TheoryData<string> Scrambles => new TheoryData<string> { "ByteLeft", "ByteRight", "ByteLR", "BitLeft", "BitRight", "BitLR" };

        [Theory]
        [MemberData(nameof(Scrambles))]
        public void Decode_UndoesEncode_WithKeyShorterThanData(string name)
        {
            // Methods are found by name, so each must stay public and static with this signature,
            // or the test fails at run time.
            var scramble = (Func<byte[], byte[], CryAction, byte[]>)Delegate.CreateDelegate(
                typeof(Func<byte[], byte[], CryAction, byte[]>), typeof(Scramble).GetMethod(name));

            byte[] encoded = scramble(Data, Key, CryAction.Encode);

            Assert.NotEqual(Data, encoded);
            Assert.Equal(Data, scramble(encoded, Key, CryAction.Decode));
        }
    }
}
