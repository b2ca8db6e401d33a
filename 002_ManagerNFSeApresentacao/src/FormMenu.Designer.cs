namespace ManagerNFSe.Apresentacao
{
    partial class FormMenu
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ToolStrip toolMenuPrincipal;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMenu));
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.lblValidadeCertificado = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.lblCidade = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.lblAmbiente = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.lblDataExecutavel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblVersao = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.lblInformacoes = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.panelVisualizador = new DevExpress.XtraEditors.PanelControl();
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            this.navBarControl1 = new DevExpress.XtraNavBar.NavBarControl();
            this.navGroupNFSe = new DevExpress.XtraNavBar.NavBarGroup();
            this.navEnvioNF = new DevExpress.XtraNavBar.NavBarItem();
            this.navConsultarNF = new DevExpress.XtraNavBar.NavBarItem();
            this.navImpressao = new DevExpress.XtraNavBar.NavBarItem();
            this.navTratarNF = new DevExpress.XtraNavBar.NavBarItem();
            this.navCancelarNF = new DevExpress.XtraNavBar.NavBarItem();
            this.navReimpressao = new DevExpress.XtraNavBar.NavBarItem();
            this.navGroupConfiguracao = new DevExpress.XtraNavBar.NavBarGroup();
            this.navConfiguracao = new DevExpress.XtraNavBar.NavBarItem();
            this.navAtualizacao = new DevExpress.XtraNavBar.NavBarItem();
            this.navBarGroup2 = new DevExpress.XtraNavBar.NavBarGroup();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.lblTipoNumeroRps = new System.Windows.Forms.Label();
            this.cachedcrPrincipal1 = new ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal();
            toolMenuPrincipal = new System.Windows.Forms.ToolStrip();
            toolMenuPrincipal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelVisualizador)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // toolMenuPrincipal
            // 
            toolMenuPrincipal.Dock = System.Windows.Forms.DockStyle.Bottom;
            toolMenuPrincipal.ImageScalingSize = new System.Drawing.Size(32, 32);
            toolMenuPrincipal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton3,
            this.toolStripSeparator5,
            this.lblValidadeCertificado,
            this.toolStripSeparator4,
            this.lblCidade,
            this.toolStripSeparator3,
            this.lblAmbiente,
            this.toolStripSeparator2,
            this.lblDataExecutavel,
            this.toolStripSeparator1,
            this.lblVersao,
            this.toolStripSeparator6,
            this.lblInformacoes});
            toolMenuPrincipal.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            toolMenuPrincipal.Location = new System.Drawing.Point(0, 581);
            toolMenuPrincipal.Name = "toolMenuPrincipal";
            toolMenuPrincipal.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            toolMenuPrincipal.Size = new System.Drawing.Size(922, 39);
            toolMenuPrincipal.Stretch = true;
            toolMenuPrincipal.TabIndex = 3;
            toolMenuPrincipal.Text = "Informações";
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.exit;
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton3.Text = "Fechar";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 39);
            // 
            // lblValidadeCertificado
            // 
            this.lblValidadeCertificado.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblValidadeCertificado.ForeColor = System.Drawing.Color.Red;
            this.lblValidadeCertificado.Name = "lblValidadeCertificado";
            this.lblValidadeCertificado.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblValidadeCertificado.Size = new System.Drawing.Size(136, 36);
            this.lblValidadeCertificado.Text = "Validade do Certificado";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 39);
            // 
            // lblCidade
            // 
            this.lblCidade.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblCidade.Name = "lblCidade";
            this.lblCidade.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCidade.Size = new System.Drawing.Size(48, 36);
            this.lblCidade.Text = "Cidade:";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 39);
            // 
            // lblAmbiente
            // 
            this.lblAmbiente.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblAmbiente.Name = "lblAmbiente";
            this.lblAmbiente.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAmbiente.Size = new System.Drawing.Size(65, 36);
            this.lblAmbiente.Text = "Ambiente:";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 39);
            // 
            // lblDataExecutavel
            // 
            this.lblDataExecutavel.Name = "lblDataExecutavel";
            this.lblDataExecutavel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDataExecutavel.Size = new System.Drawing.Size(89, 36);
            this.lblDataExecutavel.Text = "Data Executável";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 39);
            // 
            // lblVersao
            // 
            this.lblVersao.Name = "lblVersao";
            this.lblVersao.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblVersao.Size = new System.Drawing.Size(42, 36);
            this.lblVersao.Text = "Versão";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 39);
            // 
            // lblInformacoes
            // 
            this.lblInformacoes.Name = "lblInformacoes";
            this.lblInformacoes.Size = new System.Drawing.Size(144, 36);
            this.lblInformacoes.Text = "Informações de Processos";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.exit;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.toolStripButton1.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton1.Text = "Fechar";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // trayIcon
            // 
            this.trayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("trayIcon.Icon")));
            this.trayIcon.Text = "Manager NFSe";
            this.trayIcon.Visible = true;
            this.trayIcon.Click += new System.EventHandler(this.trayIcon_Click);
            // 
            // panelVisualizador
            // 
            this.panelVisualizador.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelVisualizador.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelVisualizador.Location = new System.Drawing.Point(171, 0);
            this.panelVisualizador.Name = "panelVisualizador";
            this.panelVisualizador.Size = new System.Drawing.Size(751, 581);
            this.panelVisualizador.TabIndex = 8;
            // 
            // splitterControl1
            // 
            this.splitterControl1.Location = new System.Drawing.Point(166, 0);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(5, 581);
            this.splitterControl1.TabIndex = 7;
            this.splitterControl1.TabStop = false;
            // 
            // navBarControl1
            // 
            this.navBarControl1.ActiveGroup = this.navGroupNFSe;
            this.navBarControl1.ContentButtonHint = null;
            this.navBarControl1.Dock = System.Windows.Forms.DockStyle.Left;
            this.navBarControl1.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.navGroupNFSe,
            this.navGroupConfiguracao});
            this.navBarControl1.Items.AddRange(new DevExpress.XtraNavBar.NavBarItem[] {
            this.navTratarNF,
            this.navEnvioNF,
            this.navConsultarNF,
            this.navConfiguracao,
            this.navImpressao,
            this.navCancelarNF,
            this.navReimpressao,
            this.navAtualizacao});
            this.navBarControl1.Location = new System.Drawing.Point(0, 0);
            this.navBarControl1.Name = "navBarControl1";
            this.navBarControl1.OptionsNavPane.ExpandedWidth = 166;
            this.navBarControl1.Size = new System.Drawing.Size(166, 581);
            this.navBarControl1.TabIndex = 6;
            this.navBarControl1.Text = "navBarControl1";
            // 
            // navGroupNFSe
            // 
            this.navGroupNFSe.Caption = "Nota Fiscal Serviço";
            this.navGroupNFSe.Expanded = true;
            this.navGroupNFSe.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.LargeIconsText;
            this.navGroupNFSe.ItemLinks.AddRange(new DevExpress.XtraNavBar.NavBarItemLink[] {
            new DevExpress.XtraNavBar.NavBarItemLink(this.navEnvioNF),
            new DevExpress.XtraNavBar.NavBarItemLink(this.navConsultarNF),
            new DevExpress.XtraNavBar.NavBarItemLink(this.navImpressao),
            new DevExpress.XtraNavBar.NavBarItemLink(this.navTratarNF),
            new DevExpress.XtraNavBar.NavBarItemLink(this.navCancelarNF),
            new DevExpress.XtraNavBar.NavBarItemLink(this.navReimpressao)});
            this.navGroupNFSe.Name = "navGroupNFSe";
            // 
            // navEnvioNF
            // 
            this.navEnvioNF.CanDrag = false;
            this.navEnvioNF.Caption = "Envio";
            this.navEnvioNF.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.note_edit2;
            this.navEnvioNF.Name = "navEnvioNF";
            this.navEnvioNF.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navEnvioNF_LinkClicked);
            // 
            // navConsultarNF
            // 
            this.navConsultarNF.CanDrag = false;
            this.navConsultarNF.Caption = "Consultar Situação";
            this.navConsultarNF.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.note_view;
            this.navConsultarNF.Name = "navConsultarNF";
            this.navConsultarNF.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navBarItem8_LinkClicked);
            // 
            // navImpressao
            // 
            this.navImpressao.CanDrag = false;
            this.navImpressao.Caption = "Imprimir";
            this.navImpressao.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.printer31;
            this.navImpressao.Name = "navImpressao";
            this.navImpressao.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navImpressao_LinkClicked);
            // 
            // navTratarNF
            // 
            this.navTratarNF.CanDrag = false;
            this.navTratarNF.Caption = "Tratar Retornos";
            this.navTratarNF.Hint = "Tratar";
            this.navTratarNF.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.note;
            this.navTratarNF.Name = "navTratarNF";
            this.navTratarNF.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navTratarNF_LinkClicked);
            // 
            // navCancelarNF
            // 
            this.navCancelarNF.Caption = "Cancelamento";
            this.navCancelarNF.Enabled = false;
            this.navCancelarNF.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.note_delete1;
            this.navCancelarNF.Name = "navCancelarNF";
            this.navCancelarNF.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navCancelarNF_LinkClicked);
            // 
            // navReimpressao
            // 
            this.navReimpressao.Caption = "Reimprimir NFSe";
            this.navReimpressao.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.printer_ok;
            this.navReimpressao.Name = "navReimpressao";
            this.navReimpressao.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navReimpressao_LinkClicked);
            // 
            // navGroupConfiguracao
            // 
            this.navGroupConfiguracao.Caption = "Configurações";
            this.navGroupConfiguracao.Expanded = true;
            this.navGroupConfiguracao.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.LargeIconsText;
            this.navGroupConfiguracao.ItemLinks.AddRange(new DevExpress.XtraNavBar.NavBarItemLink[] {
            new DevExpress.XtraNavBar.NavBarItemLink(this.navConfiguracao),
            new DevExpress.XtraNavBar.NavBarItemLink(this.navAtualizacao)});
            this.navGroupConfiguracao.Name = "navGroupConfiguracao";
            // 
            // navConfiguracao
            // 
            this.navConfiguracao.CanDrag = false;
            this.navConfiguracao.Caption = "Configurações";
            this.navConfiguracao.Enabled = false;
            this.navConfiguracao.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.gear_preferences;
            this.navConfiguracao.Name = "navConfiguracao";
            this.navConfiguracao.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navItemConfiguracao_LinkClicked);
            // 
            // navAtualizacao
            // 
            this.navAtualizacao.Caption = "Baixar Atualização";
            this.navAtualizacao.LargeImage = global::ManagerNFSe.Apresentacao.Properties.Resources.import1;
            this.navAtualizacao.Name = "navAtualizacao";
            this.navAtualizacao.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.navAtualizacao_LinkClicked);
            // 
            // navBarGroup2
            // 
            this.navBarGroup2.Caption = "Gerenciamento NFS-e";
            this.navBarGroup2.Expanded = true;
            this.navBarGroup2.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.LargeIconsText;
            this.navBarGroup2.Name = "navBarGroup2";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.exit;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton2.Text = "Teste";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // lblTipoNumeroRps
            // 
            this.lblTipoNumeroRps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblTipoNumeroRps.AutoSize = true;
            this.lblTipoNumeroRps.Location = new System.Drawing.Point(11, 554);
            this.lblTipoNumeroRps.Name = "lblTipoNumeroRps";
            this.lblTipoNumeroRps.Size = new System.Drawing.Size(70, 13);
            this.lblTipoNumeroRps.TabIndex = 10;
            this.lblTipoNumeroRps.Text = "Número RPS:";
            // 
            // FormMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(922, 620);
            this.Controls.Add(this.lblTipoNumeroRps);
            this.Controls.Add(this.panelVisualizador);
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.navBarControl1);
            this.Controls.Add(toolMenuPrincipal);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Name = "FormMenu";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Manager NFSe";
            this.Load += new System.EventHandler(this.FormMenu_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMenu_KeyDown);
            this.Resize += new System.EventHandler(this.FormMenu_Resize);
            toolMenuPrincipal.ResumeLayout(false);
            toolMenuPrincipal.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelVisualizador)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.navBarControl1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NotifyIcon trayIcon;
        private DevExpress.XtraEditors.PanelControl panelVisualizador;
        private DevExpress.XtraEditors.SplitterControl splitterControl1;
        private DevExpress.XtraNavBar.NavBarControl navBarControl1;
        private DevExpress.XtraNavBar.NavBarGroup navGroupNFSe;
        private DevExpress.XtraNavBar.NavBarItem navEnvioNF;
        private DevExpress.XtraNavBar.NavBarItem navConsultarNF;
        private DevExpress.XtraNavBar.NavBarItem navConfiguracao;
        private DevExpress.XtraNavBar.NavBarGroup navGroupConfiguracao;
        private DevExpress.XtraNavBar.NavBarItem navTratarNF;
        private DevExpress.XtraNavBar.NavBarGroup navBarGroup2;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private DevExpress.XtraNavBar.NavBarItem navImpressao;
        private DevExpress.XtraNavBar.NavBarItem navCancelarNF;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripLabel lblAmbiente;
        private System.Windows.Forms.ToolStripLabel lblCidade;
        private System.Windows.Forms.ToolStripLabel lblValidadeCertificado;
        private System.Windows.Forms.ToolStripLabel lblVersao;
        private System.Windows.Forms.ToolStripLabel lblDataExecutavel;
        private System.Windows.Forms.Label lblTipoNumeroRps;
        private DevExpress.XtraNavBar.NavBarItem navReimpressao;
        private DevExpress.XtraNavBar.NavBarItem navAtualizacao;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripLabel lblInformacoes;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal cachedcrPrincipal1;
    }
}
