/*
 * Static settings shared across the process; clsCertificado reads CertificadoPIN from here when
 * opening a PFX file.
 */
using System.Security.Cryptography.X509Certificates;

namespace BriraVan.Basicos
{
    internal static class clsObjetos
    {
        public static string FolderXml { get; set; }
        public static Proxy ConfigProxy { get; set; }
        public static string CertificadoPIN { get; set; }
        public static int Timeout { get; set; }
        /// <summary>
        /// clsValidar signs only when this is non-null.
        /// </summary>
        public static X509Certificate2 x509Cert { get; set; }
    }
}
