namespace ManagerNFSe.Apresentacao.Controles
{
    using System;

    partial class ucTratamento 
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.btnCarregarNotas = new DevExpress.XtraEditors.SimpleButton();
            this.btnTratarNotas = new DevExpress.XtraEditors.SimpleButton();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.pgTratamento = new DevExpress.XtraEditors.ProgressBarControl();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.gridNotas = new DevExpress.XtraGrid.GridControl();
            this.gvNotas = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colcheck = new DevExpress.XtraGrid.Columns.GridColumn();
            this.rpCheckTratamento = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colNumeroNota = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProtocolo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEmail = new DevExpress.XtraGrid.Columns.GridColumn();
            this.cachedcrPrincipal1 = new ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pgTratamento.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridNotas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCheckTratamento)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.btnCarregarNotas);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(600, 49);
            this.panelControl1.TabIndex = 0;
            // 
            // btnCarregarNotas
            // 
            this.btnCarregarNotas.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCarregarNotas.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.folder_into;
            this.btnCarregarNotas.Location = new System.Drawing.Point(470, 8);
            this.btnCarregarNotas.Name = "btnCarregarNotas";
            this.btnCarregarNotas.Size = new System.Drawing.Size(125, 35);
            this.btnCarregarNotas.TabIndex = 0;
            this.btnCarregarNotas.Text = "Carregar Notas";
            this.btnCarregarNotas.Click += new System.EventHandler(this.btnCarregarNotas_Click);
            // 
            // btnTratarNotas
            // 
            this.btnTratarNotas.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTratarNotas.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.folder_up;
            this.btnTratarNotas.Location = new System.Drawing.Point(470, 5);
            this.btnTratarNotas.Name = "btnTratarNotas";
            this.btnTratarNotas.Size = new System.Drawing.Size(125, 35);
            this.btnTratarNotas.TabIndex = 1;
            this.btnTratarNotas.Text = "Tratamento Notas";
            this.btnTratarNotas.Click += new System.EventHandler(this.btnTratarNotas_Click);
            // 
            // panelControl3
            // 
            this.panelControl3.Controls.Add(this.pgTratamento);
            this.panelControl3.Controls.Add(this.btnTratarNotas);
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl3.Location = new System.Drawing.Point(0, 393);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(600, 46);
            this.panelControl3.TabIndex = 3;
            // 
            // pgTratamento
            // 
            this.pgTratamento.Location = new System.Drawing.Point(9, 12);
            this.pgTratamento.Name = "pgTratamento";
            this.pgTratamento.Size = new System.Drawing.Size(230, 23);
            this.pgTratamento.TabIndex = 2;
            this.pgTratamento.Visible = false;
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.groupControl1);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl2.Location = new System.Drawing.Point(0, 49);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(600, 344);
            this.panelControl2.TabIndex = 4;
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.gridNotas);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(2, 2);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(596, 340);
            this.groupControl1.TabIndex = 0;
            this.groupControl1.Text = "Notas pendentes para tratamento no sistema";
            // 
            // gridNotas
            // 
            this.gridNotas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridNotas.Location = new System.Drawing.Point(2, 21);
            this.gridNotas.MainView = this.gvNotas;
            this.gridNotas.Name = "gridNotas";
            this.gridNotas.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.rpCheckTratamento});
            this.gridNotas.Size = new System.Drawing.Size(592, 317);
            this.gridNotas.TabIndex = 1;
            this.gridNotas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvNotas});
            // 
            // gvNotas
            // 
            this.gvNotas.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colcheck,
            this.colNumeroNota,
            this.colProtocolo,
            this.colStatus,
            this.colEmail});
            this.gvNotas.GridControl = this.gridNotas;
            this.gvNotas.Name = "gvNotas";
            this.gvNotas.OptionsDetail.ShowDetailTabs = false;
            this.gvNotas.OptionsSelection.MultiSelect = true;
            this.gvNotas.OptionsView.ShowDetailButtons = false;
            this.gvNotas.OptionsView.ShowGroupPanel = false;
            this.gvNotas.OptionsView.ShowIndicator = false;
            // 
            // colcheck
            // 
            this.colcheck.ColumnEdit = this.rpCheckTratamento;
            this.colcheck.FieldName = "Selecionado";
            this.colcheck.Name = "colcheck";
            this.colcheck.Visible = true;
            this.colcheck.VisibleIndex = 0;
            this.colcheck.Width = 26;
            // 
            // rpCheckTratamento
            // 
            this.rpCheckTratamento.AutoHeight = false;
            this.rpCheckTratamento.Name = "rpCheckTratamento";
            this.rpCheckTratamento.NullStyle = DevExpress.XtraEditors.Controls.StyleIndeterminate.Unchecked;
            // 
            // colNumeroNota
            // 
            this.colNumeroNota.Caption = "Numero RPS";
            this.colNumeroNota.FieldName = "Numero";
            this.colNumeroNota.Name = "colNumeroNota";
            this.colNumeroNota.OptionsColumn.AllowEdit = false;
            this.colNumeroNota.Visible = true;
            this.colNumeroNota.VisibleIndex = 1;
            this.colNumeroNota.Width = 164;
            // 
            // colProtocolo
            // 
            this.colProtocolo.Caption = "Protocolo";
            this.colProtocolo.FieldName = "NumeroProtocolo";
            this.colProtocolo.Name = "colProtocolo";
            this.colProtocolo.OptionsColumn.AllowEdit = false;
            this.colProtocolo.Visible = true;
            this.colProtocolo.VisibleIndex = 2;
            this.colProtocolo.Width = 164;
            // 
            // colStatus
            // 
            this.colStatus.Caption = "Status";
            this.colStatus.FieldName = "Status";
            this.colStatus.Name = "colStatus";
            this.colStatus.OptionsColumn.AllowEdit = false;
            this.colStatus.Visible = true;
            this.colStatus.VisibleIndex = 3;
            this.colStatus.Width = 166;
            // 
            // colEmail
            // 
            this.colEmail.Caption = "Email tomador";
            this.colEmail.FieldName = "EmailTomador";
            this.colEmail.Name = "colEmail";
            this.colEmail.Visible = true;
            this.colEmail.VisibleIndex = 4;
            this.colEmail.Width = 90;
            // 
            // ucTratamento
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panelControl2);
            this.Controls.Add(this.panelControl3);
            this.Controls.Add(this.panelControl1);
            this.Name = "ucTratamento";
            this.Size = new System.Drawing.Size(600, 439);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pgTratamento.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridNotas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCheckTratamento)).EndInit();
            this.ResumeLayout(false);

        }

        public delegate void MensagemAndamento(string mensagem);

        public delegate void ProgressoTratamento(int atual, int total);   

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.SimpleButton btnCarregarNotas;
        private DevExpress.XtraEditors.SimpleButton btnTratarNotas;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraGrid.GridControl gridNotas;
        private DevExpress.XtraGrid.Views.Grid.GridView gvNotas;
        private DevExpress.XtraGrid.Columns.GridColumn colNumeroNota;
        private DevExpress.XtraGrid.Columns.GridColumn colProtocolo;
        private DevExpress.XtraGrid.Columns.GridColumn colStatus;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit rpCheckTratamento;
        private DevExpress.XtraGrid.Columns.GridColumn colcheck;
        private DevExpress.XtraGrid.Columns.GridColumn colEmail;
        private DevExpress.XtraEditors.ProgressBarControl pgTratamento;
        private ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal cachedcrPrincipal1;
    }
}
