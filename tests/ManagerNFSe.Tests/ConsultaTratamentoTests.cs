/*
 * Tests for the batch consultation and treatment screens, run against invoice 103 sent from a
 * freshly recreated database. The constructor starts the services, randomises RPS numbering and
 * prepares Tela; Dispose deletes the configuration file, which the FormMenu test saves. The flow
 * runs in three steps. Ambiente.EnviarPendente sends the batch, and ucConsulta asks for its
 * situation. Receiving (btnConsultarLote or the Receber helper) then files "<rps>_TRAT.xml" and
 * the printable NFS-e. Finally ucTratamento writes the note to the database on its own thread,
 * backs up the NFS-e and clears the treatment and return files. Helpers read the files and record
 * 1003 and simulate a grid double click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ManagerNFSe.Apresentacao;
using ManagerNFSe.Apresentacao.Controles;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// J7, J8 and J9: ucConsulta on the reply of an invoice sent from the Firebird demo database to
    /// the Ginfes stand-in (situation, receiving, its files) and ucTratamento applying the NFS-e.
    /// </summary>
    public class ConsultaTratamentoTests : IDisposable
    {
        /// <summary>
        /// The configuration file sits beside the test binaries, the same path for every test,
        /// hence static.
        /// </summary>
        private static readonly string Arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigAplicacaoDto.NomeArquivoConfiguracao);
        private readonly ConfigAplicacaoDto _config = Ambiente.Configuracao(Ambiente.RecriarBanco());

        public ConsultaTratamentoTests()
        {
            Ambiente.IniciarServicos();
            Ambiente.NumerarRpsAoAcaso(_config);
            Tela.Iniciar();
        }

        public void Dispose()
        {
            // Runs after every test, even those that never wrote the file; File.Delete does not
            // throw when the file does not exist.
            File.Delete(Arquivo);
        }

        [Fact]
        public void ConsultaListaORetornoEConsultaASituacaoDoLote()
        {
            var enviado = Ambiente.EnviarPendente(_config, 103);
            var tela = new ucConsulta(Registry.ObterProcessador(_config));
            using (Tela.Mostrar(tela))
            {
                // The row object is the DTO held by the data source, so later checks on
                // nota.Status show that the screen updated it in place.
                var nota = (EstruturaArquivoDto)Tela.Campo<GridView>(tela, "gvNotas").GetRow(0);
                // Exactly one batch is listed: the one just sent.
                Assert.Equal(new[] { enviado.Numero }, ((List<EstruturaArquivoDto>)Tela.Campo<GridControl>(tela, "gridNotas").DataSource).Select(x => x.Numero));
                Assert.Equal(enviado.NumeroProtocolo, nota.NumeroProtocolo);

                Tela.Clicar(tela, "btnConsultarSituacao");

                // The situation message starts with the batch label and ends with the processing
                // status.
                Assert.Contains(Tela.Dialogos, x => x.StartsWith("Situação do Lote:") && x.EndsWith("Status: ProcessadoComSucesso"));
                Assert.Equal(StatusNota.EnviadaProcessamento, nota.Status);
                Assert.True(Tela.Campo<SimpleButton>(tela, "btnConsultarLote").Enabled);
            }
        }

        [Fact]
        public void ReceberNotaEnviadaArquivaParaTratamentoEImpressaoEAbreOTratamento()
        {
            // Writes the configuration before FormMenu is built, since FormMenu is given no
            // configuration object; Dispose removes the file.
            ucConfiguracao.SalvarConfiguracao(Ambiente.Master(_config));

            using (var menu = new FormMenu())
            {
                menu.Show();
                // Lets the shown menu handle pending window messages before its controls are used.
                Application.DoEvents();
                var enviado = Ambiente.EnviarPendente(_config, 103);
                var painel = Tela.Campo<PanelControl>(menu, "panelVisualizador");
                // Clicking the navigation button by its caption puts a single ucConsulta into
                // panelVisualizador.
                Tela.Campo<Control>(menu, "navBarControl1").Controls.OfType<Button>().Single(x => x.Text == "Consultar Situação").PerformClick();
                var consulta = painel.Controls.OfType<ucConsulta>().Single();

                // Double clicking row 0 fills gridArquivos with that batch's files, one DataRow
                // each, with the columns Arquivo, Titulo and Diretorio.
                DuploClique(Tela.Campo<GridControl>(consulta, "gridNotas"), 0);
                var arquivos = ((DataTable)Tela.Campo<GridControl>(consulta, "gridArquivos").DataSource).Rows.Cast<DataRow>().ToList();
                Assert.Contains(arquivos, x => (string)x["Arquivo"] == enviado.Numero + "_RET.xml" && (string)x["Titulo"] == "RET" && (string)x["Diretorio"] == _config.DiretoriosAplicacao.DirRetorno);

                // Receiving files the treatment and printing copies and then replaces the
                // consultation with ucTratamento in the same panel.
                Tela.Clicar(consulta, "btnConsultarLote");

                Assert.Contains(Tela.Dialogos, x => x.StartsWith("Notas processadas com sucesso."));
                var tratamento = Ler(Path.Combine(_config.DiretoriosAplicacao.DirTratamento, enviado.Numero + "_TRAT.xml"));
                Assert.Equal(StatusNota.Autorizada, tratamento.Status);
                // ChaveAcesso, taken from the returned XML, forms the second part of the printable
                // file name.
                var nfse = LayoutGinfes.ObterDadosNota(tratamento.XmlRetorno, tratamento.NumeroProtocolo);
                Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirImpressao, $"{enviado.Numero}_{nfse.ChaveAcesso}.xml")));
                var telaTratamento = painel.Controls.OfType<ucTratamento>().Single();
                Assert.Equal(new[] { enviado.Numero }, ((List<EstruturaArquivoDto>)Tela.Campo<GridControl>(telaTratamento, "gridNotas").DataSource).Select(x => x.Numero));
            }
        }

        [Fact]
        public void TratamentoGravaANotaNaBaseFazBackupELimpaOsArquivos()
        {
            var enviado = Ambiente.EnviarPendente(_config, 103);
            var nfse = Receber(enviado);
            var tela = new ucTratamento(Registry.ObterProcessador(_config));
            using (Tela.Mostrar(tela))
            {
                // A second click while the run is treating the note leaves that run alone.
                Tela.Clicar(tela, "btnTratarNotas");
                // ThreadTratamento is a private field, read here to check that the second click
                // reuses the running thread rather than replacing it.
                var execucao = Tela.Campo<Thread>(tela, "ThreadTratamento");
                Tela.Clicar(tela, "btnTratarNotas");
                Assert.Same(execucao, Tela.Campo<Thread>(tela, "ThreadTratamento"));
                // Treatment runs on that thread, so the test polls for its closing message.
                Tela.Esperar(() => Tela.Dialogos.Contains("Nota(s) fiscai(s) tratadas com sucesso"));
                // The success message is the only dialog, so the second click added none.
                Assert.Equal(new[] { "Nota(s) fiscai(s) tratadas com sucesso" }, Tela.Dialogos);

                // After treatment the status is 2, and CampoChaveNFe holds the NFS-e number.
                Assert.Equal(2, Convert.ToInt32(Campo("StatusNFe")));
                Assert.Equal(nfse.NumeroNotaServico, Convert.ToInt32(Campo("CampoChaveNFe")));
                Assert.Contains($"<tipos:Numero>{nfse.NumeroNotaServico}</tipos:Numero>", Convert.ToString(Executor.GetDataTable("select ArquivoXMLNFe from NotaFiscalEletronica where CodControle = 1003").Rows[0][0]));
                Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirBackup, $"{enviado.Numero}_{nfse.ChaveAcesso}.xml")));
                // Successful treatment empties DirTratamento and removes the batch's return files.
                // Only its printable copy in DirImpressao remains.
                Assert.Empty(Directory.GetFiles(_config.DiretoriosAplicacao.DirTratamento));
                Assert.Empty(Directory.GetFiles(_config.DiretoriosAplicacao.DirRetorno, enviado.Numero + "_*"));
                Assert.Single(Directory.GetFiles(_config.DiretoriosAplicacao.DirImpressao, enviado.Numero + "_*"));
                // The progress bar ends at 100.
                Assert.Equal(100, Tela.Campo<ProgressBarControl>(tela, "pgTratamento").EditValue);
                Assert.Empty((List<EstruturaArquivoDto>)Tela.Campo<GridControl>(tela, "gridNotas").DataSource);
            }
        }

        /// <summary>
        /// Situation 4 (processed) leaves the batch EnviadaProcessamento, situation 3 (processed with
        /// error: here an RPS number the stand-in already issued) makes it ProcessadaComErro; both
        /// enable Receber, which for the refused one shows the service's messages in FormRetornos.
        /// </summary>
        [Fact]
        public void SituacaoDoLoteDefineOStatusEORecebimento()
        {
            var processador = Registry.ObterProcessador(_config);
            // Saving the sequence before sending 103 lets it be reset later, so that 104 reuses
            // the same RPS number.
            var sequencia = processador.ObterSequenciaRps();
            var enviado = Ambiente.EnviarPendente(_config, 103);

            var tela = new ucConsulta(Registry.ObterProcessador(_config));
            using (Tela.Mostrar(tela))
            {
                var nota = (EstruturaArquivoDto)Tela.Campo<GridView>(tela, "gvNotas").GetRow(0);
                var receber = Tela.Campo<SimpleButton>(tela, "btnConsultarLote");

                // Receber starts disabled, as the Designer leaves it, so that the query is seen to enable it.
                receber.Enabled = false;
                Tela.Clicar(tela, "btnConsultarSituacao");
                Assert.Equal(StatusNota.EnviadaProcessamento, nota.Status);
                Assert.True(receber.Enabled);
            }

            // 104 goes out under the same RPS number, which the stand-in has issued already.
            processador.AtualizarSequenciaRps(sequencia);
            Ambiente.EnviarPendente(_config, 104);

            tela = new ucConsulta(Registry.ObterProcessador(_config));
            using (Tela.Mostrar(tela))
            {
                var nota = (EstruturaArquivoDto)Tela.Campo<GridView>(tela, "gvNotas").GetRow(0);
                var receber = Tela.Campo<SimpleButton>(tela, "btnConsultarLote");

                receber.Enabled = false;
                Tela.Clicar(tela, "btnConsultarSituacao");
                // A batch refused by the service is marked ProcessadaComErro, but receiving stays
                // enabled so its messages can be read.
                Assert.Equal(StatusNota.ProcessadaComErro, nota.Status);
                Assert.Contains(Tela.Dialogos, x => x.EndsWith("Status: ProcessadoComErro"));
                Assert.True(receber.Enabled);

                // An RsNet company files the refusal in DirRetorno, not in DirValidacaoErro.
                _config.ConfigSistema.Tipo = Sistema.TipoSistema.RsNet;
                Tela.Clicar(tela, "btnConsultarLote");
                Assert.Equal("FormRetornos", Tela.Dialogos.Last());
                // The Ixvinia2003 system type, like RsNet, ends in FormRetornos for the refused
                // batch.
                _config.ConfigSistema.Tipo = Sistema.TipoSistema.Ixvinia2003;
                Tela.Clicar(tela, "btnConsultarLote");
                Assert.Equal("FormRetornos", Tela.Dialogos.Last());
                // A FormRetornos built for the batch number lists the service's messages,
                // including code E10.
                Assert.Contains("E10 RPS já informado.", new FormRetornos(enviado.Numero, _config).Retornos);
                // A refused batch leaves no treatment file.
                Assert.False(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirTratamento, enviado.Numero + "_TRAT.xml")));
            }
        }

        [Fact]
        public void TratamentoRecusaNotaDivergenteEMantemOsArquivos()
        {
            var enviado = Ambiente.EnviarPendente(_config, 103);
            Receber(enviado);
            // Adding 1 to the total makes the database differ from the NFS-e; exactly one row must
            // change.
            Assert.Equal(1, Executor.ExecuteNonQuery("update NotasFiscais set ValorTotalNota = ValorTotalNota + 1 where CodControle = @p1", new Dictionary<string, object> { { "@p1", 1003 } }));
            var tela = new ucTratamento(Registry.ObterProcessador(_config));
            using (Tela.Mostrar(tela))
            {
                Tela.Clicar(tela, "btnTratarNotas");
                // The refusal message names the RPS number and is followed by one that shows the
                // system's data.
                Tela.Esperar(() => Tela.Dialogos.Any(x => x.StartsWith($"RPS Nr: {enviado.Numero} não confere com o Sistema.")));

                Assert.Contains(Tela.Dialogos, x => x.Contains("Dados da nota fiscal no sistema:"));
                Assert.DoesNotContain("Nota(s) fiscai(s) tratadas com sucesso", Tela.Dialogos);
                // The status stays at 1, as it was after sending. The treatment and return files
                // are kept, and nothing is backed up.
                Assert.Equal(1, Convert.ToInt32(Campo("StatusNFe")));
                Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirTratamento, enviado.Numero + "_TRAT.xml")));
                Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirRetorno, enviado.Numero + "_RET.xml")));
                Assert.Empty(Directory.GetFiles(_config.DiretoriosAplicacao.DirBackup));
            }
        }

        /// <summary>
        /// Receives the sent batch as Receber Nota Enviada does (EngineConsultaLote) and returns the
        /// NFS-e filed for treatment.
        /// </summary>
        private NotaPesquisaDto Receber(EstruturaArquivoDto enviado)
        {
            // Receiving must succeed, or the treatment file read next would not exist.
            Assert.True(new EngineConsultaLote(Registry.ObterProcessador(_config)).ConsultarLote(enviado.Numero, enviado.NumeroProtocolo));
            var tratamento = Ler(Path.Combine(_config.DiretoriosAplicacao.DirTratamento, enviado.Numero + "_TRAT.xml"));
            // Returns the NFS-e parsed from the received XML, giving its number and ChaveAcesso
            // for later checks.
            return LayoutGinfes.ObterDadosNota(tratamento.XmlRetorno, tratamento.NumeroProtocolo);
        }

        private static EstruturaArquivoDto Ler(string arquivo)
        {
            return UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(arquivo));
        }

        private static object Campo(string campo)
        {
            // Record 1003 is the one that invoice 103 updates in these tests; a missing record
            // throws on Rows[0].
            return Executor.GetDataTable($"select {campo} from NotasFiscais where CodControle = 1003").Rows[0][0];
        }

        /// <summary>
        /// A double click of the user on a row of the grid.
        /// </summary>
        private static void DuploClique(GridControl grid, int linha)
        {
            // Works on the DataGridView inside the grid control; Single throws unless there is
            // exactly one.
            var dados = grid.Controls.OfType<DataGridView>().Single();
            // Takes the first cell of the row and clicks 2 pixels inside its rectangle, so the
            // point is within the cell.
            var celula = dados.GetCellDisplayRectangle(0, linha, false);
            // OnMouseDoubleClick is protected, so it is invoked through reflection with a click
            // count of 2, as a real double click raises it.
            typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dados, new object[] { new MouseEventArgs(MouseButtons.Left, 2, celula.X + 2, celula.Y + 2, 0) });
        }
    }
}
