using System;

namespace HashGenSboxEncoder.BinOps
{
    /// <summary>
    /// Bit helpers over byte arrays treated as one number with byte 0 least significant; the R
    /// variants and the shifts use that order, the L variants count from the other end.
    /// </summary>
    public static class BitLogic
    {
        // Data
        /// <summary>
        /// Number of Bits in a Byte
        /// </summary>
        public const int BitsInByte = 8;
        // Methodes
        /// <summary>
        /// Executes a logical AND operation on two byte arrays.
        /// </summary>
        /// <param name="ba">Byte Array 1</param>
        /// <param name="bt">Byte Array 2</param>
        /// <returns></returns>
        public static unsafe byte[] And(this byte[] ba, byte[] bt)
        {
            // Both selections use the same test, so for equal lengths ba is the larger and bt the
            // shorter; the result always has the longer length.
            byte[] larger = ba.Length >= bt.Length ? ba : bt;
            byte[] shorter = ba.Length >= bt.Length ? bt : ba;
            int lLarger = larger.Length;
            int lShorter = shorter.Length;
            byte[] res = new byte[lLarger];

            // Unsafe/Fixed-Method from https://docs.microsoft.com/de-de/dotnet/csharp/language-reference/operators/pointer-related-operators
            fixed (byte* pResult = &res[0], pLarger = larger, pShorter = shorter)
            {
                byte* pr = pResult;
                byte* pl = pLarger;
                byte* ps = pShorter;
                // Only the overlapping bytes are combined; the tail stays zero, which is what AND
                // with a missing byte gives. Example: {0xFF, 0x0F} And {0x3C} gives {0x3C, 0x00}.
                for (int i = 0; i < lShorter; i++)
                {
                    *pr = (byte) (*pl & *ps);
                    pr++;
                    pl++;
                    ps++;
                }

                return res;
            }
        }



        /// <summary>
        /// Executes a logical OR operation on two byte arrays.
        /// </summary>
        /// <param name="ba">Byte Array 1</param>
        /// <param name="bt">Byte Array 2</param>
        /// <returns></returns>
        public static unsafe byte[] Or(this byte[] ba, byte[] bt)
        {
            // Example: {0x01} Or {0x10, 0x22} gives {0x11, 0x22}; the second byte comes from the
            // copy below, because OR with zero keeps it.
            byte[] larger = ba.Length >= bt.Length ? ba : bt;
            byte[] shorter = ba.Length >= bt.Length ? bt : ba;
            int lLarger = larger.Length;
            int lShorter = shorter.Length;
            byte[] res = new byte[lLarger];

            // Unsafe/Fixed-Method from https://docs.microsoft.com/de-de/dotnet/csharp/language-reference/operators/pointer-related-operators
            fixed (byte* pResult = &res[0], pLarger = larger, pShorter = shorter)
            {
                byte* pr = pResult;
                byte* pl = pLarger;
                byte* ps = pShorter;
                for (int i = 0; i < lShorter; i++)
                {
                    *pr = (byte)(*pl | *ps);
                    pr++;
                    pl++;
                    ps++;
                }
            }

            // Copy remaining larger array to end of res
            if (lLarger > lShorter)
            {
                Buffer.BlockCopy(larger, lShorter, res, lShorter, lLarger - lShorter);
            }

            return res;
        }

        /// <summary>
        /// Executes a logical XOR operation on two byte arrays.
        /// </summary>
        /// <param name="ba">Byte Array 1</param>
        /// <param name="bt">Byte Array 2</param>
        /// <returns></returns>
        public static unsafe byte[] Xor(this byte[] ba, byte[] bt)
        {
            // The tail of the longer array is kept as is, because XOR with zero leaves a byte
            // unchanged.
            byte[] larger = ba.Length >= bt.Length ? ba : bt;
            byte[] shorter = ba.Length >= bt.Length ? bt : ba;
            int lLarger = larger.Length;
            int lShorter = shorter.Length;
            byte[] res = new byte[lLarger];

            // Unsafe/Fixed-Method from https://docs.microsoft.com/de-de/dotnet/csharp/language-reference/operators/pointer-related-operators
            fixed (byte* pResult = &res[0], pLarger = larger, pShorter = shorter)
            {
                byte* pr = pResult;
                byte* pl = pLarger;
                byte* ps = pShorter;
                for (int i = 0; i < lShorter; i++)
                {
                    *pr = (byte)(*pl ^ *ps);
                    pr++;
                    pl++;
                    ps++;
                }
            }

            // Copy remaining larger array to end of res
            if (lLarger > lShorter)
            {
                Buffer.BlockCopy(larger, lShorter, res, lShorter, lLarger - lShorter);
            }

            return res;
        }

