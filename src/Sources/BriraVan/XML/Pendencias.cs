/*
 * Deserialization classes for the pending-items reply, written as private backing fields behind
 * plain properties. The root holds the operation status, the IE, the obligation start date, the
 * stock flag, a ReducoesZ array of Ecf entries (each with its own Pendencia array) and an Estoques
 * summary. No constructor initializes anything here, so any element missing from the reply leaves
 * its array or object null.
 */
using System.Xml.Serialization;

namespace BriraVan.XML {
    /// <summary>
    /// Namespace set to the empty string means the root element must carry no XML namespace to
    /// match on deserialization.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class RespostaConsultarPendenciasContribuinte {

        private int situacaoOperacaoCodigoField;

        private string situacaoOperacaoDescricaoField;

        /// <summary>
        /// Stored as long, so the IE element must hold an integer within long range; other text
        /// makes deserialization fail.
        /// </summary>
        private long ieField;

        private System.DateTime dataInicioObrigacaoField;

        private bool transmiteEstoqueField;

        private RespostaConsultarPendenciasContribuinteEcf[] reducoesZField;

        private RespostaConsultarPendenciasContribuinteEstoques estoquesField;

        public int SituacaoOperacaoCodigo {
            get {
                return this.situacaoOperacaoCodigoField;
            }
            set {
                this.situacaoOperacaoCodigoField = value;
            }
        }

        public string SituacaoOperacaoDescricao {
            get {
                return this.situacaoOperacaoDescricaoField;
            }
            set {
                this.situacaoOperacaoDescricaoField = value;
            }
        }

        public long IE {
            get {
                return this.ieField;
            }
            set {
                this.ieField = value;
            }
        }

        /// <summary>
        /// DataType date maps to xs:date, so the element is read and written as year-month-day with
        /// no time part.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date")]
        public System.DateTime DataInicioObrigacao {
            get {
                return this.dataInicioObrigacaoField;
            }
            set {
                this.dataInicioObrigacaoField = value;
            }
        }

        public bool TransmiteEstoque {
            get {
                return this.transmiteEstoqueField;
            }
            set {
                this.transmiteEstoqueField = value;
            }
        }

        /// <summary>
        /// Expects a ReducoesZ wrapper with one Ecf element per entry; IsNullable false means null
        /// entries produce no element instead of an xsi:nil one.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Ecf", IsNullable = false)]
        public RespostaConsultarPendenciasContribuinteEcf[] ReducoesZ {
            get {
                return this.reducoesZField;
            }
            set {
                this.reducoesZField = value;
            }
        }

        /// <summary>
        /// Stays null when the reply has no Estoques element.
        /// </summary>
        public RespostaConsultarPendenciasContribuinteEstoques Estoques {
            get {
                return this.estoquesField;
            }
            set {
                this.estoquesField = value;
            }
        }
    }

    /// <summary>
    /// AnonymousType true gives this type no named schema type of its own; it only describes the
    /// Ecf element nested inside the root.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RespostaConsultarPendenciasContribuinteEcf {

        private string numeroFabricacaoEcfField;

        /// <summary>
        /// Codes and counts in these reply classes are long, so values beyond int range still
        /// deserialize.
        /// </summary>
        private long situacaoPafEcfCodigoField;

        private string situacaoPafEcfDescricaoField;

        private long quantidadePendenciasField;

        private long quantidadeAvisosField;

        private RespostaConsultarPendenciasContribuinteEcfPendencia[] pendenciasField;

        public string NumeroFabricacaoEcf {
            get {
                return this.numeroFabricacaoEcfField;
            }
            set {
                this.numeroFabricacaoEcfField = value;
            }
        }

        public long SituacaoPafEcfCodigo {
            get {
                return this.situacaoPafEcfCodigoField;
            }
            set {
                this.situacaoPafEcfCodigoField = value;
            }
        }

        public string SituacaoPafEcfDescricao {
            get {
                return this.situacaoPafEcfDescricaoField;
            }
            set {
                this.situacaoPafEcfDescricaoField = value;
            }
        }

        public long QuantidadePendencias {
            get {
                return this.quantidadePendenciasField;
            }
            set {
                this.quantidadePendenciasField = value;
            }
        }

        public long QuantidadeAvisos {
            get {
                return this.quantidadeAvisosField;
            }
            set {
                this.quantidadeAvisosField = value;
            }
        }

        /// <summary>
        /// Pendencias wraps Pendencia elements; when the wrapper is absent the array stays null.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Pendencia", IsNullable = false)]
        public RespostaConsultarPendenciasContribuinteEcfPendencia[] Pendencias {
            get {
                return this.pendenciasField;
            }
            set {
                this.pendenciasField = value;
            }
        }
    }

    /// <summary>
    /// One pending item of an Ecf: a code, its description and a Quantidade count.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RespostaConsultarPendenciasContribuinteEcfPendencia {

        private long codigoField;

        private string descricaoField;

        private long quantidadeField;

        public long Codigo {
            get {
                return this.codigoField;
            }
            set {
                this.codigoField = value;
            }
        }

        public string Descricao {
            get {
                return this.descricaoField;
            }
            set {
                this.descricaoField = value;
            }
        }

        public long Quantidade {
            get {
                return this.quantidadeField;
            }
            set {
                this.quantidadeField = value;
            }
        }
    }

    /// <summary>
    /// Only the stock totals of pending items and warnings are mapped; XmlSerializer skips any
    /// other child elements of Estoques on deserialization.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class RespostaConsultarPendenciasContribuinteEstoques {

        private long quantidadePendenciasField;

        private long quantidadeAvisosField;

        public long QuantidadePendencias {
            get {
                return this.quantidadePendenciasField;
            }
            set {
                this.quantidadePendenciasField = value;
            }
        }

        public long QuantidadeAvisos {
            get {
                return this.quantidadeAvisosField;
            }
            set {
                this.quantidadeAvisosField = value;
            }
        }
    }
}
