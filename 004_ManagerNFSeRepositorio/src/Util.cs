using System;
using System.Globalization;
using System.Security;

namespace ManagerNFSe.Repositorio
{
    /// <summary>
    /// Writes the tipos_v03 tags of the RPS XML.
    /// </summary>
    public static class Util
    {
        public static string AddTag(string tag, object valor)
        {
            return AddTag(tag, valor, null, null, false);
        }

        public static string AddTag(string tag, object valor, Type tipo, string formato)
        {
            return AddTag(tag, valor, tipo, formato, false);
        }

        /// <summary>
        /// "&lt;tipos:Tag&gt;value&lt;/tipos:Tag&gt;", or nothing when there is no value; an optional tag
        /// is also left out when its value is zero.
        /// </summary>
        public static string AddTag(string tag, object valor, Type tipo, string formato, bool opcional)
        {
            var texto = Formatar(valor, tipo, formato);

            if (string.IsNullOrEmpty(texto) || (opcional && Convert.ToDecimal(valor ?? 0, CultureInfo.InvariantCulture) == 0))
                return string.Empty;

            return string.Format("<tipos:{0}>{1}</tipos:{0}>", tag, SecurityElement.Escape(texto));
        }

        /// <summary>
        /// The value converted to the type and formatted with the invariant culture; null or DBNull
        /// gives an empty text.
        /// </summary>
        public static string Formatar(object valor, Type tipo, string formato)
        {
            if (valor == null || valor == DBNull.Value)
                return string.Empty;

            var convertido = tipo == null ? valor : Convert.ChangeType(valor, tipo, CultureInfo.InvariantCulture);

            return string.IsNullOrEmpty(formato)
                ? Convert.ToString(convertido, CultureInfo.InvariantCulture).Trim()
                : string.Format(CultureInfo.InvariantCulture, formato, convertido);
        }
    }
}