        /// <summary>
        /// Executes a logical NOT operation on one byte array.
        /// </summary>
        /// <param name="ba">Byte Array 1</param>
        /// <returns></returns>
        public static unsafe byte[] Not(this byte[] ba)
        {
            byte[] res = new byte[ba.Length];

            fixed (byte* pr = res, pb = ba)
            {
                byte* pResult = pr;
                byte* pBA = pb;
                for (int i = 0; i < ba.Length; i++)
                {
                    *pResult = (byte) ~ *pBA;
                    pResult++;
                    pBA++;
                }
            }

            return res;
        }

        /// <summary>
        /// Shifts toward higher indices, carrying the top bits of each byte into the next one; bits
        /// moved past the last byte are dropped and the length stays the same. Example: {0x81,
        /// 0x00} shifted by 1 gives {0x02, 0x01}.
        /// </summary>
        public static unsafe byte[] ShiftLeft(this byte[] ba, int bits)
        {
            int len = ba.Length;
            byte[] result = new byte[len];

            // A shift by the full width or more clears everything; returning here also keeps
            // bitsOnByte below len, which the pinned index below needs.
            if (bits >= len * BitsInByte)
            {
                return result;
            }

            // Distribute to Bytes and Bits
            int bitsOnSingleBit = bits % BitsInByte;
            int bitsOnByte = bits / BitsInByte;

            // Move Bytes
            Array.ConstrainedCopy(ba, 0, result, bitsOnByte, ba.Length - bitsOnByte);

            // Move Bits
            byte lastBits = 0x0;

            // Bytes below fixBegin are already zero after the byte move, so the carry pass starts
            // at the first copied byte.
            int fixBegin = bitsOnByte; // bitsOnByte < len so < is fine
            fixed (byte* r = &result[fixBegin])
            {
                byte* fr = r;
                for (int i = fixBegin; i < len; i++)
                {
                    byte tempbits = (byte)(*fr << bitsOnSingleBit);
                    tempbits |= lastBits;
                    // With bitsOnSingleBit 0 this shifts by 8, which on a byte promoted to int
                    // gives 0, so whole-byte shifts carry nothing.
                    lastBits = (byte)(*fr >> BitsInByte - bitsOnSingleBit);
                    *fr = tempbits;
                    fr++;
                }
            }

            return result;
        }
        /// <summary>
        /// Mirror of ShiftLeft: bytes move toward index 0 and the low bits of each byte carry into
        /// the one below, so the pass walks downward. Example: {0x00, 0x03} shifted by 1 gives
        /// {0x80, 0x01}.
        /// </summary>
        public static unsafe byte[] ShiftRight(this byte[] ba, int bits)
        {
            int len = ba.Length;
            byte[] result = new byte[len];

            if (bits >= len * BitsInByte)
            {
                return result;
            }

            // Distribute to Bytes and Bits
            int bitsOnSingleBit = bits % BitsInByte;
            int bitsOnByte = bits / BitsInByte;

            // move bytes
            Array.ConstrainedCopy(ba, bitsOnByte, result, 0, ba.Length - bitsOnByte);

            // Move Bits
            byte lastBits = 0x0;

            // Fixed Logic
            int fixEnd = len -  bitsOnByte - 1;
            // fixEnd is the highest index that received a copied byte; everything above it is
            // already zero.
            fixed (byte* r = &result[fixEnd])
            {
                byte* fr = r;
                for (int i = fixEnd; i >= 0; i--)
                {
                    byte tempbits = (byte)(*fr >> bitsOnSingleBit);
                    tempbits |= lastBits;
                    // For a whole-byte shift the shift by 8 is cut to 0 by the byte cast, so there
                    // is no carry.
                    lastBits = (byte)(*fr << BitsInByte - bitsOnSingleBit);
                    *fr = tempbits;
                    fr--;
                }
            }

            return result;
        }
        /// <summary>
        /// Rotation is the left shift ORed with the bits that fell off the top, brought down to the
        /// low end. Example: {0x00, 0x80} rotated by 1 gives {0x01, 0x00}.
        /// </summary>
        public static byte[] RotateLeft(this byte[] ba, int bits)
        {
            // Prepare result, by shifting it.
            byte[] result = ShiftLeft(ba, bits);

            // Find Bits and Bytes
            int bitsOnSingleBit = bits % BitsInByte;
            // The modulo on the back shift below turns a whole-byte rotation into a shift by 0
            // rather than by 8.
            int bitsOnByte = bits / BitsInByte;

            // Bytes to Copy from end
            int bytesToCopy = bitsOnByte + (bits % BitsInByte > 0 ? 1 : 0);

            // Get Bytes that should be moved to front.
            byte[] bitsToFront = new byte[bytesToCopy];
            // bytesToCopy counts the whole bytes plus one partial byte; bits must not exceed the
            // array width, or this source offset goes negative.
            Array.ConstrainedCopy(ba, ba.Length -  bytesToCopy, bitsToFront, 0, bytesToCopy);

            // Shift these bits to the right position
            bitsToFront = ShiftRight(bitsToFront, (BitsInByte - bitsOnSingleBit) % BitsInByte);

            // Merge the shifted result with the moved bits.
            result = Or(result, bitsToFront);

            // Or aligns the shorter array at index 0, which is where the wrapped bits belong.
            return result;
        }

