/*
 * Command-line entry point that runs one encode or decode through the HashGenSbox encoder and
 * prints the result. It returns 1 for bad arguments, a missing required password or a
 * FormatException, and 0 otherwise.
 */
using System;
using Encodings;
using HashGenSboxEncoder;

namespace Host
{
    // Does the part of the host program: creates the encoder and calls it.
    public static class Program
    {
        public static int Main(string[] args)
        {
            IEncoder encoder = new EncoderHashGenSbox();

            if (args.Length < 2 || (args[0] != "encode" && args[0] != "decode"))
            {
                Console.WriteLine("Usage: Host encode|decode TEXT PASSWORD");
                return 1;
            }

            // The password argument may be absent. The run stops only if the encoder reports
            // NeedPassword and the password is null or empty.
            string pass = args.Length > 2 ? args[2] : null;
            if (encoder.NeedPassword && string.IsNullOrEmpty(pass))
            {
                Console.WriteLine(encoder.Name + " needs a password.");
                return 1;
            }

            try
            {
                Console.WriteLine(args[0] == "encode" ? encoder.Encode(args[1], pass) : encoder.Decode(args[1], pass));
            }
            catch (FormatException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
