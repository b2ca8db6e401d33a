/*
 * Checks that FormMenu reads the configuration file next to the binaries and shows its values,
 * that it reports a missing file without closing, and that ucConfiguracao adds, removes and saves
 * companies in that file. The file is deleted before and after every test, so each test starts
 * without one. Tela.Dialogos records the message boxes each step shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ManagerNFSe.Apresentacao;
using ManagerNFSe.Apresentacao.Controles;
using ManagerNFSe.Modelo.Dto;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// J1 and J2: FormMenu starting on Configuracao.xml, and the configuration screen that writes it.
    /// </summary>
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// The same path that FormMenu reads and ucConfiguracao writes.
        /// </summary>
        private static readonly string Arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigAplicacaoDto.NomeArquivoConfiguracao);

        public MenuTests()
        {
            Tela.Iniciar();
            File.Delete(Arquivo);
        }

        public void Dispose()
        {
            File.Delete(Arquivo);
        }

        [Fact]
        public void MenuMostraAConfiguracaoAtualNaBarraDeStatus()
        {
            // Saved before FormMenu is built, because the form loads the file when it is shown.
            ucConfiguracao.SalvarConfiguracao(Ambiente.Master(Ambiente.Configuracao("User=SYSDBA")));

            using (var menu = new FormMenu())
            {
                menu.Show();
                Application.DoEvents();

                Assert.Equal("Ambiente: Homologacao", Tela.Campo<ToolStripLabel>(menu, "lblAmbiente").Text);
                Assert.Equal("Cidade: RibeiraoPreto", Tela.Campo<ToolStripLabel>(menu, "lblCidade").Text);
                // The labels show the environment, city and RPS numbering type of the default
                // configuration.
                Assert.Equal("Número RPS: SequenciaRps", Tela.Campo<Label>(menu, "lblTipoNumeroRps").Text);
                Assert.StartsWith("Versão: ", Tela.Campo<ToolStripLabel>(menu, "lblVersao").Text);
                // The certificate validity label must not show the 'Nenhum' text.
                Assert.DoesNotContain("Nenhum", Tela.Campo<ToolStripLabel>(menu, "lblValidadeCertificado").Text);
                Assert.Empty(Tela.Dialogos);
            }
        }

        [Fact]
        public void MenuSemConfiguracaoInformaSemFechar()
        {
            using (var menu = new FormMenu())
            {
                menu.Show();
                Application.DoEvents();

                // The loading error is only reported in a dialog, and the form stays visible.
                Assert.Contains(Tela.Dialogos, x => x.StartsWith("Erro ao carregar configurações"));
                Assert.True(menu.Visible);

                // The nav bar button is found by its caption. Without a configuration no processor
                // can be built, and the click reports that.
                Tela.Campo<Control>(menu, "navBarControl1").Controls.OfType<Button>().Single(x => x.Text == "Consultar Situação").PerformClick();
                Assert.StartsWith("Erro ao obter processador.", Tela.Dialogos.Last());
            }
        }

        [Fact]
        public void ConfiguracaoAdicionaRemoveEGravaEmpresas()
        {
            // The two companies differ in password, so the connection string shows which one was
            // kept.
            var primeira = Ambiente.Configuracao("User=SYSDBA;Password=segredo");
            var tela = new ucConfiguracao(Ambiente.Master(primeira));
            var salvas = 0;
            tela.OnSalvarCompleted += () => salvas++;

            var segunda = Ambiente.Configuracao("User=SYSDBA;Password=outro");
            segunda.ConfigSistema.NomeEmpresa = "Segunda Empresa";
            tela.Editar(segunda);
            // Salvar adds the second company and writes the file, which counts as the first save.
            tela.Salvar(null, EventArgs.Empty);

            // Loads the first company back from the file and removes it, which counts as the
            // second save.
            tela.Editar(ucConfiguracao.ObterConfiguracao().ObterConfiguracao(primeira.EmpresaAtual));
            tela.Remover(null, EventArgs.Empty);

            var lida = ucConfiguracao.ObterConfiguracao();
            Assert.Equal(new[] { "Segunda Empresa" }, lida.ConfiguracoesEmpresa.Select(x => x.EmpresaAtual));
            Assert.Equal("User=SYSDBA;Password=outro", lida.ConfiguracoesEmpresa[0].ConfigBancoDados.ConnectionString);
            // The password must not appear as plain text in the file.
            Assert.DoesNotContain("Password=outro", File.ReadAllText(Arquivo));
            Assert.Equal(2, salvas);

            // A null series is refused with a dialog.
            segunda.ConfigSistema.SerieNota = null;
            tela.Editar(segunda);
            tela.Salvar(null, EventArgs.Empty);
            Assert.Contains(Tela.Dialogos, x => x.Contains("serie das notas"));
        }
    }
}
