/*
 * Shared helpers for the tests. Each test gets a fresh temp folder, a self-signed RSA certificate
 * saved there as a PIN-protected .pfx, and an Enviar configured with both. Builders fill a Redução
 * Z and an Estoque with fixed values. Two checkers then validate an exported file against its XSD
 * and verify its XML signature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Schema;
using BriraVan;
using BriraVan.Basicos;
using BriraVan.XML;
using Xunit;

// clsObjetos é estático, como na biblioteca: os testes que configuram Enviar não correm em paralelo
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriraVan.Tests
{
    static class Auxiliar
    {
        /// <summary>
        /// Password for every .pfx that NovoEnviar writes; the same value goes into CertificadoPIN
        /// so the file can be opened again.
        /// </summary>
        public const string PIN = "1234";

        public static string NovaPasta()
        {
            // A GUID-named folder under the temp path keeps each test's exports and certificate
            // apart from every other test's.
            string pasta = Path.Combine(Path.GetTempPath(), "BriraVanTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        public static X509Certificate2 NovoCertificado()
        {
            using RSA rsa = RSA.Create(2048);
            CertificateRequest pedido = new CertificateRequest("CN=Contribuinte de Teste", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Validity runs from one day back to one year ahead, so the certificate is current at
            // the moment of signing.
            return pedido.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }

        /// <summary>Enviar como o PAF-ECF o configura: pasta dos XMLs e certificado .pfx com PIN</summary>
        public static Enviar NovoEnviar(string pasta)
        {
            string pfx = Path.Combine(pasta, "certificado.pfx");
            // Export writes the certificate with its private key as PKCS#12 protected by PIN, the
            // form Enviar receives through CaminhoCertificado.
            File.WriteAllBytes(pfx, NovoCertificado().Export(X509ContentType.Pfx, PIN));
            return new Enviar { PastaDestinoXml = pasta, CaminhoCertificado = pfx, CertificadoPIN = PIN };
        }

        /// <summary>
        /// The default arguments give data the schema accepts; the tests pass ie "" to get a file
        /// the schema rejects.
        /// </summary>
        public static FiscoReducaoZ NovaReducaoZ(string ie = "255555555", string data = "2026-12-09")
        {
            FiscoReducaoZ reducaoZ = new FiscoReducaoZ();
            reducaoZ.FiscoEstabelecimento.Ie = ie;
            reducaoZ.FiscoPafEcf.NumeroCredenciamento = "CRED-0042";
            reducaoZ.FiscoEcf.NumeroFabricacao = "BE0123456789";
            FiscoDadosReducaoZ dados = reducaoZ.FiscoEcf.FiscoDadosReducaoZ;
            dados.DataReferencia = data;
            dados.DataHoraEmissao = data + " 23:15:00";
            dados.CRZ = 12;
            dados.COO = 3456;
            dados.CRO = 1;
            dados.VendaBrutaDiaria = 1234.5;
            dados.GT = 98765.43;

            // The two T17,00 products sum to 22.5 + 8 = 30.5, matching this totalizer's Valor; I1
            // holds Banana at 4.
            TotalizadorParcial tributado = dados.addTotalizadorParcialNome("T17,00");
            tributado.Valor = 30.5;
            tributado.ProdutosServicos.addProduto(new FiscoProduto { Descricao = "Arroz 5kg", CodigoProprio = "10", Quantidade = 1, Unidade = "UN", ValorTotalLiquido = 22.5 });
            tributado.ProdutosServicos.addProduto(new FiscoProduto { Descricao = "Cafe 500g", CodigoProprio = "11", Quantidade = 2, Unidade = "UN", ValorDesconto = 1, ValorTotalLiquido = 8 });
            TotalizadorParcial isento = dados.addTotalizadorParcialNome("I1");
            isento.Valor = 4;
            isento.ProdutosServicos.addProduto(new FiscoProduto { Descricao = "Banana", CodigoProprio = "20", Quantidade = 1.25, Unidade = "KG", ValorTotalLiquido = 4 });
            return reducaoZ;
        }

        public static FiscoEstoque NovoEstoque(string ie = "255555555", string data = "2026-11-30")
        {
            FiscoEstoque estoque = new FiscoEstoque();
            estoque.FiscoEstabelecimento.Ie = ie;
            estoque.FiscoPafEcf.NumeroCredenciamento = "CRED-0042";
            estoque.FiscoDadosEstoque.DataReferencia = data;
            estoque.FiscoDadosEstoque.addProdutoEstq(new ProdutoEstq { Descricao = "Arroz 5kg", CodigoProprio = "10", Quantidade = 40, Unidade = "UN", ValorUnitario = 22.5, SituacaoTributaria = enumSituacaoTributaria.TributadoPeloICMS, Aliquota = 17 });
            // This product covers the negative case: quantity -2.5, not taxed so no Aliquota,
            // third-party Ippt and Negativo stock status, each checked by the export test.
            estoque.FiscoDadosEstoque.addProdutoEstq(new ProdutoEstq { Descricao = "Banana", CodigoProprio = "20", Quantidade = -2.5, Unidade = "KG", ValorUnitario = 3.2, SituacaoTributaria = enumSituacaoTributaria.NaoTributado, Ippt = enumIppt.Terceiros, SituacaoEstoque = enumSituacaoEstoque.Negativo });
            return estoque;
        }

        /// <summary>
        /// Collects every validation message instead of throwing, so an empty list means the file
        /// passed. The schema file is looked up next to the test assembly.
        /// </summary>
        public static List<string> ErrosSchema(string arquivoXml, string schema)
        {
            List<string> erros = new List<string>();
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, Path.Combine(AppContext.BaseDirectory, schema));
            settings.ValidationEventHandler += (s, e) => erros.Add(e.Message);
            using (XmlReader reader = XmlReader.Create(arquivoXml, settings))
                while (reader.Read()) { }
            return erros;
        }

        /// <summary>Confere a assinatura no arquivo tal como está, que é como vai num zip</summary>
        public static bool AssinaturaValida(string arquivoXml)
        {
            // Whitespace is preserved so the text is checked byte for byte as written, which is
            // what the enveloped digest covered.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(arquivoXml);
            XmlNodeList assinaturas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            // Exactly one signature must be present; a file with none, or with a second signature
            // added on top, counts as invalid.
            if (assinaturas.Count != 1)
                return false;
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)assinaturas[0]);
            return signedXml.CheckSignature();
        }
    }
}
