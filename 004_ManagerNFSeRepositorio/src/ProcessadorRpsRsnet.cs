/*
 * Implements IProcessadorRps for the case where lots arrive as XML rather than from a database.
 * Most interface members just return fixed values: false, zero, null or empty lists. ValidarLote
 * and SalvarLoteParaEnvio take a LoteRPS's XML and pass it on. ValidarLoteXml checks that XML
 * against Schemas.ObterSchemas. SalvarLoteXmlParaEnvio signs it with the configured certificate
 * and saves it in the send directory under its note number. DeletarArquivosRetornos removes a
 * note's return files and logs failures instead of throwing. ConfigAplicacao must be set through
 * the constructor or SetarConfiguracao before saving or deleting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using static ManagerNFSe.Modelo.Dto.BancoDados;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.Ixvinia2003;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using ManagerNFSe.Repositorio.SchemasV300;
using ManagerNFSe.Sefaz;

namespace ManagerNFSe.Repositorio
{
    public class ProcessadorRpsRsnet : IProcessadorRps
    {
        /// <summary>
        /// Only the configuring constructor creates the logger. After the parameterless constructor
        /// it stays null, so a log call in DeletarArquivosRetornos throws, the surrounding catch
        /// swallows that, and nothing is logged.
        /// </summary>
        public GravacaoLog GravadorLog;
        /// <summary>
        /// SalvarLoteXmlParaEnvio uses LayoutNota to read the note number. Both constructors
        /// default it to LayoutGinfes, and only the two-argument SetarConfiguracao replaces it.
        /// LayoutNotaServico is a separate property and nothing in this class reads it.
        /// </summary>
        public ILayoutNotaServico LayoutNota { get; set; }
        public X509Certificate2 Certificado { get; private set; }
        public event ProcessadorRpsIxvinia2003.Validacao OnValidacao;
        public event ProcessadorRpsIxvinia2003.Validacao OnMensagemAlerta;
        public ConfigAplicacaoDto ConfigAplicacao { get; set; }

        public ProcessadorRpsRsnet(ConfigAplicacaoDto configuracao)
        {
            ConfigAplicacao = configuracao;
            GravadorLog = new GravacaoLog();
            LayoutNota = new LayoutGinfes();
        }

        /// <summary>
        /// Replaces only the configuration, leaving LayoutNota and GravadorLog as they were.
        /// </summary>
        public void SetarConfiguracao(ConfigAplicacaoDto configuracao)
        {
            ConfigAplicacao = configuracao;
        }

        #region PROPRIEDADES

        public ILayoutNotaServico LayoutNotaServico { get; set; }

        #endregion

        #region Implementação de IProcessadorRPS

        public IList<string> SequenciaNotas { get; set; }
        #region Construtores
        /// <summary>
        /// Registry.ObterProcessador calls this constructor through reflection and then sets the
        /// configuration. GravadorLog stays unset.
        /// </summary>
        public ProcessadorRpsRsnet()
        {

            LayoutNota = new LayoutGinfes();
        }

        public void SetarConfiguracao(ConfigAplicacaoDto configuracao, ILayoutNotaServico layoutNotaServico)
        {
            ConfigAplicacao = configuracao;
            LayoutNota = layoutNotaServico;
        }
        #endregion
        #region Métodos

        public IList<NotaPesquisaDto> NotasDtoParaGeracao { get; set; }

        public bool AtualizarNotaEnviada(NotaPesquisaDto notaEnviada)
        {
           return false;
        }

        public bool AtualizarNotaCancelada(NotaPesquisaDto nota)
        {
            return false;
        }

        /// <summary>
        /// The validator's message is returned as is, and the caller judges from its content
        /// whether the lot passed.
        /// </summary>
        public string ValidarLoteXml(string xmlLote)
        {
            var validadorSchema = new ValidadorSchema(Schemas.ObterSchemas()) { ArquivoXML = xmlLote };
            validadorSchema.Validar();

            return validadorSchema.Mensagem;

        }

        public void SalvarLoteXmlParaEnvio(string xmlLote)
        {
            // assinar

            AssinaturaXML assinarXML = new AssinaturaXML("EnviarLoteRpsEnvio", this.ConfigAplicacao.Certificado);
            // AssinarRps returning anything other than 0 throws with the signer's message, so no
            // file is written for a lot that failed signing.
            if (assinarXML.AssinarRps(xmlLote.ToString(), "") != 0)
            {
                throw new ApplicationException(assinarXML.mensagemResultado);
            }

            string xmlAssinado = assinarXML.XMLDocAssinado.OuterXml;

            // The note number is read from the unsigned XML and names the output file. Note 123,
            // for example, is saved as DirEnvio\123_ENV.Xml, and a later lot with the same number
            // overwrites it.
            var numeroNota = LayoutNota.ObterNumeroNota(xmlLote);

            var nomeArquivo = string.Format("{0}\\{1}_ENV.Xml", ConfigAplicacao.DiretoriosAplicacao.DirEnvio, numeroNota);

            // Parsing with PreserveWhitespace and saving with DisableFormatting leave the signed
            // text's whitespace untouched, because reformatting can make an XML signature stop
            // matching its content.
            var xdoc = XDocument.Parse(xmlAssinado, LoadOptions.PreserveWhitespace);

            xdoc.Save(nomeArquivo, SaveOptions.DisableFormatting);
        }

        public string ValidarLote(LoteRPS lote)
        {
            return ValidarLoteXml(lote.XML);
        }

        public void SalvarLoteParaEnvio(LoteRPS lote)
        {
            SalvarLoteXmlParaEnvio(lote.XML);
        }

        #endregion

        #endregion

        #region metodos especificos
        /// <summary>
        /// Deletar arquivos de retorno caso a nota tenha sido cancelada
        /// </summary>
        /// <param name="nota"></param>
        public void DeletarArquivosRetornos(string nota)
        {
            try
            {
                // Matches files that start with the note number and an underscore, in DirRetorno
                // and all of its subdirectories. Note 15, for example, matches 15_RET.xml.
                string[] arquivos = Directory.GetFiles(ConfigAplicacao.DiretoriosAplicacao.DirRetorno, string.Format("{0}_*", nota), SearchOption.AllDirectories);

                foreach (var arquivo in arquivos)
                {
                    if (File.Exists(arquivo))
                    {
                        // A failed delete is logged and the loop moves on, so one undeletable file
                        // does not stop the rest. Because the log call has its own guard, a
                        // failure while logging is dropped as well.
                        try
                        {
                            File.Delete(arquivo); 
                        }
                        catch (Exception exc1)
                        {
                            string mensagem = string.Format(
                                "Erro ao deletar arquivos da nota: {0}{1}StackTrace:{2}{3}", exc1.Message,
                                Environment.NewLine, exc1.StackTrace, Environment.NewLine);
                            try
                            {
                                GravadorLog.GravarLog(mensagem);
                            }
                            catch (Exception)
                            {
                                // apenas continua o processamento
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // This handler is reached when listing the files fails, for example when
                // DirRetorno does not exist. The error is logged and not rethrown.
                string mensagem = string.Format(
                    "Ocorreram problemas ao deletar arquivos da nota. Erro ao buscar os arquivos: {0}{1}StackTrace:{2}",
                    exc.Message, Environment.NewLine, exc.StackTrace);
                try
                {
                    GravadorLog.GravarLog(mensagem);
                }
                catch (Exception)
                {
                    // apenas continua o processamento
                }
            }
        }

        /// <summary>
        /// Verifica se a opção de gerenciar numeração dos rps esta configurada como NÃO pelo usuario
        /// </summary>
        /// <returns></returns>
        public bool VerificaOpcaoNaoGerenciarNumeroDocumentoEstaMarcada()
        {
            return false;
        }

        /// <summary>
        /// Together with AtualizarSequenciaRps returning false, this means no RPS sequence is kept
        /// by this processor.
        /// </summary>
        public int ObterSequenciaRps()
        {
            return 0;
        }

        public bool AtualizarSequenciaRps(int sequencia)
        {
            return false;
        }
        public bool ZerarParametroControleSequencia()
        {
            return true;
        }

        public bool TratarNota(EstruturaArquivoDto nota)
        {
            return true;
        }

        #endregion metodos especificos

        public string[] ObterContatosCliente(EstruturaArquivoDto notaDto)
        {
            return null;
        }

        /// <summary>
        /// The IBGE code is handed back unchanged in place of a city name.
        /// </summary>
        public string ObterCidade(string codIbge)
        {
            return codIbge;
        }

        public string ObterCidadePrestador()
        {
            return string.Empty;
        }

        #region Sem banco de dados: os lotes chegam como arquivos

        public string Xml { get; set; }

        public LoteRPS ObtemLoteRPS()
        {
            return null;
        }

        public LoteRPS ObtemLoteRpsSite()
        {
            return null;
        }

        /// <summary>
        /// These methods return empty lists rather than null, so callers can iterate over them
        /// without a null check.
        /// </summary>
        public IList<NotaPesquisaDto> ObterListaNotasPendentes()
        {
            return new List<NotaPesquisaDto>();
        }

        public IList<NotaPesquisaDto> ObterListaNotasPendentes(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal)
        {
            return new List<NotaPesquisaDto>();
        }

        public IList<NotaPesquisaDto> ObterListaNotasEnviadas(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal)
        {
            return new List<NotaPesquisaDto>();
        }

        public IList<NotaPesquisaDto> ObterListaAReimprimir(DateTime dataInicial, DateTime dataFinal, int controleInicial, int controleFinal, int notaInicial, int notaFinal, string entidadeInicial, string entidadeFinal)
        {
            return new List<NotaPesquisaDto>();
        }

        public bool VerificarVersaoBancoDados()
        {
            return false;
        }

        public bool VerificarSequenciaNotaEnviada(NotaPesquisaDto nota)
        {
            return false;
        }

        public string ObterCodigoTributacaoMunicipio(string codServico, string codigoServico)
        {
            return string.Empty;
        }

        #endregion
    }
}
