namespace HashGenSboxEncoder.BinOps
{
    public static class Scramble
    {
        /// <summary>
        /// Stable partition of the bytes: those whose key bit (GetBitR, wrapping over the key) is
        /// set go to the front in order, and the rest follow from offset movement. Example: key
        /// {0x05}, data {A, B, C, D} gives {A, C, B, D}.
        /// </summary>
        public static unsafe byte[] ByteLeft(byte[] data, byte[] key, CryAction action)
        {
            long lenData = data.Length;
            int lenKey = key.Length;
            byte[] res = new byte[lenData];
            long movement;


            // The key must be non-empty; it is pinned from its first element, and its bit count is
            // a divisor.
            fixed (byte* k = &key[0])
            {
                // Calculate how much of the block is scrambled with the full key.
                long mFull = lenData / (lenKey * BitLogic.BitsInByte);

                // Calculate all bits, starting from the previous block and ending incomplete.
                long mStart = lenData % (lenKey * BitLogic.BitsInByte);

                // Calculate Movement
                // 3 cases for Movement:

                long mMoveFD = 0;
                // movement is the number of data indices whose key bit is set: the key's set bits
                // times its full cycles, plus the set bits in the partial cycle.
                long mMoveFS = 0;
                int bitpos;
                // Movement from bits in ba for the full blocks
                byte* pk = k;
                while (pk < k + lenKey)
                {
                    bitpos = 0;
                    for (; bitpos < BitLogic.BitsInByte; bitpos++)
                    {
                        if ((*pk >> bitpos & 1) == 1)
                        {
                            mMoveFS++;
                        }
                    }
                    pk++;
                }

                // Movement from bits in ba for incomplete bit block
                pk = k;
                for (int i = 0; i < mStart; i++)
                {
                    bitpos = i % BitLogic.BitsInByte;
                    // Reads key bits in the same order as GetBitR, lowest bit first, moving to the
                    // next byte every eight bits.
                    if (bitpos == 0 && i != 0)
                    {
                        pk++;
                    }

                    if ((*pk >> bitpos & 1) == 1)
                    {
                        mMoveFD++;
                    }
                }



                // Calculate Movement
                movement = mMoveFS * mFull + mMoveFD;
            }

            // Any action other than Encode decodes.
            if (action == CryAction.Encode)
            {
                // Set bits according to movement
                fixed (byte* d = data, r = res)
                {
                    byte* pd = d;
                    byte* pr = r;
                    // The front section holds exactly movement bytes, so the two write pointers
                    // fill res without overlap.
                    byte* pm = r + movement;
                    for (long i = 0; i < lenData; i++)
                    {
                        if (BitLogic.GetBitR(key, i))
                        {
                            *pr = *pd;
                            pr++;
                        }
                        else
                        {
                            *pm = *pd;
                            pm++;
                        }
                        pd++;
                    }
                }
            }
            else
            {
                fixed (byte* d = data, r = res)
                {
                    byte* pd = d;
                    // Decode reads the front bytes from the start and the rest from offset
                    // movement, taking them back in the order encoding wrote them.
                    byte* pm = d + movement;
                    byte* pr = r;
                    for (long i = 0; i < lenData; i++)
                    {
                        if (!BitLogic.GetBitR(key, i))
                        {
                            *pr = *pm;
                            pm++;
                        }
                        else
                        {
                            *pr = *pd;
                            pd++;
                        }
                        pr++;
                    }
                }
            }


            return res;
        }
        /// <summary>
        /// Same partition as ByteLeft, but data is read from the last byte back; the key bit still
        /// comes from the data index. Example: key {0x05}, data {A, B, C, D} gives {C, A, D, B}.
        /// </summary>
        public static unsafe byte[] ByteRight(byte[] data, byte[] key, CryAction action)
        {
            long lenData = data.Length;
            int lenKey = key.Length;
            byte[] res = new byte[lenData];
            long movement;


            fixed (byte* k = &key[0])
            {
                // Calculate how much of the block is scrambled with the full key.
                long mFull = lenData / (lenKey * BitLogic.BitsInByte);

                // Calculate all bits, starting from the previous block and ending incomplete.
                long mStart = lenData % (lenKey * BitLogic.BitsInByte);

                // Calculate Movement
                // 3 cases for Movement:

                long mMoveFD = 0;
                long mMoveFS = 0;
                int bitpos;
                // Movement from bits in ba for the full blocks
                byte* pk = k;
                while (pk < k + lenKey)
                {
                    bitpos = 0;
                    for (; bitpos < BitLogic.BitsInByte; bitpos++)
                    {
                        if ((*pk >> bitpos & 1) == 1)
                        {
                            mMoveFS++;
                        }
                    }
                    pk++;
                }

                // Movement from bits in ba for incomplete bit block
                pk = k;
                for (int i = 0; i < mStart; i++)
                {
                    bitpos = i % BitLogic.BitsInByte;
                    if (bitpos == 0 && i != 0)
                    {
                        pk++;
                    }

                    if ((*pk >> bitpos & 1) == 1)
                    {
                        mMoveFD++;
                    }
                }



                // Calculate Movement
                movement = mMoveFS * mFull + mMoveFD;
            }

            // Set bits according to movement
            if (action == CryAction.Encode)
            {
                fixed (byte* d = data, r = res)
                {
                    byte* pd = d + lenData - 1;
                    byte* pr = r;
                    byte* pm = r + movement;
                    for (long i = lenData - 1; i >= 0; i--)
                    {
                        if (BitLogic.GetBitR(key, i))
                        {
                            *pr = *pd;
                            pr++;
                        }
                        else
                        {
                            *pm = *pd;
                            pm++;
                        }
                        pd--;
                    }
                }
            }
            else
            {
                fixed (byte* d = data, r = res)
                {
                    byte* pd = d;
                    byte* pm = d + movement;
                    // Output is filled from the end backward, so each byte returns to the index it
                    // was read from.
                    byte* pr = r + lenData - 1;
                    for (long i = lenData - 1; i >= 0; i--)
                    {
                        if (!BitLogic.GetBitR(key, i))
                        {
                            *pr = *pm;
                            pm++;
                        }
                        else
                        {
                            *pr = *pd;
                            pd++;
                        }
                        pr--;
                    }
                }
            }

            return res;
        }
        public static byte[] ByteLR(byte[] data, byte[] key, CryAction action)
        {
            byte[] res;

            // Decode undoes the two passes in reverse order; keep this order mirrored with the
            // encode branch.
            if (action == CryAction.Encode)
            {
                res = ByteLeft(data, key, action);
                res = ByteRight(res, key, action);
            }
            else
            {
                res = ByteRight(data, key, action);
                res = ByteLeft(res, key, action);
            }
            return res;
        }

