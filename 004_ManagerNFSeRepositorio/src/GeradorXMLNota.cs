/*
 * Builds the RPS XML for one service invoice, identified by company, control type and control
 * code. PreparaDataSetNota runs a series of SQL queries through Executor and loads each result
 * into a DataSet under the public table-name constants. Every tag generator then reads only that
 * DataSet and the application configuration. GeraXmlSite hands the DataSet to a layout chosen by
 * web-service type. GeraXmlDaNota instead writes the tipos:Rps element into the shared XML buffer:
 * identification, Servico, Prestador, Tomador and, for items listed as 7.02, ConstrucaoCivil, in
 * that order. Getting the RPS number can insert a row into Sequencias, call ProximaSequencia and
 * store the number on the invoice DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using System.Data;
using ManagerNFSe.Modelo.Entidades;
using System.Security.Cryptography.X509Certificates;
using static ManagerNFSe.Modelo.Dto.Sistema;
using static ManagerNFSe.Modelo.Dto.BancoDados;
using static ManagerNFSe.Modelo.Dto.WebService;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using static ManagerNFSe.Modelo.Dto.Emitente;
using static ManagerNFSe.Modelo.Dto.Impressao;

namespace ManagerNFSe.Repositorio
{
    /// <summary>
    /// Holds per-call state (the DataSet and the XML buffer) for the single invoice given to the
    /// constructor, and rebuilds the DataSet from the database on each public call.
    /// </summary>
    public class GeradorXMLNota
    {
        /// <summary>
        /// Its Empresa, TipoControle and CodControle are concatenated into the WHERE clause of
        /// every invoice query, and ObterNumeroRps writes NumeroRpsGerado back onto it, so the
        /// caller can read the chosen RPS number after generation.
        /// </summary>
        private readonly NotaPesquisaDto _notaDto;
        /// <summary>
        /// Null until PreparaDataSetNota runs, then replaced on every public call; the tag helpers
        /// index row 0 of its tables without checking.
        /// </summary>
        private DataSet _dataSetNota;
        /// <summary>
        /// Picked once in the constructor from the web-service type and used only by GeraXmlSite.
        /// </summary>
        private ILayoutNotaServico LayoutGinfes;
        /// <summary>
        /// Chooses the SQL dialect: IsNull versus coalesce, and syscolumns versus
        /// rdb$relation_fields for column checks.
        /// </summary>
        private ProviderBanco TipoBanco;

        /// <summary>
        /// Names given to the query results inside the DataSet; public, so code outside the class
        /// that receives the DataSet can index the same tables.
        /// </summary>
        public const string NomeTabNotaFiscal = "NotaFiscal";
        public const string NomeTabValorServico = "ValoresServico";
        public const string NomeTabItemServico = "ItemServico";
        public const string NomeTabTomador = "Tomador";
        public const string NomeTabObservacao = "ObservacaoServico";
        public const string NomeTabDuplicatas = "Duplicatas";

        /// <summary>
        /// Shared output buffer: GeraXmlDaNota clears it, and each GeraTag helper appends to it, so
        /// the order of the helper calls sets the element order in the result.
        /// </summary>
        private StringBuilder XML = new StringBuilder();
        private ConfigAplicacaoDto Configuracao;
        /// <summary>
        /// Key of the RPS number sequence. For example, SerieNota "1" gives "NUMERORPS_1", which is
        /// looked up and inserted in Sequencias and passed to ProximaSequencia.
        /// </summary>
        private readonly string tabelaSequenciaRps;
        private IProcessadorRps ProcessadorRps;
        private TipoWebService TipoWebService;

        /// <summary>
        /// Reads everything it needs from processadorRps.ConfigAplicacao, so a null processor fails
        /// here with a NullReferenceException rather than during generation.
        /// </summary>
        public GeradorXMLNota(NotaPesquisaDto notaDto, IProcessadorRps processadorRps)
        {
            _notaDto = notaDto;
            Configuracao = processadorRps.ConfigAplicacao;
            ProcessadorRps = processadorRps;
            TipoWebService = Configuracao.ConfigWebService.Tipo;
            TipoBanco = Configuracao.ConfigBancoDados.TipoBanco;
            tabelaSequenciaRps = string.Format("NUMERORPS_{0}", Configuracao.ConfigSistema.SerieNota);
            // The layout object depends only on the web-service type, so changing that setting
            // requires a new instance.
            LayoutGinfes = FabricaLayoutNota.NovoLayoutNotaServico(TipoWebService);
        }

        /// <summary>
        /// Rebuilds the DataSet and lets the layout produce the whole XML; the XML buffer and the
        /// tag helpers of this class are not involved on this path.
        /// </summary>
        public string GeraXmlSite(X509Certificate2 certificate2)
        {
            PreparaDataSetNota();

            return LayoutGinfes.GeraXmlDaNotaRps(_notaDto, _dataSetNota);
        }

        /// <summary>
        /// Returns a tipos:Rps fragment built by hand. It throws ApplicationException from
        /// PreparaDataSetNota when the invoice has no service item or the first item lacks a list
        /// code.
        /// </summary>
        public string GeraXmlDaNota(X509Certificate2 certificate2)
        {
            PreparaDataSetNota();

            // Clears output left by an earlier call on the same instance, since the helpers only
            // append.
            XML.Remove(0, XML.Length);
            XML.AppendLine("<tipos:Rps>");

            // The queries filter on the invoice key, and row 0 is taken as the invoice; if
            // NotasFiscais has no matching row, this indexer throws.
            DataRow rowNota = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0];
            // String equality on the list code; the result only decides whether ConstrucaoCivil is
            // appended at the end.
            DataRow[] drsItens = _dataSetNota.Tables[NomeTabItemServico].Select("TipoServicoLista = '7.02'");//cod para obra

            // NumDocumento formatted with {0:D6}, so for example 123 becomes "000123" in the Id
            // attribute, independently of the Numero value below.
            var idRps = string.Format("{0}", Util.Formatar(rowNota["NumDocumento"], typeof(int), "{0:D6}"));
            XML.AppendLine($"<tipos:InfRps Id=\"{idRps}\">");
            XML.AppendLine("  <tipos:IdentificacaoRps>");
            // ObterNumeroRps may differ from NumDocumento depending on ModoGeracaoRps, and in
            // sequence mode it can write to the database.
            XML.AppendLine(Util.AddTag("Numero", ObterNumeroRps(rowNota)));
            // DBNull becomes an empty Serie; other values are trimmed of padding.
            XML.AppendLine(Util.AddTag("Serie", rowNota["Serie"] != DBNull.Value ? rowNota["Serie"].ToString().Trim() : string.Empty));
            // TipoRps is the constant 1 selected by GetDtNotaFiscal.
            XML.AppendLine(Util.AddTag("Tipo", rowNota["TipoRps"]));
            XML.AppendLine("  </tipos:IdentificacaoRps>");
            // {0:s} is the sortable yyyy-MM-ddTHH:mm:ss pattern, without a time-zone offset.
            XML.AppendLine(Util.AddTag("DataEmissao", rowNota["DataMovimento"], typeof(DateTime), "{0:s}"));

            var naturezaOperacao = "";
            DataRow rowValoresNota = _dataSetNota.Tables[NomeTabValorServico].Rows[0];
            var valorIss = Convert.ToDouble(rowValoresNota["ValorISS"]);
            var valorIssRetido = Convert.ToDouble(rowValoresNota["ValorRetISS"]);
            if (valorIss > 0)
            {
                var tipoPessoa = Convert.ToString(_dataSetNota.Tables[NomeTabTomador].Rows[0]["TipoPessoa"]);
                if (Configuracao.ConfigSistema.CidadePrestacaoServico == LocalPrestacao.Prestador)
                {
                    naturezaOperacao = "1";
                }
                else
                {
                    naturezaOperacao = "2";
                }
            }
            else
            {
                if (Configuracao.ConfigSistema.CidadePrestacaoServico == LocalPrestacao.Prestador)
                {
                    naturezaOperacao = "1";
                }
                else
                {
                    naturezaOperacao = "2";
                }
            }

            naturezaOperacao = "1";

            XML.AppendLine(Util.AddTag("NaturezaOperacao", naturezaOperacao));

            var regimeTributacao = "";
            // Maps the emitter's regime to codes 1 to 6; any other value yields an empty string,
            // and the tag is then left out entirely.
            switch (Configuracao.Emitente.TipoRegimeTributacao)
            {
                case RegimeTributacao.GinfesAliquotaFixa:
                    regimeTributacao = "1";
                    break;
                case RegimeTributacao.MicroEmpresaMunicipal:
                    regimeTributacao = "2";
                    break;
                case RegimeTributacao.MicroEmpresaRequisitos:
                    regimeTributacao = "3";
                    break;
                case RegimeTributacao.Isento:
                    regimeTributacao = "4";
                    break;
                case RegimeTributacao.Imunidade:
                    regimeTributacao = "5";
                    break;
                case RegimeTributacao.ExigibilidadeSuspensa:
                    regimeTributacao = "6";
                    break;
                default:
                    regimeTributacao = "";
                    break;
            }

            if (!String.IsNullOrEmpty(regimeTributacao))
            {
                XML.AppendLine(Util.AddTag("RegimeEspecialTributacao", regimeTributacao));
            }

            // Only a value equal to true yields "1"; every other value, including false, yields
            // "2".
            var optanteSimplesNacional = Configuracao.Emitente.OptanteSimplesNacional == true ? "1" : "2";
            var incentivadorCultural = Configuracao.Emitente.IncentivadorCultural == true ? "1" : "2";

            XML.AppendLine(Util.AddTag("OptanteSimplesNacional", optanteSimplesNacional));
            XML.AppendLine(Util.AddTag("IncentivadorCultural", incentivadorCultural));
            // StatusCancelado is computed in SQL: 2 when FlagCancelada = 1, otherwise 1.
            XML.AppendLine(Util.AddTag("Status", rowNota["StatusCancelado"]));
            // Servico is written before Prestador, so in the output it follows
            // IncentivadorCultural and Status.
            GeraTagServico();
            // Strips dots, dashes and slashes, for example "12.345/6-7" becomes "1234567".
            string inscricaoEmitente = rowNota["InscricaoEmitente"].ToString().Replace(".", "").Replace("-", "").Replace("/", "");

            XML.AppendLine("  <tipos:Prestador>");
            // The query aliases the column CNPJEmitente; DataRow lookup falls back to a
            // case-insensitive match, so "CnpjEmitente" still resolves. The value is zero-padded
            // to 14 digits.
            XML.AppendLine(Util.AddTag("Cnpj", rowNota["CnpjEmitente"], typeof(long), "{0:D14}"));
            XML.AppendLine(Util.AddTag("InscricaoMunicipal", inscricaoEmitente));
            XML.AppendLine("  </tipos:Prestador>");
            GeraTagTomador();

            // ConstrucaoCivil is the last child of InfRps and appears only when at least one item
            // has list code 7.02.
            if (drsItens.Length > 0)
            {
                GeraTagConstrucaoCivil();
            }

            XML.AppendLine("</tipos:InfRps>");
            XML.AppendLine("</tipos:Rps>");

            return XML.ToString();
        }

        /// <summary>
        /// Writes a Contato block from the invoice row's emitter phone, DDD and email, using the
        /// same phone rule as the tomador: DDD "12" plus "3456-7890" gives "123456789 0" without
        /// separators, i.e. "1234567890" (10 characters, kept). Any result longer than 11
        /// characters drops the Telefone tag.
        /// </summary>
        private void GeraTagContatoPrestador(DataRow rowNota)
        {
            XML.AppendLine("<tipos:Contato>");

            var telefone = rowNota["Telefone"] != DBNull.Value ? rowNota["Telefone"].ToString().Trim().Replace("-", "").Replace(".", "").Replace(" ", "") : string.Empty;
            var dDD = rowNota["DDD"] != DBNull.Value ? rowNota["DDD"].ToString().Trim().Replace(" ", "") : string.Empty;
            if (!string.IsNullOrEmpty(telefone))
            {
                var telefoneFinal = dDD + telefone;

                if (telefoneFinal.Length <= 11)
                {
                    XML.AppendLine(Util.AddTag("Telefone", telefoneFinal));
                }
            }

            var email = rowNota["Email"] != DBNull.Value ? rowNota["Email"].ToString().Trim().Replace(" ", "") : string.Empty;
            XML.AppendLine(Util.AddTag("Email", email));

            XML.AppendLine("</tipos:Contato>");
        }

        /// <summary>
        /// Order matters: the invoice, values and items are loaded first, and the item checks throw
        /// before the tomador, observation and duplicate queries run.
        /// </summary>
        private void PreparaDataSetNota()
        {
            _dataSetNota = new DataSet("dsNotaFiscal");

            DataTable dtNota = GetDtNotaFiscal();
            dtNota.TableName = NomeTabNotaFiscal;

            _dataSetNota.Tables.Add(dtNota);

            DataTable dtValoresServico = GetDtValorServico();
            dtValoresServico.TableName = NomeTabValorServico;

            _dataSetNota.Tables.Add(dtValoresServico);
            DataTable dtItem = GetDtItemServico();
            dtItem.TableName = NomeTabItemServico;
            _dataSetNota.Tables.Add(dtItem);
            // An invoice with no movement for the service product code cannot produce a Servico
            // block, so generation stops here with a message to the user.
            if (_dataSetNota.Tables[NomeTabItemServico].Rows.Count == 0)
            {
                throw new ApplicationException(
                    string.Format("A nota informada nao possui um servico, verifique a nota e envie novamente."));
            }

            // Only the first item is checked, because GeraTagServico reads ItemListaServico and
            // CodigoMunicipio from row 0 alone.
            if (_dataSetNota.Tables[NomeTabItemServico].Rows[0]["TipoServicoLista"] == DBNull.Value)
            {
                throw new ApplicationException(
                    string.Format("O Cód. Serviço {0} não possui Lista de serviço cadastrada", dtItem.Rows[0]["CodServico"]));
            }

            DataTable dtTomador = GetDtTomador();
            dtTomador.TableName = NomeTabTomador;
            _dataSetNota.Tables.Add(dtTomador);
            DataTable dtObservacao = GetDtObservacao();
            dtObservacao.TableName = NomeTabObservacao;
            _dataSetNota.Tables.Add(dtObservacao);
            DataTable dtDuplicata = GetDtDuplicata();
            dtDuplicata.TableName = NomeTabDuplicatas;
            _dataSetNota.Tables.Add(dtDuplicata);
        }

        /// <summary>
        /// Returns every observation row for the invoice in database order, since there is no ORDER
        /// BY; the description appends them in that order.
        /// </summary>
        private DataTable GetDtObservacao()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select ");
            strSql.AppendLine("Observacao");
            strSql.AppendLine("From ObsNotasFiscais");
            strSql.AppendLine(" Where Empresa = " + _notaDto.Empresa);
            strSql.AppendLine("   and TipoControle = " + _notaDto.TipoControle);
            strSql.AppendLine("   and CodControle = " + _notaDto.CodControle);

            return Executor.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// Reads Duplicatas first. When that returns null or no rows, it reads MovDuplicata,
        /// aliasing ValorRecebido as ValorDuplicata, so both sources give ExibirCondicaoPagamento
        /// the same column names, ordered by due date.
        /// </summary>
        private DataTable GetDtDuplicata()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select ");
            strSql.AppendLine(" DataVencimento, ValorDuplicata");
            strSql.AppendLine("From Duplicatas");
            strSql.AppendLine(" Where Empresa = " + _notaDto.Empresa);
            strSql.AppendLine("   and TipoControle = " + _notaDto.TipoControle);
            strSql.AppendLine("   and CodControle = " + _notaDto.CodControle);
            strSql.AppendLine("order by DataVencimento");

            DataTable dtDuplicatas = Executor.GetDataTable(strSql.ToString());
            if (dtDuplicatas == null || dtDuplicatas.Rows.Count == 0)
            {
                strSql = new StringBuilder();
                strSql.AppendLine("Select ");
                strSql.AppendLine(" DataVencimento, ValorRecebido as ValorDuplicata");
                strSql.AppendLine(" From MovDuplicata");
                // MovDuplicata keys the company as EmpresaDuplicata instead of Empresa.
                strSql.AppendLine(" Where EmpresaDuplicata = " + _notaDto.Empresa);
                strSql.AppendLine(" and TipoControle = " + _notaDto.TipoControle);
                strSql.AppendLine(" and CodControle = " + _notaDto.CodControle);
                strSql.AppendLine("order by DataVencimento");

                dtDuplicatas = Executor.GetDataTable(strSql.ToString());
            }

            return dtDuplicatas;
        }

        /// <summary>
        /// Builds one row of monetary columns for the invoice. Worked example with Despesas 10,
        /// Seguro 0, Frete 0, Servicos 100, Produtos 50, DescontoServicos 5, Desconto 2 and
        /// Retencoes 3: without ValorTotalComoBase, ValorServicos = 110 and ValorNotaServico = 110
        /// - 5 - 3 = 102. With it, ValorServicos = 160, the discount is 7 and ValorNotaServico =
        /// 102 + 48 = 150.
        /// </summary>
        private DataTable GetDtValorServico()
        {
            StringBuilder strSql = new StringBuilder();
            // Both existence checks decide whether optional columns are selected at all. When a
            // column is absent, its alias is missing from the result, which is why
            // AdicionarDescricaoValoresTributos tests Columns.Contains.
            var contemValorTotalImpConsumidor = ChecarExisteValorTotalImpConsumidor("ValorImpFinalCons", "NotasFiscais");
            var contemValorTotalTribAprox = ChecarExisteValorTotalImpConsumidor("AliqAproxTribFederal", "MovEstoqueImposto");
            strSql.AppendLine($"Select {(contemValorTotalImpConsumidor == true ? "NF.ValorImpFinalCons," : "")}");
            // With ValorTotalComoBase, product value is added to the service base; the alias stays
            // ValorServicos either way.
            strSql.AppendLine(Configuracao.ConfigSistema.ValorTotalComoBase ? "((NF.ValorDespesas + NF.ValorSeguro + NF.ValorFrete + NF.ValorServicos) + NF.ValorProdutos) as ValorServicos," : "  (NF.ValorDespesas + NF.ValorSeguro + NF.ValorFrete + NF.ValorServicos) as ValorServicos,");
            // With ValorTotalComoBase, the product discount is merged into ValorDescontoServicos,
            // which feeds DescontoIncondicionado.
            strSql.AppendLine(Configuracao.ConfigSistema.ValorTotalComoBase ? $"(NF.ValorDescontoServicos + NF.ValorDesconto) as ValorDescontoServicos," : "NF.ValorDescontoServicos,");
            strSql.AppendLine("     NF.ValorTotalRetencoes,");
            strSql.AppendLine("     NF.AliqISS,");
            strSql.AppendLine("     ((NF.ValorDespesas + NF.ValorSeguro + NF.ValorFrete + NF.ValorServicos) - NF.ValorDescontoServicos - NF.ValorTotalRetencoes) ");
            // Append rather than AppendLine keeps the product term on the same line, directly
            // before " as ValorNotaServico".
            strSql.Append(Configuracao.ConfigSistema.ValorTotalComoBase ? " + (NF.ValorProdutos - NF.ValorDesconto)" : "");
            strSql.AppendLine(" as ValorNotaServico,");
            // The opening parenthesis is emitted only with ValorTotalComoBase, matching the
            // closing one after the product term below. A missing movement sum becomes 0 through
            // IsNull or coalesce.
            strSql.AppendLine((Configuracao.ConfigSistema.ValorTotalComoBase ? "(" : " ") + $"{(TipoBanco == ProviderBanco.SqlServer ? "IsNull" : "coalesce")}((Select Sum(Mov.ValorBaseIcm + Mov.ValorOutrasICM)");
            strSql.AppendLine("               From MovEstoque Mov");
            strSql.AppendLine("              Where Mov.Empresa = NF.Empresa");
            strSql.AppendLine("                and Mov.TipoControle = NF.TipoControle");
            strSql.AppendLine("                and Mov.CodControle = NF.CodControle");
            strSql.AppendLine("                and Mov.CodProduto = 8888888),0)");
            strSql.Append(Configuracao.ConfigSistema.ValorTotalComoBase ? " + (NF.ValorProdutos - NF.ValorDesconto))" : "");
            strSql.AppendLine("                as ValorBaseISS,");
            // With a positive rate, ValorISS = round(base × AliqISS / 100, 2), e.g. base 100 and
            // rate 5 gives 5.00; otherwise the column returns AliqISS itself.
            strSql.AppendLine("    (case when NF.AliqISS > 0");
            strSql.AppendLine("        then");
            strSql.AppendLine("     Round(" + (Configuracao.ConfigSistema.ValorTotalComoBase ? "(" : ""));
            strSql.Append($"{(TipoBanco == ProviderBanco.SqlServer ? "IsNull" : "coalesce")}((Select Sum(Mov.ValorBaseIcm + Mov.ValorOutrasICM)");
            strSql.AppendLine("               From MovEstoque Mov");
            strSql.AppendLine("              Where Mov.Empresa = NF.Empresa");
            strSql.AppendLine("                and Mov.TipoControle = NF.TipoControle");
            strSql.AppendLine("                and Mov.CodControle = NF.CodControle");
            strSql.AppendLine("                and Mov.CodProduto = 8888888),0)");
            strSql.Append(Configuracao.ConfigSistema.ValorTotalComoBase ? " + (NF.ValorProdutos - NF.ValorDesconto))" : "");
            strSql.AppendLine("* NF.AliqISS / 100,2)");
            strSql.AppendLine("else NF.AliqISS end)");
            strSql.AppendLine("as ValorISS ");
            // The three approximate-tax subqueries each sum ValorTotal × rate per movement. The
            // left join and the null-to-zero rate make movements without a tax row count as zero.
            // The leading comma is needed because the ValorISS line ends without one.
            if (contemValorTotalTribAprox == true)
            {
                strSql.AppendLine($"   , (Select SUM(ME.ValorTotal * {(TipoBanco == ProviderBanco.SqlServer ? "IsNull" : "coalesce")}(MI.AliqAproxFederal,0)) ");
                strSql.AppendLine("From MovEstoque ME");
                strSql.AppendLine("Left Join MovEstoqueImposto MI on MI.Empresa = ME.Empresa");
                strSql.AppendLine("							  and MI.NumLancamento = ME.NumLancamento");
                strSql.AppendLine("Where ME.Empresa = NF.Empresa");
                strSql.AppendLine("  and ME.TipoControle = NF.TipoControle");
                strSql.AppendLine("  and ME.CodControle = NF.CodControle) as TotalTribFederal,");
                
                strSql.AppendLine($"(Select SUM(ME.ValorTotal * {(TipoBanco == ProviderBanco.SqlServer ? "IsNull" : "coalesce")}(MI.AliqAproxEstadual,0)) ");
                strSql.AppendLine("From MovEstoque ME");
                strSql.AppendLine("Left Join MovEstoqueImposto MI on MI.Empresa = ME.Empresa");
                strSql.AppendLine("							  and MI.NumLancamento = ME.NumLancamento");
                strSql.AppendLine("Where ME.Empresa = NF.Empresa");
                strSql.AppendLine("  and ME.TipoControle = NF.TipoControle");
                strSql.AppendLine("  and ME.CodControle = NF.CodControle) as TotalTribEstadual,");

                strSql.AppendLine($"(Select SUM(ME.ValorTotal * {(TipoBanco == ProviderBanco.SqlServer ? "IsNull" : "coalesce")}(MI.AliqAproxMunicipal,0)) ");
                strSql.AppendLine("From MovEstoque ME");
                strSql.AppendLine("Left Join MovEstoqueImposto MI on MI.Empresa = ME.Empresa");
                strSql.AppendLine("							  and MI.NumLancamento = ME.NumLancamento");
                strSql.AppendLine("Where ME.Empresa = NF.Empresa");
                strSql.AppendLine("  and ME.TipoControle = NF.TipoControle");
                strSql.AppendLine("  and ME.CodControle = NF.CodControle) as TotalTribMunicipal");
            }
            

            // Adds one column per retention type 0 to 7. Each subquery takes ValorRetencao for
            // that type and turns a missing row into 0, so GeraTagServico always finds all eight
            // aliases.
            const int qtdeTributos = 8;
            for (int i = 0; i < qtdeTributos; i++)
            {
                strSql.AppendLine($"  ,{(TipoBanco == ProviderBanco.SqlServer ? "IsNull" : "coalesce")}((Select Ret.ValorRetencao From NotasFiscaisRetencao Ret");
                strSql.AppendLine("          Where Ret.Empresa = NF.Empresa");
                strSql.AppendLine("            and Ret.TipoControle = NF.TipoControle");
                strSql.AppendLine("            and Ret.CodControle = NF.CodControle");
                // The line ends with "as " and the alias is appended without a line break, so the
                // name lands on the same SQL line.
                strSql.AppendLine($"            and Ret.TipoRetencao = {i}),0) as ");

                // The alias is the name whose TipoRetencao member has the integer value i, e.g.
                // the ISS member yields ValorRetISS, read for IssRetido and ValorIssRetido.
                switch (i)
                {
                    case (int)TipoRetencao.IR:
                        strSql.Append("ValorRetIRRF");
                        break;

                    case (int)TipoRetencao.PIS:
                        strSql.Append("ValorRetPIS");
                        break;

                    case (int)TipoRetencao.COFINS:
                        strSql.Append("ValorRetCOFINS");
                        break;

                    case (int)TipoRetencao.CSSL:
                        strSql.Append("ValorRetCSSL");
                        break;

                    case (int)TipoRetencao.INSS:
                        strSql.Append("ValorRetINSS");
                        break;

                    case (int)TipoRetencao.ISS:
                        strSql.Append("ValorRetISS");
                        break;

                    case (int)TipoRetencao.ICM:
                        strSql.Append("ValorRetICM");
                        break;

                    case (int)TipoRetencao.Outras:
                        strSql.Append("ValorRetOutras");
                        break;
                }
            }

            strSql.AppendLine(@"  From NotasFiscais NF");
            strSql.AppendLine(" Where NF.Empresa = " + _notaDto.Empresa);
            strSql.AppendLine("   and NF.TipoControle = " + _notaDto.TipoControle);
            strSql.AppendLine("   and NF.CodControle = " + _notaDto.CodControle);

            return Executor.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// Checks whether any column exists in any table, not only the consumer tax column; any
        /// exception is swallowed and reported as false, which just drops the optional columns.
        /// </summary>
        private bool ChecarExisteValorTotalImpConsumidor(string nomeColuna, string nomeTabela)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                if (TipoBanco == ProviderBanco.SqlServer)
                {
                    // Returns 1 when syscolumns has the column for OBJECT_ID of the table,
                    // otherwise 0, so SqlServer always yields one row.
                    strSql.AppendLine("Select Case When (Select 1 from syscolumns ");
                    strSql.AppendLine($"where id = OBJECT_ID('{nomeTabela}') ");
                    strSql.AppendLine($"and name = '{nomeColuna}') = 1 then 1 ");
                    strSql.AppendLine("else 0 end as Existe");
                }
                else
                {
                    // This catalog stores names in upper case, so both names are upper-cased; a
                    // row comes back only when the column exists.
                    strSql.AppendLine("Select 1 as Existe from rdb$relation_fields ");
                    strSql.AppendLine($"where rdb$relation_name = '{nomeTabela.ToUpper()}' ");
                    strSql.AppendLine($"  and rdb$field_name = '{nomeColuna.ToUpper()}'");
                }

                return Executor.ChecarExistenciaCampoTabela(strSql.ToString());
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the invoice header with its emitter, the emitter's city DDD, the sellers, the
        /// order and the vehicle. Left joins make missing sellers, orders or vehicles arrive as
        /// DBNull, which the Exibir helpers check before use.
        /// </summary>
        private DataTable GetDtNotaFiscal()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select NF.NumDocumento, NF.Serie, NF.DataMovimento, NF.CodControle,");
            strSql.AppendLine("     1 as TipoRps, NF.SequenciaLoteNFe,");
            strSql.AppendLine("     Case When NF.FlagCancelada = 1 Then 2 Else 1 End as StatusCancelado,");
            strSql.AppendLine("     Emit.NumCNPJ as CNPJEmitente, Emit.NumInscricaoMunicipal as InscricaoEmitente,");
            strSql.AppendLine("     Emit.Telefone1 as Telefone, Emit.Email, Cid.DDD,");
            strSql.AppendLine("     VendInterno.Nome as NomeVendInterno, VendInterno.Codigo as CodigoVendInterno, ");
            strSql.AppendLine("     VendExt.Nome as NomeVendExterno, VendExt.Codigo as CodigoVendExterno,");
            strSql.AppendLine("     Ve.Placa, Ped.Quilometragem, Ped.NumPedidoCliente ");
            strSql.AppendLine("  From NotasFiscais NF");
            // The emitter entity code is "M" plus the company number left-padded with zeros to six
            // digits, e.g. company 12 gives 'M000012'.
            strSql.AppendLine("  Left join Entidades Emit on Emit.Codigo = " + $"'M{_notaDto.Empresa.ToString().PadLeft(6, char.Parse("0"))}'");
            strSql.AppendLine(" Left join Vendedores VendInterno on VendInterno.Codigo = NF.CodVendInterno");
            strSql.AppendLine(" Left join Vendedores VendExt on VendExt.Codigo = NF.CodVendExterno");
            strSql.AppendLine(" Left Join Cidades Cid on Cid.Codigo = Emit.CodCidade");
            strSql.AppendLine(" Left Join Pedidos Ped on Ped.CodControle = NF.CodControle");
            strSql.AppendLine("                            and Ped.TipoControle = NF.TipoControle");
            strSql.AppendLine("                            and Ped.Empresa = NF.Empresa");
            strSql.AppendLine(" Left Join Veiculos Ve on Ve.Codigo = Ped.CodVeiculo");
            strSql.AppendLine(" Where NF.Empresa = " + _notaDto.Empresa);
            strSql.AppendLine("   and NF.TipoControle = " + _notaDto.TipoControle);
            strSql.AppendLine("   and NF.CodControle = " + _notaDto.CodControle);

            return Executor.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// Loads the invoice movements for the same product code used in the ISS base. The city,
        /// and hence CodIbge for the service location, comes from the movement's entity when
        /// CidadePrestacaoServico is Prestador, otherwise from the company's own 'M'-prefixed
        /// entity.
        /// </summary>
        private DataTable GetDtItemServico()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select");
            strSql.AppendLine("     Mov.QuantAtendida, Mov.Descricao, Mov.ValorTotal, Mov.CodPedido, Ser.TipoServicoLista,");
            strSql.AppendLine("     Cid.CodIbge, Mov.CodServico");
            strSql.AppendLine(" From MovEstoque Mov");
            strSql.AppendLine(" Left Join Servicos Ser on Ser.Codigo = Mov.CodServico");
            strSql.AppendLine(" Left Join Entidades Ent on Ent.Codigo = " + (Configuracao.ConfigSistema.CidadePrestacaoServico == LocalPrestacao.Prestador ? "Mov.CodEntidade" : $"'M{_notaDto.Empresa.ToString().PadLeft(6, '0')}'"));
            strSql.AppendLine(" Left Join Cidades Cid on Cid.Codigo = Ent.CodCidade");
            strSql.AppendLine(" Where Mov.Empresa = " + _notaDto.Empresa);
            strSql.AppendLine("   and Mov.TipoControle = " + _notaDto.TipoControle);
            strSql.AppendLine("   and Mov.CodControle = " + _notaDto.CodControle);
            strSql.AppendLine("   and Mov.CodProduto = 8888888");

            return Executor.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// Loads the tomador as the entity referenced by NF.CodEntidade; its city supplies CodIbge,
        /// CodEstado and DDD for the address and contact tags.
        /// </summary>
        private DataTable GetDtTomador()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select");
            strSql.AppendLine("     Dest.TipoPessoa, Dest.NumCNPJ, Dest.NumInscricaoMunicipal,");
            strSql.AppendLine("     Dest.RazaoSocial, Dest.Logradouro, Dest.NumeroEndereco, ");
            strSql.AppendLine("     Dest.Complemento, Dest.Bairro, Cid.CodIbge, Cid.DDD,");
            strSql.AppendLine("     Cid.CodEstado, Dest.Cep,  Dest.Telefone1 as Telefone, Dest.Email,");
            strSql.AppendLine("     NF.CodEntidade");
            strSql.AppendLine(" From NotasFiscais NF");
            strSql.AppendLine(" Left Join Entidades Dest on Dest.Codigo = NF.CodEntidade");
            strSql.AppendLine(" Left Join Cidades Cid on Cid.Codigo = Dest.CodCidade");
            strSql.AppendLine(" Where NF.Empresa = " + _notaDto.Empresa);
            strSql.AppendLine("   and NF.TipoControle = " + _notaDto.TipoControle);
            strSql.AppendLine("   and NF.CodControle = " + _notaDto.CodControle);

            return Executor.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// Chooses the RPS number by ModoGeracaoRps and stores it in _notaDto.NumeroRpsGerado
        /// before returning it. A DBNull in the chosen column yields 0 rather than an exception.
        /// </summary>
        private int ObterNumeroRps(DataRow rowNota)
        {
            switch (Configuracao.ConfigSistema.ModoGeracaoRps)
            {
                case TipoGeracaoRps.NumDocumento:
                    _notaDto.NumeroRpsGerado = rowNota["NumDocumento"] != DBNull.Value ? Convert.ToInt32(rowNota["NumDocumento"]) : 0;
                    break;

                case TipoGeracaoRps.CodControle:
                    _notaDto.NumeroRpsGerado = rowNota["CodControle"] != DBNull.Value ? Convert.ToInt32(rowNota["CodControle"]) : 0;
                    break;

                default:
                    var seqNota = rowNota["SequenciaLoteNFe"] != DBNull.Value ? Convert.ToInt32(rowNota["SequenciaLoteNFe"]) : 0;
                    // A stored SequenciaLoteNFe other than 0 is reused as is; only 0 or DBNull
                    // draws a new number from the sequence.
                    if (seqNota == 0)
                    {
                        // Ensures a Sequencias row exists for the series key before
                        // ProximaSequencia is asked for the next value.
                        CriaSequenciaSerieRps();

                        StringBuilder strSql = new StringBuilder();
                        if (Configuracao.ConfigBancoDados.TipoBanco == ProviderBanco.SqlServer)
                        {
                            // Captures the procedure's return value in @Seq and selects it as a
                            // single scalar. The other branch uses the procedure as a row source
                            // and reads SequenciaGerada. Both pass the configured company, not the
                            // invoice's company.
                            strSql.AppendLine("Declare @Seq Int");
                            strSql.AppendLine($"Exec @Seq = ProximaSequencia '{tabelaSequenciaRps}', {Configuracao.ConfigSistema.Empresa}, 1");
                            strSql.AppendLine("Select @Seq");
                        }
                        else
                        {
                            strSql.AppendLine("select SequenciaGerada as Sequencia");
                            strSql.AppendLine($"from ProximaSequencia('{tabelaSequenciaRps}', {Configuracao.ConfigSistema.Empresa}, 1)");
                        }

                        object seq = Executor.ExecuteScalar(strSql.ToString());
                        // A null scalar gives RPS number 0.
                        _notaDto.NumeroRpsGerado = seq != null ? Convert.ToInt32(seq) : 0;
                    }
                    else
                    {
                        _notaDto.NumeroRpsGerado = seqNota;
                    }
                    break;
            }

            return _notaDto.NumeroRpsGerado;
        }

        /// <summary>
        /// Returns true when a row for the company and series key already exists, or when the
        /// insert starting Sequencia at 0 with StatusTransacao 1 affects at least one row;
        /// otherwise it returns false.
        /// </summary>
        private bool CriaSequenciaSerieRps()
        {
            
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select * from Sequencias");
            strSql.AppendLine(" Where Empresa = " + Configuracao.ConfigSistema.Empresa);
            strSql.AppendLine($" and Tabela = '{tabelaSequenciaRps}'");

            
            DataTable dtSeqSerie = Executor.GetDataTable(strSql.ToString());
            if (dtSeqSerie != null && dtSeqSerie.Rows.Count > 0)
            {
                return true;
            }

            strSql = new StringBuilder();
            strSql.AppendLine("Insert Into Sequencias");
            strSql.AppendLine(" (Tabela, Empresa, Sequencia, StatusTransacao)");
            strSql.AppendLine($" Values('{tabelaSequenciaRps}', {Configuracao.ConfigSistema.Empresa}, 0, 1)");

            if (Executor.ExecuteNonQuery(strSql.ToString()) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds Tomador from row 0 of the tomador table. TipoPessoa "F" or "P" yields an 11-digit
        /// Cpf, and any other value, including DBNull (converted to an empty string), yields a
        /// 14-digit Cnpj.
        /// </summary>
        private void GeraTagTomador()
        {
            DataRow rowTomador = _dataSetNota.Tables[NomeTabTomador].Rows[0];
            XML.AppendLine("  <tipos:Tomador>");
            XML.AppendLine("    <tipos:IdentificacaoTomador>");
            XML.AppendLine("      <tipos:CpfCnpj>");
            if (Convert.ToString(rowTomador["TipoPessoa"]) == "F" ||
                        Convert.ToString(rowTomador["TipoPessoa"]) == "P")
            {
                XML.AppendLine(Util.AddTag("Cpf", rowTomador["NumCNPJ"], typeof(long), "{0:D11}"));
                XML.AppendLine("      </tipos:CpfCnpj>");
            }
            else
            {
                XML.AppendLine(Util.AddTag("Cnpj", rowTomador["NumCNPJ"], typeof(long), "{0:D14}"));
                XML.AppendLine("      </tipos:CpfCnpj>");
            }

            XML.AppendLine(Util.AddTag("InscricaoMunicipal", rowTomador["NumInscricaoMunicipal"]));
            XML.AppendLine("    </tipos:IdentificacaoTomador>");
            // With ExibirCodEntidadeTomador, entity 123 named "Cliente" gives "Cliente (123)".
            XML.AppendLine(Util.AddTag("RazaoSocial", rowTomador["RazaoSocial"] + string.Format(" {0}", Configuracao.ConfigSistema.ExibirCodEntidadeTomador ? "(" + rowTomador["CodEntidade"] + ")" : "")));
            XML.AppendLine("       <tipos:Endereco>");
            XML.AppendLine(Util.AddTag("Endereco", rowTomador["Logradouro"]));
            XML.AppendLine(Util.AddTag("Numero", rowTomador["NumeroEndereco"]));
            XML.AppendLine(Util.AddTag("Complemento", rowTomador["Complemento"]));
            XML.AppendLine(Util.AddTag("Bairro", rowTomador["Bairro"]));
            // CodigoMunicipio is padded to seven digits and Cep to eight, e.g. Cep 1234567 becomes
            // "01234567".
            XML.AppendLine(Util.AddTag("CodigoMunicipio", rowTomador["CodIbge"], typeof(int), "{0:D7}"));
            XML.AppendLine(Util.AddTag("Uf", rowTomador["CodEstado"]));
            XML.AppendLine(Util.AddTag("Cep", rowTomador["Cep"], typeof(int), "{0:D8}"));
            XML.AppendLine("       </tipos:Endereco>");
            XML.AppendLine("    <tipos:Contato>");

            // Separators are removed and the DDD is prepended. A result longer than 11 characters
            // omits the Telefone tag, while an empty phone omits it even when a DDD exists.
            var telefone = rowTomador["Telefone"] != DBNull.Value ? rowTomador["Telefone"].ToString().Trim().Replace("-", "").Replace(".", "").Replace(" ", "") : string.Empty;
            var dDD = rowTomador["DDD"] != DBNull.Value ? rowTomador["DDD"].ToString().Trim().Replace(" ", "") : string.Empty;
            if (!string.IsNullOrEmpty(telefone))
            {
                var telefoneFinal = dDD + telefone;

                if (telefoneFinal.Length <= 11)
                {
                    XML.AppendLine(Util.AddTag("Telefone", telefoneFinal));
                }
            }

            var email = rowTomador["Email"] != DBNull.Value ? rowTomador["Email"].ToString().Trim().Replace(" ", "") : string.Empty;
            // Narrows a multi-address field to its first address before writing the Email tag.
            email = VerificaCampoEmail(email);
            XML.AppendLine(Util.AddTag("Email", email));

            XML.AppendLine("</tipos:Contato>");

            XML.AppendLine("   </tipos:Tomador>");
        }

        /// <summary>
        /// Splits first on commas and then on semicolons, keeping the first part each time. For
        /// example, "a@x;b@y,c@z" gives "a@x;b@y" after the first split and "a@x" after the second.
        /// An empty string comes back empty.
        /// </summary>
        private string VerificaCampoEmail(string email)
        {
            var checarEmail = email.Split(char.Parse(","));
            if (checarEmail.Length > 1)
            {
                email = checarEmail[0];
            }
            checarEmail = email.Split(char.Parse(";"));
            if (checarEmail.Length > 1)
            {
                return checarEmail[0];
            }
            return email;
        }

        /// <summary>
        /// Writes the Servico block from the single values row and the first item row. IssRetido is
        /// "1" when ValorRetISS is above zero, otherwise "2".
        /// </summary>
        private void GeraTagServico()
        {
            DataRow rowValoresNota = _dataSetNota.Tables[NomeTabValorServico].Rows[0];
            var exigibilidadeIss = Convert.ToDouble(rowValoresNota["ValorRetISS"]) > 0 ? "1" : "2";
            var optanteSimplesNacional = Configuracao.Emitente.OptanteSimplesNacional == true ? "1" : "2";

            double valorISSRetd = Convert.ToDouble(rowValoresNota["ValorRetISS"]);
            double valorISS = Convert.ToDouble(rowValoresNota["ValorISS"]);

            XML.AppendLine("<tipos:Servico>");
            XML.AppendLine("  <tipos:Valores>");
            XML.AppendLine(Util.AddTag("ValorServicos", rowValoresNota["ValorServicos"], typeof(double), "{0:F2}"));
            XML.AppendLine(Util.AddTag("ValorDeducoes", null, typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("ValorPis", rowValoresNota["ValorRetPIS"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("ValorCofins", rowValoresNota["ValorRetCOFINS"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("ValorInss", rowValoresNota["ValorRetINSS"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("ValorIr", rowValoresNota["ValorRetIRRF"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("ValorCsll", rowValoresNota["ValorRetCSSL"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("IssRetido", exigibilidadeIss));

            // For an emitter that opts into Simples Nacional with nothing retained, ValorIss is
            // written as 0 regardless of the computed ValorISS.
            if (valorISSRetd == 0 && optanteSimplesNacional == "1")
            {
                valorISS = 0;
            }

            XML.AppendLine(Util.AddTag("ValorIss", valorISS, typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("ValorIssRetido", rowValoresNota["ValorRetISS"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("OutrasRetencoes", rowValoresNota["ValorRetOutras"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("BaseCalculo", rowValoresNota["ValorBaseISS"], typeof(double), "{0:F2}", true));
            // The stored rate is a percentage, so 5 becomes 0.05, written as "0.0500" by {0:F4},
            // with the decimal separator of the current culture.
            double aliquotaISS = Convert.ToDouble(Convert.ToDouble(rowValoresNota["AliqISS"]) / Convert.ToDouble(100));
            XML.AppendLine(Util.AddTag("Aliquota", aliquotaISS, typeof(double), "{0:F4}"));
            XML.AppendLine(Util.AddTag("ValorLiquidoNfse", rowValoresNota["ValorNotaServico"], typeof(double), "{0:F2}"));
            XML.AppendLine(Util.AddTag("DescontoIncondicionado", rowValoresNota["ValorDescontoServicos"], typeof(double), "{0:F2}", true));
            XML.AppendLine(Util.AddTag("DescontoCondicionado", null, typeof(double), "{0:F2}", true));
            XML.AppendLine("  </tipos:Valores>");

            // Only the first item supplies the list code and the city code; the other items appear
            // only in the Discriminacao text.
            DataRow rowItem = _dataSetNota.Tables[NomeTabItemServico].Rows[0];
            XML.AppendLine(Util.AddTag("ItemListaServico", rowItem["TipoServicoLista"]));

            var descricaoServico = AplicarConfiguracoesDescricaoServico();

            string codServico = _dataSetNota.Tables[NomeTabItemServico].Rows[0]["CodServico"] != DBNull.Value ? _dataSetNota.Tables[NomeTabItemServico].Rows[0]["CodServico"].ToString() : string.Empty;
            // A DBNull service code becomes an empty string before the processor resolves the
            // municipal taxation code from it and the list code.
            var CodigoTributacaoMunicipio = ProcessadorRps.ObterCodigoTributacaoMunicipio(codServico, rowItem["TipoServicoLista"].ToString());

            XML.AppendLine(Util.AddTag("CodigoTributacaoMunicipio", CodigoTributacaoMunicipio));
            XML.AppendLine(Util.AddTag("Discriminacao", descricaoServico));
            XML.AppendLine(Util.AddTag("CodigoMunicipio", rowItem["CodIbge"], typeof(Int32), "{0:D7}"));

            XML.AppendLine("</tipos:Servico>");
        }

        /// <summary>
        /// Writes the obra and ART codes from the emitter configuration with Append, so the whole
        /// block goes on one line with no trailing line break.
        /// </summary>
        private void GeraTagConstrucaoCivil()
        {
            XML.Append("<tipos:ConstrucaoCivil>");
            XML.Append(Util.AddTag("CodigoObra", Configuracao.Emitente.CodObra.ToString().Trim()));
            XML.Append(Util.AddTag("Art", Configuracao.Emitente.CodArt.ToString().Trim()));
            XML.Append($"</tipos:ConstrucaoCivil>");
        }

        /// <summary>
        /// Builds Discriminacao in two modes. With ValorTotalComoBase, it uses the fixed configured
        /// text plus observations. Otherwise it writes one line per item and the order list.
        /// Payment, seller, vehicle and client-order text are then appended, the text is cut to
        /// 1950 characters, and the tax summary is added after the cut.
        /// </summary>
        private string AplicarConfiguracoesDescricaoServico()
        {
            // descricao starts empty, so the += appends below work without a null check.
            string descricao = descricao = string.Empty;
            var pulaLinha = $"{Environment.NewLine}";
            int qtdRows = _dataSetNota.Tables[NomeTabItemServico].Rows.Count;
            int rowItem = 0;
            int numPedido = 0;

            if (Configuracao.ConfigSistema.ValorTotalComoBase)
            {
                descricao = Configuracao.ConfigSistema.DescricaoFixaServico;

                if (Configuracao.ConfigSistema.IncluirObservacaoNota)
                {
                    foreach (DataRow rowObs in _dataSetNota.Tables[NomeTabObservacao].Rows)
                    {
                        descricao += $"{rowObs["Observacao"]}{Environment.NewLine}";
                    }
                }
            }
            else
            {
                // Without a RowFilter, the view has the same row count as the table, which the
                // observation placement below relies on.
                DataView dataView = new DataView(_dataSetNota.Tables[NomeTabItemServico]);
                if (Configuracao.ConfigImpressao.Ordenacao == TipoOrdenacao.OrdenarPorDescricaoItem)
                {
                    dataView.Sort = "Descricao ASC";
                }

                foreach (DataRowView rowItem2 in dataView)
                {
                    var vlrItem = rowItem2["ValorTotal"] != DBNull.Value ? Convert.ToDouble(rowItem2["ValorTotal"]) : 0;
                    if (vlrItem > 0)
                    {
                        // For example, QuantAtendida 2, Descricao "Revisao" and ValorTotal 150
                        // with ExibirPrecoServico give "Qt:2 Revisao VlrItem 150.00" (separator
                        // per culture). Convert.ToInt32 rounds fractional quantities to the
                        // nearest integer, with ties to even.
                        descricao += string.Format(@"Qt:{0} {1}{2}{3}", Convert.ToInt32(rowItem2["QuantAtendida"]), rowItem2["Descricao"], Configuracao.ConfigSistema.ExibirPrecoServico ? " VlrItem " + string.Format("{0:N2}", vlrItem) : string.Empty, Environment.NewLine);
                    }

                    if (Configuracao.ConfigSistema.IncluirObservacaoNota)
                    {
                        // Counts every row visited, including those skipped for a zero value, so
                        // the observations follow the last row whatever its value.
                        rowItem++;
                        if (rowItem == qtdRows)
                        {
                            foreach (DataRow rowObs in _dataSetNota.Tables[NomeTabObservacao].Rows)
                            {
                                descricao += $"{rowObs["Observacao"]}{Environment.NewLine}";
                            }
                        }
                    }

                    if (Configuracao.ConfigSistema.ExibirNumeroPedido)
                    {
                        // For order codes 10, 10 and 11, pulaLinha grows from a newline to a
                        // newline plus "PEDIDO(S): 10 11 ".
                        if (numPedido < 1)
                            pulaLinha += "PEDIDO(S): ";

                        // Each order code is followed by a space and added only when the text does not
                        // already hold it between spaces, so repeated orders are not listed twice.
                        pulaLinha += (!pulaLinha.Contains($" {rowItem2["CodPedido"]} ") ? $"{rowItem2["CodPedido"]} " : string.Empty);
                        numPedido++;
                    }
                }
                // When ExibirNumeroPedido is off, pulaLinha is still appended, adding only a
                // newline.
                descricao += pulaLinha;
            }


            descricao = ExibirCondicaoPagamento(descricao);

            descricao = ExibirVendedor(descricao);

            descricao = ExibirPlacaKmVeiculo(descricao);

            descricao = ExibirNumeroPedidoCliente(descricao);

            // The cut happens before the tax summary, so the returned description can exceed 1950
            // characters by the length of that summary.
            descricao = descricao.Substring(0, Math.Min(1950, descricao.Length));


            descricao = AdicionarDescricaoValoresTributos(descricao);

            return descricao;
        }

        /// <summary>
        /// Prefers the federal, state and municipal breakdown whenever the TotalTrib columns were
        /// selected. For example, federal 12.5 and municipal 3 give "Valor aproximado dos tributos:
        /// Federal: R$ 12.50 Municipal: R$ 3.00". If all three are zero, nothing is added, and
        /// ValorImpFinalCons is not consulted because of the else-if.
        /// </summary>
        private string AdicionarDescricaoValoresTributos(string vDescricao)
        {
            _dataSetNota.Tables[NomeTabValorServico].CaseSensitive = false;
            var contemValorTotalImpConsumidor = _dataSetNota.Tables[NomeTabValorServico].Columns.Contains("ValorImpFinalCons");
            if (_dataSetNota.Tables[NomeTabValorServico].Columns.Contains("TotalTribFederal"))
            {
                StringBuilder strBuilder = new StringBuilder();

                DataRow rowValores = _dataSetNota.Tables[NomeTabValorServico].Rows[0];

                var totalTribFederal = Convert.ToDouble(rowValores["TotalTribFederal"]);
                var totalTribEstadual = Convert.ToDouble(rowValores["TotalTribEstadual"]);
                var totalTribMunicipal = Convert.ToDouble(rowValores["TotalTribMunicipal"]);

                if (totalTribFederal > 0.00 || totalTribEstadual > 0.00 || totalTribMunicipal > 0.00)
                {
                    strBuilder.Append("Valor aproximado dos tributos: ");

                    if (totalTribFederal > 0.00)
                    {
                        strBuilder.Append(String.Format("Federal: R$ {0:F2} ", totalTribFederal));
                    }

                    if (totalTribEstadual > 0.00)
                    {
                        strBuilder.Append(String.Format("Estadual: R$ {0:F2} ", totalTribEstadual));
                    }

                    if (totalTribMunicipal > 0.00)
                    {
                        strBuilder.Append(String.Format("Municipal: R$ {0:F2} ", totalTribMunicipal));
                    }

                    vDescricao += $"{Environment.NewLine}{strBuilder.ToString().TrimEnd()}";
                }
            }
            else if (contemValorTotalImpConsumidor)
            {
                DataRow rowValores = _dataSetNota.Tables[NomeTabValorServico].Rows[0];
                var valorTributoDescricao = string.Format("Valor aproximado dos tributos: R$ {0:F2}", Convert.ToDouble(rowValores["ValorImpFinalCons"]));
                vDescricao += $"{Environment.NewLine}{valorTributoDescricao}";
            }
            

            return vDescricao;
        }

        /// <summary>
        /// Adds one "Vencimento" line per duplicate in due-date order; the amount is shown only
        /// when there is more than one installment.
        /// </summary>
        private string ExibirCondicaoPagamento(string descricao)
        {
            if (Configuracao.ConfigSistema.ExibirCondicaoPagamento)
            {
                foreach (DataRow rowDuplicata in _dataSetNota.Tables[NomeTabDuplicatas].Rows)
                {
                    var dataVenc = Convert.ToDateTime(rowDuplicata["DataVencimento"]).ToString("dd/MM/yyyy");

                    if (_dataSetNota.Tables[NomeTabDuplicatas].Rows.Count > 1)
                    {
                        var vlrDupli = string.Format("{0:N2}", Convert.ToDouble(rowDuplicata["ValorDuplicata"]));

                        descricao += $"{Environment.NewLine}Vencimento: {dataVenc} - {vlrDupli}";
                    }
                    else
                    {
                        descricao += $"{Environment.NewLine}Vencimento: {dataVenc}";
                    }
                }
            }

            return descricao;
        }

        /// <summary>
        /// A seller line is added only when its option is on and both its code and name are
        /// present, each as a header line followed by "code name".
        /// </summary>
        private string ExibirVendedor(string descricao)
        {
            string codVendIn = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["CodigoVendInterno"] != DBNull.Value ? _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["CodigoVendInterno"].ToString() : string.Empty;
            string codVendEx = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["CodigoVendExterno"] != DBNull.Value ? _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["CodigoVendExterno"].ToString() : string.Empty;

            if (Configuracao.ConfigSistema.ExibirVendedorInterno)
            {
                string vend = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["NomeVendInterno"] != DBNull.Value ? _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["NomeVendInterno"].ToString() : string.Empty;
                if (!string.IsNullOrEmpty(vend) && !string.IsNullOrEmpty(codVendIn))
                {
                    descricao += $"{Environment.NewLine}Vendedor Interno {Environment.NewLine}{codVendIn} {vend}";
                }
            }

            if (Configuracao.ConfigSistema.ExibirVendedorExterno)
            {
                string vend = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["NomeVendExterno"] != DBNull.Value ? _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["NomeVendExterno"].ToString() : string.Empty;
                if (!string.IsNullOrEmpty(vend) && !string.IsNullOrEmpty(codVendEx))
                {
                    descricao += $"{Environment.NewLine}Vendedor Externo {Environment.NewLine}{codVendEx} {vend}";
                }
            }

            return descricao;
        }

        /// <summary>
        /// Either the plate or the mileage is enough to add the line. Mileage uses {0:N2}, and no
        /// newline is inserted before the label.
        /// </summary>
        private string ExibirPlacaKmVeiculo(string descricao)
        {
            if (Configuracao.ConfigSistema.ExibirPlacaKmVeiculo)
            {
                string placa = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["Placa"] != DBNull.Value ? _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["Placa"].ToString() : string.Empty;
                string km = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["Quilometragem"] != DBNull.Value ? string.Format("{0:N2}", _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["Quilometragem"]) : string.Empty;

                if (!string.IsNullOrEmpty(placa) || !string.IsNullOrEmpty(km))
                {
                    descricao += $@"Placa Veic./KM: {placa} - {km}";
                }
            }

            return descricao;
        }

        /// <summary>
        /// The client order number is appended directly after the existing text, with no newline
        /// before it, and only when it is not empty.
        /// </summary>
        private string ExibirNumeroPedidoCliente(string descricao)
        {
            if (Configuracao.ConfigSistema.ExibirNumeroPedidoCliente)
            {
                string numPedido = _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["NumPedidoCliente"] != DBNull.Value ? _dataSetNota.Tables[NomeTabNotaFiscal].Rows[0]["NumPedidoCliente"].ToString() : string.Empty;

                if (!string.IsNullOrEmpty(numPedido))
                {
                    descricao += $"Num. Pedido Cliente: {numPedido}";
                }
            }

            return descricao;
        }
    }
}
