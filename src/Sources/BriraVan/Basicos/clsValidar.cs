using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Schema;

namespace BriraVan.Basicos
{
    internal class clsValidar
    {
        public string ArquivoSchema { get; set; }
        public string TagAssinatura { get; set; }

        /// <summary>
        /// Valida o XML com o Schema e, havendo certificado, assina o documento na tag TagAssinatura
        /// </summary>
        public void ValidarAssinarXML(string caminhoXml)
        {
            List<string> erros = new List<string>();
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, ArquivoSchema);
            settings.ValidationEventHandler += (sender, e) => erros.Add(e.Message);

            using (XmlReader reader = XmlReader.Create(caminhoXml, settings))
            {
                while (reader.Read()) { }
            }

            if (erros.Count > 0)
            {
                throw new Exception("XML inválido segundo o Schema " + ArquivoSchema + ":\n" + string.Join("\n", erros));
            }

            X509Certificate2 certificado = clsObjetos.x509Cert;
            if (certificado == null)
                return;

            // Assina o documento como ele é enviado: sem os espaços da indentação
            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.Load(caminhoXml);

            SignedXml signedXml = new SignedXml(doc) { SigningKey = certificado.GetRSAPrivateKey() };
            Reference reference = new Reference { Uri = "" };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigC14NTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificado));
            signedXml.ComputeSignature();

            doc.GetElementsByTagName(TagAssinatura)[0].AppendChild(doc.ImportNode(signedXml.GetXml(), true));

            // Grava sem indentar: o arquivo fica como foi assinado, também quando vai num zip tal como está
            doc.PreserveWhitespace = true;
            doc.Save(caminhoXml);
        }
    }
}
