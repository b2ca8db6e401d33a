/*
 * Reads and updates service-invoice rows in the NotasFiscais tables of an Ixvinia2003 database and
 * turns pending notes into signed RPS batches. A caller first configures the processor through the
 * constructor or SetarConfiguracao. It then lists pending notes, puts the chosen ones in
 * NotasDtoParaGeracao and calls ObtemLoteRPS, which builds each note's XML, marks each row with
 * StatusNFe 1 and signs the whole envelope; SalvarLoteParaEnvio then writes the result to the send
 * directory. When a return XML arrives, TratarNota matches it to its database row, stores the XML
 * in NotaFiscalEletronica and sets StatusNFe 2, while AtualizarNotaCancelada sets 4. All SQL runs
 * through the static Executor, with Firebird and SQL Server variants chosen by
 * ConfigBancoDados.TipoBanco, and RPS numbers come from a per-series row in Sequencias.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using static ManagerNFSe.Modelo.Dto.BancoDados;
using static ManagerNFSe.Modelo.Dto.Emitente;
using static ManagerNFSe.Modelo.Dto.Sistema;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using ManagerNFSe.Repositorio.SchemasV300;
using ManagerNFSe.Sefaz;

namespace ManagerNFSe.Repositorio
{
    /// <summary>
    /// Holds per-instance configuration plus two values derived from it, while every query goes
    /// through the static Executor, so all instances share the database settings that Executor has
    /// loaded.
    /// </summary>
    public class ProcessadorRpsIxvinia2003 : IProcessadorRps
    {
        /// <summary>
        /// Company code copied from ConfigSistema.Empresa and used as the Empresa filter in most
        /// queries; it must be refreshed whenever ConfigAplicacao changes, which SetarConfiguracao
        /// does.
        /// </summary>
        private int _empresa;
        /// <summary>
        /// Key of this series' row in the Sequencias table, built as NUMERORPS_ plus the series, so
        /// series 1 gives NUMERORPS_1; ObterSequenciaRps, CriaSequenciaSerieRps and
        /// AtualizarSequenciaRps all depend on it.
        /// </summary>
        private string tabelaSequenciaRps;

        #region Declaração do evento

        public delegate void Validacao(string mensagem);

        /// <summary>
        /// Raised by TratarNota with a multi-line description of both the database row and the XML
        /// when they disagree; with no subscriber the mismatch shows only as a false return.
        /// </summary>
        public event Validacao OnValidacao;

        public event Validacao OnMensagemAlerta;

        #endregion


        #region Properties

        /// <summary>
        /// Set by ObtemLoteRPS to the envelope text before signing; the signed text is handed to
        /// the lote instead.
        /// </summary>
        public string Xml { get; set; }

        /// <summary>
        /// Minimum database version accepted by VerificarVersaoBancoDados, checked together with
        /// SubVersaoSuportadaBanco against the highest row of the versao table.
        /// </summary>
        private const decimal VersaoSuportadaBanco = 2m;

        private const decimal SubVersaoSuportadaBanco = 2m;

        public decimal VersaoSuportada => 2;

        public decimal SubVersaoSuportada => 2;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a ready processor: it caches the company, picks the note layout from the
        /// web-service type and names the RPS sequence row. Unlike SetarConfiguracao it does not
        /// call Executor.CarregarConfigBanco, so the database settings must already be loaded into
        /// Executor.
        /// </summary>
        public ProcessadorRpsIxvinia2003(ConfigAplicacaoDto configAplicacaoDto)
        {
            this.NotasDtoParaGeracao = new List<NotaPesquisaDto>();
            this.ConfigAplicacao = configAplicacaoDto;
            this._empresa = this.ConfigAplicacao.ConfigSistema.Empresa;
            // The layout is chosen from the configured web-service type; neither the parameterless
            // constructor nor SetarConfiguracao assigns it.
            this.LayoutNotaServico = FabricaLayoutNota.NovoLayoutNotaServico(this.ConfigAplicacao.ConfigWebService.Tipo);
            this.tabelaSequenciaRps = $"NUMERORPS_{this.ConfigAplicacao.ConfigSistema.SerieNota}";
        }

        /// <summary>
        /// Leaves ConfigAplicacao, LayoutNotaServico and tabelaSequenciaRps unset, so
        /// SetarConfiguracao must run before any method that reads the configuration or queries the
        /// database.
        /// </summary>
        public ProcessadorRpsIxvinia2003()
        {
            this.NotasDtoParaGeracao = new List<NotaPesquisaDto>();
        }

        #endregion

        #region Métodos

        public IList<NotaPesquisaDto> NotasDtoParaGeracao { get; set; }

        public ConfigAplicacaoDto ConfigAplicacao { get; set; }

        /// <summary>
        /// Replaces the configuration, re-derives the cached company and sequence key from it and
        /// loads the database settings into Executor, so later queries reach that database.
        /// </summary>
        public void SetarConfiguracao(ConfigAplicacaoDto configuracao)
        {
            this.ConfigAplicacao = configuracao;
            this._empresa = configuracao.ConfigSistema.Empresa;
            Executor.CarregarConfigBanco(this.ConfigAplicacao.ConfigBancoDados);
            this.tabelaSequenciaRps = $"NUMERORPS_{this.ConfigAplicacao.ConfigSistema.SerieNota}";
        }


        public ILayoutNotaServico LayoutNotaServico { get; set; }

        /// <summary>
        /// Filled by VerificarSequenciaNotaEnviada with the numbers of pending notes lower than the
        /// note checked; each call that gets past the mode check replaces it with a new list.
        /// </summary>
        public IList<string> SequenciaNotas { get; set; }

        /// <summary>
        /// Builds a lote from NotasDtoParaGeracao, which the caller fills beforehand. For every
        /// note it generates the signed note XML, copies the numbers onto the lote entry and marks
        /// the database row. It then wraps the lote in the envelope and signs the LoteRps element.
        /// </summary>
        public LoteRPS ObtemLoteRPS()
        {
            var factoryLote = new FabricaLote(this.ConfigAplicacao);

            // The factory receives the whole configuration; the new lote gains one entry per note
            // in the loop below.
            var lote = factoryLote.NovoLote();

            foreach (var notaDto in NotasDtoParaGeracao)
            {
                // The issuer's configured CNAE overwrites whatever value the note carried, so
                // every note in the batch uses it.
                notaDto.CodigoCnae = ConfigAplicacao.Emitente.CodigoCnae;

                var notaDtoXml = new GeradorXMLNota(notaDto, this);

                var nota = lote.AddNota();

                // Each note's XML is produced and signed with the configured certificate by
                // GeradorXMLNota, which also receives this processor, before being attached to the
                // lote entry.
                nota.SetXml(notaDtoXml.GeraXmlDaNota(ConfigAplicacao.Certificado));

                nota.NumeroNota = notaDto.NumeroNota;
                // NumeroRpsGerado must already hold the RPS number assigned by the caller; it goes
                // to the lote entry here and to the SequenciaLoteNFe column through
                // AtualizarNotaEnviada.
                nota.NumeroRps = notaDto.NumeroRpsGerado;

                // The row is set to StatusNFe 1 inside the loop, before the batch is signed, so an
                // exception from signing further down leaves the earlier notes already marked in
                // the database.
                AtualizarNotaEnviada(notaDto);
            }

            var builder = new StringBuilder();

            // The envelope root carries the namespace declarations, and lote.GetXmlBase supplies
            // the markup placed between the opening and closing tags.
            builder.AppendLine(@"<EnviarLoteRpsEnvio xmlns:tipos=""http://www.ginfes.com.br/tipos_v03.xsd"" xmlns=""http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">");

            builder.AppendLine(lote.GetXmlBase());

            builder.AppendLine("</EnviarLoteRpsEnvio>");

            // Keeps the unsigned envelope text in the Xml property for callers.
            this.Xml = builder.ToString();

            var assinatura = new AssinaturaXML("LoteRps", ConfigAplicacao.Certificado);

            // AssinarRps returns 0 on success; any other result aborts with the signer's message,
            // and no lote is returned.
            if (assinatura.AssinarRps(builder.ToString(), "LoteRps") != 0)
            {
                throw new ApplicationException(assinatura.mensagemResultado);
            }

            // The signed document's outer XML is handed to the lote through SetXMLAssinado.
            lote.SetXMLAssinado(assinatura.XMLDocAssinado.OuterXml);

            return lote;
        }

        /// <summary>
        /// Variant for the site layout. Notes are built with GeraXmlSite, no RPS number is copied
        /// and no database row is updated. LayoutGinfes.GeraXmlRpsSite, given the certificate, then
        /// produces the XML for the whole lote, and that text replaces the lote's XML.
        /// </summary>
        public LoteRPS ObtemLoteRpsSite()
        {
            var factoryLote = new FabricaLote(this.ConfigAplicacao);

            var lote = factoryLote.NovoLote();

            foreach (var notaDto in NotasDtoParaGeracao)
            {
                notaDto.CodigoCnae = ConfigAplicacao.Emitente.CodigoCnae;

                var notaDtoXml = new GeradorXMLNota(notaDto, this);

                var nota = lote.AddNota();

                nota.SetXml(notaDtoXml.GeraXmlSite(ConfigAplicacao.Certificado));

                nota.NumeroNota = notaDto.NumeroNota;
            }

            var layout = new LayoutGinfes();

            var xmlLote = layout.GeraXmlRpsSite(lote, ConfigAplicacao.Certificado);

            lote.AlterarXml(xmlLote);

            return lote;
        }

        /// <summary>
        /// Lists pending notes for the configured company and series, at most ten through
        /// ObtemNotasAProcessar. Only the identity, value and date fields are copied;
        /// SequenciaLoteNFe and RazaoSocial are selected but not read here.
        /// </summary>
        public IList<NotaPesquisaDto> ObterListaNotasPendentes()
        {
            var retorno = new List<NotaPesquisaDto>();

            var tabelaNotasPendentes = this.ObtemNotasAProcessar();

            foreach (DataRow dataRow in tabelaNotasPendentes.Rows)
            {
                var nota = new NotaPesquisaDto();

                nota.Empresa = Convert.ToInt32(dataRow["Empresa"]);
                nota.TipoControle = Convert.ToInt32(dataRow["TipoControle"]);
                nota.CodControle = Convert.ToInt32(dataRow["CodControle"]);
                nota.NumeroNota = Convert.ToInt32(dataRow["NumDocumento"]);
                nota.Serie = Convert.ToString(dataRow["Serie"]);
                nota.DataMovimento = Convert.ToDateTime(dataRow["DataMovimento"]);
                nota.ValorTotal = Convert.ToDouble(dataRow["ValorTotalNota"]);

                retorno.Add(nota);
            }
            return retorno;

        }

        /// <summary>
        /// Filtered variant: the date range applies to DataMovimento, and the number range applies
        /// to SequenciaLoteNFe or NumDocumento depending on ModoGeracaoRps. Here SequenciaLoteNFe
        /// is read into NumeroRpsGerado, so a row with a null sequence throws.
        /// </summary>
        public IList<NotaPesquisaDto> ObterListaNotasPendentes(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal)
        {
            var retorno = new List<NotaPesquisaDto>();

            var tabelaNotasPendentes = this.ObtemNotasAProcessar(dataInicial, dataFinal, numeroNotaInicial, numeroNotaFinal);

            foreach (DataRow dataRow in tabelaNotasPendentes.Rows)
            {
                var nota = new NotaPesquisaDto();


                nota.Empresa = Convert.ToInt32(dataRow["Empresa"]);
                nota.TipoControle = Convert.ToInt32(dataRow["TipoControle"]);
                nota.CodControle = Convert.ToInt32(dataRow["CodControle"]);
                nota.NumeroNota = Convert.ToInt32(dataRow["NumDocumento"]);
                nota.NumeroRpsGerado = Convert.ToInt32(dataRow["SequenciaLoteNFe"]);
                nota.Serie = Convert.ToString(dataRow["Serie"]);
                nota.DataMovimento = Convert.ToDateTime(dataRow["DataMovimento"]);
                nota.ValorTotal = Convert.ToDouble(dataRow["ValorTotalNota"]);
                // RazaoSocial comes from a left join, so it is null when no entity matches
                // CodEntidade; that case becomes an empty Tomador.
                nota.Tomador = dataRow["RazaoSocial"] != DBNull.Value ? dataRow["RazaoSocial"].ToString() : string.Empty;

                retorno.Add(nota);
            }
            return retorno;
        }


        /// <summary>
        /// Lists authorised notes (StatusNFe 2) in the given ranges, including the access key and
        /// the service-note number stored in CampoChaveNFe. Any failure, including a null numeric
        /// column, is rethrown as an ApplicationException carrying the original message and stack
        /// trace.
        /// </summary>
        public IList<NotaPesquisaDto> ObterListaNotasEnviadas(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal)
        {
            try
            {


                var retorno = new List<NotaPesquisaDto>();

                var tabelaNotasPendentes = ObtemNotasEnviadas(dataInicial, dataFinal, numeroNotaInicial, numeroNotaFinal);

                foreach (DataRow dataRow in tabelaNotasPendentes.Rows)
                {
                    var nota = new NotaPesquisaDto();


                    nota.Empresa =Convert.ToInt32(dataRow["Empresa"]);
                    nota.TipoControle =Convert.ToInt32(dataRow["TipoControle"]);
                    nota.CodControle =Convert.ToInt32(dataRow["CodControle"]);
                    nota.NumeroNota =Convert.ToInt32(dataRow["NumDocumento"]);
                    nota.NumeroRpsGerado =Convert.ToInt32(dataRow["SequenciaLoteNFe"]);
                    nota.Serie =Convert.ToString(dataRow["Serie"]);
                    nota.DataMovimento =Convert.ToDateTime(dataRow["DataMovimento"]);
                    nota.ValorTotal =Convert.ToDouble(dataRow["ValorTotalNota"]);
                    nota.ChaveAcesso = dataRow["ChaveAcessoNFe"] != DBNull.Value ? dataRow["ChaveAcessoNFe"].ToString() : string.Empty;
                    // CampoChaveNFe is the column where TratarNota stores the service-note number
                    // taken from the return XML.
                    nota.NumeroNotaServico = Convert.ToInt32(dataRow["CampoChaveNFe"]);
                    nota.Tomador = dataRow["RazaoSocial"] != DBNull.Value ? dataRow["RazaoSocial"].ToString() : string.Empty;

                    retorno.Add(nota);
                }
                return retorno;
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao obter lista de notas. {ex.Message}{Environment.NewLine}{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Unlike the pending query, the number range here always applies to NumDocumento, whatever
        /// the RPS mode is, and the series is passed without trimming.
        /// </summary>
        private DataTable ObtemNotasEnviadas(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal)
        {
            var builder = new StringBuilder();

            builder.AppendLine("Select");
            builder.AppendLine("    NF.Empresa, NF.TipoControle, NF.CodControle, NF.SequenciaLoteNFe,");
            builder.AppendLine("    NF.NumDocumento, NF.Serie, NF.ValorTotalNota, NF.DataMovimento,");
            builder.AppendLine("    Ent.RazaoSocial, NF.ChaveAcessoNFe, NF.CampoChaveNFe");
            builder.AppendLine(" From NotasFiscais NF");
            builder.AppendLine("Left Join Entidades Ent on Ent.Codigo = NF.CodEntidade");
            builder.AppendLine("Where NF.Empresa = @p1");
            // BETWEEN includes both bounds, for the dates as well as the document numbers below.
            builder.AppendLine("and NF.DataMovimento between @p2 and @p3");
            builder.AppendLine("and NF.NumDocumento between @p4 and @p5");
            builder.AppendLine("and NF.Serie = @p6");
            builder.AppendLine("and NF.StatusNFe in(2)");

            var parameter=new Dictionary<string, object>();

            parameter.Add("@p1", this._empresa);
            parameter.Add("@p2", dataInicial);
            parameter.Add("@p3", dataFinal);
            parameter.Add("@p4", numeroNotaInicial);
            parameter.Add("@p5", numeroNotaFinal);
            parameter.Add("@p6", ConfigAplicacao.ConfigSistema.SerieNota);

            return Executor.GetDataTable(builder.ToString(), parameter);
        }


        /// <summary>
        /// Marks a note as placed in a lote by setting StatusNFe 1 and setting SequenciaLoteNFe to
        /// NumeroRpsGerado, keyed by Empresa, TipoControle and CodControle. Returns true when a row
        /// changed and false when the key matched nothing; database errors are rethrown as
        /// ApplicationException.
        /// </summary>
        public bool AtualizarNotaEnviada(NotaPesquisaDto notaEnviada)
        {

            var result = false;

            try
            {
                var sql = new StringBuilder();

                sql.AppendLine("Update NotasFiscais");
                sql.AppendLine("   Set StatusNFe = 1,");
                sql.AppendLine($"       SequenciaLoteNFe = {notaEnviada.NumeroRpsGerado}");
                sql.AppendLine($"Where Empresa = {notaEnviada.Empresa}");
                sql.AppendLine($"  and TipoControle = {notaEnviada.TipoControle}");
                sql.AppendLine($"  and CodControle = {notaEnviada.CodControle}");

                result = (Executor.ExecuteNonQuery(sql.ToString()) > 0);
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao atualizar nota enviada ixvinia. {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// Handles a returned note XML. It parses the XML, finds the matching NotasFiscais row and
        /// compares value, tomador CNPJ and date, then stores the XML and marks the row authorised.
        /// Returns false on a mismatch or when the XML row is not written; a failed lookup throws.
        /// </summary>
        public bool TratarNota(EstruturaArquivoDto notaDto)
        {

            var notaXml = ObterDadosXml(notaDto.NumeroProtocolo, notaDto.XmlRetorno);

            // A return XML without a series falls back to the configured series, so the lookup can
            // still filter on NotasFiscais.Serie.
            if (string.IsNullOrEmpty(notaXml.Serie))
            {
                notaXml.Serie=ConfigAplicacao.ConfigSistema.SerieNota;
            }

            var notaSistema = this.ObtemNotaIxvinia(notaXml.NumeroNota.ToString(),
                notaXml.NumeroNotaServico.ToString(), notaXml.Serie);

            // NumeroSite is set before the comparison, so the caller sees the service number even
            // when the method then returns false.
            notaDto.NumeroSite = notaXml.NumeroNotaServico.ToString();

            // ValorTotal is compared as a double with plain equality, while only the date part of
            // DataMovimento counts, so 150.00 against 150.00 on the same day at different hours
            // passes.
            if (notaXml.ValorTotal != notaSistema.ValorTotal ||
                notaSistema.CNPJTomador != notaXml.CNPJTomador ||
                notaSistema.DataMovimento.Date != notaXml.DataMovimento.Date)
            {
                var ocorreu =
                    $"Dados da nota fiscal no sistema:{Environment.NewLine}" +
                    $"Numero: {notaSistema.NumeroNota}{Environment.NewLine}" +
                    $"CodControle: {notaSistema.CodControle}{Environment.NewLine}" +
                    $"Serie: {notaSistema.Serie}{Environment.NewLine}" +
                    $"Valor Total: {notaSistema.ValorTotal}{Environment.NewLine}" +
                    $"CNPJ Tomador: {notaSistema.CNPJTomador}{Environment.NewLine}" +
                    $"DataMovimento: {notaSistema.DataMovimento}{Environment.NewLine}" +
                    $"Dados da nota fiscal no xml:{Environment.NewLine}" +
                    $"Numero RPS: {notaXml.NumeroNota}{Environment.NewLine}" +
                    $"Numero Nota: {notaXml.NumeroNotaServico}{Environment.NewLine}" +
                    $"Valor Total: {notaXml.ValorTotal}{Environment.NewLine}" +
                    $"CNPJ Tomador: {notaXml.CNPJTomador}{Environment.NewLine}" +
                    $"DataMovimento: {notaXml.DataMovimento}";
                // Without a subscriber the details are dropped and only the false result reaches
                // the caller.
                if (this.OnValidacao != null)
                {
                    this.OnValidacao(ocorreu);
                }
                return false;
            }

            // The database keys replace whatever the parser produced, so the writes below reach
            // the row found above; Status 2 is the value written to StatusNFe.
            notaXml.CodControle = notaSistema.CodControle;
            notaXml.TipoControle = notaSistema.TipoControle;
            notaXml.Empresa = notaSistema.Empresa;
            notaXml.Status = 2;

            // The XML must first be stored in NotaFiscalEletronica; if that write changes no row,
            // NotasFiscais is left untouched.
            if (!this.SalvarXmlNFe(notaXml))
            {
                return false;
            }

            var updateNfe = new StringBuilder();
            updateNfe.AppendLine("Update NotasFiscais");
            updateNfe.AppendLine("    Set StatusNFe = @p1,");
            updateNfe.AppendLine("    ChaveAcessoNFe = @p2,");
            updateNfe.AppendLine("    CampoChaveNFe = @p3");
            updateNfe.AppendLine("Where Empresa = @p4");
            updateNfe.AppendLine("    and CodControle = @p5");
            updateNfe.AppendLine("    and TipoControle = @p6");

            var parameter = new Dictionary<string, object>()
                                {
                                    {"@p1", notaXml.Status},
                                    {"@p2", notaXml.ChaveAcesso},
                                    {"@p3", notaXml.NumeroNotaServico},
                                    {"@p4", notaXml.Empresa},
                                    {"@p5", notaXml.CodControle},
                                    {"@p6", notaXml.TipoControle},
                                };

            // In SequenciaRps mode the service number is also passed to the AtualizarCupomFiscal
            // procedure. This runs before the NotasFiscais update, so an exception there leaves
            // StatusNFe unchanged.
            if (ConfigAplicacao.ConfigSistema.ModoGeracaoRps == TipoGeracaoRps.SequenciaRps)
                AtualizarNumeroNotaFiscal(notaXml);

            // Returns true when the NotasFiscais row was updated, with StatusNFe set to 2,
            // ChaveAcessoNFe set to the parsed key and CampoChaveNFe set to the service number.
            return (Executor.ExecuteNonQuery(updateNfe.ToString(), parameter) > 0);
        }

        private void AtualizarNumeroNotaFiscal(NotaPesquisaDto nota)
        {
            var parametros = new Dictionary<string, object>()
                                 {
                                     {"@Empresa", nota.Empresa},
                                     {"@TipoControle", nota.TipoControle},
                                     {"@CodControle", nota.CodControle},
                                     {"@NumeroCupom", nota.NumeroNotaServico},
                                     {"@NumeroSerieECF", "managernfse"}
                                 };

            var procedure = string.Empty;

            // With the Firebird provider the full EXECUTE PROCEDURE statement is written out with
            // its parameter markers. Other providers receive only the procedure name. Either way
            // the values travel in the same dictionary.
            if (ConfigAplicacao.ConfigBancoDados.TipoBanco == ManagerNFSe.Modelo.Dto.BancoDados.ProviderBanco.Firebird)
            {
                procedure = "Execute procedure AtualizarCupomFiscal (@Empresa, @TipoControle, @CodControle, @NumeroCupom, @NumeroSerieECF)";
            }
            else
            {
                procedure = "AtualizarCupomFiscal";
            }
            Executor.ExecutarProcedure(procedure, parametros);
        }

        /// <summary>
        /// count(*) returns exactly one row, so Rows[0] always exists; the answer tells
        /// SalvarXmlNFe whether to update or insert.
        /// </summary>
        private bool ExisteDadosNFe(NotaPesquisaDto nota)
        {
            var sql = new StringBuilder();

            sql.AppendLine("Select count(*) from NotaFiscalEletronica");
            sql.AppendLine("Where Empresa = @p1");
            sql.AppendLine("and TipoControle = @p2");
            sql.AppendLine("and CodControle = @p3");

            var parameter = new Dictionary<string, object>()
                                {
                                    {"@p1", nota.Empresa},
                                    {"@p2", nota.TipoControle},
                                    {"@p3", nota.CodControle}
                                };
            try
            {
                var result = Executor.GetDataTable(sql.ToString(), parameter);

                return (Convert.ToInt32(result.Rows[0][0]) > 0);
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao verificar se xml da nfe existe no ixvinia. {ex.Message}");
            }
        }

        /// <summary>
        /// Sets StatusNFe 4 for the note's key and returns true when a row changed; errors are
        /// rethrown with message and stack trace.
        /// </summary>
        public bool AtualizarNotaCancelada(NotaPesquisaDto nota)
        {
            var sql = new StringBuilder();

            sql.AppendLine("Update NotasFiscais");
            sql.AppendLine("Set StatusNFe = 4");
            sql.AppendLine("Where Empresa = @p1");
            sql.AppendLine("and TipoControle = @p2");
            sql.AppendLine("and CodControle = @p3");

            var parameter = new Dictionary<string, object>()
                                {
                                    {"@p1", nota.Empresa},
                                    {"@p2", nota.TipoControle},
                                    {"@p3", nota.CodControle}
                                };
            try
            {
                return (Executor.ExecuteNonQuery(sql.ToString(), parameter) > 0);
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Ocorreram problemas ao atualizar nota cancelada: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Stores the note XML keyed by Empresa, TipoControle and CodControle. An existing row is
        /// overwritten by AtualizarXmlNFe; otherwise a new row is inserted with TipoProtocoloNFe 1
        /// and StatusTransacao 1. A null or empty protocol is stored as the string 0.
        /// </summary>
        private bool SalvarXmlNFe(NotaPesquisaDto nota)
        {
            if (ExisteDadosNFe(nota))
                return AtualizarXmlNFe(nota);

            var sql = new StringBuilder();

            sql.AppendLine("Insert Into NotaFiscalEletronica");
            sql.AppendLine("    (Empresa, TipoControle, CodControle, TipoProtocoloNFe,");
            sql.AppendLine("    ProtocoloNFe, ArquivoXMLNFe, StatusTransacao)");
            sql.AppendLine("Values");
            sql.AppendLine("(@p1, @p2, @p3, @p4,");
            sql.AppendLine("    @p5, @p6, 1)");

            var parameter = new Dictionary<string, object>()
                                {
                                    {"@p1", nota.Empresa},
                                    {"@p2", nota.TipoControle},
                                    {"@p3", nota.CodControle},
                                    {"@p4", 1},
                                    {"@p5", string.IsNullOrEmpty(nota.Protocolo) ? "0" : nota.Protocolo},
                                    {"@p6", nota.Xml}
                                };
            try
            {
                return (Executor.ExecuteNonQuery(sql.ToString(), parameter) > 0);
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro salvar xml da nfe no ixvinia. {ex.Message}");
            }
        }

        /// <summary>
        /// Static because it uses only the note passed in; it resets StatusTransacao to 1 and
        /// applies the same string 0 default for a missing protocol as the insert does.
        /// </summary>
        private static bool AtualizarXmlNFe(NotaPesquisaDto nota)
        {

            var sql = new StringBuilder();

            sql.AppendLine("Update NotaFiscalEletronica");
            sql.AppendLine("Set ProtocoloNFe = @p1,");
            sql.AppendLine("ArquivoXMLNFe = @p2, StatusTransacao = @p3");
            sql.AppendLine("Where Empresa = @p4");
            sql.AppendLine("and TipoControle = @p5");
            sql.AppendLine("and CodControle = @p6");

            var parameter = new Dictionary<string, object>()
                                {
                                    {"@p1", string.IsNullOrEmpty(nota.Protocolo) ? "0" : nota.Protocolo},
                                    {"@p2", nota.Xml},
                                    {"@p3", 1},
                                    {"@p4", nota.Empresa},
                                    {"@p5", nota.TipoControle},
                                    {"@p6", nota.CodControle}
                                };
            try
            {
                return (Executor.ExecuteNonQuery(sql.ToString(), parameter) > 0);
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao atualizar xml da nfe no ixvinia. {ex.Message}");
            }
        }

        /// <summary>
        /// Validates the lote's XML against the schema set from Schemas.ObterSchemas and returns
        /// the validator's Mensagem; this method produces no exception or boolean of its own.
        /// </summary>
        public string ValidarLote(LoteRPS lote)
        {
            var val = new ValidadorSchema(Schemas.ObterSchemas())
            {
                ArquivoXML = lote.XML
            };

            val.Validar();

            return val.Mensagem;
        }

        /// <summary>
        /// Same schema check, for XML text that does not come from a LoteRPS.
        /// </summary>
        public string ValidarLoteXml(string xmlLote)
        {
            var val = new ValidadorSchema(Schemas.ObterSchemas())
            {
                ArquivoXML = xmlLote
            };

            val.Validar();

            return val.Mensagem;
        }

        /// <summary>
        /// A batch that arrives as XML is signed and saved as the file-integrated processor does.
        /// </summary>
        public void SalvarLoteXmlParaEnvio(string xmlLote)
        {
            new ProcessadorRpsRsnet { ConfigAplicacao = ConfigAplicacao }.SalvarLoteXmlParaEnvio(xmlLote);
        }

        /// <summary>
        /// Delegates to a ProcessadorRpsRsnet given this processor's ConfigAplicacao, so return
        /// files are handled the way that processor handles them.
        /// </summary>
        public void DeletarArquivosRetornos(string nota)
        {
            new ProcessadorRpsRsnet { ConfigAplicacao = ConfigAplicacao }.DeletarArquivosRetornos(nota);
        }

        /// <summary>
        /// Writes the lote's XML to the send directory. The file is named after the lote number
        /// only when multiple notes per send are allowed and the lote holds more than one note;
        /// otherwise it takes the note number. For example, 3 notes in lote 15 give 15_ENV.Xml, and
        /// a single note 482 gives 482_ENV.Xml.
        /// </summary>
        public void SalvarLoteParaEnvio(LoteRPS lote)
        {
            var numeroArquivo = ConfigAplicacao.ConfigSistema.PermitirEnvioMultiplasNotas
                                    ? lote.NotasServico.Count > 1 ? lote.NumeroLote : lote.ObterNumeroNota()
                                    : lote.ObterNumeroNota();

            // The directory and file name are joined with a backslash, so DirEnvio Envio and
            // number 15 give Envio\15_ENV.Xml.
            var path = ConfigAplicacao.DiretoriosAplicacao.DirEnvio + @"\" + numeroArquivo + "_ENV.Xml";

            // Parsing with PreserveWhitespace and saving with DisableFormatting writes the markup
            // without reformatting, which keeps signed content as it was; malformed XML throws
            // here, before any file is touched.
            var xml = XDocument.Parse(lote.XML, LoadOptions.PreserveWhitespace);

            try
            {
                // An existing file with the same name is removed first. Errors are ignored, so a
                // file that cannot be deleted makes Save fail instead.
                File.Delete(path);
            }
            catch (Exception)
            {

            }

            xml.Save(path, SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads the highest versao and subversao pair and accepts it when it is at least 2.2: 2.1
        /// and 1.9 fail, while 2.2, 2.5 and 3.0 pass. An empty versao table returns false; query
        /// errors are rethrown as ApplicationException.
        /// </summary>
        public bool VerificarVersaoBancoDados()
        {
            try
            {
                var query = new StringBuilder();
                query.AppendLine("Select");

                // Firebird limits rows with FIRST and SQL Server with TOP, both placed right after
                // SELECT.
                if (ConfigAplicacao.ConfigBancoDados.TipoBanco == ProviderBanco.Firebird)
                {
                    query.AppendLine("first 1");
                }
                else
                {
                    query.AppendLine("top 1");
                }

                query.AppendLine("versao, subversao from versao");
                query.AppendLine("order by versao desc, subversao desc");

                var vers = Executor.GetDataTable(query.ToString());

                if (vers.Rows.Count > 0)
                {
                    var versao = Convert.ToInt32(vers.Rows[0]["versao"]);
                    var subVersao = Convert.ToInt32(vers.Rows[0]["subversao"]);

                    if (versao < VersaoSuportadaBanco)
                        return false;

                    // Because both operands are bool, the non-short-circuit & gives the same
                    // result as a logical AND.
                    if (versao == VersaoSuportadaBanco & subVersao < SubVersaoSuportadaBanco)
                        return false;

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao verificar a versão do banco ixvinia2003 {ex.Message}");
            }
        }

        /// <summary>
        /// Checks whether lower-numbered pending notes of the same series are still unsent. In
        /// SequenciaRps mode it returns true at once. Otherwise it orders pending rows by
        /// NumDocumento and collects into SequenciaNotas those below nota.NumeroNota. For example,
        /// pending 10, 11 and 12 checked against note 12 give [11, 10] and false.
        /// </summary>
        public bool VerificarSequenciaNotaEnviada(NotaPesquisaDto nota)
        {
            if (ConfigAplicacao.ConfigSistema.ModoGeracaoRps == TipoGeracaoRps.SequenciaRps)
                return true;

            SequenciaNotas = new List<string>();

            // string.Format fills {0} with the ordering column, while the @p markers are left for
            // Executor's parameters.
            const string sql =
                @"Select NumDocumento, SequenciaLoteNFe, CodControle
                  From NotasFiscais
                  Where Empresa = @p1
                    and Serie = @p2
                    and StatusNFe in(0, 1)
                    and tipoControle = 2
                  order by {0}";

            var sqlExcute = string.Format(
                sql,
                ConfigAplicacao.ConfigSistema.ModoGeracaoRps == ManagerNFSe.Modelo.Dto.Sistema.TipoGeracaoRps.SequenciaRps ? "SequenciaLoteNFe" : "NumDocumento");

            var parameter = new Dictionary<string, object>
            {
                { "@p1", nota.Empresa },
                { "@p2", nota.Serie }
            };

            var dtNotaPendentes = Executor.GetDataTable(sqlExcute, parameter);

            // An empty result returns false, while rows none of which is lower than the note
            // return true.
            if (dtNotaPendentes.Rows.Count > 0)
            {
                var numeroDocumento = Convert.ToInt32(dtNotaPendentes.Rows[0]["NumDocumento"]);
                var numeroSequenciaLote = Convert.ToInt32(dtNotaPendentes.Rows[0]["SequenciaLoteNFe"]);

                if (ConfigAplicacao.ConfigSistema.ModoGeracaoRps == TipoGeracaoRps.SequenciaRps)
                {
                    if (numeroSequenciaLote == nota.NumeroRpsGerado && numeroSequenciaLote < nota.NumeroRpsGerado)
                        return true;

                    foreach (var row in dtNotaPendentes.Select($"SequenciaLoteNFe <> {nota.NumeroRpsGerado}", "SequenciaLoteNFe desc"))
                    {
                        if (Convert.ToInt32(row["SequenciaLoteNFe"]) != nota.NumeroRpsGerado &&
                            Convert.ToInt32(row["SequenciaLoteNFe"]) < nota.NumeroRpsGerado)
                        {
                            this.SequenciaNotas.Add(row["CodControle"].ToString());
                        }

                    }
                }
                else
                {
                    if (numeroDocumento == nota.NumeroNota && numeroDocumento < nota.NumeroNota)
                        return true;

                    // DataTable.Select filters the already loaded rows in memory, leaving out the
                    // note itself and sorting descending, so SequenciaNotas lists the nearest
                    // lower numbers first.
                    foreach (var row in dtNotaPendentes.Select($"NumDocumento <> {nota.NumeroNota}", "NumDocumento desc"))
                    {
                        if (Convert.ToInt32(row["NumDocumento"]) != nota.NumeroNota &&
                            Convert.ToInt32(row["NumDocumento"]) < nota.NumeroNota)
                        {
                            this.SequenciaNotas.Add(row["NumDocumento"].ToString());
                        }

                    }
                }

                if (this.SequenciaNotas.Count == 0)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when FlagNaoGerenciarNumDocumento exists, is set for the configured
        /// company and series, and both UltimaNota and UltimaDuplicata are zero or null. A missing
        /// column or a missing parameter row gives false.
        /// </summary>
        public bool VerificaOpcaoNaoGerenciarNumeroDocumentoEstaMarcada()
        {
            if (VerificarSeColunaFlagNaoGerenciarNumDocumentoExiste())
            {
                // The left join keeps the series row even without a sequence row; both counters
                // then read as DBNull and count as 0.
                const string sql =
                  @"Select ParamSerie.FlagNaoGerenciarNumDocumento,
                           ParamSeq.UltimaNota, ParamSeq.UltimaDuplicata
                   From ParamControleSerie ParamSerie
                     Left Join ParamControleSequencia ParamSeq
                            on ParamSeq.Empresa = ParamSerie.Empresa
                            and ParamSeq.Serie = ParamSerie.Serie
                   Where ParamSerie.Empresa = @Empresa
                   and ParamSerie.Serie = @Serie";

                var parameter = new Dictionary<string, object>();

                parameter.Add("@Empresa", ConfigAplicacao.ConfigSistema.Empresa);
                parameter.Add("@Serie", ConfigAplicacao.ConfigSistema.SerieNota);

                var dtParametros = Executor.GetDataTable(sql, parameter);

                if (dtParametros != null && dtParametros.Rows.Count > 0)
                {
                    var flagNaoGerenciarNumDocumento = dtParametros.Rows[0]["FlagNaoGerenciarNumDocumento"] != DBNull.Value
                                                   ? Convert.ToBoolean(dtParametros.Rows[0]["FlagNaoGerenciarNumDocumento"])
                                                   : false;
                    var numeroDocumento = dtParametros.Rows[0]["UltimaNota"] != DBNull.Value
                                              ? Convert.ToInt32(dtParametros.Rows[0]["UltimaNota"])
                                              : 0;
                    var numeroDuplicata = dtParametros.Rows[0]["UltimaDuplicata"] != DBNull.Value
                                              ? Convert.ToInt32(dtParametros.Rows[0]["UltimaDuplicata"])
                                              : 0;

                    return (flagNaoGerenciarNumDocumento && numeroDocumento == 0 && numeroDuplicata == 0);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the next RPS number from ProximaSequencia for this series' Sequencias row,
        /// creating that row with value 0 first when needed; a null scalar gives 0.
        /// </summary>
        public int ObterSequenciaRps()
        {
            CriaSequenciaSerieRps();

            var sql = new StringBuilder();

            // SQL Server runs ProximaSequencia as a procedure and reads its return value into
            // @Seq, while other providers select SequenciaGerada from it as a row source. Company
            // 5 and series 1, for example, give ProximaSequencia 'NUMERORPS_1', 5, 0.
            if (ConfigAplicacao.ConfigBancoDados.TipoBanco == ProviderBanco.SqlServer)
            {
                sql.AppendLine("Declare @Seq Int");
                sql.AppendLine(string.Format("Exec @Seq = ProximaSequencia '{0}', " + this.ConfigAplicacao.ConfigSistema.Empresa + ", 0", this.tabelaSequenciaRps));
                sql.AppendLine("Select @Seq");
            }
            else
            {
                sql.AppendLine("select SequenciaGerada as Sequencia");
                sql.AppendLine(string.Format("from ProximaSequencia('{0}', " + _empresa + ", 0)", this.tabelaSequenciaRps));
            }

            var sequencia = Executor.ExecuteScalar(sql.ToString());

            if (sequencia == null)
            {
                return 0;
            }
            return Convert.ToInt32(sequencia);
        }

        /// <summary>
        /// Ensures Sequencias has a row for the company and tabelaSequenciaRps, inserting one with
        /// Sequencia 0 and StatusTransacao 1 when none exists. The boolean follows the insert's row
        /// count, and ObterSequenciaRps does not read it.
        /// </summary>
        private bool CriaSequenciaSerieRps()
        {
            var consulta = new StringBuilder();
            consulta.AppendLine("Select * from Sequencias");
            consulta.AppendLine(" Where Empresa = " + ConfigAplicacao.ConfigSistema.Empresa);
            consulta.AppendLine(" and Tabela = @Tabela");

            var parameter = new Dictionary<string, object> { { "@Tabela", tabelaSequenciaRps } };

            var dtTabela = Executor.GetDataTable(consulta.ToString(), parameter);

            if (dtTabela != null && dtTabela.Rows.Count > 0)
            {
                return true;
            }

            var inserir = new StringBuilder();
            inserir.AppendLine("Insert Into Sequencias");
            inserir.AppendLine(" (Tabela, Empresa, Sequencia, StatusTransacao)");
            inserir.AppendLine(" Values" + $"(@Tabela, {ConfigAplicacao.ConfigSistema.Empresa}, 0, 1)");

            // The dictionary built for the lookup also supplies @Tabela to the insert.
            if (Executor.ExecuteNonQuery(inserir.ToString(), parameter) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Overwrites the stored sequence for this company and series with the given value; returns
        /// false when no Sequencias row matched, for example before CriaSequenciaSerieRps has
        /// created one.
        /// </summary>
        public bool AtualizarSequenciaRps(int sequencia)
        {
            var sql = new StringBuilder();

            sql.AppendLine("Update Sequencias");
            sql.AppendLine(" Set Sequencia = @Sequencia");
            sql.AppendLine(" Where Empresa = @Empresa");
            sql.AppendLine(" and Tabela = @Tabela");

            var parameter = new Dictionary<string, object>
            {
                { "@Sequencia", sequencia },
                { "@Empresa", this._empresa },
                { "@Tabela", tabelaSequenciaRps }
            };

            if (Executor.ExecuteNonQuery(sql.ToString(), parameter) > 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns pending rows (StatusNFe 0 or 1) for the company, date range and series. The
        /// number range filters SequenciaLoteNFe in SequenciaRps mode and NumDocumento in every
        /// other mode, so 100 to 120 selects either RPS 100 to 120 or documents 100 to 120.
        /// </summary>
        private DataTable ObtemNotasAProcessar(DateTime dataInicial, DateTime dataFinal, int numeroNotaInicial, int numeroNotaFinal)
        {
            var sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(@"Select");
            sqlSelect.AppendLine(@"    NF.Empresa, NF.TipoControle, NF.CodControle, NF.SequenciaLoteNFe,");
            sqlSelect.AppendLine(@"    NF.NumDocumento, NF.Serie, NF.ValorTotalNota, NF.DataMovimento,");
            sqlSelect.AppendLine(@"    Ent.RazaoSocial");
            sqlSelect.AppendLine(@" From NotasFiscais NF");
            sqlSelect.AppendLine(@"Left Join Entidades Ent on Ent.Codigo = NF.CodEntidade");
            sqlSelect.AppendLine(@"Where NF.Empresa = @p1");
            sqlSelect.AppendLine(@"and NF.DataMovimento between @p2 and @p3");

            if (this.ConfigAplicacao.ConfigSistema.ModoGeracaoRps == TipoGeracaoRps.SequenciaRps)
                sqlSelect.AppendLine(@"and NF.SequenciaLoteNFe between @p4 and @p5");
            else
                sqlSelect.AppendLine(@"and NF.NumDocumento between @p4 and @p5");

            sqlSelect.AppendLine(@"and NF.Serie = @p6");
            sqlSelect.AppendLine(@"and NF.StatusNFe in(0, 1)");

            var parameter = new Dictionary<string, object>();

            parameter.Add("@p1", this._empresa);
            parameter.Add("@p2", dataInicial);
            parameter.Add("@p3", dataFinal);
            parameter.Add("@p4", numeroNotaInicial);
            parameter.Add("@p5", numeroNotaFinal);
            // The configured series is trimmed here, so a setting with trailing spaces still
            // matches the stored Serie.
            parameter.Add("@p6", ConfigAplicacao.ConfigSistema.SerieNota.Trim());

            return Executor.GetDataTable(sqlSelect.ToString(), parameter);
        }

        /// <summary>
        /// Backs the parameterless ObterListaNotasPendentes. It returns at most ten rows, keeps
        /// only notes with ValorServicos above zero and matches the series exactly, with null
        /// treated as empty. No ORDER BY is given, so the database decides which ten rows come
        /// back.
        /// </summary>
        private DataTable ObtemNotasAProcessar()
        {
            var sqlSelect = new StringBuilder();

            sqlSelect.AppendLine(ConfigAplicacao.ConfigBancoDados.TipoBanco == ProviderBanco.Firebird ? "Select first 10" : "Select top 10");
            sqlSelect.AppendLine(@"    NF.Empresa, NF.TipoControle, NF.CodControle, Ent.RazaoSocial, NF.SequenciaLoteNFe,");
            sqlSelect.AppendLine(@"    NF.NumDocumento, NF.Serie, NF.ValorTotalNota, NF.DataMovimento");
            sqlSelect.AppendLine(@" From NotasFiscais NF");
            sqlSelect.AppendLine(@"Left Join Entidades Ent on Ent.Codigo = NF.CodEntidade");
            sqlSelect.AppendLine($"Where NF.Empresa = {this._empresa}");
            sqlSelect.AppendLine(@"  and NF.ValorServicos > 0");
            sqlSelect.AppendLine("and NF.Serie = @Serie");
            sqlSelect.AppendLine("and NF.StatusNFe in(0, 1)");

            var parameter = new Dictionary<string, object>
            {
                { "@Serie", this.ConfigAplicacao.ConfigSistema.SerieNota ?? string.Empty }
            };

            return Executor.GetDataTable(sqlSelect.ToString(), parameter);
        }

        /// <summary>
        /// Finds the NotasFiscais row for a returned note. The first query matches numeroNota
        /// against the column chosen by ModoGeracaoRps. When it finds nothing, a second query
        /// matches NumDocumento to the service number from the XML. No match in either throws, and
        /// that exception, like any other, is rethrown with the Erro ao obter prefix.
        /// </summary>
        private NotaPesquisaDto ObtemNotaIxvinia(string numeroNota, string numeroNotaSite, string serie)
        {
            var sql = new StringBuilder();

            sql.AppendLine("Select");
            sql.AppendLine("    NF.Empresa, NF.TipoControle, NF.CodControle, NF.DataMovimento, NF.SequenciaLoteNFe,");
            sql.AppendLine("    NF.NumDocumento, NF.Serie, NF.ValorTotalNota, E.NumCnpj, E.TipoPessoa, NF.CodEntidade ");
            sql.AppendLine(" From NotasFiscais NF");
            sql.AppendLine(" Left Join Entidades E on E.Codigo = NF.CodEntidade");
            sql.AppendLine("Where NF.Empresa = " + this._empresa);
            sql.AppendLine("  and NF.Serie = @Serie");
            sql.AppendLine("  and NF.TipoControle = 2");

            // Ecf matches CodControle, Ixvinia the document number, and every other mode the RPS
            // sequence.
            switch (ConfigAplicacao.ConfigSistema.ModoGeracaoRps)
            {
                case TipoGeracaoRps.CodControle:
                    sql.AppendLine("  and NF.CodControle = " + numeroNota);
                    break;
                case TipoGeracaoRps.NumDocumento:
                    sql.AppendLine("  and NF.NumDocumento = " + numeroNota);
                    break;
                default:
                    // numeroNota is appended to the SQL text as given, so it has to be a plain
                    // number for the statement to parse.
                    sql.AppendLine($"  and NF.SequenciaLoteNFe = " + numeroNota);
                    break;
            }

            var parameter = new Dictionary<string, object> { { "@Serie", serie ?? string.Empty } };

            try
            {
                var result = Executor.GetDataTable(sql.ToString(), parameter);
                if (result != null)
                {
                    if (result.Rows.Count == 0)
                    {
                        // The fallback has no TipoControle filter and does not select
                        // SequenciaLoteNFe, a column that ObterNota does not read.
                        var sql2 = new StringBuilder();

                        sql2.AppendLine("Select");
                        sql2.AppendLine("    NF.Empresa, NF.TipoControle, NF.CodControle, NF.DataMovimento, NF.NumDocumento,");
                        sql2.AppendLine("    NF.Serie, NF.ValorTotalNota, E.NumCnpj, E.TipoPessoa, NF.CodEntidade");
                        sql2.AppendLine(" From NotasFiscais NF");
                        sql2.AppendLine(" Left Join Entidades E on E.Codigo = NF.CodEntidade");
                        sql2.AppendLine("Where NF.Empresa = " + this._empresa);
                        sql2.AppendLine("  and NF.Serie = @Serie");
                        sql2.AppendLine("  and NF.NumDocumento = " + numeroNotaSite);

                        result = Executor.GetDataTable(sql2.ToString(), parameter);

                        if (result != null && result.Rows.Count == 0)
                            throw new ApplicationException($"Nota n°: {numeroNota} - Serie: {serie} {ConfigAplicacao.ConfigSistema.ModoGeracaoRps}: {numeroNota} não encontrada na base do Ixvinia2003.");
                    }

                    // When several rows match, the first one is used.
                    return ObterNota(result.Rows[0]);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao obter os dados da Nota. {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Maps a row to the fields TratarNota compares. NumCnpj is left-padded with zeros to 11
        /// digits for TipoPessoa F or P and to 14 otherwise, so 12345 with F gives 00000012345, and
        /// a null NumCnpj becomes all zeros.
        /// </summary>
        private static NotaPesquisaDto ObterNota(DataRow row)
        {
            var nota = new NotaPesquisaDto();

            nota.Empresa = Convert.ToInt32(row["Empresa"]);
            nota.TipoControle = Convert.ToInt32(row["TipoControle"]);
            nota.CodControle = Convert.ToInt32(row["CodControle"]);
            nota.NumeroNota = Convert.ToInt32(row["NumDocumento"]);
            nota.Serie = Convert.ToString(row["Serie"]);
            nota.ValorTotal = Convert.ToDouble(row["ValorTotalNota"]);

            var tipoPessoa = row["TipoPessoa"].ToString();

            if (tipoPessoa == "F" || tipoPessoa == "P")
            {
                nota.CNPJTomador = row["NumCnpj"].ToString().PadLeft(11, '0');
            }
            else
            {
                nota.CNPJTomador = row["NumCnpj"].ToString().PadLeft(14, '0');
            }

            nota.DataMovimento = Convert.ToDateTime(row["DataMovimento"]);

            return nota;
        }

        /// <summary>
        /// Parsing of the return XML is delegated to LayoutGinfes.ObterDadosNota, which takes the
        /// XML first and the protocol second.
        /// </summary>
        private static NotaPesquisaDto ObterDadosXml(string numeroProtocolo, string xmlNota)
        {
            return LayoutGinfes.ObterDadosNota(xmlNota, numeroProtocolo);
        }

        #endregion

        #region Reimpressão
        /// <summary>
        /// Lists authorised notes (StatusNFe 2) for reprinting, filtered by ranges of date,
        /// CodControle, NumDocumento and entity code, plus the configured series. Returns null
        /// rather than an empty list when nothing matches.
        /// </summary>
        public IList<NotaPesquisaDto> ObterListaAReimprimir(DateTime dataInicial, DateTime dataFinal, int controleInicial, int controleFinal, int notaInicial, int notaFinal, string entidadeInicial, string entidadeFinal)
        {
            var retorno = new List<NotaPesquisaDto>();

            var sql = new StringBuilder();

            sql.AppendLine("Select");
            sql.AppendLine("    NF.Empresa, NF.TipoControle, NF.CodControle, NF.SequenciaLoteNFe,");
            sql.AppendLine("    NF.NumDocumento, NF.Serie, NF.ValorTotalNota, NF.DataMovimento,");
            sql.AppendLine("    Ent.RazaoSocial, NF.ChaveAcessoNFe, NF.CodEntidade");
            sql.AppendLine(" From NotasFiscais NF");
            sql.AppendLine("Left Join Entidades Ent on Ent.Codigo = NF.CodEntidade");
            sql.AppendLine("Where NF.Empresa = @p1");
            sql.AppendLine("  and NF.DataMovimento between @p2 and @p3");
            sql.AppendLine("  and NF.CodControle between @p4 and @p5");
            sql.AppendLine("  and NF.NumDocumento between @p6 and @p7");
            // The entity bounds are strings, so this range compares codes as text, not as numbers.
            sql.AppendLine("  and NF.CodEntidade between @p8 and @p9");
            sql.AppendLine("  and NF.Serie = @p10");
            sql.AppendLine("  and NF.StatusNFe = 2 "); //Autorizado

            var parameter = new Dictionary<string, object>();

            parameter.Add("@p1", this._empresa);
            parameter.Add("@p2", dataInicial);
            parameter.Add("@p3", dataFinal);
            parameter.Add("@p4", controleInicial);
            parameter.Add("@p5", controleFinal);
            parameter.Add("@p6", notaInicial);
            parameter.Add("@p7", notaFinal);
            parameter.Add("@p8", entidadeInicial);
            parameter.Add("@p9", entidadeFinal);
            parameter.Add("@p10", ConfigAplicacao.ConfigSistema.SerieNota);

            var dt = Executor.GetDataTable(sql.ToString(), parameter);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dataRow in dt.Rows)
                {
                    var nota = new NotaPesquisaDto();

                    nota.Empresa = Convert.ToInt32(dataRow["Empresa"]);
                    nota.TipoControle = Convert.ToInt32(dataRow["TipoControle"]);
                    nota.CodControle = Convert.ToInt32(dataRow["CodControle"]);
                    nota.NumeroNota = Convert.ToInt32(dataRow["NumDocumento"]);
                    nota.NumeroRpsGerado = Convert.ToInt32(dataRow["SequenciaLoteNFe"]);
                    nota.Serie = Convert.ToString(dataRow["Serie"]);
                    nota.DataMovimento = Convert.ToDateTime(dataRow["DataMovimento"]);
                    nota.ValorTotal = Convert.ToDouble(dataRow["ValorTotalNota"]);
                    nota.Tomador = dataRow["RazaoSocial"] != DBNull.Value ? dataRow["RazaoSocial"].ToString() : string.Empty;
                    nota.ChaveAcesso = dataRow["ChaveAcessoNFe"] != DBNull.Value ? dataRow["ChaveAcessoNFe"].ToString() : string.Empty;

                    retorno.Add(nota);
                }

                return retorno;
            }

            return null;
        }

        /// <summary>
        /// Collects e-mail addresses for the note's tomador. The ';'-separated EmailTomador comes
        /// first, then every contact of the note's entity that is flagged to receive NF-e mail.
        /// Duplicates are kept, and any error, including a null EmailTomador, is rethrown as
        /// ApplicationException.
        /// </summary>
        public string[] ObterContatosCliente(EstruturaArquivoDto notaDto)
        {
            try
            {
                var retorno = new List<string>();

                // Split returns at least one element, so an empty EmailTomador adds a single empty
                // entry to the result.
                var emailNFe = notaDto.EmailTomador.Split(';');

                if (emailNFe.Length > 0)
                    retorno.AddRange(emailNFe);

                // The note is located from the return XML the same way TratarNota does, to obtain
                // its database key.
                var notaXml = ObterDadosXml(notaDto.NumeroProtocolo, notaDto.XmlRetorno);

                var notaSistema = this.ObtemNotaIxvinia(notaXml.NumeroNota.ToString(),
                                                     notaXml.NumeroNotaServico.ToString(),
                                                     notaXml.Serie);

                var sql = new StringBuilder();

                var parameter = new Dictionary<string, object>();

                sql.AppendLine("Select C.Nome, C.Email, C.FlagRecebeEmailNFE ");
                sql.AppendLine("from NotasFiscais NF ");
                // The flag sits in the join condition, so a note without qualifying contacts still
                // returns one row with a null Email, which the loop skips.
                sql.AppendLine("left join Contatos C on C.CodEntidade = NF.CodEntidade ");
                sql.AppendLine("             and C.FlagRecebeEmailNFE = 1 ");
                sql.AppendLine("where NF.TipoControle = @TipoControle ");
                sql.AppendLine("  and NF.CodControle = @CodControle ");
                sql.AppendLine("  and NF.Serie = @Serie ");
                sql.AppendLine("  and NF.Empresa = @Empresa ");

                parameter.Add("@TipoControle", notaSistema.TipoControle);
                parameter.Add("@CodControle", notaSistema.CodControle);
                parameter.Add("@Serie", notaSistema.Serie.Trim());
                parameter.Add("@Empresa", notaSistema.Empresa);

                var dt = Executor.GetDataTable(sql.ToString(), parameter);

                if (dt != null && dt.Rows.Count > 0)
                {
                    var email = string.Empty;

                    foreach (DataRow dataRow in dt.Rows)
                    {
                        email = dataRow["Email"] != DBNull.Value ? dataRow["Email"].ToString() : string.Empty;
                        if (!string.IsNullOrEmpty(email))
                            retorno.Add(email);
                    }
                }
                
                return retorno.ToArray();
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao obter emails do Destinatário: {ex.Message}");
            }
        }

        /// <summary>
        /// Looks up the city of the issuing company's own entity. Its code is M plus the company
        /// number in six digits, so company 5 gives M000005. A missing entity returns a not-found
        /// sentence instead of throwing, and a null city name returns an empty string.
        /// </summary>
        public string ObterCidadePrestador()
        {
            var sql=new StringBuilder();
            var parameter =new Dictionary<string, object>();

            sql.AppendLine("Select C.Nome from Entidades E ");
            sql.AppendLine("left join Cidades C on C.Codigo = E.CodCidade ");
            sql.AppendLine("where E.Codigo = @Empresa");

            parameter.Add("@Empresa", $"M{this._empresa:000000}");

            try
            {
                var dt = Executor.GetDataTable(sql.ToString(), parameter);

                if (dt != null && dt.Rows.Count > 0)
                    return dt.Rows[0]["Nome"] != DBNull.Value ? dt.Rows[0]["Nome"].ToString() : string.Empty;
                else
                    return $"Cidade não encontrada no sistema";
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao obter a cidade para impressão da nota.{Environment.NewLine}{ex.Message}");
            }
        }

        /// <summary>
        /// Looks up a city name by IBGE code; an unknown code yields a sentence naming it rather
        /// than an exception, and a null name yields an empty string.
        /// </summary>
        public string ObterCidade(string codIbge)
        {
            var sql = new StringBuilder();
            var parameter = new Dictionary<string, object>();

            sql.AppendLine("Select Nome");
            sql.AppendLine(" From Cidades");
            sql.AppendLine(" Where CodIBGE = @p1");

            parameter.Add("@p1", codIbge);

            try
            {
                var dt = Executor.GetDataTable(sql.ToString(), parameter);

                return dt != null && dt.Rows.Count > 0
                           ? dt.Rows[0]["Nome"] != DBNull.Value ? dt.Rows[0]["Nome"].ToString() : string.Empty
                           : $"Cidade com Codigo IBGE {codIbge} não encontrado no sistema.";
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao obter a cidade para impressão na nota.{Environment.NewLine}{ex.Message}");
            }
        }

        #endregion

        #region Metodos para tratar codigo de tributação municipal

        /// <summary>
        /// Picks the municipal tax code in three steps. It first takes the service's CodAtividade,
        /// when that column exists and is filled. Next it takes the first configured
        /// CodigosTributacao entry whose CodServicoAtividade equals codServicoAtividade. Last it
        /// falls back to the issuer's CNAE, so an empty CodAtividade with no configured match
        /// returns CodigoCnae.
        /// </summary>
        public string ObterCodigoTributacaoMunicipio(string codServico, string codServicoAtividade)
        {
            try
            {

                string codTributario = string.Empty;

                if (VerificarSeColunaCodAtividadeExiste())
                {
                    codTributario = ObterCodAtividadeServico(codServico);
                }

                if (string.IsNullOrEmpty(codTributario))
                {
                    // FirstOrDefault yields null when no configured entry matches, which leaves
                    // codTributario empty for the CNAE fallback.
                    var servicos = ConfigAplicacao.Emitente.CodigosTributacao.Where(x => x.CodServicoAtividade == codServicoAtividade).FirstOrDefault();
                    if (servicos != null)
                    {
                        codTributario = servicos.CodTribServicoAtividade;
                    }
                }
                if (string.IsNullOrEmpty(codTributario))
                {
                    codTributario = ConfigAplicacao.Emitente.CodigoCnae;
                }

                return codTributario;
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao obte código de tributação :{ex.Message}");
            }
        }

        /// <summary>
        /// On Firebird it reads one Servicos row and looks for the column in the result, so an
        /// empty Servicos table reports false even when the column exists. On SQL Server it queries
        /// SysColumns for that column on the Servicos user table.
        /// </summary>
        private bool VerificarSeColunaCodAtividadeExiste()
        {
            var sql = new StringBuilder();

            if (ConfigAplicacao.ConfigBancoDados.TipoBanco == ProviderBanco.Firebird)
            {
                sql.AppendLine("Select first 1 * from Servicos");
            }
            else
            {
                sql.AppendLine("Select * from dbo.SysColumns");
                sql.AppendLine(" Where id = object_id(N'[dbo].[Servicos]')");
                sql.AppendLine(" and Name Like 'CodAtividade'");
                sql.AppendLine(" and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            }

            try
            {
                var coluna = Executor.GetDataTable(sql.ToString());

                if (coluna != null && coluna.Rows.Count > 0)
                {
                    if (ConfigAplicacao.ConfigBancoDados.TipoBanco == ProviderBanco.Firebird)
                    {
                        coluna.CaseSensitive = false;
                        return coluna.Columns.Contains("CodAtividade");
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao verificar se a coluna código de atividade existe no cadastro do serviço. {ex.Message}");
            }
        }

        /// <summary>
        /// Same probe for ParamControleSerie.FlagNaoGerenciarNumDocumento, with the same
        /// empty-table result on Firebird.
        /// </summary>
        private bool VerificarSeColunaFlagNaoGerenciarNumDocumentoExiste()
        {
            var sql = new StringBuilder();

            if (ConfigAplicacao.ConfigBancoDados.TipoBanco == ProviderBanco.Firebird)
            {
                sql.AppendLine(" Select first 1 * from ParamControleSerie");
            }
            else
            {
                sql.AppendLine(" Select * from dbo.SysColumns");
                sql.AppendLine("   Where id = object_id(N'[dbo].[ParamControleSerie]')");
                sql.AppendLine("    and Name like 'FlagNaoGerenciarNumDocumento'");
                sql.AppendLine("    and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            }

            try
            {
                var coluna = Executor.GetDataTable(sql.ToString());

                if (coluna != null && coluna.Rows.Count > 0)
                {
                    if (ConfigAplicacao.ConfigBancoDados.TipoBanco == ProviderBanco.Firebird)
                    {
                        coluna.CaseSensitive = false;
                        return coluna.Columns.Contains("FlagNaoGerenciarNumDocumento");
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao verificar se a coluna FlagNaoGerenciarNumDocumento existe. {ex.Message}");
            }
        }

        /// <summary>
        /// Returns the service's CodAtividade, or an empty string when the service is absent or the
        /// column is null, which lets ObterCodigoTributacaoMunicipio fall through to its next
        /// source.
        /// </summary>
        private string ObterCodAtividadeServico(string codServico)
        {
            var sql = new StringBuilder();

            sql.AppendLine("Select CodAtividade");
            sql.AppendLine("     from Servicos");
            sql.AppendLine(" Where Codigo = @Codigo");

            var parameter = new Dictionary<string, object> { { "@Codigo", codServico } };

            var codigo = string.Empty;

            try
            {
                var tabela = Executor.GetDataTable(sql.ToString(), parameter);

                if (tabela != null && tabela.Rows.Count > 0)
                {
                    codigo = tabela.Rows[0]["CodAtividade"] != DBNull.Value ? tabela.Rows[0]["CodAtividade"].ToString() : string.Empty;
                }

                return codigo;
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Erro ao obter código de atividade no cadastro de serviço: {ex.Message}");
            }
        }

        #endregion
    }
}
