/*
 * Models a maintenance request and its reply. The request has root Manutencao, Versao 1.0 and a
 * Mensagem of Recibo and Motivo. The reply's Arquivo is created in its constructor, so its status
 * fields can be read without a null check. GerarXmlManutencao names the saved file from a
 * caller-given prefix and the Recibo.
 */
using System.Xml.Serialization;
using System.Xml;

namespace BriraVan.XML
{
    [XmlRoot("Manutencao")]
    public class Manutencao
    {
        [XmlAttribute]
        public string Versao { get; set; }

        public ManutencaoMensagem Mensagem { get; set; }

        public Manutencao()
        {
            this.Versao = "1.0";
            Mensagem = new ManutencaoMensagem();

        }
    }

    public class ManutencaoMensagem
    {
        public string Recibo { get; set; }
        public string Motivo { get; set; }
    }

    public class RespostaManutencao
    {
        public int SituacaoOperacaoCodigo { get; set; }
        public string SituacaoOperacaoDescricao { get; set; }
        public Arquivo Arquivo { get; set; }

        public RespostaManutencao()
        {
            Arquivo = new Arquivo();
        }
    }

    public class Arquivo
    {
        public int SituacaoProcessamentoCodigo { get; set; }
        public string SituacaoProcessamentoDescricao { get; set; }
        public string Recibo { get; set; }
    }
}
