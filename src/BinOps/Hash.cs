/*
 * Derives a byte substitution table from a key by following a SHA-256 hash chain. HashUntilFind
 * keeps rehashing until a hash matches a required prefix of zero bytes, and CreateSboxFromHash
 * draws one table entry from each such hash, removing chosen values from a pool so the result is a
 * permutation of 0 to 255.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace HashGenSboxEncoder.BinOps
{
    public static class Hash
    {
        /// <summary>
        /// Returns null when either array is null or ba is shorter than tofind; with an empty
        /// tofind it returns just the single hash of ba.
        /// </summary>
        private static byte[] HashUntilFind(byte[] ba, byte[] tofind, Func<byte[], byte[]> hashfunc = null)
        {
            hashfunc = hashfunc ?? StandardSha256;
            byte[] found = null;
            if (ba != null && tofind!= null && ba.Length >= tofind.Length)
            {
                int len = tofind.Length;
                byte[] hash = hashfunc(ba);
                if (len > 0)
                {
                    while (!ByteLogic.Bin.Bin_Equals(hash, tofind, len))
                    {
                        hash = hashfunc(hash);
                    }
                }
                found = hash;
            }
            return found;
        }

        public static byte[] CreateSboxFromHash(byte[] key, int countStartZeroes = 0)
        {
            var sbox = new List<byte>();
            var possibles = new List<int>(Enumerable.Range(0, 256));
            byte[] requiredBytes = new byte[countStartZeroes];

            // Ignore First Hash
            byte[] next = HashUntilFind(key, requiredBytes);

            // Runs 256 rounds, one per table position, and the pool shrinks by one value each
            // round.
            while (sbox.Count <= 255)
            {
                // Find next page
                next = HashUntilFind(next, requiredBytes);
                int currIndex;

                // Keep iterating next byte of the array while the currIdex byte is in possibles.
                int numIterations = 0;
                // Reads the bytes after the zero prefix in turn, skipping any pick that would map
                // the current position to itself.
                do
                {
                    currIndex = next[countStartZeroes + numIterations] % possibles.Count;
                } while (countStartZeroes + ++numIterations < next.Length && possibles[currIndex] == sbox.Count);

                // If every byte gave a self-mapping pick, the next pool entry is taken instead;
                // e.g. at position 0 with the full pool, index 0 holds 0, so index 1 gives value
                // 1.
                if (possibles[currIndex] == sbox.Count)
                {
                    currIndex = (currIndex + 1) % possibles.Count;
                }

                sbox.Add((byte)possibles[currIndex]);
                possibles.RemoveAt(currIndex);
            }
            return sbox.ToArray();
        }

        public static byte[] StandardSha256(byte[] value)
        {
            using (SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return sha256.ComputeHash(value);
            }
        }
    }
}
