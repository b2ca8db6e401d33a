/*
 * Tests for the cancelling, printing and reprinting screens, each built on a freshly recreated
 * database and driven through the Tela helper. Tela clicks buttons by name, reads private controls
 * and grid data sources, and records every message or form shown in Tela.Dialogos, while
 * Tela.Resposta supplies the answer to confirmation prompts. EnviarNota103 sends invoice 103 and
 * receives its NFS-e, so that files land in the treatment and printing directories. The cancelling
 * test then treats the note before opening its screen. The printing tests check the exported PDF
 * and the report dataset, and the reprint tests copy backup files chosen by the RPS numbering
 * mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ManagerNFSe.Apresentacao;
using ManagerNFSe.Apresentacao.Controles;
using ManagerNFSe.Apresentacao.Relatorio;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// J10 Cancelamento, J11 Impressão and J12 Reimpressão: the screens on the Firebird demo
    /// database and the Ginfes stand-in.
    /// </summary>
    public class CancelamentoImpressaoTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own recreated database
        /// and configuration. Tests can therefore change ConfigImpressao or ModoGeracaoRps on
        /// _config without affecting the others.
        /// </summary>
        private readonly ConfigAplicacaoDto _config = Ambiente.Configuracao(Ambiente.RecriarBanco());

        public CancelamentoImpressaoTests()
        {
            // Runs before any test creates a screen, so every test starts with the Tela helper
            // prepared.
            Tela.Iniciar();
        }

        /// <summary>
        /// Sends invoice 103 to the stand-in as Envio does and receives its NFS-e as Consulta does
        /// (filed for treatment and for printing).
        /// </summary>
        private int EnviarNota103(IProcessadorRps processador)
        {
            // Starts the services and randomises the RPS numbering before sending, so the batch
            // for invoice 103 is numbered and sent within this test's environment.
            Ambiente.IniciarServicos();
            Ambiente.NumerarRpsAoAcaso(_config);
            var enviado = Ambiente.EnviarPendente(_config, 103);
            // Receiving must succeed, because the tests then expect the _TRAT file in
            // DirTratamento and the printable NFS-e in DirImpressao.
            Assert.True(new EngineConsultaLote(processador).ConsultarLote(enviado.Numero, enviado.NumeroProtocolo));
            // Returns the RPS number of the sent batch, which names the treatment file as
            // "<rps>_TRAT.xml"; int.Parse throws if Numero is not numeric.
            return int.Parse(enviado.Numero);
        }

        private static int StatusNFe(int codControle)
        {
            // Reads the first row only, so a missing record throws instead of returning a value.
            return Convert.ToInt32(Executor.GetDataTable($"select StatusNFe from NotasFiscais where CodControle = {codControle}").Rows[0][0]);
        }

        [Fact]
        public void CancelamentoListaConsultaECancelaANotaNaGinfes()
        {
            // The same processor is used for sending, treating and the cancel screen.
            var processador = Registry.ObterProcessador(_config);
            var rps = EnviarNota103(processador);
            // Treating the received NFS-e first records it on the database, after which the search
            // lists record 1003 next to 1000.
            Assert.True(processador.TratarNota(UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(Path.Combine(_config.DiretoriosAplicacao.DirTratamento, rps + "_TRAT.xml")))));

            var tela = new ucCancelamento(processador);
            using (Tela.Mostrar(tela))
            {
                Tela.Clicar(tela, "btnPesquisar");
                var notas = (IList<NotaPesquisaDto>)Tela.Campo<GridControl>(tela, "gridNotas").DataSource;
                // The rows are sorted before comparison, so the grid's own order does not matter.
                Assert.Equal(new[] { 1000, 1003 }, notas.Select(x => x.CodControle).OrderBy(x => x));
                var nota = notas.Single(x => x.CodControle == 1003);
                // Focusing by the index in the data source assumes the grid shows its rows in
                // data-source order.
                Tela.Campo<GridView>(tela, "gvNotas").FocusedRowHandle = notas.IndexOf(nota);

                // No becomes the answer to any question the status query asks, and the test then
                // checks only the last message.
                Tela.Resposta = DialogResult.No;
                Tela.Clicar(tela, "btnConsultarStatus");
                Assert.StartsWith("Nota autorizada!!!", Tela.Dialogos.Last());

                // Yes confirms the cancellation prompt.
                Tela.Resposta = DialogResult.Yes;
                Tela.Clicar(tela, "btnCancelarNota");
                Assert.Equal("A NFSe foi cancelada com sucesso.", Tela.Dialogos.Last());
                // After cancelling, the record's status is 4, where sending leaves 1 and treatment
                // leaves 2.
                Assert.Equal(4, StatusNFe(1003));
                // Queries the service again by NFS-e number, so the cancellation is checked on the
                // service side as well as in the database; the match ignores case.
                Assert.Contains("cancelad", new EngineCancelamento(processador).ConsultarSituacaoNota(nota.NumeroNotaServico.ToString()), StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void ImpressaoLocalEAutomaticaMostramANotaEExportamOPdf()
        {
            var processador = Registry.ObterProcessador(_config);
            EnviarNota103(processador);
            // Single throws unless sending left exactly one file in DirImpressao, which is the
            // file the screen lists.
            var arquivo = Directory.GetFiles(_config.DiretoriosAplicacao.DirImpressao).Single();
            var xml = File.ReadAllText(arquivo);
            // Passing null as the protocol is enough to read the NFS-e number that names the PDF.
            var numeroNfse = LayoutGinfes.ObterDadosNota(xml, null).NumeroNotaServico.ToString();
            var impressao = _config.ConfigImpressao;
            impressao.ImpressaoLocal = true;
            impressao.HabilitarExportacaoPdf = true;
            // Puts the export folder beside DirImpressao; CreateDirectory simply returns the
            // folder if it already exists.
            impressao.CaminhoArquivoExportacao = Directory.CreateDirectory(Path.Combine(_config.DiretoriosAplicacao.DirImpressao, "..", "Pdf")).FullName;
            // The PDF name is the NFS-e number left-padded to six digits, so NFS-e 345 gives
            // "000345.pdf".
            var pdf = Path.Combine(impressao.CaminhoArquivoExportacao, numeroNfse.PadLeft(6, '0') + ".pdf");

            var tela = new ucImpressao(_config);
            using (Tela.Mostrar(tela))
            {
                var nota = Assert.Single((List<NotaImpressaoDto>)Tela.Campo<GridControl>(tela, "gridNotasImpressao").DataSource);
                Assert.Equal("Beta Transportes Ltda", nota.Tomador);

                // Printing shows FormImpressao and consumes the XML. The PDF is written later, so
                // the test polls until the file exists and its item section reports two rows.
                Tela.Clicar(tela, "btnImprimir");
                Assert.Contains("FormImpressao", Tela.Dialogos);
                Assert.False(File.Exists(arquivo));
                Tela.Esperar(() => File.Exists(pdf) && File.ReadAllText(pdf).Contains("[Itens] 2 row(s)"));
                Assert.Contains($"Numero: {numeroNfse} | CodigoVerificacao: {nota.CodigoVerificacao}", File.ReadAllText(pdf));
                Assert.Contains("RazaoSocial: Beta Transportes Ltda | CNPJ_CPF: 48.201.973/0001-15", File.ReadAllText(pdf));

                // Deletes the PDF and restores the XML, so that automatic printing has a file to
                // pick up and can be seen to produce the PDF again.
                File.Delete(pdf);
                File.WriteAllText(arquivo, xml);
                impressao.ImpressaoAutomatica = true;
                impressao.IntervaloPesquisa = 1;
                // Starts monitoring with the changed configuration; the test then waits until the
                // XML has been consumed and the PDF has reappeared.
                tela.IniciarMonitoracao(_config);
                Tela.Esperar(() => !File.Exists(arquivo) && File.Exists(pdf));
                // Every dialog recorded in this test, by the manual and automatic runs alike, was
                // FormImpressao.
                Assert.Equal("FormImpressao", Tela.Dialogos.Distinct().Single());
            }
        }

        [Fact]
        public void RelatorioRecebeOsDadosDaNfse()
        {
            // The sender address set here is expected back as the provider's e-mail on the report.
            _config.ConfigImpressao.ConfigEmail.EmailRemetente = "nfse@demonstracao.example";
            // The file name follows the "<rps>_<verification code>.xml" pattern used for printable
            // notes.
            var arquivo = Path.Combine(_config.DiretoriosAplicacao.DirImpressao, "10_ABC123.xml");
            File.WriteAllText(arquivo, NfseCompleta);
            var form = new FormImpressao(_config);

            form.ProcessarNotas(new List<string> { arquivo });

            // dsNota is a non-public property read through reflection, so renaming it breaks this
            // test.
            var ds = (dsDanfe)typeof(FormImpressao).GetProperty("dsNota", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            Assert.Equal("1", ds.NotaFiscal.Single().IdNotaFiscal);
            var id = ds.IdentificacaoNF.Single();
            // The report reformats the emission time as day/month/year and turns natureza 2 into
            // its description; the RPS fields are copied as text.
            Assert.Equal(new[] { "345", "ABC123", "11/12/2026", "10", "A", "1", "2", "Tributação fora do município" },
                new[] { id.Numero, id.CodigoVerificacao, id.DataEmissao, id.NumeroRps, id.Serie, id.Tipo, id.IdNaturezaOperacao, id.NaturezaOperacao });
            var prestador = ds.Prestador.Single();
            // The provider's CNPJ and CEP gain punctuation, the municipality code becomes the city
            // name, the phone is split after its area code, and the e-mail comes from the
            // configuration.
            Assert.Equal(new[] { "Ixvinia Demo Serviços Ltda", "27.451.938/0001-84", "14.010-000", "Ribeirão Preto", "16 99123-4567", "nfse@demonstracao.example" },
                new[] { prestador.RazaoSocial, prestador.Cnpj, prestador.Cep, prestador.CodMunicipio, prestador.Telefone, prestador.Email });
            var tomador = ds.Tomador.Single();
            Assert.Equal(new[] { "Maria da Silva", "123.456.789-09", "São Paulo", "11 99123-4567" },
                new[] { tomador.RazaoSocial, tomador.CNPJ_CPF, tomador.CodMunicipio, tomador.Telefone });
            var servico = ds.Servico.Single();
            Assert.Equal(new[] { "1.07", "Ribeirão Preto" }, new[] { servico.ItemListaServico, servico.CodigoMunicipio });
            var valores = ds.Valores.Single();
            // Money uses the current culture's N2 format, with "R$ " only on the service value.
            // Absent deductions print as "0,00", and the rate 0.0500 is shown multiplied by 100,
            // as 5 in F2.
            Assert.Equal(new[] { "R$ " + 1234.5m.ToString("N2"), 61.73m.ToString("N2"), "0,00", 5m.ToString("F2") }, new[] { valores.ValorServicos, valores.ValorIss, valores.ValorDeducoes, valores.Aliquota });
            // The description is split at each line break. "VlrItem" separates an item's text from
            // its value, so "Qt:2 Peça VlrItem80,00" gives "Qt:2 Peça " and "80,00", while a line
            // without it gets an empty value.
            Assert.Equal(new[] { "Suporte técnico|", "Qt:2 Peça |80,00" }, ds.Itens.Select(x => x.Descriminacao + "|" + x.DescriminacaoValor));

            // A customer without its identification block (a foreign one) is printed too.
            File.WriteAllText(arquivo, NfseCompleta.Replace("<tipos:IdentificacaoTomador><tipos:CpfCnpj><tipos:Cpf>12345678909</tipos:Cpf></tipos:CpfCnpj></tipos:IdentificacaoTomador>", ""));
            // A fresh form is used, so the Single checks see only the rows of the note without
            // customer identification.
            form = new FormImpressao(_config);
            form.ProcessarNotas(new List<string> { arquivo });
            ds = (dsDanfe)typeof(FormImpressao).GetProperty("dsNota", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            Assert.Equal("Maria da Silva", ds.Tomador.Single().RazaoSocial);
        }

        /// <summary>
        /// An NFS-e as Ginfes issues it, with a provider (a mobile phone), a customer (CPF, address in
        /// São Paulo) and a two-line description.
        /// </summary>
        private const string NfseCompleta =
            "<CompNfse xmlns=\"http://www.ginfes.com.br/servico_consultar_lote_rps_resposta_v03.xsd\"><tipos:Nfse xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\"><tipos:InfNfse Id=\"N345\">" +
            "<tipos:Numero>345</tipos:Numero><tipos:CodigoVerificacao>ABC123</tipos:CodigoVerificacao><tipos:DataEmissao>2026-12-11T09:30:00</tipos:DataEmissao>" +
            "<tipos:IdentificacaoRps><tipos:Numero>10</tipos:Numero><tipos:Serie>A</tipos:Serie><tipos:Tipo>1</tipos:Tipo></tipos:IdentificacaoRps><tipos:DataEmissaoRps>2026-12-10</tipos:DataEmissaoRps>" +
            "<tipos:NaturezaOperacao>2</tipos:NaturezaOperacao><tipos:OptanteSimplesNacional>2</tipos:OptanteSimplesNacional><tipos:IncentivadorCultural>2</tipos:IncentivadorCultural>" +
            "<tipos:Servico><tipos:Valores><tipos:ValorServicos>1234.50</tipos:ValorServicos><tipos:IssRetido>2</tipos:IssRetido><tipos:ValorIss>61.73</tipos:ValorIss><tipos:Aliquota>0.0500</tipos:Aliquota></tipos:Valores>" +
            "<tipos:ItemListaServico>1.07</tipos:ItemListaServico><tipos:CodigoTributacaoMunicipio>620910000</tipos:CodigoTributacaoMunicipio><tipos:Discriminacao>Suporte técnico\nQt:2 Peça VlrItem80,00</tipos:Discriminacao><tipos:CodigoMunicipio>3543402</tipos:CodigoMunicipio></tipos:Servico>" +
            "<tipos:PrestadorServico><tipos:IdentificacaoPrestador><tipos:Cnpj>27451938000184</tipos:Cnpj><tipos:InscricaoMunicipal>123456</tipos:InscricaoMunicipal></tipos:IdentificacaoPrestador><tipos:RazaoSocial>Ixvinia Demo Serviços Ltda</tipos:RazaoSocial>" +
            "<tipos:Endereco><tipos:Endereco>Rua General Osório</tipos:Endereco><tipos:Numero>500</tipos:Numero><tipos:Bairro>Centro</tipos:Bairro><tipos:CodigoMunicipio>3543402</tipos:CodigoMunicipio><tipos:Uf>SP</tipos:Uf><tipos:Cep>14010000</tipos:Cep></tipos:Endereco><tipos:Contato><tipos:Telefone>16991234567</tipos:Telefone></tipos:Contato></tipos:PrestadorServico>" +
            "<tipos:TomadorServico><tipos:IdentificacaoTomador><tipos:CpfCnpj><tipos:Cpf>12345678909</tipos:Cpf></tipos:CpfCnpj></tipos:IdentificacaoTomador><tipos:RazaoSocial>Maria da Silva</tipos:RazaoSocial>" +
            "<tipos:Endereco><tipos:Endereco>Avenida Paulista</tipos:Endereco><tipos:Numero>1578</tipos:Numero><tipos:Bairro>Bela Vista</tipos:Bairro><tipos:CodigoMunicipio>3550308</tipos:CodigoMunicipio><tipos:Uf>SP</tipos:Uf><tipos:Cep>01310200</tipos:Cep></tipos:Endereco>" +
            "<tipos:Contato><tipos:Telefone>11991234567</tipos:Telefone></tipos:Contato></tipos:TomadorServico>" +
            "</tipos:InfNfse></tipos:Nfse></CompNfse>";

        [Fact]
        public void ReimpressaoPesquisaAutorizadasECopiaOBackupParaImpressao()
        {
            // The backup is named with the number 1, and the search lists note 100 from the
            // database.
            File.WriteAllText(Path.Combine(_config.DiretoriosAplicacao.DirBackup, "1_A1B2C3D4E.xml"), Amostras.Nfse);

            var tela = new ucReimpressao(_config);
            using (Tela.Mostrar(tela))
            {
                Tela.Clicar(tela, "btnPesquisar");
                var nota = Assert.Single((IList<NotaPesquisaDto>)Tela.Campo<GridControl>(tela, "gcNotas").DataSource);
                Assert.Equal(100, nota.NumeroNota);

                Tela.Clicar(tela, "btnImprimir");
                Assert.Equal("Cópia para impressão efetuada com sucesso!", Tela.Dialogos.Last());
                // The copy in DirImpressao must match the backup byte for byte as text.
                Assert.Equal(Amostras.Nfse, File.ReadAllText(Path.Combine(_config.DiretoriosAplicacao.DirImpressao, "1_A1B2C3D4E.xml")));
            }
        }

        [Fact]
        public void ReimpressaoProcuraOBackupPeloNumeroDoModoRps()
        {
            var tela = new ucReimpressao(_config);
            using (Tela.Mostrar(tela))
            {
                Tela.Clicar(tela, "btnPesquisar");
                // In NumDocumento mode the backup is looked up by document number 100; in
                // CodControle mode it is looked up by control code 1000. The suffix is the same in
                // both cases.
                foreach (var caso in new[] { (Sistema.TipoGeracaoRps.NumDocumento, "100"), (Sistema.TipoGeracaoRps.CodControle, "1000") })
                {
                    _config.ConfigSistema.ModoGeracaoRps = caso.Item1;
                    File.WriteAllText(Path.Combine(_config.DiretoriosAplicacao.DirBackup, caso.Item2 + "_A1B2C3D4E.xml"), Amostras.Nfse);
                    Tela.Clicar(tela, "btnImprimir");
                    Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirImpressao, caso.Item2 + "_A1B2C3D4E.xml")), caso.Item1.ToString());
                }

                // In sequence mode the screen looks for "1_A1B2C3D4E.xml". This test never writes
                // that file, so the screen reports it as missing.
                _config.ConfigSistema.ModoGeracaoRps = Sistema.TipoGeracaoRps.SequenciaRps;
                Tela.Clicar(tela, "btnImprimir");
                Assert.Contains("1_A1B2C3D4E.xml inexistente", Tela.Dialogos.Last());
            }
        }
    }
}
