/*
 * Models the pending-items query. ConsultarPendenciasContribuinte is the request that
 * GerarXMLPendenciasContribuinte serializes: a Versao attribute fixed at 1.0 and a Mensagem
 * holding only the IE. The other classes form a list-based response tree. Its top object owns a
 * ReducoesZ holder of ECF entries and an Estoques holder of Estoque entries, which reach down to
 * Pendencia, Recibos and Aviso items. Each constructor that has child objects or lists creates
 * them, so a freshly built tree can be filled or walked without null checks.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BriraVan.XML
{
    /// <summary>
    /// With no XmlRoot attribute, XmlSerializer names the root element after the class itself.
    /// </summary>
    public class ConsultarPendenciasContribuinte
    {
        [XmlAttribute]
        public string Versao { get; set; }

        public PendenciasMensagem Mensagem { get; set; }

        /// <summary>
        /// Mensagem is created here so callers can assign Mensagem.IE straight away.
        /// </summary>
        public ConsultarPendenciasContribuinte()
        {
            this.Versao = "1.0";
            Mensagem = new PendenciasMensagem();
        }
    }

    public class PendenciasMensagem
    {
        public string IE { get; set; }
    }

    public class RespostaConsultarPendenciasContribuinteTeste
    {
        public int SituacaoOperacaoCodigo { get; set; }
        public string SituacaoOperacaoDescricao { get; set; }
        public string IE { get; set; }
        public string DataInicioObrigacao { get; set; }
        public bool TransmiteEstoque { get; set; }
        /// <summary>
        /// ReducoesZ and Estoques are created in the constructor, so both are present even when no
        /// child data was added.
        /// </summary>
        [XmlElement("ReducoesZ")]
        public ReducoesZ ReducoesZ { get; set; }
        [XmlElement("Estoques")]
        public Estoques Estoques { get; set; }
        public RespostaConsultarPendenciasContribuinteTeste()
        {
            this.ReducoesZ = new ReducoesZ();
            this.Estoques = new Estoques();
        }
    }

    public class ReducoesZ
    {
        /// <summary>
        /// As an unattributed list, XmlSerializer treats this as an Ecf wrapper whose items are
        /// named after the ECF type.
        /// </summary>
        public List<ECF> Ecf { get; set; }

        public ReducoesZ()
        {
            this.Ecf = new List<ECF>();
        }
    }



    public class ECF
    {
        public string NumeroFabricacaoEcf { get; set; }
        public int SituacaoPafEcfCodigo { get; set; }
        public string SituacaoPafEcfDescricao { get; set; }
        public int QuantidadePendencias { get; set; }
        public int QuantidadeAvisos { get; set; }
        public List<Aviso> Avisos { get; set; }

        public ECF()
        {
            this.Avisos = new List<Aviso>();
        }
    }

    public class Pendencia
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int Quantidade { get; set; }
        public List<Recibos> Recibos { get; set; }

        public Pendencia()
        {
            this.Recibos = new List<Recibos>();
        }
    }

    public class Recibos
    {
        public string Recibo { get; set; }
    }

    public class Aviso
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }

    public class Estoques
    {
        public int QuantidadePendencias { get; set; }
        public int QuantidadeAvisos { get; set; }
        public List<Estoque> Estoque { get; set; }

        public Estoques()
        {
            this.Estoque = new List<Estoque>();
        }
    }

    public class Estoque
    {
        public string DataReferencia { get; set; }
        public List<Pendencia> Pendencias { get; set; }
        public List<Aviso> Avisos { get; set; }

        public Estoque()
        {
            this.Pendencias = new List<Pendencia>();
            this.Avisos = new List<Aviso>();
        }
    }
}
