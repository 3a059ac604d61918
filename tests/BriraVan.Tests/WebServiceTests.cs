using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using BlocoXWebService;
using BriraVan.Basicos;
using BriraVan.WebService;
using BriraVan.XML;
using Xunit;

namespace BriraVan.Tests
{
    /// <summary>O substituto do web service Bloco X num porto livre de 127.0.0.1, e a biblioteca apontada para ele</summary>
    public sealed class ServicoBlocoX : IDisposable
    {
        /// <summary>
        /// Name of the process-wide variable the fixture sets and some tests overwrite for a while;
        /// it holds the base URL with a trailing slash.
        /// </summary>
        public const string Variavel = "BRIRAVAN_URL_WEBSERVICE";
        /// <summary>
        /// Kept so Dispose can stop the server when the last test of the class has run.
        /// </summary>
        readonly ServidorBlocoX servidor;

        public ServicoBlocoX()
        {
            // The port is chosen before the server starts, and the same URL is both served and
            // published, so client and server agree.
            string url = UrlLivre();
            servidor = new ServidorBlocoX(url);
            Environment.SetEnvironmentVariable(Variavel, url);
        }

        public static string UrlLivre()
        {
            TcpListener porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            int numero = ((IPEndPoint)porta.LocalEndpoint).Port;
            porta.Stop();
            return "http://127.0.0.1:" + numero + "/";
        }

        public void Dispose()
        {
            servidor.Dispose();
            // Clearing the variable after stopping the server leaves no URL behind that points at
            // a closed port.
            Environment.SetEnvironmentVariable(Variavel, null);
        }
    }

    /// <summary>
    /// With IClassFixture, xUnit builds one ServicoBlocoX before this class's first test and
    /// disposes it after the last, while a new WebServiceTests, and so a new Enviar, is created for
    /// every test.
    /// </summary>
    public class WebServiceTests : IClassFixture<ServicoBlocoX>
    {
        /// <summary>
        /// Response codes as the tests compare them: 1 processed, 2 rejected, 3 cancelled; UF is
        /// passed unchanged to every call.
        /// </summary>
        const int UF = 42, Processado = 1, Rejeitado = 2, Cancelado = 3;
        const enumTpAmb Ambiente = enumTpAmb.Homologacao;
        readonly Enviar enviar = Auxiliar.NovoEnviar(Auxiliar.NovaPasta());

        /// <summary>
        /// Sends a new Z reduction with an empty receipt, fails with the service's message unless
        /// the code is Processado, and returns the receipt for later calls.
        /// </summary>
        string EnviarReducaoZ(string ie = "255555555")
        {
            FiscoResposta resposta = enviar.EnviarConsultarReducaoZ(Auxiliar.NovaReducaoZ(ie), "", UF, Ambiente);
            Assert.True(Processado == resposta.Codigo, resposta.Mensagem);
            return resposta.Recibo;
        }

        [Fact]
        public void EnviarConsultarReducaoZ_envia_e_depois_consulta_pelo_recibo()
        {
            FiscoResposta envio = enviar.EnviarConsultarReducaoZ(Auxiliar.NovaReducaoZ(), null, UF, Ambiente);
            Assert.Equal(Processado, envio.Codigo);
            Assert.Equal("Processado", envio.CodigoDescricao);
            // Receipt shape: four groups of eight word characters joined by dots.
            Assert.Matches(@"^\w{8}(\.\w{8}){3}$", envio.Recibo);
            Assert.True(File.Exists(envio.CaminhoXML));

            FiscoResposta consulta = enviar.EnviarConsultarReducaoZ(null, envio.Recibo, UF, Ambiente);
            Assert.Equal(Processado, consulta.Codigo);
            Assert.Equal(envio.Recibo, consulta.Recibo);
        }

