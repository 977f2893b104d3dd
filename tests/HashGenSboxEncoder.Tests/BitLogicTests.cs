/*
 * xUnit tests that fix the behaviour of the BinOps byte-array bit operations: AND/OR/XOR on arrays
 * of unequal length, NOT, shifts and rotations by a bit count, single-bit reads and writes counted
 * from either end, and the bit length. Arrays are little-endian, with byte 0 holding the lowest
 * bits, and every expected value here is read that way.
 */
using System;
using HashGenSboxEncoder.BinOps;
using Xunit;

namespace HashGenSboxEncoder.Tests
{
    public class BitLogicTests
    {
        [Fact]
        public void AndOrXor_TreatTheShorterArrayAsZeroPadded_Not_InvertsEveryByte()
        {
            byte[] longer = { 0xF0, 0x0F, 0xFF };
            byte[] shorter = { 0x3C };

            // The result takes the longer array's length whichever side that array is on: 0xF0 &
            // 0x3C is 0x30, and the two extra bytes meet implicit zeros.
            Assert.Equal(new byte[] { 0x30, 0x00, 0x00 }, longer.And(shorter));
            Assert.Equal(new byte[] { 0x30, 0x00, 0x00 }, shorter.And(longer));
            Assert.Equal(new byte[] { 0xFC, 0x0F, 0xFF }, shorter.Or(longer));
            Assert.Equal(new byte[] { 0xCC, 0x0F, 0xFF }, shorter.Xor(longer));
            Assert.Equal(new byte[] { 0x0F, 0xF0, 0x00 }, longer.Not());
        }

        // 0x123456 is the value 0x563412: byte 0 is the lowest.
        [Theory]
        [InlineData(0, "123456", "123456", "123456", "123456")]
        [InlineData(4, "204163", "416305", "254163", "416325")]
        [InlineData(8, "001234", "345600", "561234", "345612")]
        [InlineData(12, "002041", "630500", "632541", "632541")]
        [InlineData(24, "000000", "000000", "123456", "123456")]
        public void ShiftsAndRotations_MoveBitsTowardsTheHighOrLowEnd(int bits, string left, string right, string rotLeft, string rotRight)
        {
            byte[] ba = { 0x12, 0x34, 0x56 };

            // For 4 bits, 0x563412 << 4 cut to 24 bits is 0x634120, stored as 20 41 63. The
            // rotation puts the lost top nibble 5 back at the bottom, giving 25 41 63.
            Assert.Equal(Convert.FromHexString(left), ba.ShiftLeft(bits));
            Assert.Equal(Convert.FromHexString(right), ba.ShiftRight(bits));
            Assert.Equal(Convert.FromHexString(rotLeft), ba.RotateLeft(bits));
            Assert.Equal(Convert.FromHexString(rotRight), ba.RotateRight(bits));
        }

        [Fact]
        public void GetBit_CountsFromTheLowestBit_OrFromTheHighestForLeftBound()
        {
            byte[] ba = { 0x01, 0x40 };

            Assert.True(BitLogic.GetBitR(ba, 0));
            Assert.True(BitLogic.GetBitR(ba, 14));
            Assert.False(BitLogic.GetBitR(ba, 15));
            Assert.True(BitLogic.GetBitR(ba, 16)); // wraps around the array
            // For this 16-bit array GetBitL(i) reads bit 15 - i, so index 1 is the 0x40 of byte 1
            // and index 15 is bit 0.
            Assert.False(BitLogic.GetBitL(ba, 0));
            Assert.True(BitLogic.GetBitL(ba, 1));
            Assert.True(BitLogic.GetBitL(ba, 15));
        }

        [Fact]
        public void SetBit_SetsAndClears_AndIgnoresBitsOutsideTheArray()
        {
            byte[] ba = new byte[2];

            BitLogic.SetBitR(ba, 9, true);
            BitLogic.SetBitL(ba, 15, true);
            // Both setters drop index 16, unlike GetBitR, which wraps it to bit 0.
            BitLogic.SetBitR(ba, 16, true);
            BitLogic.SetBitL(ba, 16, true);
            Assert.Equal(new byte[] { 0x01, 0x02 }, ba);

            BitLogic.SetBitR(ba, 0, false);
            BitLogic.SetBitL(ba, 6, false);
            Assert.Equal(new byte[2], ba);
        }

        [Theory]
        [InlineData("0140", 15)]
        [InlineData("0100", 1)]
        [InlineData("0000", 0)]
        public void GetLeftmostBitPos_GivesTheBitLength(string hex, int expected)
        {
            // For 01 40 the highest set bit is bit 14, so the result is 15.
            Assert.Equal(expected, BitLogic.GetLeftmostBitPos(Convert.FromHexString(hex)));
        }
    }
}
