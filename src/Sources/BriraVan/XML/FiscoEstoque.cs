/*
 * Describes the stock upload. FiscoEstoque is the Mensagem body made of FiscoEstabelecimento,
 * FiscoPafEcf and FiscoDadosEstoque parts, and FiscoDadosEstoque carries the reference date plus
 * the list of ProdutoEstq items. Numbers are kept in XmlIgnore properties and reach the XML only
 * through paired string properties that format them on write and parse them on read.
 * GerarXMLEstoque serializes FiscoEstoque alone and then wraps it in an Estoque root carrying
 * Versoes.VersaoXMLEstoque, the shape EstoqueEnvio describes.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BriraVan.Basicos;

namespace BriraVan.XML
{
    [XmlRoot("Estoque")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EstoqueEnvio
    {

        [XmlAttribute]
        public string Versao { get; set; }

        public FiscoEstoque Mensagem { get; set; }

        /// <summary>
        /// Versao comes from Versoes.VersaoXMLEstoque, the same value GerarXMLEstoque writes on its
        /// hand-built root.
        /// </summary>
        public EstoqueEnvio()
        {
            this.Versao = Versoes.VersaoXMLEstoque;
            this.Mensagem = new FiscoEstoque();
        }

    }

    /// <summary>
    /// XmlRoot Mensagem gives a direct serialization of this class a Mensagem root, which
    /// GerarXMLEstoque looks up by that name before re-parenting it.
    /// </summary>
    [XmlRoot("Mensagem")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class FiscoEstoque : iFiscoEstoque
    {
        [XmlElement("Estabelecimento")]
        public FiscoEstabelecimento FiscoEstabelecimento { get; set; }

        [XmlElement("PafEcf")]
        public FiscoPafEcf FiscoPafEcf { get; set; }

        [XmlElement("DadosEstoque")]
        public FiscoDadosEstoque FiscoDadosEstoque { get; set; }


        /// <summary>
        /// All three parts are created up front so callers can fill their properties without
        /// assigning new objects first.
        /// </summary>
        public FiscoEstoque()
        {
            this.FiscoEstabelecimento = new FiscoEstabelecimento();
            this.FiscoPafEcf = new FiscoPafEcf();
            this.FiscoDadosEstoque = new FiscoDadosEstoque();
        }
    }

    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FiscoDadosEstoque : iFiscoDadosEstoque
    {
        /// <summary>
        /// Holds the raw text the caller assigns; only DataReferenciaString below is written to
        /// XML.
        /// </summary>
        [XmlIgnore]
        public string DataReferencia { get; set; }
        [XmlElement("DataReferencia")]
        public string DataReferenciaString
        {
            // Serializing reformats the stored value through the ToDate extension with pattern
            // yyyy-MM-dd, while the setter stores incoming text unchanged.
            get { return this.DataReferencia.ToDate("yyyy-MM-dd"); }
            set { this.DataReferencia = value; }
        }

        /// <summary>
        /// Serialized as a Produtos wrapper with one Produto element per item.
        /// </summary>
        [XmlArray("Produtos"), XmlArrayItem("Produto")]
        public List<ProdutoEstq> Produtos { get; set; }

        public FiscoDadosEstoque()
        {
            this.DataReferencia = string.Empty;
            this.Produtos = new List<ProdutoEstq>();
        }

        /// <summary>
        /// Appends without checks, so null or duplicate products are kept, in insertion order.
        /// </summary>
        public void addProdutoEstq(ProdutoEstq produtoEstq)
        {
            this.Produtos.Add(produtoEstq);
        }
    }

    [XmlRoot("Produto")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ProdutoEstq : iProdutoEstq
    {
        public string Descricao { get; set; }
        public string CodigoGTIN { get; set; }
        public string CodigoCEST { get; set; }
        public string CodigoNCMSH { get; set; }
        public string CodigoProprio { get; set; }
        /// <summary>
        /// Each double below is paired with a string property. Formatar receives 0.000 for
        /// Quantidade, QuantidadeTotalAquisicao and ValorUnitario, and 0.00 for the monetary totals
        /// and Aliquota.
        /// </summary>
        [XmlIgnore]
        public double Quantidade { get; set; }
        [XmlElement("Quantidade")]
        public string QuantidadeString
        {
            get { return this.Quantidade.Formatar("0.000"); }
            set { this.Quantidade = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double QuantidadeTotalAquisicao { get; set; }
        [XmlElement("QuantidadeTotalAquisicao")]
        public string QuantidadeTotalAquisicaoString
        {
            get { return this.QuantidadeTotalAquisicao.Formatar("0.000"); }
            set { this.QuantidadeTotalAquisicao = System.Convert.ToDouble(value); }
        }
        public string Unidade { get; set; }
        [XmlIgnore]
        public double ValorUnitario { get; set; }
        [XmlElement("ValorUnitario")]
        public string ValorUnitarioString
        {
            get { return this.ValorUnitario.Formatar("0.000"); }
            set { this.ValorUnitario = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double ValorTotalAquisicao { get; set; }
        [XmlElement("ValorTotalAquisicao")]
        public string ValorTotalAquisicaoString
        {
            get { return this.ValorTotalAquisicao.Formatar("0.00"); }
            set { this.ValorTotalAquisicao = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double ValorTotalICMSDebitoFornecedor { get; set; }
        [XmlElement("ValorTotalICMSDebitoFornecedor")]
        public string ValorTotalICMSDebitoFornecedorString
        {
            get { return this.ValorTotalICMSDebitoFornecedor.Formatar("0.00"); }
            set { this.ValorTotalICMSDebitoFornecedor = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double ValorBaseCalculoICMSST { get; set; }
        [XmlElement("ValorBaseCalculoICMSST")]
        public string ValorBaseCalculoICMSSTString
        {
            get { return this.ValorBaseCalculoICMSST.Formatar("0.00"); }
            set { this.ValorBaseCalculoICMSST = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double ValorTotalICMSST { get; set; }
        [XmlElement("ValorTotalICMSST")]
        public string ValorTotalICMSSTString
        {
            get { return this.ValorTotalICMSST.Formatar("0.00"); }
            set { this.ValorTotalICMSST = value.ToDouble(); }
        }
        /// <summary>
        /// XmlSerializer writes enum properties as their member names unless those members carry
        /// XmlEnum attributes.
        /// </summary>
        public enumSituacaoTributaria SituacaoTributaria { get; set; }
        [XmlIgnore]
        public double Aliquota { get; set; }
        [XmlElement("Aliquota")]
        public string AliquotaString
        {
            get
            {
                // A zero rate is written as an empty Aliquota element instead of a formatted zero.
                if (this.Aliquota != 0)
                    return this.Aliquota.Formatar("0.00");
                else
                    return string.Empty;
            }
            set { this.Aliquota = ExtensionMethods.ToDouble(value); }
        }
        public bool IsArredondado { get; set; }
        public enumIppt Ippt { get; set; }
        public enumSituacaoEstoque SituacaoEstoque { get; set; }

        /// <summary>
        /// Codes default to the text 0, and Descricao and Unidade to empty strings, so unset fields
        /// still serialize as elements instead of being dropped as null.
        /// </summary>
        public ProdutoEstq()
        {
            this.Descricao = string.Empty;
            this.CodigoGTIN = "0";
            this.CodigoCEST = "0";
            this.CodigoNCMSH = "0";
            this.CodigoProprio = "0";
            this.Quantidade = 0;
            this.Unidade = string.Empty;
            this.ValorUnitario = 0;
            this.Aliquota = 0;
            this.IsArredondado = false;
        }
    }
}
