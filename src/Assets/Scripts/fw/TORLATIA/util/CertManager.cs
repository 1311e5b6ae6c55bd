using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
namespace TORLATIA.Util
{
    public static class CertManager
    {
        /**
         * accepts a server certificate only when the platform found no error in it.
         */
        public static bool Validate(X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
    }
}
