/*
 * Turns request objects into XML files and strings. Each public method builds or receives a
 * request object and runs it through the private GerarXML serializer. It then checks that text was
 * produced, deletes any existing file at the target path under clsObjetos.FolderXml and writes the
 * document. The final XML is left in sXMLString and the path in sDirArqXML. Those two properties
 * are the only output and every call overwrites them. Failures are rethrown as a new Exception
 * whose message embeds the original exception's text.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Xml;
using BriraVan.Basicos;

namespace BriraVan.XML
{
    class clsGerarXML
    {
        /// <summary>
        /// Holds the XML text of the last generated document, or the Base64 content after
        /// GerarArquivoZip; GerarXML empties it first.
        /// </summary>
        public string sXMLString { get; set; }
        /// <summary>
        /// Path of the last file written or, after GerarArquivoZip, the ZIP path that was read.
        /// </summary>
        public string sDirArqXML { get; set; }

        #region GerarXML

        public void GerarXMLReducaoZ(FiscoReducaoZ reducaoZ)
        {
            try
            {
                ReducaoZ reducaoZEnvio = new ReducaoZ();
                // The Z reduction is placed inside a ReducaoZ object, so the serialized root comes
                // from that type rather than from FiscoReducaoZ.
                reducaoZEnvio.FiscoReducaoZ = reducaoZ;

                XmlDocument doc = GerarXML(reducaoZEnvio);

                if (sXMLString == "")
                {
                    throw new Exception("Não foi possivel gerar o xml da redução Z.");
                }

                // The reference date names both the subfolder and the file
                // (FolderXml/date/ReducaoZ-date.xml), so regenerating for the same date replaces
                // the earlier file.
                string sDataRef = reducaoZ.FiscoEcf.FiscoDadosReducaoZ.DataReferencia.ToDate("yyyy-MM-dd");

                string filePathFolder = Path.Combine(clsObjetos.FolderXml, sDataRef);

                if (!Directory.Exists(filePathFolder))
                    Directory.CreateDirectory(filePathFolder);

                string filePath = Path.Combine(filePathFolder, "ReducaoZ-" + sDataRef + ".xml");

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // The file receives exactly this OuterXml string, so the saved content and
                // sXMLString are the same text.
                sXMLString = doc.OuterXml;
                sDirArqXML = filePath;

                using (StreamWriter file = File.CreateText(filePath))
                {
                    file.Write(sXMLString);
                    file.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao gerar o arquivo xml da redução Z. \nErro: " + ex);
            }
        }

        public void GerarXMLPendenciasContribuinte(string IE)
        {
            try
            {
                ConsultarPendenciasContribuinte pendencias = new ConsultarPendenciasContribuinte();
                pendencias.Mensagem.IE = IE;


                XmlDocument doc = GerarXML(pendencias);

                if (sXMLString == "")
                {
                    throw new Exception("Não foi possivel gerar o xml da redução Z.");
                }

                // IE and today's day-month-year are joined with no separator: IE 123 yields
                // ConsultarPendenciasContribuinte-123 followed directly by the date. Repeated
                // calls on the same day overwrite one file.
                string filePath = Path.Combine(clsObjetos.FolderXml, "ConsultarPendenciasContribuinte-" + IE + DateTime.Now.ToDate("dd-MM-yyyy") + ".xml");

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                sXMLString = doc.OuterXml;
                sDirArqXML = filePath;

                using (StreamWriter file = File.CreateText(filePath))
                {
                    file.Write(sXMLString);
                    file.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao gerar o arquivo xml da redução Z. \nErro: " + ex);
            }
        }

        public void GerarXMLConsultaHistorico(FiscoConsultaHistorico consulta)
        {
            try
            {
                XmlDocument doc = GerarXML(consulta);

                if (sXMLString == "")
                {
                    throw new Exception("Não foi possivel gerar o xml do consulta histórico.");
                }

                // The file is named after the queried receipt, so a new query for the same receipt
                // replaces the earlier file.
                string filePath = Path.Combine(clsObjetos.FolderXml, "ConsultaHistorico-" + consulta.Mensagem.Recibo + ".xml");

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                doc.Save(filePath);
                sXMLString = doc.OuterXml;
                sDirArqXML = filePath;
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao gerar o arquivo xml do consulta histórico. \nErro: " + ex);
            }
        }
        public void GerarXmlManutencao(Manutencao manutencao, string nomeXml)
        {
            try
            {
                XmlDocument doc = GerarXML(manutencao);

                if (sXMLString == "")
                {
                    throw new Exception(string.Format("Não foi possivel gerar o xml {0}.", nomeXml));
                }

                // nomeXml prefixes the file name, so prefix X and receipt 9 give X-9.xml in
                // FolderXml.
                string filePath = Path.Combine(clsObjetos.FolderXml, string.Format("{0}-{1}.xml", nomeXml, manutencao.Mensagem.Recibo));

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                doc.Save(filePath);
                sXMLString = doc.OuterXml;
                sDirArqXML = filePath;
            }
            catch (Exception ex)
            {
                throw new Exception("GerarXMLConsultarProcessamentoArquivo - Ocorreu um erro ao gerar o arquivo xml. \nErro: " + ex);
            }
        }

        public void GerarXMLEstoque(FiscoEstoque estoque)
        {
            try
            {
                // The returned document is not used; the method continues from the text GerarXML
                // left in sXMLString.
                GerarXML(estoque);

                if (sXMLString == "")
                {
                    throw new Exception("Não foi possivel gerar o xml de estoque.");
                }

                //Ajuste para gerar o xml corretamente, de acordo com o Schema
                sXMLString = sXMLString.Replace("ProdutoEstq", "Produto");

                // The text is reparsed after the Replace call above, which rewrites every
                // occurrence of ProdutoEstq in the text, element names and data alike.
                XmlDocument docEstoque = new XmlDocument();
                docEstoque.LoadXml(sXMLString);

                // FiscoEstoque serializes under its XmlRoot Mensagem, so this selects the root
                // element; it would be null if the root had another name.
                XmlNode nodeMensagem = docEstoque.SelectSingleNode("Mensagem");

                // Criação do Root
                XmlDocument doc = new XmlDocument();
                // The new document gets an explicit UTF-8 declaration and an Estoque root carrying
                // the Versao attribute, wrapped around the serialized Mensagem.
                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "");
                doc.InsertBefore(xmldecl, doc.DocumentElement);
                XmlNode appRoot = doc.CreateElement("Estoque");
                XmlAttribute attr = doc.CreateAttribute("Versao");
                attr.Value = Versoes.VersaoXMLEstoque;
                appRoot.Attributes.Append(attr);
                doc.AppendChild(appRoot);

                // ImportNode is required because a node owned by docEstoque cannot be appended to
                // doc directly; the deep copy brings along all of Mensagem's children.
                XmlNode mensagem = doc.ImportNode(nodeMensagem, true);
                doc.DocumentElement.AppendChild(mensagem);

                string sDataRef = estoque.FiscoDadosEstoque.DataReferencia.ToDate("yyyy-MM-dd");
                string sCaminhoArquivoDir = clsObjetos.FolderXml + "/" + sDataRef;

                if (!Directory.Exists(sCaminhoArquivoDir))
                    Directory.CreateDirectory(sCaminhoArquivoDir);

                string filePath = Path.Combine(sCaminhoArquivoDir, "Estoque-" + sDataRef + ".xml");

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                doc.Save(filePath);
                sXMLString = doc.OuterXml;
                sDirArqXML = filePath;
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao gerar o arquivo XML de estoque. \nErro: " + ex);
            }
        }

        private XmlDocument GerarXML(object objeto)
        {
            // Emptied first so callers can detect failure by an empty sXMLString even if an
            // earlier call left text behind.
            sXMLString = string.Empty;

            XmlSerializer serializer = new XmlSerializer(objeto.GetType());

            // é preciso setar isso aqui para remover os namespace 
            // que o XmlSerializer insere na serialização
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
            // xmlns:xsi and xmlns:xsd to the root.
            ns.Add("", "");

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            settings.OmitXmlDeclaration = false;

            // When XmlWriter writes to a TextWriter, the encoding named in the declaration comes
            // from that TextWriter, not from settings.Encoding.
            using (StringWriter sw = new StringWriterUTF8())
            {
                using (XmlWriter writer = XmlWriter.Create(sw, settings))
                {
                    serializer.Serialize(writer, objeto, ns);
                }
                sXMLString = sw.ToString();
            }

            XmlDocument doc = new XmlDocument();
            // Reloading parses the text into a document, so malformed output throws here, and
            // callers get an XmlDocument to save or rework.
            doc.LoadXml(sXMLString);
            return doc;
        }

        #endregion

        #region GerarArquivoZip
        public void GerarArquivoZip(string caminhoZip)
        {
            try
            {
                sXMLString = string.Empty;

                // The whole ZIP file is read into memory and Base64-encoded, so every 3 bytes
                // become 4 characters: a 300-byte file yields 400 characters in sXMLString.
                byte[] bArquivoZip = File.ReadAllBytes(caminhoZip);

                sXMLString = Convert.ToBase64String(bArquivoZip);
                sDirArqXML = caminhoZip;
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao gerar o arquivo ZIP do Requisito XXVI. \nErro: " + ex);
            }
        }
        #endregion
    }
}
