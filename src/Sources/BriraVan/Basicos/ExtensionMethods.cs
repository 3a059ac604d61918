using System;
using System.Globalization;

namespace BriraVan.Basicos
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Converte o texto em data e o devolve no formato informado ("" para texto vazio)
        /// </summary>
        public static string ToDate(this string valor, string formato)
        {
            if (string.IsNullOrEmpty(valor))
                return string.Empty;

            return valor.ToDate().ToDate(formato);
        }

        public static DateTime ToDate(this string valor)
        {
            return DateTime.Parse(valor);
        }

        public static string ToDate(this DateTime valor, string formato)
        {
            return valor.ToString(formato, CultureInfo.InvariantCulture);
        }

        public static string FormatarTexto(this string valor, int tamanho, char caractere)
        {
            return valor.PadLeft(tamanho, caractere);
        }

        public static string Right(this string valor, int n)
        {
            return valor.Length <= n ? valor : valor.Substring(valor.Length - n);
        }

        /// <summary>
        /// Formata o número com '.' como separador decimal, qualquer que seja a cultura da máquina
        /// </summary>
        public static string Formatar(this double valor, string formato)
        {
            return valor.ToString(formato, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this string valor)
        {
            if (string.IsNullOrEmpty(valor))
                return 0;

            return Convert.ToDouble(valor, CultureInfo.InvariantCulture);
        }
    }
}
