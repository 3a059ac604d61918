/*
 * Sends fiscal XML files to a SOAP web service and turns the replies into result objects. The
 * constructor fixes the endpoint URL and environment once, from a UF code and an environment
 * variable. Each public operation builds an envelope in one of two ways: it puts escaped XML text
 * into a pXml element, or it zips a file and sends it as Base64. It then posts the envelope
 * through RequestWebService with the shared certificate in Basicos.clsObjetos.x509Cert and takes
 * the result element out of the SOAP reply. LerXML picks a reader by operation type; the reader
 * can save the reply next to the input file and copies codes, descriptions and receipts into a
 * FiscoResposta.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;
using BriraVan.XML;

namespace BriraVan.WebService
{
    /// <summary>
    /// Each instance is bound to one URL and environment, chosen in the constructor and never
    /// changed by any method, so a client for another UF or environment needs a new instance.
    /// </summary>
    class clsWebService
    {
        /// <summary>
        /// Read by Validar to decide whether the service-side checks are requested.
        /// </summary>
        BriraVan.Basicos.enumTpAmb eTpAmb;
        /// <summary>
        /// Target of every request, including the action suffix that RequestWebService puts into
        /// the Content-Type header.
        /// </summary>
        string sURL = string.Empty;
        CookieContainer cookies = new CookieContainer();

        public clsWebService(int _cUF, BriraVan.Basicos.enumTpAmb _eTpAmb)
        {
            // clsWSDL throws if the UF code has no registered entry, so an unknown UF fails here,
            // before any URL is chosen.
            clsWSDL objWSDL = new clsWSDL(_cUF);
            eTpAmb = _eTpAmb;
            if (_eTpAmb == Basicos.enumTpAmb.Homologacao)
            {
                sURL = objWSDL.UrlWebService.urlHomologacao;
            }
            else
            {
                sURL = objWSDL.UrlWebService.urlProducao;
            }

            // Aponta para outro servidor (ex.: o substituto em stubs/) quando definido
            sURL = Environment.GetEnvironmentVariable("BRIRAVAN_URL_WEBSERVICE") ?? sURL;

            // Trim makes a URL made only of spaces count as missing, so the exception is raised
            // here and not later at HttpWebRequest.Create.
            if (sURL.Trim() == "")
            {
                throw new Exception("Não foi encontrada a URL do WebService no ambiente de " + _eTpAmb.ToString() + " para a uf " + _cUF.ToString() + ".");
            }
        }

        /// <summary>
        /// Posts the file's XML as escaped text to the Validar operation and reads the reply with
        /// the same reader used for sent files.
        /// </summary>
        public FiscoResposta Validar(string sDirArqXML)
        {
            string Xml = string.Empty;
            bool ValidarPafEcf = true;
            bool ValidarEcf = true;

            // In homologation both service-side checks are turned off; in any other environment
            // both stay true.
            if (eTpAmb == Basicos.enumTpAmb.Homologacao)
            {
                ValidarPafEcf = false;
                ValidarEcf = false;
            }

            XmlDocument soapEnvelope = CreateSoapEnvelopeValidar(sDirArqXML, ValidarPafEcf, ValidarEcf);
            Xml = RequestWebService(soapEnvelope, "Validar", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);
            // InnerXml keeps the child markup of ValidarResponse, while the other operations take
            // InnerText. If the tag is missing, Item(0) returns null and this line throws
            // NullReferenceException.
            Xml = doc.GetElementsByTagName("ValidarResponse").Item(0).InnerXml;

            // Validar falls to the default branch of LerXML (LerXMLReducao). The reply is saved
            // beside the input: "rz.xml" becomes "rz-validar.xml". Replace changes every ".xml" in
            // the path, including any in folder names.
            return LerXML(Xml, Basicos.enumTpOperacao.Validar, sDirArqXML.Replace(".xml", "-validar.xml"));
        }

        /// <summary>
        /// Zips the file, sends it as Base64 and reads the unescaped result text that InnerText
        /// returns.
        /// </summary>
        public FiscoResposta Enviar(string sDirArqXML)
        {
            string Xml = string.Empty;

            XmlDocument soapEnvelope = CreateSoapEnvelopeTransmitirArquivo(sDirArqXML);
            Xml = RequestWebService(soapEnvelope, "TransmitirArquivo", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);
            Xml = doc.GetElementsByTagName("TransmitirArquivoResponse").Item(0).InnerText;

            sDirArqXML = sDirArqXML.Replace(".xml", "-transmitir.xml");

            var retorno = LerXML(Xml, Basicos.enumTpOperacao.EnvioReducaoZ, sDirArqXML);

            // Set after LerXML so the caller gets the requested "-transmitir.xml" path, even when
            // the reader saved under another name.
            retorno.CaminhoXML = sDirArqXML;
            return retorno;
        }

        /// <summary>
        /// xmlManutencao is escaped XML text sent in pXml. The reply is read as a maintenance
        /// status and saved as "-result.xml".
        /// </summary>
        public FiscoResposta Consultar(string xmlManutencao, string sDirArqXML)
        {
            string xml = string.Empty;

            XmlDocument soapEnvelope = CreateSoapEnvelopeConsultar(xmlManutencao);
            xml = RequestWebService(soapEnvelope, "ConsultarProcessamentoArquivo", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(xml);

            xml = doc.GetElementsByTagName("ConsultarProcessamentoArquivoResult").Item(0).InnerText;
            sDirArqXML = sDirArqXML.Replace(".xml", "-result.xml");
            var retorno = LerXML(xml, Basicos.enumTpOperacao.ConsultaArquivo, sDirArqXML);

            // This replaces the CaminhoXML that LerXMLConsulta set on success with the requested
            // path, and also fills it when the service returned an error code.
            retorno.CaminhoXML = sDirArqXML;
            return retorno;
        }

        /// <summary>
        /// Synchronous variant: it returns the general FiscoResposta, saves the reply and keeps the
        /// raw result XML in Mensagem.
        /// </summary>
        public FiscoResposta ConsultarPendencias(string xmlPendencia, string sDirArqXML)
        {
            sDirArqXML = sDirArqXML.Replace(".xml", "-result.xml");
            var xmlFisco = ConsultarPendenciasXML(xmlPendencia);

            var retorno = LerXML(xmlFisco, Basicos.enumTpOperacao.ConsultarPendenciasContribuinte, sDirArqXML);

            retorno.CaminhoXML = sDirArqXML;
            return retorno;
        }
                
        /// <summary>
        /// Asynchronous overload: it skips saving and the FiscoResposta mapping, and returns the
        /// reply deserialized straight into its typed class.
        /// </summary>
        public async System.Threading.Tasks.Task<BriraVan.XML.RespostaConsultarPendenciasContribuinte> ConsultarPendencias(string xmlPendencia)
        {
            var xml = await ConsultarPendenciasXMLAsync(xmlPendencia);
            return Basicos.clsFuncoes.ParseXmlToObject<BriraVan.XML.RespostaConsultarPendenciasContribuinte>(xml);
        }

        /// <summary>
        /// Same envelope and extraction as ConsultarPendenciasXML, but the request uses the
        /// awaitable path.
        /// </summary>
        private async System.Threading.Tasks.Task<string> ConsultarPendenciasXMLAsync(string xmlPendencia)
        {
            string xmlReturn = string.Empty;

            XmlDocument soapEnvelope = CreateSoapEnvelopeConsultarPendencias(xmlPendencia);
            xmlReturn = await RequestWebServiceContribuinteAsync(soapEnvelope, "ConsultarPendenciasContribuinte", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(xmlReturn);

            // InnerText unescapes the result element, so the caller gets a plain XML string it can
            // parse.
            return doc.GetElementsByTagName("ConsultarPendenciasContribuinteResult").Item(0).InnerText;
        }

        private string ConsultarPendenciasXML(string xmlPendencia)
        {
            string xmlReturn = string.Empty;

            XmlDocument soapEnvelope = CreateSoapEnvelopeConsultarPendencias(xmlPendencia);
            xmlReturn = RequestWebService(soapEnvelope, "ConsultarPendenciasContribuinte", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(xmlReturn);

            return doc.GetElementsByTagName("ConsultarPendenciasContribuinteResult").Item(0).InnerText;
        }

        /// <summary>
        /// Passes no save path, so LerXMLConsulta does not write the reply to disk.
        /// </summary>
        public FiscoResposta ReprocessarArquivo(string xmlManutencao)
        {
            string Xml = string.Empty;

            XmlDocument soapEnvelope = CreateSoapEnvelopeReprocessarArquivo(xmlManutencao);
            Xml = RequestWebService(soapEnvelope, "ReprocessarArquivo", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(Xml);

            Xml = doc.GetElementsByTagName("ReprocessarArquivoResult").Item(0).InnerText;
            // The reply is read as a maintenance status, the same shape used by Consultar.
            return LerXML(Xml, Basicos.enumTpOperacao.ConsultaArquivo);
        }

        /// <summary>
        /// Same flow as ReprocessarArquivo, with only the service operation name changed.
        /// </summary>
        public FiscoResposta CancelarArquivo(string xmlManutencao)
        {
            string Xml = string.Empty;

            XmlDocument soapEnvelope = CreateSoapEnvelopeCancelarArquivo(xmlManutencao);
            Xml = RequestWebService(soapEnvelope, "CancelarArquivo", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(Xml);

            Xml = doc.GetElementsByTagName("CancelarArquivoResult").Item(0).InnerText;
            return LerXML(Xml, Basicos.enumTpOperacao.ConsultaArquivo);
        }

        /// <summary>
        /// Parses the history reply straight into its own result type and skips LerXML and any file
        /// saving.
        /// </summary>
        public FiscoRespostaConsultarHistoricoArquivo ConsultarHistoricoRecibo(string xmlRecibo)
        {

            string Xml = string.Empty;

            XmlDocument soapEnvelope = CreateSoapEnvelopeConsultarHistoricoArquivo(xmlRecibo);
            Xml = RequestWebService(soapEnvelope, "ConsultarHistoricoArquivo", Basicos.clsObjetos.x509Cert);

            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(Xml);

            // This takes the text of the whole Response element, not of an inner Result element as
            // the other operations do.
            Xml = doc.GetElementsByTagName("ConsultarHistoricoArquivoResponse").Item(0).InnerText;
            return Basicos.clsFuncoes.ParseXmlToObject<FiscoRespostaConsultarHistoricoArquivo>(Xml);

        }

        /// <summary>
        /// An empty sDirArqRet means the reply is not written to disk. Validar and EnvioReducaoZ
        /// both fall to the default branch.
        /// </summary>
        private BriraVan.XML.FiscoResposta LerXML(string sXML, Basicos.enumTpOperacao tipoOperacao, string sDirArqRet = "")
        {
            FiscoResposta retorno = new FiscoResposta();

            switch (tipoOperacao)
            {
                case Basicos.enumTpOperacao.ConsultaArquivo:
                    retorno = LerXMLConsulta(sXML, sDirArqRet); break;
                case Basicos.enumTpOperacao.ConsultarPendenciasContribuinte:
                    retorno = LerXMLConsultaPendencias(sXML, sDirArqRet); break;
                default:
                    retorno = LerXMLReducao(sXML, sDirArqRet); break;
            }

            return retorno;
        }

        private BriraVan.XML.FiscoResposta LerXMLConsulta(string sXML, string sDirArqRet = "")
        {
            var retorno = new FiscoResposta();
            // Deserializes first: a reply that does not match RespostaManutencao fails here,
            // before anything is saved.
            var status = Basicos.clsFuncoes.ParseXmlToObject<RespostaManutencao>(sXML);
            var xml = new XmlDocument { PreserveWhitespace = false };
            xml.LoadXml(sXML);

            if (!string.IsNullOrEmpty(sDirArqRet))
            {
                if (File.Exists(sDirArqRet))
                {
                    // Whenever the target exists, the path is swapped for the one the helper
                    // returns, and that new path is the one used to save.
                    sDirArqRet = Basicos.clsFuncoes.RetornaNomeArquivoSemSobrescrever(sDirArqRet);
                }
                xml.Save(sDirArqRet);
            }

            retorno.Mensagem = string.Empty;

            // A positive operation code means the service rejected the request itself. "(Erro ao
            // enviar)" is appended and the Arquivo fields are not read. With 0 or less, the file
            // processing status and receipt are copied.
            if (status.SituacaoOperacaoCodigo > 0)
            {
                retorno.Codigo = status.SituacaoOperacaoCodigo;
                retorno.CodigoDescricao = status.SituacaoOperacaoDescricao + "(Erro ao enviar)";
            }
            else
            {
                retorno.Codigo = status.Arquivo.SituacaoProcessamentoCodigo;
                retorno.CodigoDescricao = status.Arquivo.SituacaoProcessamentoDescricao;
                retorno.Recibo = status.Arquivo.Recibo;
                retorno.CaminhoXML = sDirArqRet;
            }

            return retorno;
        }

        private BriraVan.XML.FiscoResposta LerXMLConsultaPendencias(string sXML, string sDirArqRet = "")
        {
            var retorno = new FiscoResposta();
            var status = Basicos.clsFuncoes.ParseXmlToObject<RespostaConsultarPendenciasContribuinte>(sXML);
            // PreserveWhitespace is true here, unlike the other readers, so the saved copy keeps
            // the reply's layout.
            var xml = new XmlDocument { PreserveWhitespace = true };
            xml.LoadXml(sXML);

            if (!string.IsNullOrEmpty(sDirArqRet))
            {
                if (File.Exists(sDirArqRet))
                {
                    sDirArqRet = Basicos.clsFuncoes.RetornaNomeArquivoSemSobrescrever(sDirArqRet);
                }
                xml.Save(sDirArqRet);
            }

            retorno.Mensagem = string.Empty;
            retorno.Codigo = status.SituacaoOperacaoCodigo;
            // The suffix is added only for positive codes: code 3 with "X" gives "X(Erro ao
            // enviar)", and code 0 leaves "X" unchanged.
            retorno.CodigoDescricao = status.SituacaoOperacaoDescricao + (status.SituacaoOperacaoCodigo > 0 ? "(Erro ao enviar)" : "");
            // Overwrites the empty message set above with the full raw reply, so callers can parse
            // the pending items themselves.
            retorno.Mensagem = sXML;


            return retorno;
        }

        /// <summary>
        /// Reads fields by tag name at any depth, taking the first match of each. Missing tags
        /// leave the FiscoResposta defaults.
        /// </summary>
        private BriraVan.XML.FiscoResposta LerXMLReducao(string sXML, string sDirArqRet = "")
        {
            FiscoResposta retorno = new FiscoResposta();
            XmlDocument xml = new XmlDocument { PreserveWhitespace = false };
            xml.LoadXml(sXML);

            if (sDirArqRet != "")
            {
                if (File.Exists(sDirArqRet))
                {
                    sDirArqRet = Basicos.clsFuncoes.RetornaNomeArquivoSemSobrescrever(sDirArqRet);
                }

                xml.Save(sDirArqRet);
            }

            XmlNodeList codigo = xml.GetElementsByTagName("SituacaoProcessamentoCodigo");
            XmlNodeList descricao = xml.GetElementsByTagName("SituacaoProcessamentoDescricao");
            XmlNodeList mensagem = xml.GetElementsByTagName("Mensagem");
            XmlNodeList recibo = xml.GetElementsByTagName("Recibo");

            if (codigo.Count > 0)
            {
                // Convert.ToInt32 throws FormatException for an empty or non-numeric code, for
                // example "", after the file has already been saved.
                retorno.Codigo = Convert.ToInt32(codigo.Item(0).InnerText);
            }

            if (descricao.Count > 0)
            {
                retorno.CodigoDescricao = descricao.Item(0).InnerText;
            }

            if (mensagem.Count > 0)
            {
                retorno.Mensagem = mensagem.Item(0).InnerText;
            }

            if (recibo.Count > 0)
            {
                retorno.Recibo = recibo.Item(0).InnerText;
            }
            return retorno;
        }

        /// <summary>
        /// Does one blocking POST and returns the raw SOAP reply as a string. Every synchronous
        /// operation in the class uses it.
        /// </summary>
        private string RequestWebService(XmlDocument soapEnvelopeXml, string sAction, X509Certificate2 certificado)
        {
            //Configurações do webservice no cliente
            ServicePointManager.Expect100Continue = true;

            //cria a solicitão WebRequest passando utl do webservice
            var WebRequest = (HttpWebRequest)HttpWebRequest.Create(sURL);

            //Convert o Xml no buffer
            var buffer = Encoding.UTF8.GetBytes(soapEnvelopeXml.OuterXml);

            // The value comes from shared state in Basicos.clsObjetos and is in milliseconds, per
            // HttpWebRequest.Timeout.
            WebRequest.Timeout = Basicos.clsObjetos.Timeout;
            // The action becomes the URL plus "/" plus the operation name, for example
            // "<url>/Validar", inside the Content-Type header.
            WebRequest.ContentType = "text/xml; charset=\"utf-8\"; action=" + sURL + "/" + sAction;
            WebRequest.Method = "POST";
            // The length is the number of UTF-8 bytes, not characters: "ç" counts as 2.
            WebRequest.ContentLength = buffer.Length;

            //Certificado do contribuinte para a autenticação TLS do cliente
            if (certificado != null)
                WebRequest.ClientCertificates.Add(certificado);

            // The body must be fully written and the stream closed before GetResponse, or the
            // request is not complete.
            Stream newStream = WebRequest.GetRequestStream();

            //Grava o stream
            newStream.Write(buffer, 0, buffer.Length);
            newStream.Close();


            //Abre o response
            var strRetorno = ((HttpWebResponse)WebRequest.GetResponse()).GetResponseStream();
            var responseReader = new StreamReader(strRetorno, Encoding.UTF8);
            string soapResult = responseReader.ReadToEnd();

            return soapResult;
        }

        /// <summary>
        /// Same request as RequestWebService, but the stream and response calls are awaited. Only
        /// the asynchronous pending-items query uses it.
        /// </summary>
        private async System.Threading.Tasks.Task<string> RequestWebServiceContribuinteAsync(XmlDocument soapEnvelopeXml, string sAction, X509Certificate2 certificado)
        {
            //Configurações do webservice no cliente
            ServicePointManager.Expect100Continue = true;

            //cria a solicitão WebRequest passando utl do webservice
            var WebRequest = (HttpWebRequest)HttpWebRequest.Create(sURL);

            //Convert o Xml no buffer
            var buffer = Encoding.UTF8.GetBytes(soapEnvelopeXml.OuterXml);

            WebRequest.Timeout = Basicos.clsObjetos.Timeout;
            WebRequest.ContentType = "text/xml; charset=\"utf-8\"; action=" + sURL + "/" + sAction;
            WebRequest.Method = "POST";
            WebRequest.ContentLength = buffer.Length;

            //Certificado do contribuinte para a autenticação TLS do cliente
            if (certificado != null)
                WebRequest.ClientCertificates.Add(certificado);

            Stream newStream = await WebRequest.GetRequestStreamAsync();

            //Grava o stream
            newStream.Write(buffer, 0, buffer.Length);
            newStream.Close();


            //Abre o response
            var strRetorno = ((HttpWebResponse)await WebRequest.GetResponseAsync()).GetResponseStream();
            var responseReader = new StreamReader(strRetorno, Encoding.UTF8);
            string soapResult = await responseReader.ReadToEndAsync();

            return soapResult;
        }

        /// <summary>
        /// Sends a plain GET to the service URL and discards the response. Any failure becomes one
        /// exception that carries the URL and the original message.
        /// </summary>
        private void TestaComunicacao()
        {
            //Se o WebService possui uma página par testar a comunicação
            try
            {
                HttpWebRequest WebRequest = (HttpWebRequest)HttpWebRequest.Create(sURL);
                // This fixed 30 s limit is separate from the shared Timeout used for the SOAP
                // posts.
                WebRequest.Timeout = 30000;//30 segundos
                WebRequest.GetResponse();
            }
            catch (Exception ex)
            {
                throw new Exception("Não foi possivel conectar com o WebService. \nURL: " + sURL + "\nErro: " + ex.Message + "\nVerifique a sua conexão com a internet.");
            }
        }

        /// <summary>
        /// Loads the file from disk, writes it out again without the XML declaration and with
        /// indentation, then embeds it as escaped text.
        /// </summary>
        private XmlDocument CreateSoapEnvelopeValidar(string sDirXML, bool bValidarPafEcf, bool bValidarEcf)
        {
            var soapEnvelopeDocument = new XmlDocument();
            StringBuilder sb = new StringBuilder();
            StringBuilder sbXML = new StringBuilder();



            var xml = new XmlDocument();

            xml.Load(sDirXML);

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.OmitXmlDeclaration = true;
            xmlWriterSettings.Indent = true;
            XmlWriter xmlWriter = XmlWriter.Create(sbXML, xmlWriterSettings);
            xml.Save(xmlWriter);
            xmlWriter.Close();

            // "&" must be replaced first. "a<b" becomes "a&lt;b"; if "&" were replaced after "<",
            // the result would be "a&amp;lt;b".
            sbXML.Replace("&", "&amp;");
            sbXML.Replace("<", "&lt;");
            sbXML.Replace(">", "&gt;");

            // The escaped XML goes inside pXml as text, and the flags are lowercased, "True"
            // becoming "true", to match XML Schema boolean literals.
            sb.AppendFormat(@"<?xml version=""1.0"" encoding=""utf-8""?>
                                                <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
	                                                <soap:Body>
		                                                <Validar xmlns=""http://tempuri.org/"">
			                                                <pXml>{0}</pXml>
			                                                <pValidarPafEcf>{1}</pValidarPafEcf>
			                                                <pValidarEcf>{2}</pValidarEcf>
		                                                </Validar>
	                                                </soap:Body>
                                                </soap:Envelope>", sbXML, bValidarPafEcf.ToString().ToLower(), bValidarEcf.ToString().ToLower());

            // Parsing the finished string checks that the envelope is well formed before it is
            // posted.
            soapEnvelopeDocument.LoadXml(sb.ToString());
            return soapEnvelopeDocument;
        }

        /// <summary>
        /// In zipped mode it builds a zip holding the XML file and puts its Base64 bytes into the
        /// envelope built by soapEnvelopEnviar.
        /// </summary>
        private XmlDocument CreateSoapEnvelopeEnviar(string sDirXML, bool ehZipado)
        {
            var soapEnvelopeDocument = new XmlDocument();

            StringBuilder sb = new StringBuilder();
            StringBuilder sbXML = new StringBuilder();

            if (ehZipado)
            {
                string dirZip = sDirXML.Replace(".xml", ".zip");
                if (!sDirXML.ToLower().Contains(".zip"))
                {
                    try
                    {
                        // FileMode.CreateNew throws if the file exists, so any old zip must be
                        // deleted first.
                        if (File.Exists(dirZip))
                        {
                            File.Delete(dirZip);

                        }

                        using (FileStream fs = new FileStream(dirZip, FileMode.CreateNew))
                        {

                            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Update))
                            {
                                XmlDocument xml = new XmlDocument();
                                xml.Load(sDirXML);
                                // The entry is named after the XML file. It holds the document as
                                // InnerXml gives it, with insignificant whitespace dropped by the
                                // default load.
                                using (StreamWriter writer = new StreamWriter(zip.CreateEntry(new FileInfo(sDirXML).Name).Open()))
                                {
                                    writer.Write(xml.InnerXml);
                                }
                            }
                        }
                    }

                    catch (Exception erro)
                    {

                        throw new Exception("Ocorreu um erro ao gerar o arquivo zip " + dirZip + ". \nErro: " + erro.Message, erro);
                    }

                    // This runs after the using blocks above have closed, because ZipArchive
                    // writes the zip's central directory only when it is disposed.
                    using (System.IO.FileStream fs = new System.IO.FileStream(dirZip, System.IO.FileMode.Open))
                    {
                        byte[] bin = new byte[fs.Length];

                        fs.Read(bin, 0, (int)fs.Length);

                        // Base64 turns every 3 bytes into 4 characters, and it needs no escaping
                        // inside the XML element.
                        sbXML = new StringBuilder(Convert.ToBase64String(bin));
                    }

                }
            }

            soapEnvelopeDocument.LoadXml(soapEnvelopEnviar(sbXML.ToString(), "pXml", ehZipado));
            return soapEnvelopeDocument;
        }


        /// <summary>
        /// The element is named pXml by default; in zipped mode it is always pXmlZipado, whatever
        /// nomeTag was passed.
        /// </summary>
        private string soapEnvelopEnviar(string xmlReducaoZ, string nomeTag = "pXml", bool ehZipado = false)
        {
            if (ehZipado)
            {
                nomeTag = "pXmlZipado";
            }

            return string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
                                  <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
	                                   <soap:Body>
		                                    <Enviar xmlns=""http://tempuri.org/"">
			                                    <{0}>{1}</{0}>
		                                    </Enviar>
	                                   </soap:Body>
                                  </soap:Envelope>", 
                nomeTag, xmlReducaoZ);
        }

        /// <summary>
        /// Zips the XML unless the path already holds ".zip" in any case, then reads the zip back
        /// and sends it as Base64.
        /// </summary>
        public XmlDocument CreateSoapEnvelopeTransmitirArquivo(string sDirXML)
        {
            var soapEnvelopeDocument = new XmlDocument();
            StringBuilder sbXML = new StringBuilder();

            // "rz.xml" maps to "rz.zip". For "rz.zip", Replace finds nothing, so that zip is read
            // and sent as given.
            string dirZip = sDirXML.Replace(".xml", ".zip");
            if (!sDirXML.ToLower().Contains(".zip"))
            {
                try
                {
                    // An existing zip with the same name is replaced, because CreateNew below
                    // refuses to open an existing file.
                    if (File.Exists(dirZip))
                    {
                        File.Delete(dirZip);

                    }

                    using (FileStream fs = new FileStream(dirZip, FileMode.CreateNew))
                    {

                        using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Update))
                        {
                            XmlDocument xml = new XmlDocument();
                            xml.Load(sDirXML);
                            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(new FileInfo(sDirXML).Name).Open()))
                            {
                                writer.Write(xml.InnerXml);
                            }
                        }
                    }
                }

                catch (Exception erro)
                {
                    throw new Exception("Ocorreu um erro ao gerar o arquivo zip " + dirZip + ". \nErro: " + erro.Message, erro);
                }
            }

                // This runs after the archive is disposed and its central directory written, so
                // the bytes read here form a complete zip.
                using (FileStream fs = new FileStream(dirZip, FileMode.Open))
                {
                    byte[] bin = new byte[fs.Length];
                    fs.Read(bin, 0, (int)fs.Length);
                    sbXML = new StringBuilder(Convert.ToBase64String(bin));
                }

            soapEnvelopeDocument.LoadXml(soapEnvelopTransmitirArquivo(sbXML.ToString()));
            return soapEnvelopeDocument;
        }


        /// <summary>
        /// The Base64 text needs no escaping, since it contains no "&amp;", "&lt;" or "&gt;".
        /// </summary>
        private string soapEnvelopTransmitirArquivo(string zipReducaoZ)
        {
            return string.Format(@"<?xml version=""1.0"" encoding=""utf - 8""?>
                                    <soap:Envelope xmlns:xsi= ""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" 
			                                       xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
	                                    <soap:Body>
		                                    <TransmitirArquivo xmlns=""http://webservices.sef.sc.gov.br/wsDfeSiv/"">
			                                    <pXmlCompactado>{0}</pXmlCompactado>
		                                    </TransmitirArquivo>
	                                    </soap:Body>
                                    </soap:Envelope>", zipReducaoZ);
        }

        /// <summary>
        /// The operations below differ only in the operation name they pass to
        /// CreateSoapEnvelope_pXml.
        /// </summary>
        private XmlDocument CreateSoapEnvelopeConsultar(string xmlManutencao)
        {
            return CreateSoapEnvelope_pXml("ConsultarProcessamentoArquivo", xmlManutencao);
        }
        private XmlDocument CreateSoapEnvelopeConsultarPendencias(string xmlPendencia)
        {
            return CreateSoapEnvelope_pXml("ConsultarPendenciasContribuinte", xmlPendencia);
        }

        private XmlDocument CreateSoapEnvelopeConsultarHistoricoArquivo(string xmlRecibo)
        {
            return CreateSoapEnvelope_pXml("ConsultarHistoricoArquivo", xmlRecibo);
        }

        private XmlDocument CreateSoapEnvelopeReprocessarArquivo(string xmlManutencao)
        {
            return CreateSoapEnvelope_pXml("ReprocessarArquivo", xmlManutencao);
        }
        private XmlDocument CreateSoapEnvelopeCancelarArquivo(string xmlManutencao)
        {
            return CreateSoapEnvelope_pXml("CancelarArquivo", xmlManutencao);
        }

        /// <summary>
        /// The operation name becomes the body element, and the escaped request XML is its pXml
        /// text.
        /// </summary>
        private XmlDocument CreateSoapEnvelope_pXml(string nomeServico, string xml)
        {
            var soapEnvelopeDocument = new XmlDocument();

            StringBuilder sb = new StringBuilder();

            // The order "&" then "<" then ">" stops entities made by the later replacements from
            // being escaped again.
            xml = xml.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

            sb.AppendFormat(@"<?xml version=""1.0"" encoding=""utf-8""?>
                                  <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" 
                                                 xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" 
			                                     xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
                                     <soap:Body>
                                        <{0} xmlns=""http://webservices.sef.sc.gov.br/wsDfeSiv/"">
                                          <pXml>{1}</pXml>
                                        </{0}>
                                     </soap:Body>
                                  </soap:Envelope>", nomeServico, xml);
            soapEnvelopeDocument.LoadXml(sb.ToString());
            return soapEnvelopeDocument;
        }

    }

    /// <summary>
    /// Maps UF codes to a pair of endpoint URLs and exposes the entry for the code given to its
    /// constructor.
    /// </summary>
    internal class clsWSDL
    {
        public UrlWS UrlWebService { get; set; }
        Dictionary<int, UrlWS> UrlWebServiceList = new Dictionary<int, UrlWS>();

        public clsWSDL(int cUF)
        {
            // The list is rebuilt for every instance, so lookups see only the entries added in
            // CriarListaWSDL.
            CriarListaWSDL();

            // Only code 42 is registered, so any other code throws here.
            if (!UrlWebServiceList.ContainsKey(cUF))
            {
                throw new Exception("Não foi encontrado o WebService para a UF: " + cUF.ToString());
            }

            UrlWebService = UrlWebServiceList[cUF];
        }

        private void CriarListaWSDL()
        {
            // Clear keeps a repeated call from failing on a duplicate key in Add.
            UrlWebServiceList.Clear();
            //SC
            UrlWebServiceList.Add(
                42,
                new UrlWS()
                {
                    urlHomologacao = "https://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/BlocoX.asmx",
                    urlProducao = "https://webservices.sef.sc.gov.br/wsDfeSiv/BlocoX.asmx"

                });
        }
    }

    /// <summary>
    /// Holds the homologation and production URLs for one UF; ComVisible(false) keeps it hidden
    /// from COM clients.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UrlWS
    {
        public string urlHomologacao { get; set; }
        public string urlProducao { get; set; }
    }
}
