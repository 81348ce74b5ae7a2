// Stand-in for System.Security.Principal.SecurityIdentifier, whose constructor throws off Windows:
// the binary form of a SID read as its S-1-... text.
using System.Text;

namespace System.Security.Principal
{
    public sealed class SecurityIdentifier
    {
        public SecurityIdentifier(byte[] binaryForm, int offset)
        {
            var subAuthorities = binaryForm[offset + 1];
            long authority = 0;
            for (var i = 0; i < 6; i++)
                authority = (authority << 8) | binaryForm[offset + 2 + i];
            var text = new StringBuilder($"S-{binaryForm[offset]}-{authority}");
            for (var i = 0; i < subAuthorities; i++)
                text.Append('-').Append(BitConverter.ToUInt32(binaryForm, offset + 8 + 4 * i));
            Value = text.ToString();
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
