// Substituto (stand-in) do web service Bloco X da SEF/SC (wsDfeSiv/BlocoX.asmx): não é o
// serviço real. Lê o corpo SOAP que a BriraVan envia (a operação é o primeiro elemento de
// soap:Body; o XML vem como texto em pXml ou como zip em base64 em pXmlCompactado) e
// responde <{Operação}Response><{Operação}Result> com o XML da resposta como texto.
// Guarda em memória os arquivos recebidos; as respostas saem do que recebeu.
//
// Situação de processamento de um arquivo (SituacaoProcessamentoCodigo):
//   1 Processado  - assinatura digital válida
//   2 Rejeitado   - sem assinatura digital, ou assinatura inválida
//   3 Cancelado   - cancelado pelo contribuinte
// Reprocessar confere de novo a assinatura: o arquivo volta a Processado ou Rejeitado.
// Situação da operação (SituacaoOperacaoCodigo): 0 Operação realizada; 1 Recibo não encontrado.
// Pendências do contribuinte: os arquivos Rejeitados ou Cancelados de cada ECF e de Estoque.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace BlocoXWebService
{
    public sealed class ServidorBlocoX : IDisposable
    {
        const int Processado = 1, Rejeitado = 2, Cancelado = 3;
        static readonly string[] Descricoes = { "", "Processado", "Rejeitado", "Cancelado" };
        static readonly XNamespace Ns = "http://webservices.sef.sc.gov.br/wsDfeSiv/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        class Arquivo
        {
            public string Recibo, Tipo, Ie, NumeroFabricacao, DataReferencia, Xml;
            public int Situacao;
            public List<XElement> Historico = new List<XElement>();
        }

        readonly List<Arquivo> arquivos = new List<Arquivo>();
        readonly HttpListener listener = new HttpListener();

        public ServidorBlocoX(string prefixo)
        {
            listener.Prefixes.Add(prefixo);
            listener.Start();
            Task.Run(Atender);
        }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Atender()
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexto;
                try { contexto = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Responder(contexto);
            }
        }

        void Responder(HttpListenerContext contexto)
        {
            XElement corpo;
            try
            {
                XmlDocument envelope = new XmlDocument();
                // Como um servidor SOAP: o texto vem no charset do HTTP (utf-8), não no da declaração XML
                using (StreamReader leitor = new StreamReader(contexto.Request.InputStream, Encoding.UTF8))
                    envelope.LoadXml(leitor.ReadToEnd());
                XmlElement operacao = envelope.GetElementsByTagName("Body", Soap.NamespaceName)[0].ChildNodes.OfType<XmlElement>().First();
                string pXml = operacao["pXml"]?.InnerText;
                // Os pedidos são atendidos um de cada vez (o laço de Atender), sem concorrência sobre arquivos
                XElement resposta = operacao.LocalName switch
                {
                    "TransmitirArquivo" => Transmitir(Convert.FromBase64String(operacao["pXmlCompactado"].InnerText)),
                    "ConsultarProcessamentoArquivo" or "ReprocessarArquivo" or "CancelarArquivo" => Manutencao(operacao.LocalName, XElement.Parse(pXml)),
                    "ConsultarHistoricoArquivo" => Historico(XElement.Parse(pXml)),
                    "ConsultarPendenciasContribuinte" => Pendencias(XElement.Parse(pXml)),
                    _ => throw new NotSupportedException("Operação desconhecida: " + operacao.LocalName)
                };
                corpo = new XElement(Ns + (operacao.LocalName + "Response"),
                    new XElement(Ns + (operacao.LocalName + "Result"), resposta.ToString(SaveOptions.DisableFormatting)));
            }
            catch (Exception ex)
            {
                contexto.Response.StatusCode = 500;
                corpo = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message));
            }

            XElement resultado = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", corpo));
            byte[] bytes = Encoding.UTF8.GetBytes(resultado.ToString(SaveOptions.DisableFormatting));
            contexto.Response.ContentType = "text/xml; charset=utf-8";
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.Close();
        }

        XElement Transmitir(byte[] zip)
        {
            XElement resposta = new XElement("RespostaTransmitirArquivo");
            using ZipArchive pacote = new ZipArchive(new MemoryStream(zip));
            foreach (ZipArchiveEntry entrada in pacote.Entries.Where(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
            {
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                using (Stream stream = entrada.Open())
                    doc.Load(stream);

                Arquivo arquivo = new Arquivo
                {
                    Recibo = NovoRecibo(),
                    Tipo = doc.DocumentElement.Name,
                    Ie = Texto(doc, "Ie"),
                    NumeroFabricacao = Texto(doc, "NumeroFabricacao"),
                    DataReferencia = Texto(doc, "DataReferencia"),
                    Xml = doc.OuterXml
                };
                string erro = ErroAssinatura(arquivo.Xml);
                arquivos.Add(arquivo);
                Registrar(arquivo, erro == null ? Processado : Rejeitado, "Arquivo " + arquivo.Tipo + " recebido" + (erro == null ? "" : ": " + erro));

                resposta.Add(new XElement("Arquivo",
                    new XElement("SituacaoProcessamentoCodigo", arquivo.Situacao),
                    new XElement("SituacaoProcessamentoDescricao", Descricoes[arquivo.Situacao]),
                    new XElement("Mensagem", erro ?? "Arquivo recebido"),
                    new XElement("Recibo", arquivo.Recibo)));
            }

            if (!resposta.HasElements)
                resposta.Add(new XElement("SituacaoProcessamentoCodigo", Rejeitado), new XElement("SituacaoProcessamentoDescricao", Descricoes[Rejeitado]), new XElement("Mensagem", "Nenhum arquivo XML no pacote"));
            return resposta;
        }

        XElement Manutencao(string operacao, XElement pedido)
        {
            Arquivo arquivo = Buscar(pedido, out XElement resposta, "RespostaManutencao");
            if (arquivo == null)
                return resposta;

            string motivo = (string)pedido.Descendants("Motivo").FirstOrDefault();
            if (operacao == "CancelarArquivo")
                Registrar(arquivo, Cancelado, "Arquivo cancelado: " + motivo);
            else if (operacao == "ReprocessarArquivo")
                Registrar(arquivo, ErroAssinatura(arquivo.Xml) == null ? Processado : Rejeitado, "Arquivo reprocessado: " + motivo);

            resposta.Add(new XElement("Arquivo",
                new XElement("SituacaoProcessamentoCodigo", arquivo.Situacao),
                new XElement("SituacaoProcessamentoDescricao", Descricoes[arquivo.Situacao]),
                new XElement("Recibo", arquivo.Recibo)));
            return resposta;
        }

        XElement Historico(XElement pedido)
        {
            Arquivo arquivo = Buscar(pedido, out XElement resposta, "RespostaConsultarHistoricoArquivo");
            if (arquivo != null)
                resposta.Add(new XElement("Eventos", arquivo.Historico));
            return resposta;
        }

        XElement Pendencias(XElement pedido)
        {
            string ie = (string)pedido.Descendants("IE").First();
            List<Arquivo> doContribuinte = arquivos.Where(a => a.Ie == ie).ToList();
            XElement resposta = Operacao("RespostaConsultarPendenciasContribuinte", 0, "Operação realizada");
            resposta.Add(new XElement("IE", ie));
            if (doContribuinte.Count > 0)
                resposta.Add(new XElement("DataInicioObrigacao", doContribuinte[0].DataReferencia));
            resposta.Add(new XElement("TransmiteEstoque", doContribuinte.Any(a => a.Tipo == "Estoque") ? "true" : "false"));

            resposta.Add(new XElement("ReducoesZ", doContribuinte.Where(a => a.Tipo == "ReducaoZ").GroupBy(a => a.NumeroFabricacao).Select(ecf =>
                new XElement("Ecf",
                    new XElement("NumeroFabricacaoEcf", ecf.Key),
                    new XElement("QuantidadePendencias", ecf.Count(EhPendencia)),
                    new XElement("QuantidadeAvisos", 0),
                    new XElement("Pendencias", ecf.Where(EhPendencia).GroupBy(a => a.Situacao).Select(grupo =>
                        new XElement("Pendencia",
                            new XElement("Codigo", grupo.Key),
                            new XElement("Descricao", Descricoes[grupo.Key]),
                            new XElement("Quantidade", grupo.Count()),
                            new XElement("Recibos", grupo.Select(a => new XElement("Recibo", a.Recibo))))))))));

            resposta.Add(new XElement("Estoques",
                new XElement("QuantidadePendencias", doContribuinte.Count(a => a.Tipo == "Estoque" && EhPendencia(a))),
                new XElement("QuantidadeAvisos", 0)));
            return resposta;
        }

        static bool EhPendencia(Arquivo arquivo)
        {
            return arquivo.Situacao == Rejeitado || arquivo.Situacao == Cancelado;
        }

        Arquivo Buscar(XElement pedido, out XElement resposta, string raiz)
        {
            string recibo = (string)pedido.Descendants("Recibo").First();
            Arquivo arquivo = arquivos.Find(a => a.Recibo == recibo);
            resposta = arquivo == null ? Operacao(raiz, 1, "Recibo não encontrado: " + recibo) : Operacao(raiz, 0, "Operação realizada");
            return arquivo;
        }

        static XElement Operacao(string raiz, int codigo, string descricao)
        {
            return new XElement(raiz, new XElement("SituacaoOperacaoCodigo", codigo), new XElement("SituacaoOperacaoDescricao", descricao));
        }

        static void Registrar(Arquivo arquivo, int situacao, string descricao)
        {
            arquivo.Situacao = situacao;
            arquivo.Historico.Add(new XElement("Evento",
                new XElement("DataHora", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")),
                new XElement("Codigo", situacao),
                new XElement("Descricao", descricao)));
        }

        /// <summary>Confere a assinatura XML-DSig do arquivo com o certificado do KeyInfo; null quando é válida</summary>
        static string ErroAssinatura(string xml)
        {
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            XmlNodeList assinaturas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (assinaturas.Count == 0)
                return "Arquivo sem assinatura digital";

            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)assinaturas[0]);
            return signedXml.CheckSignature() ? null : "Assinatura digital inválida";
        }

        static string Texto(XmlDocument doc, string tag)
        {
            return doc.GetElementsByTagName(tag).Item(0)?.InnerText ?? string.Empty;
        }

        static string NovoRecibo()
        {
            string guid = Guid.NewGuid().ToString("N");
            return string.Join(".", guid[..8], guid[8..16], guid[16..24], guid[24..]);
        }
    }
}
