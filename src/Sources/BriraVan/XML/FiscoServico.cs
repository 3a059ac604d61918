using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BriraVan.Basicos;

namespace BriraVan.XML {
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FiscoServico : iFiscoServico {
        public string Descricao { get; set; }
        public string CodigoProprio { get; set; }
        [XmlIgnore]
        public double Quantidade { get; set; }
        /// <summary>
        /// Quantidade uses pattern 0.00 here, while ProdutoEstq quantities use 0.000.
        /// </summary>
        [XmlElement("Quantidade")]
        public string QuantidadeString {
            get { return Quantidade.Formatar("0.00"); }
            set { Quantidade = System.Convert.ToDouble(value); }
        }
        public string Unidade { get; set; }
        [XmlIgnore]
        public double ValorDesconto { get; set; }
        [XmlElement("ValorDesconto")]
        public string ValorDescontoString {
            get { return ValorDesconto.Formatar("0.00"); }
            set { ValorDesconto = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double ValorAcrescimo { get; set; }
        [XmlElement("ValorAcrescimo")]
        public string ValorAcrescimoString {
            get { return ValorAcrescimo.Formatar("0.00"); }
            set { ValorAcrescimo = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double ValorCancelamento { get; set; }
        [XmlElement("ValorCancelamento")]
        public string ValorCancelamentoString {
            get { return ValorCancelamento.Formatar("0.00"); }
            set { ValorCancelamento = System.Convert.ToDouble(value); }
        }
        [XmlIgnore]
        public double ValorTotalLiquido { get; set; }
        /// <summary>
        /// ValorTotalLiquido is stored as given; nothing here derives it from quantity, discount,
        /// surcharge or cancellation.
        /// </summary>
        [XmlElement("ValorTotalLiquido")]
        public string ValorTotalLiquidoString {
            get { return ValorTotalLiquido.Formatar("0.00"); }
            set { ValorTotalLiquido = System.Convert.ToDouble(value); }
        }

        public FiscoServico() {
            this.Descricao = string.Empty;
            this.CodigoProprio = string.Empty;
            this.Quantidade = 0;
            this.Unidade = string.Empty;
            this.ValorAcrescimo = 0;
            this.ValorCancelamento = 0;
            this.ValorDesconto = 0;
            this.ValorTotalLiquido = 0;
        }
    }
}