        /// <summary>
        /// Same partition as ByteLeft at bit level, with each data bit's key bit read through
        /// GetBitR. Example: key {0x02} moves bit 1 to bit 0, so 0x02 becomes 0x01 and 0x01 becomes
        /// 0x02.
        /// </summary>
        public static byte[] BitLeft(byte[] data, byte[] key, CryAction action)
        {
            long lenData = data.Length;
            int movement = 0;
            byte[] res = new byte[lenData];

            if (action == CryAction.Encode)
            {
                // Go through every bit set in key, and move these bits to the start.
                for (long i = 0; i < lenData * BitLogic.BitsInByte; i++)
                {
                    // If bit i is set in key move bit accordingly.
                    if (BitLogic.GetBitR(key, i))
                    {
                        BitLogic.SetBitR(res, movement, BitLogic.GetBitR(data, i));
                        movement++;
                    }
                }

                // Get every unset bit and move them to the end
                for (long i = 0; i < lenData * BitLogic.BitsInByte; i++)
                {
                    // If bit i is not set in key move bit accordingly.
                    if (!BitLogic.GetBitR(key, i))
                    {
                        BitLogic.SetBitR(res, movement, BitLogic.GetBitR(data, i));
                        movement++;
                    }
                }
            }
            else
            {
                // Go through every bit set in key, and take these bits back from the start.
                for (long i = 0; i < lenData * BitLogic.BitsInByte; i++)
                {
                    // If bit i is set in key move bit accordingly.
                    if (BitLogic.GetBitR(key, i))
                    {
                        // Decoding relies on the same sequence of key bits, so the first loop
                        // takes back exactly the bits the encoder placed at the front.
                        BitLogic.SetBitR(res, i, BitLogic.GetBitR(data, movement));
                        movement++;
                    }
                }

                // Get every unset bit and take them back from the end
                for (long i = 0; i < lenData * BitLogic.BitsInByte; i++)
                {
                    // If bit i is not set in key move bit accordingly.
                    if (!BitLogic.GetBitR(key, i))
                    {
                        BitLogic.SetBitR(res, i, BitLogic.GetBitR(data, movement));
                        movement++;
                    }
                }
            }

            return res;
        }
        /// <summary>
        /// Like BitLeft, but walking from the highest bit down, so set key bits from the top end
        /// are placed first, starting at bit 0.
        /// </summary>
        public static byte[] BitRight(byte[] data, byte[] key, CryAction action)
        {
            long lenData = data.Length;
            byte[] res = new byte[lenData];
            long movement = 0;

            if (action == CryAction.Encode)
            {
                // Go through every bit set in key, and move these bits to the start.
                for (long i = lenData * BitLogic.BitsInByte - 1; i >= 0; i--)
                {
                    // If bit i is set in key move bit accordingly.
                    if (BitLogic.GetBitR(key, i))
                    {
                        BitLogic.SetBitR(res, movement, BitLogic.GetBitR(data, i));
                        movement++;
                    }
                }

                // Get every unset bit and move them to the end
                for (long i = lenData * BitLogic.BitsInByte - 1; i >= 0; i--)
                {
                    // If bit i is not set in key move bit accordingly.
                    if (!BitLogic.GetBitR(key, i))
                    {
                        BitLogic.SetBitR(res, movement, BitLogic.GetBitR(data, i));
                        movement++;
                    }
                }
            }
            else
            {
                // Go through every bit set in key, and take these bits back from the start.
                for (long i = lenData * BitLogic.BitsInByte - 1; i >= 0; i--)
                {
                    // If bit i is set in key move bit accordingly.
                    if (BitLogic.GetBitR(key, i))
                    {
                        BitLogic.SetBitR(res, i, BitLogic.GetBitR(data, movement));
                        movement++;
                    }
                }

                // Get every unset bit and take them back from the end
                for (long i = lenData * BitLogic.BitsInByte -1; i >= 0; i--)
                {
                    // If bit i is not set in key move bit accordingly.
                    if (!BitLogic.GetBitR(key, i))
                    {
                        BitLogic.SetBitR(res, i, BitLogic.GetBitR(data, movement));
                        movement++;
                    }
                }
            }

            return res;
        }
        public static byte[] BitLR(byte[] data, byte[] key, CryAction action)
        {
            byte[] res;

            // Decode runs the two passes in reverse order, mirroring the encode branch.
            if (action == CryAction.Encode)
            {
                res = BitLeft(data, key, action);
                res = BitRight(res, key, action);
            }
            else
            {
                res = BitRight(data, key, action);
                res = BitLeft(res, key, action);
            }
            return res;
        }
    }
}
