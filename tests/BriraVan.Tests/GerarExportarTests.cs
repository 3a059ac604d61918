/*
 * Tests of the two export operations of Enviar. Each builds data through Auxiliar and exports it
 * into a fresh folder. It then checks the written file against its XSD, verifies the signature and
 * reads fields back to pin down the padded and decimal formats. One test signs from a .pfx under a
 * comma-decimal culture, one from a certificate found by serial in the user store, and one checks
 * the false results.
 */
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using BriraVan.Basicos;
using BriraVan.XML;
using Xunit;

namespace BriraVan.Tests
{
    public class GerarExportarTests
    {
        [Fact]
        public void ReducaoZ_exportada_assinada_e_valida()
        {
            string pasta = Auxiliar.NovaPasta();
            Enviar enviar = Auxiliar.NovoEnviar(pasta);

            // Um totalizador de nome já presente junta-se ao existente, também com o que recebe depois
            FiscoReducaoZ reducaoZ = Auxiliar.NovaReducaoZ();
            TotalizadorParcial outroIsento = new TotalizadorParcial { Nome = "I1", Valor = 2 };
            reducaoZ.FiscoEcf.FiscoDadosReducaoZ.addTotalizadorParcial(outroIsento);
            // The product is added after the merge, yet the expected output has I1 at 4 + 2 = 6.00
            // with two products (Banana and Laranja), so it must reach the merged totalizer.
            outroIsento.ProdutosServicos.addProduto(new FiscoProduto { Descricao = "Laranja", CodigoProprio = "21", Quantidade = 1, Unidade = "KG", ValorTotalLiquido = 2 });

            // Um PAF-ECF em pt-BR (vírgula decimal) não pode escrever "30,50" no XML
            CultureInfo cultura = CultureInfo.CurrentCulture, ptBR = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // A clone of the invariant culture with a comma decimal and a dot group separator
            // becomes current; the finally restores the previous culture even if the export
            // throws.
            ptBR.NumberFormat.NumberDecimalSeparator = ",";
            ptBR.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = ptBR;
            try
            {
                // Arguments 3 and 7 become the folder levels under ReducaoZExportados, and the
                // date becomes the file name, as the path below shows.
                Assert.True(enviar.GerarExportarArquivoReducaoZ(reducaoZ, pasta, 3, 7, "2026-12-09"));
            }
            finally
            {
                CultureInfo.CurrentCulture = cultura;
            }

            string arquivo = Path.Combine(pasta, "ReducaoZExportados", "3", "7", "ReducaoZ-2026-12-09.xml");
            Assert.True(File.Exists(arquivo));
            Assert.Empty(Auxiliar.ErrosSchema(arquivo, "ReducaoZ.xsd"));
            Assert.True(Auxiliar.AssinaturaValida(arquivo));

            XmlDocument doc = new XmlDocument();
            doc.Load(arquivo);
            Assert.Equal("1.0", doc.DocumentElement.GetAttribute("Versao"));
            Assert.Equal("2026-12-09", doc.SelectSingleNode("//DataReferencia").InnerText);
            // DataHoraEmissao was set as "2026-12-09 23:15:00" and comes out in ISO form with a T.
            Assert.Equal("2026-12-09T23:15:00", doc.SelectSingleNode("//DataHoraEmissao").InnerText);
            // Integer counters are zero-padded: CRZ 12 to 4 digits, COO 3456 to 9 digits, CRO 1 to
            // 3 digits.
            Assert.Equal("0012", doc.SelectSingleNode("//CRZ").InnerText);
            Assert.Equal("000003456", doc.SelectSingleNode("//COO").InnerText);
            Assert.Equal("001", doc.SelectSingleNode("//CRO").InnerText);
            // Money totals are written as cents with no separator: 1234.5 becomes 123450 padded to
            // 14 digits, and 98765.43 becomes 9876543 padded to 18 digits.
            Assert.Equal("00000000123450", doc.SelectSingleNode("//VendaBrutaDiaria").InnerText);
            Assert.Equal("000000000009876543", doc.SelectSingleNode("//GT").InnerText);
            // Two totalizers, not three, because the second I1 was merged; the four products are
            // Arroz, Cafe, Banana and Laranja.
            Assert.Equal(2, doc.SelectNodes("//TotalizadorParcial").Count);
            Assert.Equal(4, doc.SelectNodes("//Produto").Count);
            // Totalizer values keep two decimals with a dot, even though the culture in force used
            // a comma.
            Assert.Equal("30.50", doc.SelectSingleNode("//TotalizadorParcial/Valor").InnerText);
            Assert.Equal("6.00", doc.SelectSingleNode("//TotalizadorParcial[Nome='I1']/Valor").InnerText);
            Assert.Equal(2, doc.SelectNodes("//TotalizadorParcial[Nome='I1']//Produto").Count);
            // Banana's 1.25 shows that quantities keep their fraction rather than being rounded to
            // whole units.
            Assert.Equal("1.25", doc.SelectSingleNode("//TotalizadorParcial[Nome='I1']//Quantidade").InnerText);
        }

