// Stand-in for the plug-in contract of the host program that loads encoders; that program is not part of this project.
namespace Encodings
{
    public interface IEncoder
    {
        string Name { get; }

        bool NeedPassword { get; }

        string Encode(string cleartext, string pass);

        string Decode(string encodedtext, string pass);
    }
}