        [Fact]
        public void EnviarEstoque_e_EnviarConsultarEstoque()
        {
            FiscoResposta envio = enviar.EnviarEstoque(Auxiliar.NovoEstoque(), UF, Ambiente);
            Assert.Equal(Processado, envio.Codigo);

            // A different date makes a second stock document, which must get its own receipt.
            FiscoResposta outroEnvio = enviar.EnviarConsultarEstoque(Auxiliar.NovoEstoque(data: "2026-12-31"), "", UF, Ambiente);
            Assert.Equal(Processado, outroEnvio.Codigo);
            Assert.NotEqual(envio.Recibo, outroEnvio.Recibo);

            FiscoResposta consulta = enviar.EnviarConsultarEstoque(null, envio.Recibo, UF, Ambiente);
            Assert.Equal(Processado, consulta.Codigo);
            Assert.Equal(envio.Recibo, consulta.Recibo);
        }

        [Fact]
        public void Cancelar_e_Reprocessar_mudam_a_situacao_que_Consultar_devolve()
        {
            string recibo = EnviarReducaoZ();

            // Order matters: cancel, then query shows Cancelado; reprocess, then query shows
            // Processado again.
            Assert.Equal(Cancelado, enviar.CancelarArquivo(recibo, "Emitida por engano", UF, Ambiente).Codigo);
            Assert.Equal(Cancelado, enviar.Consultar(recibo, UF, Ambiente).Codigo);

            Assert.Equal(Processado, enviar.Reprocessar(recibo, "Enviar de novo", UF, Ambiente).Codigo);
            Assert.Equal(Processado, enviar.Consultar(recibo, UF, Ambiente).Codigo);
        }

        [Fact]
        public void ConsultarHistoricoArquivo_devolve_os_eventos_em_ordem()
        {
            string recibo = EnviarReducaoZ();
            // The ampersand and accented letters must come back intact in the event description,
            // so text escaping is exercised both ways.
            enviar.CancelarArquivo(recibo, "Redução Z emitida em duplicidade & por engano", UF, Ambiente);

            FiscoRespostaConsultarHistoricoArquivo historico = enviar.ConsultarHistoricoArquivo(recibo, UF, Ambiente);

            // A known receipt gives situation 0, unlike the unknown receipt in
            // Recibo_desconhecido_volta_como_erro_do_servico, which gives 1.
            Assert.Equal(0, historico.SituacaoOperacaoCodigo);
            Assert.Equal(new[] { Processado, Cancelado }, historico.Eventos.Select(e => e.Codigo));
            Assert.Contains("Redução Z emitida em duplicidade & por engano", historico.Eventos[1].Descricao);
            Assert.False(string.IsNullOrEmpty(historico.Eventos[0].DataHora));
        }

        [Fact]
        public async Task ConsultarPendenciasContribuinte_conta_o_arquivo_recusado()
        {
            // An IE of its own keeps the other tests' files on the shared server out of this
            // count.
            const string ie = "251234567";
            EnviarReducaoZ(ie);
            enviar.EnviarEstoque(Auxiliar.NovoEstoque(ie, "2026-11-30"), UF, Ambiente);
            // Sem certificado nesta Enviar
            enviar.CaminhoCertificado = null;
            // With no certificate the file is refused (see Arquivo_sem_certificado_e_recusado),
            // and its receipt must then be listed as pending.
            string recusado = enviar.EnviarConsultarReducaoZ(Auxiliar.NovaReducaoZ(ie, "2026-12-10"), "", UF, Ambiente).Recibo;

            FiscoResposta resposta = enviar.ConsultarPendenciasContribuinte(ie, UF, Ambiente);
            // This query reports 0, "Operação realizada", not a file-status code.
            Assert.Equal(0, resposta.Codigo);
            Assert.Equal("Operação realizada", resposta.CodigoDescricao);
            Assert.EndsWith("-result.xml", resposta.CaminhoXML);
            Assert.Contains(recusado, File.ReadAllText(resposta.CaminhoXML));

            RespostaConsultarPendenciasContribuinte pendencias = await enviar.ConsultarPendenciasContribuinteObjeto(ie, UF, Ambiente);
            Assert.Equal(long.Parse(ie), pendencias.IE);
            Assert.Equal(new DateTime(2026, 12, 9), pendencias.DataInicioObrigacao);
            Assert.True(pendencias.TransmiteEstoque);
            // Only the refused Z reduction is pending: one ECF, one pendency, code Rejeitado; the
            // accepted stock leaves no stock pendency.
            RespostaConsultarPendenciasContribuinteEcf ecf = Assert.Single(pendencias.ReducoesZ);
            Assert.Equal("BE0123456789", ecf.NumeroFabricacaoEcf);
            Assert.Equal(1, ecf.QuantidadePendencias);
            Assert.Equal(Rejeitado, Assert.Single(ecf.Pendencias).Codigo);
            Assert.Equal(0, pendencias.Estoques.QuantidadePendencias);
        }

