/*
 * Provides static byte-array helpers: comparing, slicing, joining, counting, pattern search, byte
 * substitution and inverting substitution tables; converting bytes to and from text, hex, base64,
 * bit strings, BinaryFormatter payloads and XML; and block padding. The three nested classes hold
 * no state, so calls can come in any order, except that UnPad must get the same Padding value that
 * Pad used on the same data. Bin_Equals and ToBinaryString depend on BitLogic members defined
 * outside this file.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace HashGenSboxEncoder.BinOps
{
    /// <summary>
    /// Enum values are byte counts, not bit counts, so a value can be cast to int to size an array
    /// directly: Bits_256 gives 32 bytes.
    /// </summary>
    public enum KeyLen { Bits_128 = 16, Bits_192 = 24, Bits_256 = 32 };
    public enum BlockLen { bits_128 = 16, bits_192 = 24, bits_256 = 32 };
    public enum CryAction { Encode = 1, Decode = -1 };

    public static class ByteLogic
    {
        public static class Bin
        {
            /// <summary>
            /// Walks the array with a pinned pointer and stops at the first non-zero byte; an empty
            /// array returns true.
            /// </summary>
            public static unsafe bool IsZero(byte[] ba)
            {
                int length = ba.Length;
                fixed (byte* pA = ba)
                {
                    byte* pArray = pA;
                    while (pArray < pA + length)
                    {
                        if (*pArray != 0x00)
                            return false;

                        pArray++;
                    }
                }

                return true;
            }

            /// <summary>
            /// Builds the XOR of the two arrays with BitLogic.Xor and reports equality only when
            /// every byte of that result is zero.
            /// </summary>
            public static bool Bin_Equals(byte[] ba, byte[] bt)
            {
                return IsZero(BitLogic.Xor(ba, bt));
            }

            /// <summary>
            /// A len of zero or less compares whole arrays, but only when their lengths match;
            /// otherwise the result is false. A positive len compares just the first len bytes and
            /// gives false if either array is shorter than len.
            /// </summary>
            public static unsafe bool Bin_Equals(byte[] ba1, byte[] ba2, int len)
            {
                bool bequ = false;

                if (len <= 0)
                {
                    if (ba1.Length == ba2.Length)
                        len = ba1.Length;
                }
                else
                {
                    if (ba1.Length < len || ba2.Length < len)
                        len = 0;
                }

                if (len > 0)
                {
                    bequ = true;
                    fixed (byte* p1 = ba1, p2 = ba2)
                    {
                        byte* pArr1 = p1;
                        byte* pArr2 = p2;

                        for (int i = 0; i < len; i++)
                        {
                            if (*pArr1 != *pArr2)
                            {
                                bequ = false;
                                break;
                            }

                            pArr1++;
                            pArr2++;
                        }
                    }
                }

                return bequ;
            }

            /// <summary>
            /// Always returns a new array of countbytes bytes, zero-filled past the end of the
            /// source. For example, ba of length 5 with startpos 3 and countbytes 4 copies 2 bytes
            /// and leaves the last 2 as zero. A startpos at or past the end yields all zeros.
            /// </summary>
            public static byte[] Bin_Extract(byte[] ba, int startpos, int countbytes)
            {
                byte[] dest = new byte[countbytes];

                if (startpos < ba.Length)
                    Buffer.BlockCopy(ba, startpos, dest, 0, Math.Min(countbytes, ba.Length - startpos));

                return dest;
            }

            /// <summary>
            /// A null argument is treated as empty, so Append(null, null) returns an empty array
            /// rather than null.
            /// </summary>
            public static byte[] Append(byte[] b1, byte[] b2)
            {
                int len1 = (b1 != null) ? b1.Length : 0;
                int len2 = (b2 != null) ? b2.Length : 0;

                byte[] barr = new byte[len1 + len2];

                if (len1 > 0)
                    Buffer.BlockCopy(b1, 0, barr, 0, b1.Length);

                if (len2 > 0)
                    Buffer.BlockCopy(b2, 0, barr, len1, b2.Length);

                return barr;
            }

            /// <summary>
            /// Counts bytes that are not zero; an empty array gives 0.
            /// </summary>
            public static unsafe int Bin_CountNotZero(byte[] ba)
            {
                int count = 0;
                int length = ba.Length;
                fixed (byte* pA = ba)
                {
                    byte* pArray = pA;
                    while (pArray < pA + length)
                    {
                        if (*pArray != 0x00)
                            count++;
                        pArray++;
                    }
                }

                return count;
            }

            /// <summary>
            /// Truncates to len, or extends by repeating the input from its start. For input
            /// {1,2,3} and len 7, the copy loop reads bytes it has already filled and gives
            /// {1,2,3,1,2,3,1}.
            /// </summary>
            public static byte[] NormalizeTo(byte[] input, int len)
            {
                if (input == null)
                    throw new ArgumentNullException("input");

                byte[] output = new byte[len];
                Buffer.BlockCopy(input, 0, output, 0, Math.Min(input.Length, len));
                if (input.Length < len)
                {
                    int index = 0;
                    for (int n = input.Length; n < len; n++)
                        output[n] = output[index++];
                }

                return output;
            }

            /// <summary>
            /// A bad-character skip search that returns the index of the first match or -1. An
            /// empty pattern makes pattern.Last() throw, and a ba shorter than the pattern returns
            /// -1 without any comparison.
            /// </summary>
            public static int SearchPattern(byte[] ba, byte[] pattern)
            {
                int[] badCharacters = new int[256];
                int index;

                for (int i = 0; i < badCharacters.Length; i++)
                    badCharacters[i] = pattern.Length;

                // Each byte maps to its distance from its last occurrence to the pattern end. For
                // pattern {A,B,C} that is A=2, B=1, C=0, and any other byte gets 3, the full
                // pattern length.
                for (int i = 0; i < pattern.Length; i++)
                    badCharacters[pattern[i]] = pattern.Length - i - 1;

                index = pattern.Length - 1;
                var lastByte = pattern.Last();
                while (index < ba.Length)
                {
                    var temp = ba[index];
                    // When the byte under the window end equals the pattern's last byte, the
                    // remaining bytes are compared backwards. A mismatch then moves the window by
                    // only one, because the table entry for that byte is 0.
                    if (ba[index] == lastByte)
                    {
                        bool found = true;
                        for (int j = pattern.Length - 2; j >= 0; j--)
                        {
                            if (ba[index - pattern.Length + j + 1] != pattern[j])
                            {
                                found = false;
                                break;
                            }
                        }
                        if (found)
                            return index - pattern.Length + 1;
                        else
                            index++;
                    }
                    else
                    {
                        // A byte that is not the pattern's last byte shifts the window so that its
                        // last occurrence in the pattern lines up under it. A byte absent from the
                        // pattern skips a whole pattern length.
                        index += badCharacters[temp];
                    }
                }
                return -1; // Цепочка не найдена
            }

            /// <summary>
            /// Builds the inverse table so that result[ba[i] % length] == i. For ba {2,0,1} it
            /// gives {1,2,0}. If ba is not a permutation, a later duplicate overwrites an earlier
            /// one and unused slots stay 0.
            /// </summary>
            public static byte[] InvertArrayBox(byte[] ba)
            {
                int length = ba.Length;
                byte[] result = new byte[length];

                for (int i = 0; i < length; i++)
                {
                    int index = ba[i] % length;
                    result[index] = (byte)i;
                }

                return result;
            }

            /// <summary>
            /// Maps each byte through sbox by value, so sbox needs an entry for every byte value
            /// that occurs in ba, normally 256 entries.
            /// </summary>
            public static byte[] ApplySubstitution(byte[] ba, byte[] sbox)
            {
                int length = ba.Length;
                byte[] result = new byte[length];

                for (int i = 0; i < length; i++)
                {
                    result[i] = sbox[ba[i]];
                }

                return result;
            }
        }

        public static class Conversions
        {
            public static string ToString(byte[] ba, Encoding enc = null)
            {
                return (enc ?? Encoding.UTF8).GetString(ba);
            }

            public static byte[] ToByteArray(string str, Encoding enc = null)
            {
                return (enc ?? Encoding.UTF8).GetBytes(str);
            }

            public static string ToHexString(byte[] ba)
            {
                // BitConverter emits uppercase pairs separated by dashes; removing the dashes
                // leaves two hex digits per byte, such as {0x0A,0xFF} becoming "0AFF".
                return BitConverter.ToString(ba).Replace("-", "");
            }

            public static byte[] ToByteArrayFromHexString(string hexstring)
            {
                // Maps a hex digit of either case to 0..15 and any other character to -1, which
                // the loop uses to reject the whole string.
                Func<char, int> d = (ch) => (ch >= '0' && ch <= '9') ? ch - '0'
                        : (ch >= 'a' && ch <= 'f') ? (ch - 'a') + 10
                        : (ch >= 'A' && ch <= 'F') ? (ch - 'A') + 10
                        : -1;

                //Если строка четна, получим размерность (кол-во байт) str.Lenght/2,
                //иначе размерность равна ближайшему целому (округлить вверх) из деления str.Lenght на 2
                int bytesCount = (hexstring.Length / 2) + (hexstring.Length % 2);

                byte[] res = new byte[bytesCount];

                int a, b;
                for (int i = 0; i < bytesCount; i++)
                {
                    a = d.Invoke(hexstring[i * 2]);
                    // With an odd-length string, the final digit becomes the high nibble and the
                    // low nibble is zero, so "ABC" gives {0xAB, 0xC0}.
                    if ((i * 2 + 1) < hexstring.Length)
                        b = d.Invoke(hexstring[i * 2 + 1]);
                    else
                        b = 0x0;

                    // Any non-hex character makes the method return null instead of a partial
                    // array.
                    if (a < 0 || b < 0)
                        return null;

                    res[i] = (byte)((a << 4) | b);
                }

                return res;
            }

            public static string ToBase64String(byte[] ba)
            {
                return Convert.ToBase64String(ba);
            }

            public static byte[] ToByteArrayFrombase64String(string b64str)
            {
                return Convert.FromBase64String(b64str);
            }

            public static byte[] ToByteArrayFromObject(Object data)
            {
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();

                bf.Serialize(ms, data);

                return ms.ToArray();
            }

            public static Object ToObjectFromByteArray(byte[] bytearray)
            {
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();

                // The stream position is at the end after writing, so it must be rewound before
                // Deserialize can read from the first byte.
                ms.Write(bytearray, 0, bytearray.Length);
                ms.Seek(0, SeekOrigin.Begin);

                return bf.Deserialize(ms);
            }

            public static string ToBinaryString(byte[] ba, string byteseparator = "", bool bigEndian = false)
            {
                StringBuilder sb = new StringBuilder();
                // Setting bigEndian emits bytes in array order; otherwise they are emitted from
                // last to first. With separator "-", {0x01,0x80} in the default order produces the
                // 0x80 bits, a dash, the 0x01 bits, and a trailing dash, because the separator
                // follows every byte.
                if (bigEndian) //b3,b2,b1,b0, etc
                {
                    for (int i = 0; i < ba.Length; i++)
                        sb.Append(ToBinaryString(ba[i]) + byteseparator);
                }
                else //b0,b1,b2,b3, etc
                {
                    for (int i = ba.Length - 1; i >= 0; i--)
                        sb.Append(ToBinaryString(ba[i]) + byteseparator);
                }

                return sb.ToString();
            }

            public static string ToBinaryString(byte bt)
            {
                string binary = Convert.ToString(bt, 2);
                // Convert.ToString drops leading zeros, so the result is left-padded with '0' up
                // to BitLogic.BitsInByte characters.
                return new string('0', BitLogic.BitsInByte - binary.Length) + binary;
            }

            public static string ToStringXML<T>(T o, bool removeNsAndDeclaration = true)
            {
                var result = "";
                // A null object produces an empty string rather than XML.
                if (o != null)
                {
                    XmlWriterSettings settings = new XmlWriterSettings()
                    {
                        OmitXmlDeclaration = removeNsAndDeclaration // freeing xml from namespace and xml declaration
                    };

                    using (var textWrkr = new StringWriter())
                    {
                        using (var xmlWrkr = XmlWriter.Create(textWrkr, settings))
                        {
                            XmlSerializer xsSubmit = new XmlSerializer(o.GetType());
                            // An empty namespace set stops the serializer from writing xmlns
                            // attributes, so together with OmitXmlDeclaration the output begins
                            // directly with the root element.
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                            if (removeNsAndDeclaration)
                                xsSubmit.Serialize(xmlWrkr, o, ns);
                            else
                                xsSubmit.Serialize(xmlWrkr, o);
                        }

                        // This read comes after the XmlWriter's using block closes, which flushes
                        // the writer; reading inside that block could return incomplete XML.
                        result = textWrkr.ToString();
                    }
                }

                return result;
            }

            public static T FromStringXMLToObject<T>(string xmlString)
            {
                using (var sr = new StringReader(xmlString))
                {
                    // This uses typeof(T), while ToStringXML uses the object's runtime type, so T
                    // should match the type that was serialized for its root element to be
                    // recognised.
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(sr);
                }
            }
        }

        public static class PadHelper
        {
            /// <summary>
            /// Only positive values select a padding scheme. Pad and UnPad return false and leave
            /// the data untouched for the negative NoPad values.
            /// </summary>
            public enum Padding { NoPad_Xor = -1, NoPad_CPS = -2, AnsiX923 = 2, ISO_IEC_7816_4 = 3, PKCS7 = 4, CustomCountBytes = 5 }

            public static bool Pad(ref byte[] input, Padding padding, int blockLen)
            {
                if (padding > 0)
                {
                    // Empty input is left empty but still reports true. The modulo steps below
                    // divide by blockLen, so blockLen must be positive.
                    if (input.Length != 0)
                    {
                        string errmsg = "Max block lenght allowed for Padding: " + padding.ToString() + " is 255 bytes";
                        if (padding == Padding.CustomCountBytes)
                        {
                            // The count is stored in a single byte, so block lengths above 255 are
                            // rejected.
                            if (blockLen > 255)
                                throw new Exception(errmsg);

                            // Zero fill bytes plus one trailing count byte bring the length to a
                            // multiple of blockLen. For length 10 and block 16, (16 - 11 % 16) %
                            // 16 = 5, so the result has 16 bytes with a last byte of 5. For length
                            // 15, no fill is needed and the last byte is 0.
                            int countFillBytes = (blockLen - (input.Length + 1) % blockLen) % blockLen;
                            int length = input.Length + countFillBytes + 1;
                            Array.Resize(ref input, length);

                            input[input.Length - 1] = (byte)(countFillBytes);
                        }
                        else if (padding == Padding.PKCS7)
                        {
                            if (blockLen > 255)
                                throw new Exception(errmsg);

                            // This always adds 1 to blockLen bytes, so input that already fits the
                            // block still gains a full block: length 16 with block 16 adds 16
                            // bytes of value 16, and length 10 adds 6 bytes of 6.
                            int countFillBytes = blockLen - (input.Length % blockLen);
                            int length = input.Length + countFillBytes;
                            Array.Resize(ref input, length);
                            for (int i = 0; i < countFillBytes; ++i)
                                input[input.Length - 1 - i] = (byte)(countFillBytes);

                        }
                        else if (padding == Padding.AnsiX923)
                        {
                            if (blockLen > 255)
                                throw new Exception(errmsg);

                            int countFillBytes = blockLen - (input.Length % blockLen);

                            int length = input.Length + countFillBytes;
                            Array.Resize(ref input, length);
                            // Array.Resize fills the new bytes with zeros, so only the last byte
                            // needs setting to the fill count.
                            input[input.Length - 1] = (byte)(countFillBytes);
                        }
                        else if (padding == Padding.ISO_IEC_7816_4)
                        {
                            // Only the first added byte is set to 0x80; the zeros after it come
                            // from Array.Resize. Unlike the schemes above, no 255-byte limit is
                            // checked because no count is stored.
                            int countFillBytes = blockLen - (input.Length % blockLen);
                            int length = input.Length + countFillBytes;
                            Array.Resize(ref input, length);
                            input[input.Length - countFillBytes] = 0x80;
                        }
                    }
                    return true;
                }
                else
                    return false;
            }

            public static bool UnPad(ref byte[] input, Padding padding)
            {
                if (padding > 0)
                {
                    if (input.Length != 0)
                    {
                        if (padding == Padding.CustomCountBytes)
                        {
                            // The stored byte counts only the zero fill, so one is added to also
                            // drop the count byte itself: a last byte of 5 removes 6 bytes.
                            int countFillBytes = input[input.Length - 1] + 1;
                            int length = input.Length - countFillBytes;
                            Array.Resize(ref input, length);
                        }
                        else if (padding == Padding.PKCS7)
                        {
                            // Only the last byte is read, and that many bytes are cut off. A value
                            // larger than the array length makes Array.Resize throw on the
                            // negative size.
                            int countFillBytes = input[input.Length - 1];
                            int length = input.Length - countFillBytes;
                            Array.Resize(ref input, length);

                        }
                        else if (padding == Padding.AnsiX923)
                        {
                            int countFillBytes = input[input.Length - 1];
                            int length = input.Length - countFillBytes;
                            Array.Resize(ref input, length);
                        }
                        else if (padding == Padding.ISO_IEC_7816_4)
                        {
                            int countFillBytes = 1;
                            // Steps back over trailing zeros to the 0x80 marker. An array made
                            // only of zeros runs the index below zero and throws
                            // IndexOutOfRangeException.
                            while (input[input.Length - countFillBytes] == 0x0)
                                countFillBytes++;

                            // The marker byte is removed along with the zeros after it; any other
                            // non-zero byte ends the method with an exception.
                            if (input[input.Length - countFillBytes] == 0x80)
                            {
                                int length = input.Length - countFillBytes;
                                Array.Resize(ref input, length);
                            }
                            else
                                throw new Exception("0x80 marker not found for padding: " + padding.ToString());
                        }
                    }
                    return true;
                }
                else
                    return false;
            }
        }
    }
}
