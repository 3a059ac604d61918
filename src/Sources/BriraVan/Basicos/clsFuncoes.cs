/*
 * Two helpers: one deserializes an XML string into T with XmlSerializer, and the other picks a
 * path that does not yet exist beside a given file.
 */
using System.IO;
using System.Xml.Serialization;

namespace BriraVan.Basicos
{
    internal static class clsFuncoes
    {
        public static T ParseXmlToObject<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Retorna um nome livre ao lado do arquivo existente: nome(1).ext, nome(2).ext...
        /// </summary>
        public static string RetornaNomeArquivoSemSobrescrever(string caminho)
        {
            string pasta = Path.GetDirectoryName(caminho);
            string nome = Path.GetFileNameWithoutExtension(caminho);
            string extensao = Path.GetExtension(caminho);
            string novoCaminho = caminho;

            // Example: if a.xml and a(1).xml exist, i=1 gives a(1).xml, which exists, then i=2
            // gives a(2).xml, which is returned. A path that does not exist is returned unchanged.
            for (int i = 1; File.Exists(novoCaminho); i++)
            {
                novoCaminho = Path.Combine(pasta, nome + "(" + i + ")" + extensao);
            }

            return novoCaminho;
        }
    }
}
