// Stand-in for the control processor's SIMPL# SDK (namespace Crestron.SimplSharp.Cryptography),
// handing on to System.Security.Cryptography.
namespace Crestron.SimplSharp.Cryptography
{
    public class MD5
    {
        readonly System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

        public static MD5 Create()
        {
            return new MD5();
        }

        public byte[] ComputeHash(byte[] buffer)
        {
            return md5.ComputeHash(buffer);
        }
    }
}
