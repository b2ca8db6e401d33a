/*
 * Lets the user pick a company from the master configuration, edit its sections in a property grid
 * and write the whole master to an XML file beside the executable. Choosing a company in the combo
 * box or pressing Nova goes through Editar, which makes that configuration the edited one and
 * resets the section list so the grid shows its first section. Salvar, Remover and DefinirAtual
 * change the master and then call Gravar, which encrypts and writes the file, reloads the company
 * list and raises OnSalvarCompleted. Grid edits go straight into the edited objects, so the test
 * buttons use unsaved values.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio.Ixvinia2003;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;

namespace ManagerNFSe.Apresentacao.Controles
{
    /// <summary>
    /// Edits each company's settings, one section at a time, and saves Configuracao.xml.
    /// </summary>
    public class ucConfiguracao : UserControl
    {
        /// <summary>
        /// Parameterless: listeners learn only that the file was written, then read
        /// ConfiguracaoEditada or reload.
        /// </summary>
        public delegate void ConfiguracaoSalva();

        /// <summary>
        /// Raised by Gravar after each write, so after Salvar, Remover and DefinirAtual; a Salvar
        /// that fails validation does not raise it.
        /// </summary>
        public event ConfiguracaoSalva OnSalvarCompleted;

        /// <summary>
        /// Never null: the constructor substitutes an empty master.
        /// </summary>
        private readonly ConfigAplicacaoMasterDto _master;
        /// <summary>
        /// The configuration shown in the grid; Editar replaces it, also when the company combo
        /// changes after a save.
        /// </summary>
        private ConfigAplicacaoDto _config;

        private readonly ComboBox cmbEmpresa = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
        private readonly TextBox txtCertificado = new TextBox { Width = 220 };
        private readonly ListBox lstSecoes = new ListBox { Dock = DockStyle.Left, Width = 160 };
        private readonly PropertyGrid propriedades = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
        private readonly Label lblAtual = new Label { AutoSize = true };

        public ucConfiguracao(ConfigAplicacaoMasterDto master)
        {
            _master = master ?? new ConfigAplicacaoMasterDto();

            var topo = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 70 };
            topo.Controls.Add(new Label { Text = "Empresa:", AutoSize = true });
            topo.Controls.Add(cmbEmpresa);
            // Nothing reaches the file until Salvar, Remover or DefinirAtual calls Gravar.
            topo.Controls.Add(Botao("Nova", (s, e) => Editar(_master.NovaConfiguracao())));
            topo.Controls.Add(Botao("Remover", Remover));
            topo.Controls.Add(Botao("Definir como atual", DefinirAtual));
            topo.Controls.Add(lblAtual);
            // Breaks the row after the label, so the certificate field and the test and save
            // buttons start a second row.
            topo.SetFlowBreak(lblAtual, true);
            topo.Controls.Add(new Label { Text = "Certificado:", AutoSize = true });
            topo.Controls.Add(txtCertificado);
            topo.Controls.Add(Botao("Testar conexão", TestarConexao));
            topo.Controls.Add(Botao("Testar e-mail", TestarEmail));
            topo.Controls.Add(Botao("Salvar", Salvar));

            // Each index here must match the object Secao returns for it.
            lstSecoes.Items.AddRange(new object[] { "Diretórios", "Sistema", "Web Service", "Impressão", "E-mail", "Banco de Dados", "Emitente", "Proxy" });
            // PropertyGrid edits the selected object itself, so changes land in _config at once,
            // before Salvar.
            lstSecoes.SelectedIndexChanged += (s, e) => propriedades.SelectedObject = Secao(lstSecoes.SelectedIndex);

            // Fill is added first: docking lays out later-added controls first, so the grid takes
            // only the space the Top panel and Left list leave.
            Controls.Add(propriedades);
            Controls.Add(lstSecoes);
            Controls.Add(topo);

            // Wired before CarregarEmpresas, so selecting the current company there already calls
            // Editar.
            cmbEmpresa.SelectedIndexChanged += (s, e) => Editar(_master.ObterConfiguracao((string)cmbEmpresa.SelectedItem));
            CarregarEmpresas(_master.ConfiguracaoEmpresaAtual);
            // Reached only when the current company was not in the list and nothing got selected.
            if (_config == null) Editar(_master.ObterConfiguracaoAtual());
        }

        /// <summary>
        /// The configuration in the program's folder, or null when there is none yet.
        /// </summary>
        public static ConfigAplicacaoMasterDto ObterConfiguracao()
        {
            // A missing file gives null rather than an empty master; a malformed file makes
            // Deserialize throw InvalidOperationException.
            if (!File.Exists(CaminhoArquivo)) return null;

            using (var leitor = File.OpenRead(CaminhoArquivo))
            {
                return (ConfigAplicacaoMasterDto)new XmlSerializer(typeof(ConfigAplicacaoMasterDto)).Deserialize(leitor);
            }
        }

        public static void SalvarConfiguracao(ConfigAplicacaoMasterDto master)
        {
            // CriptografarDados runs on the caller's object before serializing; Gravar decrypts
            // the edited e-mail settings again afterwards.
            master.CriptografarDados();

            // File.Create overwrites any existing file.
            using (var escritor = File.Create(CaminhoArquivo))
            {
                new XmlSerializer(typeof(ConfigAplicacaoMasterDto)).Serialize(escritor, master);
            }
        }

        private static string CaminhoArquivo
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigAplicacaoDto.NomeArquivoConfiguracao); }
        }

        /// <summary>
        /// After a save or a combo change, this can be a different object.
        /// </summary>
        public ConfigAplicacaoDto ConfiguracaoEditada
        {
            get { return _config; }
        }

        /// <summary>
        /// Only Salvar copies this text into the configuration.
        /// </summary>
        public string NomeCertificado
        {
            get { return txtCertificado.Text; }
            set { txtCertificado.Text = value; }
        }

        public void Editar(ConfigAplicacaoDto config)
        {
            _config = config;
            _config.ConfigImpressao.ConfigEmail.Descriptografar();
            txtCertificado.Text = _config.NomeCertificado;
            // Setting -1 first forces SelectedIndexChanged even when index 0 was already selected,
            // so the grid switches to the new configuration.
            lstSecoes.SelectedIndex = -1;
            lstSecoes.SelectedIndex = 0;
        }

        private object Secao(int indice)
        {
            switch (indice)
            {
                case 0: return _config.DiretoriosAplicacao;
                case 1: return _config.ConfigSistema;
                case 2: return _config.ConfigWebService;
                case 3: return _config.ConfigImpressao;
                // E-mail is nested inside ConfigImpressao, not a separate property of the
                // configuration.
                case 4: return _config.ConfigImpressao.ConfigEmail;
                case 5: return _config.ConfigBancoDados;
                case 6: return _config.Emitente;
                case 7: return _config.ConfigProxy;
                // The -1 set during Editar's reset lands here and clears the grid.
                default: return null;
            }
        }

        private void CarregarEmpresas(string selecionada)
        {
            cmbEmpresa.Items.Clear();
            cmbEmpresa.Items.AddRange(_master.ConfiguracoesEmpresa.Select(x => (object)x.EmpresaAtual).ToArray());
            lblAtual.Text = string.Format("Empresa atual: {0}", _master.ConfiguracaoEmpresaAtual);
            // A null name is looked up as an empty string, so nothing is selected unless a
            // company's name is empty; without a selection the combo does not call Editar.
            if (cmbEmpresa.Items.Contains(selecionada ?? string.Empty)) cmbEmpresa.SelectedItem = selecionada;
        }

        /// <summary>
        /// Adds or replaces the edited company; an invalid one is reported and not saved.
        /// </summary>
        public void Salvar(object sender, EventArgs e)
        {
            _config.NomeCertificado = txtCertificado.Text;
            _config.Certificado = null;

            // On failure nothing is written and the master is left unchanged.
            if (!_config.Validar())
            {
                // Messages come from the configuration itself, then DiretoriosAplicacao,
                // ConfigSistema, ConfigWebService, ConfigImpressao, ConfigBancoDados and Emitente,
                // one per line.
                var detalhes = _config.MensagemValidacao.Concat(_config.DiretoriosAplicacao.MensagemValidacao).Concat(_config.ConfigSistema.MensagemValidacao)
                    .Concat(_config.ConfigWebService.MensagemValidacao).Concat(_config.ConfigImpressao.MensagemValidacao)
                    .Concat(_config.ConfigBancoDados.MensagemValidacao).Concat(_config.Emitente.MensagemValidacao);
                MessageBox.Show(string.Join(Environment.NewLine, detalhes), "As configurações não estão válidas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _master.AdicionarConfiguracao(_config);
            // The first saved company becomes current when none is set yet.
            if (string.IsNullOrEmpty(_master.ConfiguracaoEmpresaAtual)) _master.SetarConfiguracaoAtual(_config.EmpresaAtual);
            Gravar(_config.EmpresaAtual);
        }

        public void Remover(object sender, EventArgs e)
        {
            // Gravar then reselects the current company, and the grid shows it through
            // ObterConfiguracaoAtual.
            _master.RemoverConfiguracao(_config.EmpresaAtual);
            Gravar(_master.ConfiguracaoEmpresaAtual);
            Editar(_master.ObterConfiguracaoAtual());
        }

        public void DefinirAtual(object sender, EventArgs e)
        {
            _master.SetarConfiguracaoAtual(_config.EmpresaAtual);
            Gravar(_config.EmpresaAtual);
        }

        /// <summary>
        /// Order: write the file, decrypt the e-mail settings again, reload the combo, then notify
        /// listeners; when selecionada is found, selecting it calls Editar with that company's
        /// configuration.
        /// </summary>
        private void Gravar(string selecionada)
        {
            SalvarConfiguracao(_master);
            _config.ConfigImpressao.ConfigEmail.Descriptografar();
            CarregarEmpresas(selecionada);
            if (OnSalvarCompleted != null) OnSalvarCompleted();
        }

        private void TestarConexao(object sender, EventArgs e)
        {
            // Uses the database settings as edited in the grid, whether saved or not.
            if (Executor.TestarConexao(_config.ConfigBancoDados))
                MessageBox.Show("Conexão realizada com sucesso.", "Banco de dados", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(Executor.MensagemErro, "Erro ao conectar", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void TestarEmail(object sender, EventArgs e)
        {
            try
            {
                // Any exception, whether from the settings or from sending, is shown instead of
                // propagating.
                EnvioEmail.TestarEnvioEmail(_config.ConfigImpressao.ConfigEmail);
                MessageBox.Show("E-mail de teste enviado.", "E-mail", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Erro ao enviar e-mail", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Creates the auto-sized buttons of the top panel and attaches each click handler.
        /// </summary>
        private static Button Botao(string texto, EventHandler clique)
        {
            var botao = new Button { Text = texto, AutoSize = true };
            botao.Click += clique;
            return botao;
        }
    }
}