        /// <summary>
        /// Bits falling off below index 0 wrap to the top. Example: {0x01, 0x00} rotated right by 1
        /// gives {0x00, 0x80}.
        /// </summary>
        public static byte[] RotateRight(this byte[] ba, int bits)
        {
            // Prepare result, by shifting it.
            byte[] result = ShiftRight(ba, bits);

            // Find Bits and Bytes
            int bitsOnSingleBit = bits % BitsInByte;
            int bitsOnByte = bits / BitsInByte;

            // Bytes to Copy from end
            int bytesToCopy = bitsOnByte + (bits % BitsInByte > 0 ? 1 : 0);

            // Get Bytes that should be moved to front.
            byte[] bitsToFront = new byte[bytesToCopy];
            // Same width rule as RotateLeft: bytesToCopy must not exceed ba.Length.
            Array.ConstrainedCopy(ba, 0,bitsToFront, 0, bytesToCopy);

            // Shift these bits to the right position
            bitsToFront = ShiftLeft(bitsToFront, (BitsInByte - bitsOnSingleBit) % BitsInByte);

            // Merge the shifted result with the moved bits.
            int lengthRes = result.Length - bytesToCopy;
            // The wrapped bits belong at the top end, so they are merged by hand; Or would align
            // them at index 0.
            for (int i = 0; i < bytesToCopy; i++)
            {
                result[lengthRes + i] |= bitsToFront[i];
            }

            return result;
        }