        [Fact]
        public void EnviarRequisitoXXVI_compacta_a_pasta_e_envia_o_zip()
        {
            string requisitos = Path.Combine(enviar.PastaDestinoXml, "requisitos");
            Assert.True(enviar.GerarExportarArquivoReducaoZ(Auxiliar.NovaReducaoZ(), requisitos, 1, 1, "2026-12-09"));
            // The zip folder under the current directory is removed first, so no zip from an
            // earlier run is what the assertions see.
            string pastaZip = Path.Combine(Environment.CurrentDirectory, "ARQ_REQUISITO_XXVI");
            if (Directory.Exists(pastaZip))
                Directory.Delete(pastaZip, true);

            // With false the folder is only zipped: code 0, empty receipt, and the zip holds the
            // single XML named after the date.
            FiscoResposta soZip = enviar.EnviarRequisitoXXVI(requisitos, UF, Ambiente, false);
            Assert.Equal(0, soZip.Codigo);
            Assert.Equal("", soZip.Recibo);
            using (ZipArchive zip = ZipFile.OpenRead(soZip.LocalArquivoZip))
                Assert.Equal("ReducaoZ-2026-12-09.xml", Assert.Single(zip.Entries).Name);
            File.Delete(soZip.LocalArquivoZip);

            FiscoResposta envio = enviar.EnviarRequisitoXXVI(requisitos, UF, Ambiente, true);
            Assert.True(Processado == envio.Codigo, envio.Mensagem);
            Assert.Equal(Processado, enviar.Consultar(envio.Recibo, UF, Ambiente).Codigo);
            Assert.True(File.Exists(envio.LocalArquivoZip));
        }

        [Fact]
        public void EnviarRequisitoXXVI_de_pasta_inexistente_da_codigo_999()
        {
            // A missing folder gives code 999 and an empty zip path instead of an exception.
            FiscoResposta resposta = enviar.EnviarRequisitoXXVI(Path.Combine(enviar.PastaDestinoXml, "nao-existe"), UF, Ambiente, true);
            Assert.Equal(999, resposta.Codigo);
            Assert.Equal("", resposta.LocalArquivoZip);
        }

        [Fact]
        public void Xml_que_nao_se_compacta_nao_e_transmitido()
        {
            // A file named like a Z reduction but not XML makes clsWebService.Enviar throw a plain
            // Exception whose message starts with the zip error.
            string arquivo = Path.Combine(enviar.PastaDestinoXml, "ReducaoZ-ilegivel.xml");
            File.WriteAllText(arquivo, "isto não é xml");

            Exception erro = Assert.Throws<Exception>(() => new clsWebService(UF, Ambiente).Enviar(arquivo));
            Assert.StartsWith("Ocorreu um erro ao gerar o arquivo zip", erro.Message);
        }

        /// <summary>Um servidor TLS em 127.0.0.1 que pede o certificado do cliente: o hash do que a chamada apresentou</summary>
        static async Task<string> CertificadoApresentado(Func<Task> chamada)
        {
            // Saved so the finally block can put back the fixture's URL.
            string url = Environment.GetEnvironmentVariable(ServicoBlocoX.Variavel);
            // Unlike UrlLivre, the listener stays open so the call connects here.
            TcpListener porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            Environment.SetEnvironmentVariable(ServicoBlocoX.Variavel, "https://127.0.0.1:" + ((IPEndPoint)porta.LocalEndpoint).Port + "/");
            // Accepts any server certificate on the client side; it is process-wide, hence the
            // reset in finally.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, cadeia, erros) => true;
            try
            {
                // Accepts one connection and runs a TLS handshake that requires a client
                // certificate (no revocation check), accepting any, then returns what the client
                // presented.
                Task<X509Certificate> servidor = Task.Run(async () =>
                {
                    using TcpClient cliente = await porta.AcceptTcpClientAsync();
                    using SslStream ssl = new SslStream(cliente.GetStream(), false, (s, c, cadeia, erros) => true);
                    await ssl.AuthenticateAsServerAsync(Auxiliar.NovoCertificado(), true, false);
                    return ssl.RemoteCertificate;
                });
                await chamada();
                // Stopping the listener ends a pending accept if the call never connected; the
                // null-conditional gives null when no certificate was presented.
                porta.Stop();
                return (await servidor)?.GetCertHashString();
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                Environment.SetEnvironmentVariable(ServicoBlocoX.Variavel, url);
            }
        }

