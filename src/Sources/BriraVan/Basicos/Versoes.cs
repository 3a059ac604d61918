/*
 * Holds the layout version strings for the Redução Z and Estoque XML.
 */
namespace BriraVan.Basicos
{
    internal static class Versoes
    {
        public const string VersaoXMLReducaoZ = "1.0";
        public const string VersaoXMLEstoque = "1.0";
    }
}