        // Get Bit - Right;
        public static bool GetBitR(byte[] bytearray, long bit)
        {
            // position in byte
            long bytepos = (bit / BitsInByte) % bytearray.Length;

            // position in byte
            int bitpos = (int) bit % BitsInByte;
            // Bit 0 is the lowest bit of byte 0; the byte index wraps around the array length, so
            // a short key repeats over a longer range. Example: with 2 bytes, bit 17 reads bit 1
            // of byte 0.
            return ((bytearray[bytepos] >> bitpos) & 1) == 1;
        }
        // Get Bit - Left bound;
        public static bool GetBitL(byte[] bytearray, long bit)
        {
            // position in byte
            long bytepos = bytearray.Length - (bit / BitsInByte) % bytearray.Length - 1;
            // Counts from the other end: bit 0 is the highest bit of the last byte, with the same
            // wrap-around. Example: with 2 bytes, bit 0 reads mask 0x80 of byte 1.
            int bitpos = (int) bit % BitsInByte;
            bitpos = BitsInByte - bitpos - 1;

            return ((bytearray[bytepos] >> bitpos) & 1) == 1;
        }
        // Set Bit - Right
        public static void SetBitR(byte[] bytearray, long bit, bool set)
        {
            // Same numbering as GetBitR, but without wrap-around, so positions past the end are
            // dropped below instead of reused.
            long pos = bit / BitsInByte;

            // OutOfArray exception, here we decide to ignore setting this bit
            if (pos >= bytearray.Length)
            {
                return;
            }

            // The bit position in the byte
            int bitpos = (int) bit % BitsInByte;

            // If setting -> set bit
            // if unsetting -> unset bit
            if (set)
            {
                // Create Byte containing 1 at the bitpos
                byte setter = (byte) (1 << bitpos);

                // use or to change the 0s to 1s.
                bytearray[pos] |= setter;
            }
            else
            {
                // Create Byte containing 0 at the bitpos
                byte setter = (byte) (0xFF ^ (byte)(1 << bitpos));

                // use and to change the 1s to 0s.
                bytearray[pos] &= setter;
            }
            return;
        }
        // Set Bit - Left (Left bound perspective)
        public static void SetBitL(byte[] bytearray, long bit, bool set)
        {
            // Same numbering as GetBitL without wrap-around; the mirrored index goes negative for
            // bits past the end, hence the two-sided check.
            long pos = bit / BitsInByte;
            // Rightbound to leftbound position
            pos = bytearray.Length - pos - 1;

            // OutOfArray exception, here we decide to ignore setting this bit
            if (pos < 0 || pos >= bytearray.Length)
            {
                return;
            }

            // The bit position in the byte
            int bitpos = (int)bit % BitsInByte;
            bitpos = BitsInByte - bitpos - 1;

            // If setting -> set bit
            // if unsetting -> unset bit
            if (set)
            {
                // Create Byte containing 1 at the bitpos
                byte setter = (byte)(1 << bitpos);

                // use or to change the 0s to 1s.
                bytearray[pos] |= setter;
            }
            else
            {
                // Create Byte containing 0 at the bitpos
                byte setter = (byte)(0xFF ^ (byte)(1 << bitpos));

                // use and to change the 1s to 0s.
                bytearray[pos] &= setter;
            }
            return;
        }
        /// <summary>
        /// Returns the bit length: the 1-based position of the highest set bit, counted from the
        /// lowest bit of byte 0, or 0 if no bit is set or the array is empty. Example: {0x00, 0x01}
        /// gives 9, {0x80} gives 8.
        /// </summary>
        public static int GetLeftmostBitPos(byte[] bytearray)
        {
            // Calculate maximum possible starting position
            int bitpos = BitLogic.BitsInByte * bytearray.Length;

            // Create and load counting variable with the index of the last element of the list.
            int bytepos = bytearray.Length - 1;

            // Check if any values are left in the array List.
            while (bytepos >= 0 && bytearray[bytepos] == 0)
            {
                bytepos--;
                bitpos -= BitLogic.BitsInByte;
            }

            // Return 0 if no bit is set
            if (bytepos < 0)
            {
                return 0;
            }

            // Now calculate at what bit is the highest set.
            byte currentByte = bytearray[bytepos];
            byte bitposInByte = 0b10000000; // Start at highest bit

            // currentByte is nonzero here, so this stops within eight steps.
            while (bitpos >= 0 && (currentByte & bitposInByte) == 0)
            {
                bitpos--;
                bitposInByte = (byte) (bitposInByte >> 1);
            }

            return bitpos;
        }
    }
}