        [Fact]
        public async Task Pedidos_apresentam_o_certificado_do_contribuinte()
        {
            // Expected thumbprint: the PKCS#12 file configured in this Enviar, opened with
            // Auxiliar.PIN.
            string certificado = X509CertificateLoader.LoadPkcs12FromFile(enviar.CaminhoCertificado, Auxiliar.PIN).GetCertHashString();

            Assert.Equal(certificado, await CertificadoApresentado(() => Task.Run(() => enviar.Consultar("0000.0000", UF, Ambiente))));
            // The listener never answers HTTP, so the object call fails; Record.ExceptionAsync
            // swallows that, since only the presented certificate is compared.
            Assert.Equal(certificado, await CertificadoApresentado(() => Record.ExceptionAsync(() => enviar.ConsultarPendenciasContribuinteObjeto("255555555", UF, Ambiente))));
        }

        [Fact]
        public void Recibo_desconhecido_volta_como_erro_do_servico()
        {
            FiscoResposta resposta = enviar.Consultar("0000.0000", UF, Ambiente);
            // Code 1 here is the service's error for an unknown receipt, with "(Erro ao enviar)"
            // appended to the description.
            Assert.Equal(1, resposta.Codigo);
            Assert.Equal("Recibo não encontrado: 0000.0000(Erro ao enviar)", resposta.CodigoDescricao);

            Assert.Equal(1, enviar.ConsultarHistoricoArquivo("0000.0000", UF, Ambiente).SituacaoOperacaoCodigo);
        }

        [Fact]
        public void Arquivo_sem_certificado_e_recusado()
        {
            // Sem certificado nesta Enviar: o do envio anterior, que ficou em clsObjetos, não assina
            EnviarReducaoZ();
            // A null path with no serial makes the next file go unsigned.
            enviar.CaminhoCertificado = null;

            FiscoResposta resposta = enviar.EnviarConsultarReducaoZ(Auxiliar.NovaReducaoZ(), "", UF, Ambiente);

            Assert.Equal(Rejeitado, resposta.Codigo);
            Assert.Equal("Arquivo sem assinatura digital", resposta.Mensagem);

            // Um serial que não está no repositório é erro, não um envio sem assinatura
            enviar.SerialCertificado = "00DEADBEEF";
            resposta = enviar.EnviarConsultarReducaoZ(Auxiliar.NovaReducaoZ(), "", UF, Ambiente);
            // Code 999 with the serial in the message, not Rejeitado.
            Assert.Equal(999, resposta.Codigo);
            Assert.Equal("Certificado de serial 00DEADBEEF não encontrado.", resposta.Mensagem);
        }

        [Fact]
        public void Servico_que_nao_responde_da_codigo_999()
        {
            string url = Environment.GetEnvironmentVariable(ServicoBlocoX.Variavel);
            // A free port where nothing listens makes the call fail to connect.
            Environment.SetEnvironmentVariable(ServicoBlocoX.Variavel, ServicoBlocoX.UrlLivre());
            try
            {
                FiscoResposta resposta = enviar.Consultar("0000.0000", UF, Ambiente);
                // Connection failure comes back as code 999 with a non-empty message, not an
                // exception.
                Assert.Equal(999, resposta.Codigo);
                Assert.False(string.IsNullOrEmpty(resposta.Mensagem));
            }
            finally
            {
                Environment.SetEnvironmentVariable(ServicoBlocoX.Variavel, url);
            }
        }
    }
}
