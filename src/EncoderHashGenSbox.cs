/*
 * Encrypts text with a byte substitution table derived from a password. Encode turns the text into
 * bytes, maps each byte through the table and Base64-encodes the result, while Decode reverses
 * this with the inverted table. Both rebuild the table on every call from the SHA-256 of the
 * password, so the same password and difficulty are needed in both directions.
 */
using Encodings;
using System;
using HashGenSboxEncoder.BinOps;

namespace HashGenSboxEncoder
{
    public class EncoderHashGenSbox : IEncoder
    {
        // Data
        private const int difficulty = 1; // Express the difficulty of the Sbox generation. 1 is the difficulty to create a 1 zero start sbox.

        public string Name => "HashGenSbox";

        public bool NeedPassword => true;

        public string Decode(string encodedtext, string pass)
        {
            byte[] ba = Convert.FromBase64String(encodedtext);
            byte[] sbox = GetSbox(pass, difficulty);
            byte[] invsbox = InvertSbox(sbox);
            byte[] unsbox = ApplySbox(ba, invsbox);
            string res = ByteLogic.Conversions.ToString(unsbox);
            return res;
        }

        public string Encode(string cleartext, string pass)
        {
            byte[] ba = ByteLogic.Conversions.ToByteArray(cleartext);
            byte[] sbox = GetSbox(pass, difficulty);
            byte[] resarr = ApplySbox(ba, sbox);
            string res = Convert.ToBase64String(resarr);
            return res;
        }

        // Methodes
        private static byte[] GetSbox(string pass, int difficulty = 1)
        {
            byte[] encpass = ByteLogic.Conversions.ToByteArray(pass);
            byte[] hashedpass = Hash.StandardSha256(encpass);
            // The difficulty is the number of leading zero bytes each hash in the chain must have
            // before it is used.
            byte[] sbox = Hash.CreateSboxFromHash(hashedpass, difficulty);
            return sbox;
        }
        private static byte[] InvertSbox(byte[] sbox)
        {
            byte[] invsbox = new byte[sbox.Length];
            for (int i = 0; i < sbox.Length; i++)
            {
                // This works because the table is a permutation of 0 to 255: each value appears
                // once, so every slot of the inverse is written exactly once.
                invsbox[sbox[i]] = (byte) i;
            }
            return invsbox;
        }
        private static byte[] ApplySbox(byte[] input, byte[] sbox)
        {
            byte[] output = new byte[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                output[i] = sbox[input[i]];
            }
            return output;
        }
    }
}
