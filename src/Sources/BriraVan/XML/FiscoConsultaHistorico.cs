/*
 * Request for a file's processing history, serialized under the root ConsultarHistoricoArquivo
 * with Versao 1.0. GerarXMLConsultaHistorico puts its Mensagem.Recibo into the saved file's name.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace BriraVan.XML
{
    [XmlRoot("ConsultarHistoricoArquivo")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FiscoConsultaHistorico : iFiscoConsultaHistorico
    {
        [XmlAttribute]
        public string Versao { get; set; }

        public FiscoHistoricoMensagem Mensagem { get; set; }

        public FiscoConsultaHistorico()
        {
            this.Versao = "1.0";
            this.Mensagem = new FiscoHistoricoMensagem();
        }
    }
}
