/*
 * Message body of the history query, holding only the Recibo to look up, which starts empty.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace BriraVan.XML
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FiscoHistoricoMensagem : iFiscoHistoricoMensagem
    {
        public string Recibo { get; set; }

        public FiscoHistoricoMensagem()
        {
            this.Recibo = string.Empty;
        }
    }
}
