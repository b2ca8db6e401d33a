/*
 * Defines the contract for a processor of RPS notes. Implementers expose the notes to generate,
 * the configuration, a layout, a note sequence and a lot XML. They list pending, sent and
 * reprintable notes by date and number ranges, and build and validate lots as LoteRPS or XML text
 * before saving them for sending. They also record sent, cancelled or treated notes and read and
 * update the RPS sequence. Semana lists weekdays for use elsewhere.
 */
using System.Collections.Generic;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using System;

namespace ManagerNFSe.Repositorio
{
    public interface IProcessadorRps
    {
        /// <summary>
        /// Both events use the delegate type declared on ProcessadorRpsIxvinia2003, so implementers
        /// depend on that type.
        /// </summary>
        event ProcessadorRpsIxvinia2003.Validacao OnValidacao;
        event ProcessadorRpsIxvinia2003.Validacao OnMensagemAlerta;
        IList<NotaPesquisaDto> NotasDtoParaGeracao { get; set; }
        ConfigAplicacaoDto ConfigAplicacao { get; set; }
        void SetarConfiguracao(ConfigAplicacaoDto configuracao);
        ILayoutNotaServico LayoutNotaServico { get; set; }
        IList<string> SequenciaNotas { get; set; }
        string Xml { get; set; }
        LoteRPS ObtemLoteRPS();
        LoteRPS ObtemLoteRpsSite();
        IList<NotaPesquisaDto> ObterListaNotasPendentes();
        /// <summary>
        /// This overload narrows the pending notes by a date range and a note number range, as
        /// ObterListaNotasEnviadas does for sent notes.
        /// </summary>
        IList<NotaPesquisaDto> ObterListaNotasPendentes(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal);
        IList<NotaPesquisaDto> ObterListaNotasEnviadas(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal);
        bool AtualizarNotaEnviada(NotaPesquisaDto notaEnviada);
        /// <summary>
        /// Takes the return-file DTO defined in Engine, the same type LerDadosArquivo produces.
        /// </summary>
        bool TratarNota(Engine.EstruturaArquivoDto nota);
        bool AtualizarNotaCancelada(NotaPesquisaDto nota);
        string ValidarLote(LoteRPS lote);
        string ValidarLoteXml(string xmlLote);
        void SalvarLoteParaEnvio(LoteRPS lote);
        void SalvarLoteXmlParaEnvio(string xmlLote);
        bool VerificarVersaoBancoDados();
        bool VerificarSequenciaNotaEnviada(NotaPesquisaDto nota);
        string ObterCidade(string codIbge);
        string ObterCidadePrestador();
        void DeletarArquivosRetornos(string nota);
        bool VerificaOpcaoNaoGerenciarNumeroDocumentoEstaMarcada();
        int ObterSequenciaRps();
        bool AtualizarSequenciaRps(int sequencia);
        string ObterCodigoTributacaoMunicipio(string codServico, string codigoServico);
        IList<NotaPesquisaDto> ObterListaAReimprimir(DateTime dataInicial, DateTime dataFinal, int controleInicial, int controleFinal, int notaInicial, int notaFinal, string entidadeInicial, string entidadeFinal);
        string[] ObterContatosCliente(Engine.EstruturaArquivoDto notaDto);                        
    }

    /// <summary>
    /// Members start at Segunda, so Segunda is 0 and Domingo is 6. This differs from
    /// System.DayOfWeek, where Sunday is 0, so casts between the two are not direct.
    /// </summary>
    public enum Semana
    {
        Segunda, Terca, Quarta, Quinta, Sexta, Sabado, Domingo
    }
}
