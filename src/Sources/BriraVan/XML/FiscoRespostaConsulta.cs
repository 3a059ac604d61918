/*
 * Response to the file history query. The root RespostaConsultarHistoricoArquivo carries the
 * operation status and an Eventos wrapper, whose Evento children each deserialize into a
 * FiscoRespostaConsultarHistoricoEvento.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace BriraVan.XML
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [XmlRoot("RespostaConsultarHistoricoArquivo")]
    public class FiscoRespostaConsultarHistoricoArquivo : iFiscoRespostaConsultarHistoricoArquivo
    {
        public int SituacaoOperacaoCodigo { get; set; }
        public string SituacaoOperacaoDescricao { get; set; }

        /// <summary>
        /// The list is created in the constructor, so a reply without events leaves it empty rather
        /// than null.
        /// </summary>
        [XmlArrayItem("Evento")]
        public List<FiscoRespostaConsultarHistoricoEvento> Eventos { get; set; }

        public FiscoRespostaConsultarHistoricoArquivo()
        {
            this.Eventos = new List<FiscoRespostaConsultarHistoricoEvento>();
        }
    }

    [ClassInterface(ClassInterfaceType.AutoDual)]
    [XmlRoot("Evento")]
    public class FiscoRespostaConsultarHistoricoEvento : iFiscoRespostaConsultarHistoricoEvento
    {

        /// <summary>
        /// DataHora stays a string, so its text is kept exactly as received, with no date parsing.
        /// </summary>
        public string DataHora { get; set; }
        public int Codigo { get; set; }
        public string Descricao { get; set; }


    }
}
