/*
 * Enumerations for the library's options. The tax-situation members carry XmlEnum names, so
 * XmlSerializer writes and reads the spaced text rather than the member name.
 */
using System.Xml.Serialization;

namespace BriraVan.Basicos
{
    /// <summary>
    /// Values are set explicitly to 1 and 2, and no member is 0, so default(enumTpAmb) matches
    /// neither.
    /// </summary>
    public enum enumTpAmb
    {
        Producao = 1,
        Homologacao = 2
    }

    public enum enumTpOperacao
    {
        Validar,
        EnvioReducaoZ,
        ConsultaArquivo,
        ConsultarPendenciasContribuinte
    }

    public enum enumSituacaoTributaria
    {
        Isento,
        [XmlEnum("Nao tributado")]
        NaoTributado,
        [XmlEnum("Substituicao tributaria")]
        SubstituicaoTributaria,
        [XmlEnum("Tributado pelo ICMS")]
        TributadoPeloICMS,
        [XmlEnum("Tributado pelo ISSQN")]
        TributadoPeloISSQN
    }

    public enum enumIppt
    {
        Proprio,
        Terceiros
    }

    public enum enumSituacaoEstoque
    {
        Positivo,
        Negativo
    }
}
