/*
 * Turns an exception into a Portuguese message for the end user, giving a reason and a suggested
 * action. TratarExcecoes checks for WebException, then SoapException, and otherwise falls back to
 * a generic text ending with the exception's own message; the web case then chooses by its failure
 * status. Each helper builds its text with a StringBuilder and returns it, and nothing is thrown
 * or logged.
 */
using System;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;

namespace ManagerNFSe.Sefaz
{
    public class TratarMensagensErro
    {
        /// <summary>
        /// Subclasses of WebException or SoapException also pass the is test and go to that helper.
        /// </summary>
        public static string TratarExcecoes(Exception excecao)
        {
            if (excecao is WebException)
            {
                return TratarWebException((WebException)excecao);
            }

            if (excecao is SoapException)
            {
                return TratarSoapException((SoapException)excecao);
            }

            // Reached for any exception of neither type, so the caller always gets some text.
            var builder = new StringBuilder();

            builder.Append("Não foi possível efetuar a operação.");
            builder.AppendLine("Ação: Entre em contato com nosso suporte.");
            builder.AppendLine(excecao.Message);

            return builder.ToString();
        }

        private static string TratarWebException(WebException excecaoweb)
        {
            var builder = new StringBuilder();

            // Only secure channel failure, timeout and name resolution failure get their own
            // texts; every other status, such as a refused connection or a protocol error, falls
            // to the default, which includes the exception message.
            switch (excecaoweb.Status)
            {
                case WebExceptionStatus.SecureChannelFailure:
                    builder.Append("A solicitação foi anulada: Não foi possível criar um canal seguro para SSL/TLS.");
                    builder.AppendLine("Motivo: Problemas com certificado digital ou rejeição do mesmo pela GINFES.");
                    builder.AppendLine("Ação: Verificar cadeia do certificado e/ou sua validade.");
                    break;
                case WebExceptionStatus.Timeout:
                    builder.Append("O tempo limite da operação foi atingido.");
                    builder.AppendLine("Motivo: Problemas na conexão com a Internet ou lentidão/queda do servidor da GINFES.");
                    builder.AppendLine("Ações: Verificar sua conexão com a Internet; ");
                    builder.AppendLine("Verificar disponibilidade do WebService da GINFES através do email: ");
                    builder.AppendLine("atendimento@ginfes.com.br");
                    break;
                case WebExceptionStatus.NameResolutionFailure:
                    builder.Append("Não foi possível se conectar ao servidor da GINFES.");
                    builder.AppendLine("Motivo: Problemas na conexão com a Internet.");
                    builder.AppendLine("Ações: Verifique se você está conectado e se consegue navegar na internet");
                    builder.AppendLine(string.Format("Retorno Host: {0}", excecaoweb.Message));
                    break;
                default:
                    builder.Append("Erro ao efetuar operação com a GINFES.");
                    builder.AppendLine(string.Format("Motivo: {0}", excecaoweb.Message));
                    builder.AppendLine("Ação: Envie esta mensagem ao Suporte da IXVINIA ");
                    builder.Append("para maiores esclarecimentos e providências.");
                    break;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Every SoapException gets the same text whatever its fault code, with its message added
        /// after the fixed lines.
        /// </summary>
        private static string TratarSoapException(SoapException excecaoSoap)
        {
            var builder = new StringBuilder();

            builder.Append("Não foi possível conectar ao WebService.");
            builder.AppendLine("Motivo: Servidor da GINFES pode estar fora do ar.");
            builder.AppendLine("Ação: Verificar disponibilidade do Servidor através do email: ");
            builder.AppendLine("atendimento@ginfes.com.br");
            builder.AppendLine(excecaoSoap.Message);

            return builder.ToString();
        }
    }
}
