/*
 * Result holder for a fiscal operation, exposed to COM through an AutoDual class interface. The
 * constructor starts Codigo at 0 and every string property as an empty string rather than null.
 */
using System.Runtime.InteropServices;

namespace BriraVan.XML
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FiscoResposta : iFiscoResposta
    {
        public int Codigo { get; set; }
        public string CodigoDescricao { get; set; }
        public string Mensagem { get; set; }
        public string Recibo { get; set; }
        public string CaminhoXML { get; set; }
        public string LocalArquivoZip { get; set; }
        public string Motivo { get; set; }

        public FiscoResposta()
        {
            this.Codigo = 0;
            this.CodigoDescricao = string.Empty;
            this.Mensagem = string.Empty;
            this.Recibo = string.Empty;
            this.CaminhoXML = string.Empty;
            this.LocalArquivoZip = string.Empty;
            this.Motivo = string.Empty;
        }
    }
}
