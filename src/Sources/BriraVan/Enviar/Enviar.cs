using BriraVan.Basicos;
using BriraVan.WebService;
using BriraVan.XML;
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace BriraVan
{
    /// <summary>
    /// Every method returning a response catches all exceptions and returns Codigo 999 with the
    /// exception message and an empty Recibo. The export methods return false instead.
    /// ConsultarPendenciasContribuinteObjeto lets exceptions reach the caller through its Task.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Enviar : iEnviar
	{

        #region Propriedades
        public string PastaDestinoXml { set; get; }

        public string PastaDestinoRecibo { set; get; }

        /// <summary>
        /// When set, the certificate is looked up by this serial and CaminhoCertificado is ignored.
        /// </summary>
        public string SerialCertificado { set; get; }

        public string CertificadoPIN { set; get; }

        /// <summary>
        /// Milliseconds, given the 60-second default applied in SetConfig.
        /// </summary>
        public int Timeout { set; get; }

        public Basicos.Proxy Proxy { set; get; }

        /// <summary>
        /// Nessa propriedade caso o certificado seja utilizado de um HSM(Ex.: OpenSC) opcional o uso do parâmetro SerialCertificado
        /// </summary>
        public string CaminhoCertificado { set; get; }
        #endregion

        #region Construtor

        /// <summary>
        /// Método construtor
        /// </summary>
        public Enviar()
		{ 
			// Must name an existing folder before any call, because SetConfig throws otherwise.
			PastaDestinoXml = string.Empty;
			SerialCertificado = string.Empty;
			CertificadoPIN = string.Empty;
            Proxy = new Proxy();		
		}
        #endregion

		/// <summary>
        /// Método de envio da redução z para a Webservice
		/// </summary>
		/// <param name="ReducaoZ">Dados da Redução Z</param>
		/// <returns></returns>
		private FiscoResposta EnviarReducaoZ(FiscoReducaoZ ReducaoZ, int cUF, enumTpAmb eTpAmb)
		{
			FiscoResposta Resposta = new FiscoResposta();

				try
				{
					// Configura a DLL para usar o certificado
					SetConfig();

					//// Gera o XML conforme a empresa e a redução z
					clsGerarXML gerarXML = new clsGerarXML();
					// Generation comes first, then validation and signing of that same file, then
					// the send. The service receives the file at sDirArqXML.
					gerarXML.GerarXMLReducaoZ(ReducaoZ);

					// Schemas are resolved against the process working directory, not the assembly
					// folder. Changing the working directory makes validation fail.
					String arqXSD = Path.Combine(Environment.CurrentDirectory, "ReducaoZ.xsd");
					new clsValidar { ArquivoSchema = arqXSD, TagAssinatura = "ReducaoZ" }.ValidarAssinarXML(gerarXML.sDirArqXML);

					// Cria a instancia do WebService
					clsWebService webService = new clsWebService(cUF,eTpAmb);

					// Envia o XML para a Webservice e retorna o XML de Retorno
					Resposta = webService.Enviar(gerarXML.sDirArqXML);

					return Resposta;
				}
				catch (Exception ex)
				{
					// Only the fresh instance reaches here, so the web service's response never
					// carries these error fields.
					Resposta.Codigo = 999;
					Resposta.Mensagem = ex.Message;
					Resposta.Recibo = string.Empty;
					return Resposta;
				}

			
		}


        /// <summary>
        /// Método de envio da redução z para a Webservice
        /// </summary>
        /// <param name="ReducaoZ">Dados da Redução Z</param>
        /// <returns></returns>
        public FiscoResposta EnviarConsultarReducaoZ(FiscoReducaoZ ReducaoZ, string nrRecibo, int cUF, enumTpAmb eTpAmb)
		{
			// Verifica se foi passado algum recibo
			if (string.IsNullOrEmpty(nrRecibo))
			{
				// Envia redução z normalmente
				return EnviarReducaoZ(ReducaoZ, cUF, eTpAmb);
			}
			else 
			{
				// A non-empty recibo only queries its processing status. ReducaoZ is then ignored
				// and nothing is sent.
				return Consultar(nrRecibo, cUF, eTpAmb);
			}
		}

		/// <summary>
		/// Método de envio do estoque para a Webservice
		/// </summary>
		/// <param name="Estoque">Dados do Estoque</param>
		/// <returns></returns>
		public FiscoResposta EnviarConsultarEstoque(FiscoEstoque Estoque, string nrRecibo, int cUF, enumTpAmb eTpAmb)
		{
			// Verifica se foi passado algum recibo
			if (string.IsNullOrEmpty(nrRecibo))
			{
				// Envia o estoque normalmente
				return EnviarEstoque(Estoque, cUF, eTpAmb);
			}
			else
			{
				// Same rule as for Redução Z: with a recibo, Estoque is ignored.
				return Consultar(nrRecibo, cUF, eTpAmb);
			}
		}

		/// <summary>
		/// Método de envio do arquivo do requisito XXVI para a Webservice
		/// </summary>
		/// <param name="caminhoPastaRequisitos">Pasta com os arquivos do requisito</param>
		/// <returns></returns>
		public FiscoResposta EnviarRequisitoXXVI(string caminhoPastaRequisitos, int cUF, enumTpAmb eTpAmb, bool enviarArquivo)
		{
			FiscoResposta Resposta = new FiscoResposta();

			try
			{
				// Configura a DLL para usar o certificado
				SetConfig();

				// The name is DateTime.Now in the current culture's format with '/', ':' and
				// spaces removed. Any other separators survive. Two calls in the same second
				// collide, and CreateFromDirectory then throws because the zip exists, giving
				// Codigo 999.
				string sArquivoZIP = DateTime.Now.ToString().Replace("/", "").Replace(":", "").Replace(" ", "") + ".zip";
				// This folder lives under the working directory and is created on first use.
				string sArqDestinoZIP = Path.Combine(Environment.CurrentDirectory + @"/ARQ_REQUISITO_XXVI" , sArquivoZIP);

				if (!Directory.Exists(Path.GetDirectoryName(sArqDestinoZIP)))
					Directory.CreateDirectory(Path.GetDirectoryName(sArqDestinoZIP));

				//Cria o ZIP
                ZipFile.CreateFromDirectory(caminhoPastaRequisitos, sArqDestinoZIP);

				// The zip is built and kept even when not sent. In that case only LocalArquivoZip
				// is filled on an otherwise empty response.
				if (enviarArquivo)
				{
					//// Gera o XML conforme a empresa e a redução z
					clsGerarXML gerarXML = new clsGerarXML();
					gerarXML.GerarArquivoZip(sArqDestinoZIP);

					// Cria a instancia do WebService
					clsWebService webService = new clsWebService(cUF, eTpAmb);

					// Envia o XML para a Webservice e retorna o XML de Retorno
					Resposta = webService.Enviar(gerarXML.sDirArqXML);
				}

				Resposta.LocalArquivoZip = sArqDestinoZIP;
				return Resposta;
			}
			catch (Exception ex)
			{
				Resposta.Codigo = 999;
				Resposta.Mensagem = ex.Message;
				Resposta.Recibo = string.Empty;
				return Resposta;
			}


		}

		/// <summary>
		/// Method related with the io of the file
		/// </summary>
		/// <param name="ReducaoZ"></param>
		/// <param name="CaminhoExportar"></param>
		/// <param name="CodigoFilial"></param>
		/// <param name="CodigoCaixa"></param>
		/// <param name="DataMovimento"></param>
		/// <returns></returns>
		public bool GerarExportarArquivoReducaoZ(FiscoReducaoZ ReducaoZ, string CaminhoExportar, long CodigoFilial, long CodigoCaixa, string DataMovimento)
		{
			// Configura a DLL para usar o certificado
			try
			{
				SetConfig();
				clsGerarXML gerarXML = new clsGerarXML();
				gerarXML.GerarXMLReducaoZ(ReducaoZ);
				String arqXSD = Path.Combine(Environment.CurrentDirectory, "ReducaoZ.xsd");

				new clsValidar { ArquivoSchema = arqXSD, TagAssinatura = "ReducaoZ" }.ValidarAssinarXML(gerarXML.sDirArqXML);

				//Criar arquivo com as caracteristicas informadas pelo usuario.
				string curFile = "ReducaoZ-" + DataMovimento.ToDate("yyyy-MM-dd")+".xml";

				// The layout is CaminhoExportar/ReducaoZExportados/<filial>/<caixa>/.
				if (Directory.Exists(Path.Combine(CaminhoExportar, "ReducaoZExportados")))
				{
					if (!Directory.Exists(Path.Combine(CaminhoExportar, "ReducaoZExportados", CodigoFilial.ToString(), CodigoCaixa.ToString())))
					{
						Directory.CreateDirectory(Path.Combine(CaminhoExportar, "ReducaoZExportados", CodigoFilial.ToString(), CodigoCaixa.ToString()));
					}
				}
				else
				{
					Directory.CreateDirectory(Path.Combine(CaminhoExportar, "ReducaoZExportados", CodigoFilial.ToString(), CodigoCaixa.ToString()));
				}
				// A second export for the same DataMovimento overwrites the earlier file.
				File.Copy(gerarXML.sDirArqXML, Path.Combine(CaminhoExportar, "ReducaoZExportados", CodigoFilial.ToString(), CodigoCaixa.ToString(), curFile), true);
				// The temporary XML is removed only after the copy succeeds. A failed copy leaves
				// it in place.
				File.Delete(gerarXML.sDirArqXML);

				//Remove o arquivo criado para no final o control retornar o caminho correto.
				return true;
			}
			catch (Exception)
			{
				// Any failure, including those from SetConfig, returns false with no message.
				return false;
			}
		}

		/// <summary>
		/// Method related with the io of the file
		/// </summary>
		/// <param name="Estoque"></param>
		/// <param name="CaminhoExportar"></param>
		/// <param name="CodigoFilial"></param>
		/// <param name="DataMovimento"></param>
		/// <returns></returns>
		public bool GerarExportarArquivoEstoque(FiscoEstoque Estoque, string CaminhoExportar, long CodigoFilial,  string DataMovimento)
		{
			// Configura a DLL para usar o certificado
			try
			{
				SetConfig();
				clsGerarXML gerarXML = new clsGerarXML();
				gerarXML.GerarXMLEstoque(Estoque);

				String arqXSD = Path.Combine(Environment.CurrentDirectory, "Estoque.xsd");
				new clsValidar { ArquivoSchema = arqXSD, TagAssinatura = "Estoque" }.ValidarAssinarXML(gerarXML.sDirArqXML);

				//Criar arquivo com as caracteristicas informadas pelo usuario.
				string curFile = "Estoque-" + DataMovimento.ToDate("yyyy-MM-dd") + ".xml";

				// The layout is CaminhoExportar/EstoqueExportados/<filial>/, with no caixa level.
				if (Directory.Exists(Path.Combine(CaminhoExportar, "EstoqueExportados")))
				{
					if (!Directory.Exists(Path.Combine(CaminhoExportar, "EstoqueExportados", CodigoFilial.ToString())))
					{
						Directory.CreateDirectory(Path.Combine(CaminhoExportar, "EstoqueExportados", CodigoFilial.ToString()));
					}
				}
				else
				{
					Directory.CreateDirectory(Path.Combine(CaminhoExportar, "EstoqueExportados", CodigoFilial.ToString()));
				}
				// Overwrites an earlier export for the same DataMovimento.
				File.Copy(gerarXML.sDirArqXML, Path.Combine(CaminhoExportar, "EstoqueExportados", CodigoFilial.ToString(), curFile), true);
				File.Delete(gerarXML.sDirArqXML);

				//Remove o arquivo criado para no final o control retornar o caminho correto.
				return true;
			}
			catch (Exception)
			{
				// Any failure, including those from SetConfig, returns false with no message.
				return false;
			}
		}


        /// <summary>
        /// Envia o Estoque pra webservice
        /// ESTOQUE DE PRODUTOS, ESTOQUE DE MATÉRIA-PRIMA E PRODUTOS INTERMEDIÁRIOS,EMBALAGENS,MATERIAIS DE EMBALAGEM E OUTROS INSUMOS, PRODUTOS / MATÉRIAS-PRIMAS / EMBALAGENS EM PROCESSO / SERVIÇOS EM EXECUÇÃO, PRODUTOS ACABADOS
        /// </summary>
        /// <param name="Estoque">Dados do Estoque</param>
        /// <returns></returns>
        public FiscoResposta EnviarEstoque(FiscoEstoque Estoque, int cUF, enumTpAmb eTpAmb)
		{
			FiscoResposta Resposta = new FiscoResposta();

			try
			{
				// Configura a DLL para usar o certificado
				SetConfig();

				// Gera o XML conforme a empresa e o produto
				clsGerarXML gerarXML = new clsGerarXML();
				gerarXML.GerarXMLEstoque(Estoque);

				String arqXSD = Path.Combine(Environment.CurrentDirectory, "Estoque.xsd");
				new clsValidar { ArquivoSchema = arqXSD, TagAssinatura = "Estoque" }.ValidarAssinarXML(gerarXML.sDirArqXML);

				// Cria a instancia do WebService
				clsWebService webService = new clsWebService(cUF, eTpAmb);

				// Envia o XML para a Webservice e retorna o XML de Retorno
				Resposta = webService.Enviar(gerarXML.sDirArqXML);
				// The generated file is kept and its path is handed back. The Redução Z send does
				// not do this.
				Resposta.CaminhoXML = gerarXML.sDirArqXML;

				return Resposta;
			}
			catch (Exception ex)
			{
				Resposta.Codigo = 999;
				Resposta.Mensagem = ex.Message;
				Resposta.Recibo = string.Empty;
				return Resposta;
			}

		}


		/// <summary>
		/// Método de consulta para a Webservice
		/// </summary>
		/// <param name="Recibo">Recibo da consulta</param>  
		/// <returns></returns>
		public FiscoResposta Consultar(string Recibo, int cUF, enumTpAmb eTpAmb)
		{
			FiscoResposta Resposta = new FiscoResposta();

			try
			{
				SetConfig();

				Manutencao Manutencao = new Manutencao();

				// Recibo da Redução Z, caracteres separados por "."
				Manutencao.Mensagem.Recibo = Recibo;

				// Gera o XML de Manutência
				clsGerarXML gerarXML = new clsGerarXML();
				// The operation name selects the Manutencao variant. Consultar, Reprocessar and
				// Cancelar all share blocoxmanutencao.xsd.
				gerarXML.GerarXmlManutencao(Manutencao, "ConsultarProcessamentoArquivo");

				// Valida com o Schema
				new clsValidar { ArquivoSchema = Path.Combine(Environment.CurrentDirectory, "blocoxmanutencao.xsd"), TagAssinatura = "Manutencao" }.ValidarAssinarXML(gerarXML.sDirArqXML);

				// Pega o InnerXml pois o Assinar adiciona o XmlDeclaration + XmlComments
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.PreserveWhitespace = false;
				doc.Load(gerarXML.sDirArqXML);

				// Envia o XML para a Webservice e retorna o XML de Retorno
				clsWebService webService = new clsWebService(cUF, eTpAmb);
				// Both the signed XML text and the file path are passed. The file is deleted only
				// if this call returns without an exception.
				Resposta = webService.Consultar(doc.InnerXml, gerarXML.sDirArqXML);

				// Apaga o arquivo temporario
				File.Delete(gerarXML.sDirArqXML);

				return Resposta;
			}
			catch (Exception ex)
			{
				Resposta.Codigo = 999;
				Resposta.Mensagem = ex.Message;
				Resposta.Recibo = string.Empty;
				return Resposta;
			}
		}

        /// <summary>
        /// Método de consulta de Pendências para a Webservice
        /// </summary>
        /// <param name="iEContribuinte">Inscrição estadual do contribuinte</param>  
        /// <returns></returns>
        public FiscoResposta ConsultarPendenciasContribuinte(string iEContribuinte, int cUF, enumTpAmb eTpAmb)
        {
            FiscoResposta Resposta = new FiscoResposta();

            try
            {
                SetConfig();

                // Gera o XML de Manutência
                clsGerarXML gerarXML = new clsGerarXML();
                gerarXML.GerarXMLPendenciasContribuinte(iEContribuinte);

                // Valida com o Schema
                new clsValidar { ArquivoSchema = Path.Combine(Environment.CurrentDirectory, "blocoxconsultarpendenciascontribuinte.xsd"), TagAssinatura = "ConsultarPendenciasContribuinte" }.ValidarAssinarXML(gerarXML.sDirArqXML);

                // Pega o InnerXml pois o Assinar adiciona o XmlDeclaration + XmlComments
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.PreserveWhitespace = false;
                doc.Load(gerarXML.sDirArqXML);

                // Envia o XML para a Webservice e retorna o XML de Retorno
                clsWebService webService = new clsWebService(cUF, eTpAmb);
                // Unlike Consultar, the temporary file is left on disk.
                Resposta = webService.ConsultarPendencias(doc.InnerXml, gerarXML.sDirArqXML);

                return Resposta;
            }
            catch (Exception ex)
            {
                Resposta.Codigo = 999;
                Resposta.Mensagem = ex.Message;
                Resposta.Recibo = string.Empty;
                return Resposta;
            }
        }

        /// <summary>
        /// Método de consulta de Pendências para a Webservice
        /// </summary>
        /// <param name="iEContribuinte">Inscrição estadual do contribuinte</param>  
        /// <returns></returns>
        public async Task<RespostaConsultarPendenciasContribuinte> ConsultarPendenciasContribuinteObjeto(string iEContribuinte, int cUF, enumTpAmb eTpAmb)
        {
            // Nothing is caught here. A failure in SetConfig, generation, validation or the call
            // surfaces as a faulted Task when awaited. The steps before the await run
            // synchronously on the caller's thread.
            SetConfig();

            // Gera o XML de Manutência
            clsGerarXML gerarXML = new clsGerarXML();
            gerarXML.GerarXMLPendenciasContribuinte(iEContribuinte);

            // Valida com o Schema
            new clsValidar { ArquivoSchema = Path.Combine(Environment.CurrentDirectory, "blocoxconsultarpendenciascontribuinte.xsd"), TagAssinatura = "ConsultarPendenciasContribuinte" }.ValidarAssinarXML(gerarXML.sDirArqXML);

            // Pega o InnerXml pois o Assinar adiciona o XmlDeclaration + XmlComments
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            doc.Load(gerarXML.sDirArqXML);

            // Envia o XML para a Webservice e retorna o XML de Retorno
            clsWebService webService = new clsWebService(cUF, eTpAmb);
            return await webService.ConsultarPendencias(doc.InnerXml);
        }


        /// <summary>
        /// Método de Reprocessamento de arquivo enviado para a Webservice
        /// </summary>
        /// <param name="Recibo">Recibo do envio do arquivo</param>  
        /// <returns></returns>
        public FiscoResposta Reprocessar(string Recibo, string Motivo, int cUF, enumTpAmb eTpAmb)
        {
            FiscoResposta Resposta = new FiscoResposta();

            try
            {
                SetConfig();

                Manutencao Manutencao = new Manutencao();
                
                Manutencao.Mensagem.Recibo = Recibo;
                // Motivo goes into the same Manutencao message as the recibo.
                Manutencao.Mensagem.Motivo = Motivo;

                // Gera o XML de Manutência
                clsGerarXML gerarXML = new clsGerarXML();
                gerarXML.GerarXmlManutencao(Manutencao, "ReprocessarArquivo");

                // Valida com o Schema
                new clsValidar { ArquivoSchema = Path.Combine(Environment.CurrentDirectory, "blocoxmanutencao.xsd"), TagAssinatura = "Manutencao" }.ValidarAssinarXML(gerarXML.sDirArqXML);

                // Pega o InnerXml pois o Assinar adiciona o XmlDeclaration + XmlComments
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.PreserveWhitespace = false;
                doc.Load(gerarXML.sDirArqXML);

                // Envia o XML para a Webservice e retorna o XML de Retorno
                clsWebService webService = new clsWebService(cUF, eTpAmb);
                // Only the XML text is sent. The temporary file stays and its path is not
                // returned.
                Resposta = webService.ReprocessarArquivo(doc.InnerXml);

                return Resposta;
            }
            catch (Exception ex)
            {
                Resposta.Codigo = 999;
                Resposta.Mensagem = ex.Message;
                Resposta.Recibo = string.Empty;
                return Resposta;
            }
        }

        /// <summary>
        /// Método de Cancelamento de arquivo enviado para a Webservice
        /// </summary>
        /// <param name="Recibo">Recibo do envio do arquivo</param>  
        /// <returns></returns>
        public FiscoResposta CancelarArquivo(string Recibo, string Motivo, int cUF, enumTpAmb eTpAmb)
        {
            FiscoResposta Resposta = new FiscoResposta();

            try
            {
                SetConfig();

                Manutencao Manutencao = new Manutencao();

                Manutencao.Mensagem.Recibo = Recibo;
                Manutencao.Mensagem.Motivo = Motivo;

                // Gera o XML de Manutência
                clsGerarXML gerarXML = new clsGerarXML();
                gerarXML.GerarXmlManutencao(Manutencao, "CancelarArquivo");

                // Valida com o Schema
                new clsValidar { ArquivoSchema = Path.Combine(Environment.CurrentDirectory, "blocoxmanutencao.xsd"), TagAssinatura = "Manutencao" }.ValidarAssinarXML(gerarXML.sDirArqXML);

                // Pega o InnerXml pois o Assinar adiciona o XmlDeclaration + XmlComments
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.PreserveWhitespace = false;
                doc.Load(gerarXML.sDirArqXML);

                // Envia o XML para a Webservice e retorna o XML de Retorno
                clsWebService webService = new clsWebService(cUF, eTpAmb);
                Resposta = webService.CancelarArquivo(doc.InnerXml);
                // The signed request file is kept and its path returned.
                Resposta.CaminhoXML = gerarXML.sDirArqXML;

                return Resposta;
            }
            catch (Exception ex)
            {
                Resposta.Codigo = 999;
                Resposta.Mensagem = ex.Message;
                Resposta.Recibo = string.Empty;
                return Resposta;
            }
        }

        /// <summary>
        /// Consultar o Historico  baseado no recibo.
        /// </summary>
        /// <returns></returns>
        public FiscoRespostaConsultarHistoricoArquivo ConsultarHistoricoArquivo(string hashRecibo, int cUF, enumTpAmb eTpAmb)
        {
            FiscoRespostaConsultarHistoricoArquivo Resposta = new FiscoRespostaConsultarHistoricoArquivo();

            try
            {
                SetConfig();

                FiscoConsultaHistorico historico = new FiscoConsultaHistorico();

                historico.Mensagem.Recibo = hashRecibo;

                // Gera o XML de Manutência
                clsGerarXML gerarXML = new clsGerarXML();
                gerarXML.GerarXMLConsultaHistorico(historico);

                // Valida com o Schema
                new clsValidar { ArquivoSchema = Path.Combine(Environment.CurrentDirectory, "ConsultaHistorico.xsd"), TagAssinatura = "ConsultarHistoricoArquivo" }.ValidarAssinarXML(gerarXML.sDirArqXML);

                // Envia o XML para a Webservice e retorna o XML de Retorno
                clsWebService webService = new clsWebService(cUF, eTpAmb);

                // Pega o InnerXml pois o Assinar adiciona o XmlDeclaration + XmlComments
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.PreserveWhitespace = false;
                doc.Load(gerarXML.sDirArqXML);

                // Failures are reported in SituacaoOperacaoCodigo and SituacaoOperacaoDescricao,
                // not Codigo.
                Resposta = webService.ConsultarHistoricoRecibo(doc.InnerXml);

                return Resposta;
            }
            catch (Exception ex)
            {
                Resposta.SituacaoOperacaoCodigo = 999;
                Resposta.SituacaoOperacaoDescricao = ex.Message;
                return Resposta;
            }
        }

        /// <summary>
        /// Método de configuração da DLL
        /// </summary>
        private void SetConfig()
		{
			// Se a pasta não existir, gera uma exceção
			if (!Directory.Exists(PastaDestinoXml))
			{
				// Every caller except ConsultarPendenciasContribuinteObjeto runs this inside its
				// try, so a missing folder becomes a 999 response or false.
				throw new Exception("Pasta de destino dos XMLs não encontrada. \nCaminho: " + PastaDestinoXml);
			}

			// Se o timeout for 0, define como 60 segundos como padrão
			if (Timeout == 0)
			{
				// Written back to the property, so later calls see 60000 instead of zero.
				Timeout = 60000;
			}

            //seta as configurações na dll
			Basicos.clsObjetos.FolderXml = PastaDestinoXml;
            // These are static fields of clsObjetos, shared by the whole process. The last
            // SetConfig from any Enviar instance wins, certificate included.
            Basicos.clsObjetos.ConfigProxy = Proxy;
            Basicos.clsObjetos.CertificadoPIN = CertificadoPIN;
            Basicos.clsObjetos.Timeout = Timeout;

			try
			{
                // With a serial, the certificate is found by serial and CaminhoCertificado is not
                // passed. Without one, CaminhoCertificado is used.
                if (!string.IsNullOrEmpty(SerialCertificado))
                {
                    clsCertificado certificado = new clsCertificado();
                    Basicos.clsObjetos.x509Cert = certificado.GetCertificado(SerialCertificado, "");
                    }
                else
                {
                    clsCertificado certificado = new clsCertificado();
                    Basicos.clsObjetos.x509Cert = certificado.GetCertificado(SerialCertificado, CaminhoCertificado);
				}
			}
			catch (CertificadoNotFoundException) when (string.IsNullOrEmpty(SerialCertificado))
			{
				// Sem certificado informado, segue sem assinar e sem o de uma configuração anterior
				Basicos.clsObjetos.x509Cert = null;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