        [Fact]
        public void Estoque_exportado_assinado_pelo_serial_do_repositorio()
        {
            string pasta = Auxiliar.NovaPasta();
            // PersistKeySet keeps the private key usable once the certificate sits in the store,
            // where Enviar, given only the serial, has to find it and sign.
            X509Certificate2 certificado = X509CertificateLoader.LoadPkcs12(Auxiliar.NovoCertificado().Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            using X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificado);
            try
            {
                Enviar enviar = new Enviar { PastaDestinoXml = pasta, SerialCertificado = certificado.SerialNumber };
                Assert.True(enviar.GerarExportarArquivoEstoque(Auxiliar.NovoEstoque(), pasta, 3, "2026-11-30"));
            }
            finally
            {
                // Removing it in finally keeps a failed export from leaving the test certificate
                // in the user's personal store.
                store.Remove(certificado);
            }

            // The Estoque path has only the branch level:
            // EstoqueExportados/{CodigoFilial}/Estoque-{date}.xml.
            string arquivo = Path.Combine(pasta, "EstoqueExportados", "3", "Estoque-2026-11-30.xml");
            Assert.Empty(Auxiliar.ErrosSchema(arquivo, "Estoque.xsd"));
            Assert.True(Auxiliar.AssinaturaValida(arquivo));

            XmlDocument doc = new XmlDocument();
            doc.Load(arquivo);
            XmlNodeList produtos = doc.SelectNodes("/Estoque/Mensagem/DadosEstoque/Produtos/Produto");
            Assert.Equal(2, produtos.Count);
            // Enum values come out as display text; Aliquota 17 is written with two decimals and
            // ValorUnitario 22.5 with three.
            Assert.Equal("Tributado pelo ICMS", produtos[0]["SituacaoTributaria"].InnerText);
            Assert.Equal("17.00", produtos[0]["Aliquota"].InnerText);
            Assert.Equal("22.500", produtos[0]["ValorUnitario"].InnerText);
            Assert.Equal("Nao tributado", produtos[1]["SituacaoTributaria"].InnerText);
            // A product not taxed by ICMS still carries the Aliquota element, left empty.
            Assert.Equal("", produtos[1]["Aliquota"].InnerText);
            // Quantity keeps its minus sign and is written with three decimals.
            Assert.Equal("-2.500", produtos[1]["Quantidade"].InnerText);
            Assert.Equal("Terceiros", produtos[1]["Ippt"].InnerText);
            Assert.Equal("Negativo", produtos[1]["SituacaoEstoque"].InnerText);
        }

        [Fact]
        public void Pasta_inexistente_ou_arquivo_recusado_pelo_schema_falham()
        {
            string pasta = Auxiliar.NovaPasta();
            Enviar enviar = Auxiliar.NovoEnviar(pasta);
            // An empty Ie makes the schema reject both files, so both calls return false and no
            // Redução Z export folder is created.
            Assert.False(enviar.GerarExportarArquivoReducaoZ(Auxiliar.NovaReducaoZ(ie: ""), pasta, 1, 1, "2026-12-09"));
            Assert.False(enviar.GerarExportarArquivoEstoque(Auxiliar.NovoEstoque(ie: ""), pasta, 1, "2026-11-30"));
            Assert.False(Directory.Exists(Path.Combine(pasta, "ReducaoZExportados")));

            // A PastaDestinoXml that does not exist also fails, even with valid data and an
            // existing export folder.
            enviar.PastaDestinoXml = Path.Combine(pasta, "nao-existe");
            Assert.False(enviar.GerarExportarArquivoReducaoZ(Auxiliar.NovaReducaoZ(), pasta, 1, 1, "2026-12-09"));
            Assert.False(enviar.GerarExportarArquivoEstoque(Auxiliar.NovoEstoque(), pasta, 1, "2026-11-30"));
        }
    }
}
