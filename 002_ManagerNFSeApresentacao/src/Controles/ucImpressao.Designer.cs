namespace ManagerNFSe.Apresentacao.Controles
{
    partial class ucImpressao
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.chkSelecionarNotas = new DevExpress.XtraEditors.CheckEdit();
            this.btnImprimir = new DevExpress.XtraEditors.SimpleButton();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.gridNotasImpressao = new DevExpress.XtraGrid.GridControl();
            this.gvNotasImpressao = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colImprimir = new DevExpress.XtraGrid.Columns.GridColumn();
            this.rpImprimir = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colNumeroNota = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTomador = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colValor = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCodigoVerificacao = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkSelecionarNotas.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridNotasImpressao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotasImpressao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpImprimir)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.chkSelecionarNotas);
            this.panelControl2.Controls.Add(this.btnImprimir);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl2.Location = new System.Drawing.Point(0, 233);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(559, 42);
            this.panelControl2.TabIndex = 1;
            // 
            // chkSelecionarNotas
            // 
            this.chkSelecionarNotas.Location = new System.Drawing.Point(13, 11);
            this.chkSelecionarNotas.Name = "chkSelecionarNotas";
            this.chkSelecionarNotas.Properties.Caption = "Selecionar Todas";
            this.chkSelecionarNotas.Size = new System.Drawing.Size(113, 19);
            this.chkSelecionarNotas.TabIndex = 1;
            this.chkSelecionarNotas.CheckedChanged += new System.EventHandler(this.chkSelecionarNotas_CheckedChanged);
            this.chkSelecionarNotas.CheckStateChanged += new System.EventHandler(this.chkSelecionarNotas_CheckStateChanged);
            // 
            // btnImprimir
            // 
            this.btnImprimir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImprimir.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.printer3;
            this.btnImprimir.Location = new System.Drawing.Point(447, 4);
            this.btnImprimir.Name = "btnImprimir";
            this.btnImprimir.Size = new System.Drawing.Size(107, 35);
            this.btnImprimir.TabIndex = 0;
            this.btnImprimir.Text = "Imprimir";
            this.btnImprimir.Click += new System.EventHandler(this.btnImprimir_Click);
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.gridNotasImpressao);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(559, 233);
            this.panelControl1.TabIndex = 2;
            // 
            // gridNotasImpressao
            // 
            this.gridNotasImpressao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridNotasImpressao.Location = new System.Drawing.Point(2, 2);
            this.gridNotasImpressao.MainView = this.gvNotasImpressao;
            this.gridNotasImpressao.Name = "gridNotasImpressao";
            this.gridNotasImpressao.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.rpImprimir});
            this.gridNotasImpressao.Size = new System.Drawing.Size(555, 229);
            this.gridNotasImpressao.TabIndex = 0;
            this.gridNotasImpressao.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvNotasImpressao});
            // 
            // gvNotasImpressao
            // 
            this.gvNotasImpressao.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colImprimir,
            this.colNumeroNota,
            this.colTomador,
            this.colValor,
            this.colCodigoVerificacao});
            this.gvNotasImpressao.GridControl = this.gridNotasImpressao;
            this.gvNotasImpressao.Name = "gvNotasImpressao";
            this.gvNotasImpressao.OptionsSelection.MultiSelect = true;
            this.gvNotasImpressao.OptionsView.ShowGroupPanel = false;
            this.gvNotasImpressao.OptionsView.ShowIndicator = false;
            // 
            // colImprimir
            // 
            this.colImprimir.Caption = " ";
            this.colImprimir.ColumnEdit = this.rpImprimir;
            this.colImprimir.FieldName = "Selecionado";
            this.colImprimir.Name = "colImprimir";
            this.colImprimir.Visible = true;
            this.colImprimir.VisibleIndex = 0;
            this.colImprimir.Width = 46;
            // 
            // rpImprimir
            // 
            this.rpImprimir.AutoHeight = false;
            this.rpImprimir.Caption = "Imprimir";
            this.rpImprimir.Name = "rpImprimir";
            this.rpImprimir.NullStyle = DevExpress.XtraEditors.Controls.StyleIndeterminate.Unchecked;
            this.rpImprimir.CheckedChanged += new System.EventHandler(this.rpImprimir_CheckedChanged);
            // 
            // colNumeroNota
            // 
            this.colNumeroNota.Caption = "Numero";
            this.colNumeroNota.FieldName = "NumeroRps";
            this.colNumeroNota.Name = "colNumeroNota";
            this.colNumeroNota.OptionsColumn.AllowEdit = false;
            this.colNumeroNota.Visible = true;
            this.colNumeroNota.VisibleIndex = 1;
            this.colNumeroNota.Width = 55;
            // 
            // colTomador
            // 
            this.colTomador.Caption = "Tomador";
            this.colTomador.FieldName = "Tomador";
            this.colTomador.Name = "colTomador";
            this.colTomador.OptionsColumn.AllowEdit = false;
            this.colTomador.Visible = true;
            this.colTomador.VisibleIndex = 2;
            this.colTomador.Width = 172;
            // 
            // colValor
            // 
            this.colValor.Caption = "Valor";
            this.colValor.DisplayFormat.FormatString = "{0:c2}";
            this.colValor.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colValor.FieldName = "Valor";
            this.colValor.Name = "colValor";
            this.colValor.OptionsColumn.AllowEdit = false;
            this.colValor.Visible = true;
            this.colValor.VisibleIndex = 3;
            this.colValor.Width = 101;
            // 
            // colCodigoVerificacao
            // 
            this.colCodigoVerificacao.Caption = "Código Verificacao";
            this.colCodigoVerificacao.FieldName = "CodigoVerificacao";
            this.colCodigoVerificacao.Name = "colCodigoVerificacao";
            this.colCodigoVerificacao.OptionsColumn.AllowEdit = false;
            this.colCodigoVerificacao.Visible = true;
            this.colCodigoVerificacao.VisibleIndex = 4;
            this.colCodigoVerificacao.Width = 100;
            // 
            // ucImpressao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.panelControl2);
            this.Name = "ucImpressao";
            this.Size = new System.Drawing.Size(559, 275);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkSelecionarNotas.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridNotasImpressao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotasImpressao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpImprimir)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraGrid.GridControl gridNotasImpressao;
        private DevExpress.XtraGrid.Views.Grid.GridView gvNotasImpressao;
        private DevExpress.XtraGrid.Columns.GridColumn colNumeroNota;
        private DevExpress.XtraGrid.Columns.GridColumn colTomador;
        private DevExpress.XtraGrid.Columns.GridColumn colValor;
        private DevExpress.XtraEditors.SimpleButton btnImprimir;
        private DevExpress.XtraGrid.Columns.GridColumn colImprimir;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit rpImprimir;
        private DevExpress.XtraGrid.Columns.GridColumn colCodigoVerificacao;
        private DevExpress.XtraEditors.CheckEdit chkSelecionarNotas;
    }
}
