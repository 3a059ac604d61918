/*
 * Finds the signing certificate. A serial number takes priority and is looked up in the current
 * user's personal store; otherwise a PKCS#12 file is loaded with the PIN held in
 * clsObjetos.CertificadoPIN, so that PIN must be set before the call. When neither source yields a
 * certificate, CertificadoNotFoundException is thrown.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace BriraVan.Basicos
{
    public class CertificadoNotFoundException : Exception
    {
        public CertificadoNotFoundException(string mensagem) : base(mensagem)
        {
        }
    }

    internal class clsCertificado
    {
        /// <summary>
        /// Com o serial, busca o certificado no repositório pessoal do usuário; senão, abre o arquivo (PKCS#12) do caminho com o PIN configurado
        /// </summary>
        public X509Certificate2 GetCertificado(string serial, string caminho)
        {
            if (!string.IsNullOrEmpty(serial))
            {
                using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadOnly);
                    // The match is exact on the serial, and validOnly is false, so expired or
                    // untrusted certificates are still returned.
                    X509Certificate2Collection encontrados = store.Certificates.Find(X509FindType.FindBySerialNumber, serial, false);

                    if (encontrados.Count == 0)
                        throw new CertificadoNotFoundException("Certificado de serial " + serial + " não encontrado.");

                    // If several certificates match, the first in store order is used.
                    return encontrados[0];
                }
            }

            if (string.IsNullOrEmpty(caminho))
                throw new CertificadoNotFoundException("Nenhum certificado informado.");

            return X509CertificateLoader.LoadPkcs12FromFile(caminho, clsObjetos.CertificadoPIN);
        }
    }
}
