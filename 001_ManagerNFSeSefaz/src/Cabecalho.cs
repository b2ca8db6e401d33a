using System;
using System.Text;

namespace ManagerNFSe.Sefaz
{
    /// <summary>
    /// Classe utilizada para a construção do cabeçalho das mensagens enviadas ao WebService
    /// </summary>
    public class Cabecalho
    {
        /// <summary>
        /// The web service type fixes which data version the header announces.
        /// </summary>
        private readonly TipoWebService tipoWebService;

        public Cabecalho(TipoWebService tipoWebService)
        {
            this.tipoWebService = tipoWebService;
        }

        /// <summary>
        /// Retorna a versão de acordo com o tipo de processamento
        /// </summary>
        /// <returns></returns>
        private string ObtemVersao()
        {
            switch (tipoWebService)
            {
                case TipoWebService.ConsultaRps:
                    return "03";
                case TipoWebService.RecepcaoRps:
                    return "03";
                case TipoWebService.CancelamentoRps:
                    return "02";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Cria uma instancia do tipo string atribuindo o CABEÇALHO da nota.
        /// </summary>
        /// <returns></returns>
        public string MensagemXml()
        {
            // Builds the whole header as one line. For RecepcaoRps the result contains
            // <versaoDados>03</versaoDados>. The versao="3" attribute stays the same for every
            // type.
            StringBuilder cabecalho = new StringBuilder();
            cabecalho.Append("<ns2:cabecalho versao=\"3\" xmlns:ns2=\"http://www.ginfes.com.br/cabecalho_v03.xsd\">");
            cabecalho.Append(string.Format("<versaoDados>{0}</versaoDados>", ObtemVersao()));
            cabecalho.Append("</ns2:cabecalho>");
            return cabecalho.ToString();
        }
    }
}
