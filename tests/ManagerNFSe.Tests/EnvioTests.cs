/*
 * Tests for the Envio screen hosted in FormMenu: searching pending invoices, sending them,
 * checking them on the service and editing the RPS sequence. The constructor prepares Tela, starts
 * the services, randomises RPS numbering, saves the configuration and shows one FormMenu per test;
 * Dispose closes the menu and deletes the file. Abrir places a fresh ucEnvio in the menu's panel,
 * Selecionar searches and selects rows, and Janela reports which screen the panel holds after an
 * action. The remaining helpers read NotasFiscais columns and the last lot number, and write a CEP
 * that fails the schemas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ManagerNFSe.Apresentacao;
using ManagerNFSe.Apresentacao.Controles;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// J3 to J6: the Envio screen in FormMenu searching, sending and consulting the demo invoices
    /// against the Ginfes stand-in, and its RPS sequence.
    /// </summary>
    public class EnvioTests : IDisposable
    {
        /// <summary>
        /// Same configuration file as the menu reads; Dispose removes it after each test.
        /// </summary>
        private static readonly string ArquivoConfiguracao = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigAplicacaoDto.NomeArquivoConfiguracao);
        private readonly ConfigAplicacaoDto _config = Ambiente.Configuracao(Ambiente.RecriarBanco());
        private readonly FormMenu _menu;

        public EnvioTests()
        {
            Tela.Iniciar();
            Ambiente.IniciarServicos();
            Ambiente.NumerarRpsAoAcaso(_config);

            ucConfiguracao.SalvarConfiguracao(Ambiente.Master(_config));
            _menu = new FormMenu();
            _menu.Show();
            // Lets the newly shown menu process its pending messages before the tests use it.
            Application.DoEvents();
        }

        public void Dispose()
        {
            _menu.Dispose();
            File.Delete(ArquivoConfiguracao);
        }

        /// <summary>
        /// The Envio screen as FormMenu's Envio item opens it.
        /// </summary>
        private ucEnvio Abrir()
        {
            var tela = new ucEnvio(Registry.ObterProcessador(_config)) { Dock = DockStyle.Fill };
            // Tests compare the result with Janela, so after each call the panel must hold only
            // this screen.
            _menu.AdicionaJanela(tela);
            return tela;
        }

        private Control Janela
        {
            // Single throws unless the panel holds exactly one control, so every check on Janela
            // also checks that screens replace one another.
            get { return Tela.Campo<Control>(_menu, "panelVisualizador").Controls.Cast<Control>().Single(); }
        }

        private static IList<NotaPesquisaDto> Pesquisar(ucEnvio tela)
        {
            Tela.Clicar(tela, "btnPesquisar");
            return (IList<NotaPesquisaDto>)Tela.Campo<GridControl>(tela, "gcNotasPendentes").DataSource;
        }

        /// <summary>
        /// Searches with the screen's default filters and selects the given invoices in the grid.
        /// </summary>
        private static void Selecionar(ucEnvio tela, params int[] numeros)
        {
            var notas = Pesquisar(tela);
            // Maps invoice numbers to row indexes; Single throws when a number is absent from the
            // search or listed twice.
            var linhas = numeros.Select(n => notas.IndexOf(notas.Single(x => x.NumeroNota == n))).ToList();
            // The first invoice given becomes the focused row.
            Tela.Campo<GridView>(tela, "gvNotasPendentes").FocusedRowHandle = linhas[0];
            var grade = Tela.Campo<GridControl>(tela, "gcNotasPendentes").Controls.OfType<DataGridView>().Single();
            // Selecting rows in the inner DataGridView allows several invoices to be selected at
            // once.
            foreach (var linha in linhas) grade.Rows[linha].Selected = true;
        }

        private static object Coluna(string coluna, int numDocumento)
        {
            // Reads the first matching record only; a missing document number throws.
            return Executor.GetDataTable($"select {coluna} from NotasFiscais where NumDocumento = {numDocumento}").Rows[0][0];
        }

        private string Retorno(string nome)
        {
            return Path.Combine(_config.DiretoriosAplicacao.DirRetorno, nome);
        }

        private static int UltimoLote()
        {
            // The LOTENFSE sequence holds the last lot number, which names the lot's _ERRO, _ENV
            // and _RET files.
            return Convert.ToInt32(Executor.GetDataTable("select Sequencia from Sequencias where Tabela = 'LOTENFSE'").Rows[0][0]);
        }

        private static void CepInvalido(string cliente)
        {
            // A nine-digit CEP does not fit the schema's tsCep type, so a lot for this customer
            // fails validation.
            Executor.ExecuteNonQuery("update Entidades set Cep = @p1 where Codigo = @p2", new Dictionary<string, object> { { "@p1", 123456789 }, { "@p2", cliente } });
        }

        [Fact]
        public void PesquisarListaPendentesPorDataENumero()
        {
            var tela = Abrir();
            // With the default filters, all four pending invoices are listed.
            Assert.Equal(new[] { 101, 102, 103, 104 }, Pesquisar(tela).Select(x => x.NumeroNota).OrderBy(x => x));

            // In NumDocumento mode, the number filters compare against the document number.
            _config.ConfigSistema.ModoGeracaoRps = Sistema.TipoGeracaoRps.NumDocumento;
            Tela.Campo<TextEdit>(tela, "txtNotaInicial").EditValue = 102;
            Tela.Campo<TextEdit>(tela, "txtNotaFinal").EditValue = 103;
            Assert.Equal(new[] { 102, 103 }, Pesquisar(tela).Select(x => x.NumeroNota).OrderBy(x => x));
            // A final number of 0 removes the upper bound, so 104 returns.
            Tela.Campo<TextEdit>(tela, "txtNotaFinal").EditValue = 0;
            Assert.Equal(new[] { 102, 103, 104 }, Pesquisar(tela).Select(x => x.NumeroNota).OrderBy(x => x));

            Tela.Campo<DateEdit>(tela, "txtDataInicial").DateTime = DateTime.Today.AddDays(1);
            Tela.Campo<DateEdit>(tela, "txtDataFinal").DateTime = DateTime.Today.AddDays(2);
            // A date range with no invoices gives an empty grid without any message.
            Assert.Empty(Pesquisar(tela));
            Assert.Empty(Tela.Dialogos);
        }

        [Fact]
        public void GerarETransmitirNotaArquivaProtocoloMarcaEnviadaEAbreConsulta()
        {
            var tela = Abrir();
            Selecionar(tela, 103);
            Tela.Clicar(tela, "btnEnviar");

            // Sending runs in the background. The test first waits for the screen to switch to
            // ucConsulta and then for the return file.
            Tela.Esperar(() => Janela is ucConsulta);
            // SequenciaLoteNFe holds the RPS number that names this note's files.
            var rps = Convert.ToInt32(Coluna("SequenciaLoteNFe", 103));
            var retorno = Retorno(rps + "_RET.xml");
            Tela.Esperar(() => File.Exists(retorno));
            Assert.Equal(new[] { "Notas geradas com sucesso" }, Tela.Dialogos);

            var protocolo = UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(retorno));
            Assert.Equal(StatusNota.EnviadaProcessamento, protocolo.Status);
            Assert.False(string.IsNullOrEmpty(protocolo.NumeroProtocolo));
            // The sent copy is named with ".Xml" and carries a signature, while DirEnvio ends
            // empty.
            var enviado = File.ReadAllText(Retorno(rps + "_ENV.Xml"));
            Assert.Contains("Signature", enviado);
            Assert.Empty(Directory.GetFiles(_config.DiretoriosAplicacao.DirEnvio));

            Assert.Equal(1, Convert.ToInt32(Coluna("StatusNFe", 103)));
            // The RPS number inside the sent XML equals the one stored on the database.
            Assert.Equal(rps.ToString(), new ManagerNFSe.Modelo.Entidades.LayoutGinfes().ObterNumeroNota(enviado));
        }

        [Fact]
        public void ConsultarPeloRpsAbreTratamentoEPeloNumeroMostraAMensagem()
        {
            var tela = Abrir();
            Selecionar(tela, 101);
            Tela.Clicar(tela, "btnEnviar");
            Tela.Esperar(() => Janela is ucConsulta);
            var rps = Convert.ToInt32(Coluna("SequenciaLoteNFe", 101));

            // Yes answers the prompt after the query, and the screen then moves to ucTratamento.
            Tela.Resposta = DialogResult.Yes;
            tela = Abrir();
            Selecionar(tela, 101);
            Tela.Clicar(tela, "btnBuscarNota");
            Tela.Esperar(() => Janela is ucTratamento);
            Assert.Contains(Tela.Dialogos, x => x.StartsWith("Nota está autorizada"));
            var tratamento = UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(Path.Combine(_config.DiretoriosAplicacao.DirTratamento, rps + "_TRAT.xml")));
            Assert.Equal(StatusNota.Autorizada, tratamento.Status);

            // A number the city never issued.
            Executor.ExecuteNonQuery("update NotasFiscais set NumDocumento = @p1 where NumDocumento = 102", new Dictionary<string, object> { { "@p1", 2000000000 } });
            Tela.Dialogos.Clear();
            tela = Abrir();
            Selecionar(tela, 2000000000);
            Tela.Clicar(tela, "btnVerificarNotaSite");
            Assert.Contains(Tela.Dialogos, x => x.Contains("inexistente"));
            // After a failed query the Envio screen stays open.
            Assert.Same(tela, Janela);
        }

        [Fact]
        public void CtrlF7HabilitaSequenciaRpsQueEGravadaNaBase()
        {
            var tela = Abrir();
            var sequencia = Tela.Campo<NumericUpDown>(tela, "nupSequenciaRps");
            Assert.False(sequencia.Enabled);

            // OnKeyDown is protected, so Ctrl+F7 is delivered to the menu through reflection.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_menu, new object[] { new KeyEventArgs(Keys.Control | Keys.F7) });
            Assert.True(sequencia.Enabled);
            // The new value is written at once, as a freshly built processor reads 5000 back.
            sequencia.Value = 5000;
            Assert.Equal(5000, Registry.ObterProcessador(_config).ObterSequenciaRps());

            _config.ConfigSistema.ModoGeracaoRps = Sistema.TipoGeracaoRps.NumDocumento;
            sequencia.Value = 6000;
            // In NumDocumento mode a change to the control is not stored, so 5000 remains.
            Assert.Equal(5000, Registry.ObterProcessador(_config).ObterSequenciaRps());
        }

        [Fact]
        public void NotaForaDeSequenciaRecusadaComAsPendentesAnteriores()
        {
            foreach (var modo in new[] { Sistema.TipoGeracaoRps.NumDocumento, Sistema.TipoGeracaoRps.CodControle })
            {
                _config.ConfigSistema.ModoGeracaoRps = modo;
                Tela.Dialogos.Clear();
                var tela = Abrir();
                Selecionar(tela, 103);
                Tela.Clicar(tela, "btnEnviar");

                // Sending 103 alone is refused in both modes. The single message lists the earlier
                // pending invoices from the highest down, and the screen stays open.
                Assert.Contains("102, 101.", Tela.Dialogos.Single());
                Assert.Same(tela, Janela);
            }
            Assert.Empty(Directory.GetFiles(_config.DiretoriosAplicacao.DirEnvio));
            // Nothing was generated, and invoice 103 keeps status 0.
            Assert.Equal(0, Convert.ToInt32(Coluna("StatusNFe", 103)));
        }

        /// <summary>
        /// A lot that fails the schemas gets its error file and its errors shown, and the next lot
        /// sent from the same screen holds only the notes then selected.
        /// </summary>
        [Fact]
        public void LoteDeVariasNotasNomeadoPeloNumeroDoLote()
        {
            _config.ConfigSistema.PermitirEnvioMultiplasNotas = true;
            // One invoice of the first lot gets a CEP outside the schema, so the whole lot fails.
            CepInvalido("C000003");
            var tela = Abrir();
            Selecionar(tela, 103, 104);
            Tela.Clicar(tela, "btnEnviar");
            // The error file is named after the lot number, not an RPS number.
            Assert.True(File.Exists(Retorno(UltimoLote() + "_ERRO.xml")));
            Assert.Contains("tsCep", Tela.Dialogos.Single());
            Assert.Same(tela, Janela);

            // The second lot is built from the new selection only, so it must contain exactly two
            // InfRps.
            Selecionar(tela, 101, 102);
            Tela.Clicar(tela, "btnEnviar");

            var lote = UltimoLote();
            Tela.Esperar(() => Janela is ucConsulta && File.Exists(Retorno(lote + "_RET.xml")));
            Assert.Equal(2, Regex.Matches(File.ReadAllText(Retorno(lote + "_ENV.Xml")), "<tipos:InfRps ").Count);
            // Both invoices of the accepted lot are marked as sent.
            Assert.Equal(1, Convert.ToInt32(Coluna("StatusNFe", 101)));
            Assert.Equal(1, Convert.ToInt32(Coluna("StatusNFe", 102)));
            Assert.Empty(Directory.GetFiles(_config.DiretoriosAplicacao.DirRetorno, "10*"));
        }

        [Fact]
        public void LoteForaDoEsquemaGeraArquivoDeErroEmVezDoEnvio()
        {
            // Invoice 102 gets a CEP outside the schema, so generation stops before transmission.
            CepInvalido("C000002");
            var tela = Abrir();
            Selecionar(tela, 102);
            Tela.Clicar(tela, "btnEnviar");
            Assert.Contains("tsCep", Tela.Dialogos.Single());
            Assert.Same(tela, Janela);

            // For a single invoice, the error file is named by its RPS number. It holds the schema
            // message and the rejected XML, and it is the only file in DirRetorno.
            var erro = UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(Retorno(Coluna("SequenciaLoteNFe", 102) + "_ERRO.xml")));
            Assert.Contains("tsCep", erro.Mensagem);
            Assert.Contains("<tipos:Cep>123456789</tipos:Cep>", erro.XmlRetorno);
            Assert.Empty(Directory.GetFiles(_config.DiretoriosAplicacao.DirEnvio));
            Assert.Single(Directory.GetFiles(_config.DiretoriosAplicacao.DirRetorno));
        }
    }
}
