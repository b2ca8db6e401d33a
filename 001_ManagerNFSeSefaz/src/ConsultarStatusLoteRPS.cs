/*
 * Asks for the processing status of a submitted lot, identified by its protocol number, through an
 * implementation chosen by the type argument; the constructor builds and configures one T,
 * including a proxy setting, and ConsultarStatus forwards to it.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Sefaz
{

    public class ConsultarStatusLoteRps<T> : IConsultaStatusLoteRps where T : IConsultaStatusLoteRps, new()
    {
        private readonly IConsultaStatusLoteRps ConsultaStatusLote;

        public ConsultarStatusLoteRps(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout, Proxy configProxy)
        {
            ConsultaStatusLote = new T();
            ConsultaStatusLote.SetarConfiguracao(cnpjPrestador, inscricaoMunicipalPrestador, numeroProtocolo, urlWebService, certificado,timeout, configProxy);
        }

        public void SetarConfiguracao(string cnpjPrestador, string inscricaoMunicipalPrestador, string numeroProtocolo, string urlWebService, X509Certificate2 certificado, int timeout, Proxy configProxy)
        {
            ConsultaStatusLote.SetarConfiguracao(cnpjPrestador, inscricaoMunicipalPrestador, numeroProtocolo, urlWebService, certificado,timeout, configProxy);
        }

        /// <summary>
        /// Executa o envio da nota fiscal para a consulta
        /// </summary>
        /// <returns></returns>
        public RetornoConsultarStatusLoteDto ConsultarStatus()
        {
            return ConsultaStatusLote.ConsultarStatus();
        }
    }

    public class RetornoConsultarStatusLoteDto
    {
        public string NumeroLote { get; set; }

        public string MensagemRetorno { get; set; }

        /// <summary>
        /// Meaningful only when Erro is false; otherwise it holds whatever T set, or the default 0,
        /// which no named member has.
        /// </summary>
        public SituacaoLote Situacao { get; set; }

        public bool Erro
        {
            get
            {
                return !string.IsNullOrEmpty(MensagemRetorno);
            }
        }

        /// <summary>
        /// Members carry explicit values 1 to 4, so an integer status can be cast straight to this
        /// enum: 4 becomes ProcessadoComSucesso, while any other number yields an unnamed value.
        /// </summary>
        public enum SituacaoLote
        {
            NaoRecebido = 1,
            NaoProcessado = 2,
            ProcessadoComErro = 3,
            ProcessadoComSucesso = 4
        }
    }
}
