/*
 * Declares the interfaces that COM clients see. One dual interface carries the configuration
 * properties and the send, query, export and maintenance operations. Beside it sits a row of empty
 * interfaces named after the data classes.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BriraVan.Basicos;
using BriraVan.XML;

namespace BriraVan
{
    /// <summary>
    /// Face COM da classe Enviar (ClassInterfaceType.None)
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface iEnviar
    {
        string PastaDestinoXml { set; get; }
        string PastaDestinoRecibo { set; get; }
        /// <summary>
        /// The tests name the signing certificate in two ways: by a serial number found in the
        /// current user's personal store, or by a .pfx path in CaminhoCertificado opened with
        /// CertificadoPIN.
        /// </summary>
        string SerialCertificado { set; get; }
        string CertificadoPIN { set; get; }
        int Timeout { set; get; }
        Proxy Proxy { set; get; }
        string CaminhoCertificado { set; get; }

        /// <summary>
        /// The Redução Z object and the receipt number work as a pair. The example passes a filled
        /// object with an empty receipt to send it, then null with the receipt it got back to query
        /// the result.
        /// </summary>
        FiscoResposta EnviarConsultarReducaoZ(FiscoReducaoZ ReducaoZ, string nrRecibo, int cUF, enumTpAmb eTpAmb);
        FiscoResposta EnviarConsultarEstoque(FiscoEstoque Estoque, string nrRecibo, int cUF, enumTpAmb eTpAmb);
        FiscoResposta EnviarRequisitoXXVI(string caminhoPastaRequisitos, int cUF, enumTpAmb eTpAmb, bool enviarArquivo);
        /// <summary>
        /// In the tests the file lands in
        /// ReducaoZExportados/{CodigoFilial}/{CodigoCaixa}/ReducaoZ-{DataMovimento}.xml. The call
        /// returns false when PastaDestinoXml does not exist or the schema rejects the data.
        /// </summary>
        bool GerarExportarArquivoReducaoZ(FiscoReducaoZ ReducaoZ, string CaminhoExportar, long CodigoFilial, long CodigoCaixa, string DataMovimento);
        bool GerarExportarArquivoEstoque(FiscoEstoque Estoque, string CaminhoExportar, long CodigoFilial, string DataMovimento);
        FiscoResposta EnviarEstoque(FiscoEstoque Estoque, int cUF, enumTpAmb eTpAmb);
        FiscoResposta Consultar(string Recibo, int cUF, enumTpAmb eTpAmb);
        FiscoResposta ConsultarPendenciasContribuinte(string iEContribuinte, int cUF, enumTpAmb eTpAmb);
        /// <summary>
        /// This is the only member that returns a Task; every other operation returns its result
        /// directly.
        /// </summary>
        Task<RespostaConsultarPendenciasContribuinte> ConsultarPendenciasContribuinteObjeto(string iEContribuinte, int cUF, enumTpAmb eTpAmb);
        FiscoResposta Reprocessar(string Recibo, string Motivo, int cUF, enumTpAmb eTpAmb);
        FiscoResposta CancelarArquivo(string Recibo, string Motivo, int cUF, enumTpAmb eTpAmb);
        FiscoRespostaConsultarHistoricoArquivo ConsultarHistoricoArquivo(string hashRecibo, int cUF, enumTpAmb eTpAmb);
    }

    // As classes abaixo são AutoDual/AutoDispatch e já expõem os seus membros
    public interface iFiscoReducaoZ { }
    public interface iFiscoEstabelecimento { }
    public interface iFiscoPafEcf { }
    public interface iFiscoEcf { }
    public interface iFiscoDadosReducaoZ { }
    public interface iTotalizadorParcial { }
    public interface iProdutosServicos { }
    public interface iFiscoProduto { }
    public interface iFiscoServico { }
    public interface iFiscoConsultaHistorico { }
    public interface iFiscoHistoricoMensagem { }
    public interface iFiscoEstoque { }
    public interface iFiscoDadosEstoque { }
    public interface iProdutoEstq { }
    public interface iFiscoResposta { }
    public interface iFiscoRespostaConsultarHistoricoArquivo { }
    public interface iFiscoRespostaConsultarHistoricoEvento { }
}
