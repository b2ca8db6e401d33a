namespace ManagerNFSe.Apresentacao.Controles
{
    partial class ucReimpressao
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

        private void InitializeComponent()
        {
            this.panTopo = new System.Windows.Forms.Panel();
            this.btnPesquisar = new DevExpress.XtraEditors.SimpleButton();
            this.txtEntidadeFinal = new DevExpress.XtraEditors.TextEdit();
            this.txtEntidadeInicial = new DevExpress.XtraEditors.TextEdit();
            this.txtNotaFinal = new DevExpress.XtraEditors.TextEdit();
            this.txtNotaInicial = new DevExpress.XtraEditors.TextEdit();
            this.txtControleFinal = new DevExpress.XtraEditors.TextEdit();
            this.txtControleInicial = new DevExpress.XtraEditors.TextEdit();
            this.lblEntidades = new System.Windows.Forms.Label();
            this.lblNotas = new System.Windows.Forms.Label();
            this.lblControles = new System.Windows.Forms.Label();
            this.lblDatas = new System.Windows.Forms.Label();
            this.lblFinal = new System.Windows.Forms.Label();
            this.lblInicial = new System.Windows.Forms.Label();
            this.txtDataInicial = new DevExpress.XtraEditors.DateEdit();
            this.txtDataFinal = new DevExpress.XtraEditors.DateEdit();
            this.panBase = new System.Windows.Forms.Panel();
            this.lblImprimindo = new System.Windows.Forms.Label();
            this.btnImprimir = new DevExpress.XtraEditors.SimpleButton();
            this.panCentro = new System.Windows.Forms.Panel();
            this.gcNotas = new DevExpress.XtraGrid.GridControl();
            this.gvNotas = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colEmpresa = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTipoControle = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCodControle = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSerie = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNumeroNota = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colChaveAcesso = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTomador = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDataMovto = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colValorTotal = new DevExpress.XtraGrid.Columns.GridColumn();
            this.cachedcrPrincipal1 = new ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal();
            this.panTopo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEntidadeFinal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEntidadeInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaFinal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtControleFinal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtControleInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties)).BeginInit();
            this.panBase.SuspendLayout();
            this.panCentro.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcNotas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotas)).BeginInit();
            this.SuspendLayout();
            // 
            // panTopo
            // 
            this.panTopo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panTopo.Controls.Add(this.btnPesquisar);
            this.panTopo.Controls.Add(this.txtEntidadeFinal);
            this.panTopo.Controls.Add(this.txtEntidadeInicial);
            this.panTopo.Controls.Add(this.txtNotaFinal);
            this.panTopo.Controls.Add(this.txtNotaInicial);
            this.panTopo.Controls.Add(this.txtControleFinal);
            this.panTopo.Controls.Add(this.txtControleInicial);
            this.panTopo.Controls.Add(this.lblEntidades);
            this.panTopo.Controls.Add(this.lblNotas);
            this.panTopo.Controls.Add(this.lblControles);
            this.panTopo.Controls.Add(this.lblDatas);
            this.panTopo.Controls.Add(this.lblFinal);
            this.panTopo.Controls.Add(this.lblInicial);
            this.panTopo.Controls.Add(this.txtDataInicial);
            this.panTopo.Controls.Add(this.txtDataFinal);
            this.panTopo.Dock = System.Windows.Forms.DockStyle.Top;
            this.panTopo.Location = new System.Drawing.Point(0, 0);
            this.panTopo.Name = "panTopo";
            this.panTopo.Size = new System.Drawing.Size(654, 83);
            this.panTopo.TabIndex = 0;
            // 
            // btnPesquisar
            // 
            this.btnPesquisar.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.note_find;
            this.btnPesquisar.Location = new System.Drawing.Point(430, 31);
            this.btnPesquisar.Name = "btnPesquisar";
            this.btnPesquisar.Size = new System.Drawing.Size(95, 31);
            this.btnPesquisar.TabIndex = 14;
            this.btnPesquisar.Text = "&Pesquisar";
            this.btnPesquisar.Click += new System.EventHandler(this.btnPesquisar_Click);
            // 
            // txtEntidadeFinal
            // 
            this.txtEntidadeFinal.Location = new System.Drawing.Point(288, 49);
            this.txtEntidadeFinal.Name = "txtEntidadeFinal";
            this.txtEntidadeFinal.Properties.Mask.EditMask = "\\p{LU}\\d{1,6}";
            this.txtEntidadeFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.txtEntidadeFinal.Size = new System.Drawing.Size(62, 20);
            this.txtEntidadeFinal.TabIndex = 13;
            this.txtEntidadeFinal.Leave += new System.EventHandler(this.txtEntidadeFinal_Leave);
            // 
            // txtEntidadeInicial
            // 
            this.txtEntidadeInicial.Location = new System.Drawing.Point(288, 23);
            this.txtEntidadeInicial.Name = "txtEntidadeInicial";
            this.txtEntidadeInicial.Properties.Mask.EditMask = "\\p{LU}\\d{1,6}";
            this.txtEntidadeInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.txtEntidadeInicial.Size = new System.Drawing.Size(62, 20);
            this.txtEntidadeInicial.TabIndex = 12;
            this.txtEntidadeInicial.Leave += new System.EventHandler(this.txtEntidadeInicial_Leave);
            // 
            // txtNotaFinal
            // 
            this.txtNotaFinal.Location = new System.Drawing.Point(213, 49);
            this.txtNotaFinal.Name = "txtNotaFinal";
            this.txtNotaFinal.Properties.Appearance.Options.UseTextOptions = true;
            this.txtNotaFinal.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtNotaFinal.Properties.Mask.EditMask = "n0";
            this.txtNotaFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtNotaFinal.Properties.MaxLength = 9;
            this.txtNotaFinal.Size = new System.Drawing.Size(69, 20);
            this.txtNotaFinal.TabIndex = 11;
            // 
            // txtNotaInicial
            // 
            this.txtNotaInicial.Location = new System.Drawing.Point(213, 23);
            this.txtNotaInicial.Name = "txtNotaInicial";
            this.txtNotaInicial.Properties.Appearance.Options.UseTextOptions = true;
            this.txtNotaInicial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtNotaInicial.Properties.Mask.EditMask = "n0";
            this.txtNotaInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtNotaInicial.Properties.MaxLength = 9;
            this.txtNotaInicial.Size = new System.Drawing.Size(69, 20);
            this.txtNotaInicial.TabIndex = 10;
            // 
            // txtControleFinal
            // 
            this.txtControleFinal.Location = new System.Drawing.Point(149, 49);
            this.txtControleFinal.Name = "txtControleFinal";
            this.txtControleFinal.Properties.Appearance.Options.UseTextOptions = true;
            this.txtControleFinal.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtControleFinal.Properties.Mask.EditMask = "n0";
            this.txtControleFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtControleFinal.Properties.MaxLength = 6;
            this.txtControleFinal.Size = new System.Drawing.Size(58, 20);
            this.txtControleFinal.TabIndex = 9;
            // 
            // txtControleInicial
            // 
            this.txtControleInicial.Location = new System.Drawing.Point(149, 23);
            this.txtControleInicial.Name = "txtControleInicial";
            this.txtControleInicial.Properties.Appearance.Options.UseTextOptions = true;
            this.txtControleInicial.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.txtControleInicial.Properties.Mask.EditMask = "n0";
            this.txtControleInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtControleInicial.Properties.MaxLength = 6;
            this.txtControleInicial.Size = new System.Drawing.Size(58, 20);
            this.txtControleInicial.TabIndex = 8;
            // 
            // lblEntidades
            // 
            this.lblEntidades.AutoSize = true;
            this.lblEntidades.Location = new System.Drawing.Point(297, 7);
            this.lblEntidades.Name = "lblEntidades";
            this.lblEntidades.Size = new System.Drawing.Size(49, 13);
            this.lblEntidades.TabIndex = 5;
            this.lblEntidades.Text = "Entidade";
            // 
            // lblNotas
            // 
            this.lblNotas.AutoSize = true;
            this.lblNotas.Location = new System.Drawing.Point(215, 7);
            this.lblNotas.Name = "lblNotas";
            this.lblNotas.Size = new System.Drawing.Size(70, 13);
            this.lblNotas.TabIndex = 4;
            this.lblNotas.Text = "Número Nota";
            // 
            // lblControles
            // 
            this.lblControles.AutoSize = true;
            this.lblControles.Location = new System.Drawing.Point(155, 7);
            this.lblControles.Name = "lblControles";
            this.lblControles.Size = new System.Drawing.Size(46, 13);
            this.lblControles.TabIndex = 3;
            this.lblControles.Text = "Controle";
            // 
            // lblDatas
            // 
            this.lblDatas.AutoSize = true;
            this.lblDatas.Location = new System.Drawing.Point(66, 7);
            this.lblDatas.Name = "lblDatas";
            this.lblDatas.Size = new System.Drawing.Size(72, 13);
            this.lblDatas.TabIndex = 2;
            this.lblDatas.Text = "Data Emissão";
            // 
            // lblFinal
            // 
            this.lblFinal.AutoSize = true;
            this.lblFinal.Location = new System.Drawing.Point(18, 53);
            this.lblFinal.Name = "lblFinal";
            this.lblFinal.Size = new System.Drawing.Size(37, 13);
            this.lblFinal.TabIndex = 1;
            this.lblFinal.Text = "FINAL";
            // 
            // lblInicial
            // 
            this.lblInicial.AutoSize = true;
            this.lblInicial.Location = new System.Drawing.Point(11, 26);
            this.lblInicial.Name = "lblInicial";
            this.lblInicial.Size = new System.Drawing.Size(44, 13);
            this.lblInicial.TabIndex = 0;
            this.lblInicial.Text = "INICIAL";
            // 
            // txtDataInicial
            // 
            this.txtDataInicial.EditValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.txtDataInicial.Location = new System.Drawing.Point(58, 23);
            this.txtDataInicial.Name = "txtDataInicial";
            this.txtDataInicial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDataInicial.Properties.DisplayFormat.FormatString = "dd/MM/yyyy";
            this.txtDataInicial.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDataInicial.Properties.EditFormat.FormatString = "dd/MM/yyyy";
            this.txtDataInicial.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDataInicial.Properties.Mask.EditMask = "dd/MM/yyyy";
            this.txtDataInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTimeAdvancingCaret;
            this.txtDataInicial.Properties.MaxValue = new System.DateTime(9998, 12, 31, 23, 59, 0, 0);
            this.txtDataInicial.Properties.MinValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.txtDataInicial.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataInicial.Size = new System.Drawing.Size(85, 20);
            this.txtDataInicial.TabIndex = 6;
            // 
            // txtDataFinal
            // 
            this.txtDataFinal.EditValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.txtDataFinal.Location = new System.Drawing.Point(58, 49);
            this.txtDataFinal.Name = "txtDataFinal";
            this.txtDataFinal.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDataFinal.Properties.DisplayFormat.FormatString = "dd/MM/yyyy";
            this.txtDataFinal.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDataFinal.Properties.EditFormat.FormatString = "dd/MM/yyyy";
            this.txtDataFinal.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.txtDataFinal.Properties.Mask.EditMask = "dd/MM/yyyy";
            this.txtDataFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTimeAdvancingCaret;
            this.txtDataFinal.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataFinal.Size = new System.Drawing.Size(85, 20);
            this.txtDataFinal.TabIndex = 7;
            // 
            // panBase
            // 
            this.panBase.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panBase.Controls.Add(this.lblImprimindo);
            this.panBase.Controls.Add(this.btnImprimir);
            this.panBase.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panBase.Location = new System.Drawing.Point(0, 426);
            this.panBase.Name = "panBase";
            this.panBase.Size = new System.Drawing.Size(654, 48);
            this.panBase.TabIndex = 1;
            // 
            // lblImprimindo
            // 
            this.lblImprimindo.AutoSize = true;
            this.lblImprimindo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblImprimindo.ForeColor = System.Drawing.Color.Red;
            this.lblImprimindo.Location = new System.Drawing.Point(17, 13);
            this.lblImprimindo.Name = "lblImprimindo";
            this.lblImprimindo.Size = new System.Drawing.Size(244, 20);
            this.lblImprimindo.TabIndex = 16;
            this.lblImprimindo.Text = "Gerando Impressão ... Aguarde...";
            this.lblImprimindo.Visible = false;
            // 
            // btnImprimir
            // 
            this.btnImprimir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImprimir.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.printer31;
            this.btnImprimir.Location = new System.Drawing.Point(544, 8);
            this.btnImprimir.Name = "btnImprimir";
            this.btnImprimir.Size = new System.Drawing.Size(95, 31);
            this.btnImprimir.TabIndex = 15;
            this.btnImprimir.Text = "&Imprimir";
            this.btnImprimir.Click += new System.EventHandler(this.btnImprimir_Click);
            // 
            // panCentro
            // 
            this.panCentro.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panCentro.Controls.Add(this.gcNotas);
            this.panCentro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panCentro.Location = new System.Drawing.Point(0, 83);
            this.panCentro.Name = "panCentro";
            this.panCentro.Size = new System.Drawing.Size(654, 343);
            this.panCentro.TabIndex = 2;
            // 
            // gcNotas
            // 
            this.gcNotas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcNotas.Location = new System.Drawing.Point(0, 0);
            this.gcNotas.MainView = this.gvNotas;
            this.gcNotas.Name = "gcNotas";
            this.gcNotas.Size = new System.Drawing.Size(652, 341);
            this.gcNotas.TabIndex = 2;
            this.gcNotas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvNotas});
            // 
            // gvNotas
            // 
            this.gvNotas.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colEmpresa,
            this.colTipoControle,
            this.colCodControle,
            this.colSerie,
            this.colNumeroNota,
            this.colChaveAcesso,
            this.colTomador,
            this.colDataMovto,
            this.colValorTotal});
            this.gvNotas.GridControl = this.gcNotas;
            this.gvNotas.Name = "gvNotas";
            this.gvNotas.OptionsSelection.MultiSelect = true;
            // 
            // colEmpresa
            // 
            this.colEmpresa.Caption = "Empresa";
            this.colEmpresa.DisplayFormat.FormatString = "N0";
            this.colEmpresa.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colEmpresa.FieldName = "Empresa";
            this.colEmpresa.ImageAlignment = System.Drawing.StringAlignment.Far;
            this.colEmpresa.Name = "colEmpresa";
            this.colEmpresa.OptionsColumn.AllowEdit = false;
            this.colEmpresa.OptionsColumn.AllowFocus = false;
            this.colEmpresa.OptionsColumn.AllowMove = false;
            this.colEmpresa.OptionsColumn.AllowSize = false;
            this.colEmpresa.OptionsColumn.FixedWidth = true;
            this.colEmpresa.OptionsColumn.ReadOnly = true;
            this.colEmpresa.OptionsColumn.TabStop = false;
            this.colEmpresa.Width = 55;
            // 
            // colTipoControle
            // 
            this.colTipoControle.Caption = "TpCtr";
            this.colTipoControle.DisplayFormat.FormatString = "N0";
            this.colTipoControle.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colTipoControle.FieldName = "TipoControle";
            this.colTipoControle.ImageAlignment = System.Drawing.StringAlignment.Far;
            this.colTipoControle.Name = "colTipoControle";
            this.colTipoControle.OptionsColumn.AllowEdit = false;
            this.colTipoControle.OptionsColumn.AllowFocus = false;
            this.colTipoControle.OptionsColumn.AllowMove = false;
            this.colTipoControle.OptionsColumn.AllowSize = false;
            this.colTipoControle.OptionsColumn.FixedWidth = true;
            this.colTipoControle.OptionsColumn.ReadOnly = true;
            this.colTipoControle.OptionsColumn.TabStop = false;
            this.colTipoControle.Width = 94;
            // 
            // colCodControle
            // 
            this.colCodControle.Caption = "Nr. Controle";
            this.colCodControle.DisplayFormat.FormatString = "N0";
            this.colCodControle.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colCodControle.FieldName = "CodControle";
            this.colCodControle.Name = "colCodControle";
            this.colCodControle.OptionsColumn.AllowEdit = false;
            this.colCodControle.OptionsColumn.AllowFocus = false;
            this.colCodControle.OptionsColumn.AllowMove = false;
            this.colCodControle.OptionsColumn.AllowSize = false;
            this.colCodControle.OptionsColumn.FixedWidth = true;
            this.colCodControle.OptionsColumn.ReadOnly = true;
            this.colCodControle.OptionsColumn.TabStop = false;
            this.colCodControle.Visible = true;
            this.colCodControle.VisibleIndex = 0;
            this.colCodControle.Width = 72;
            // 
            // colSerie
            // 
            this.colSerie.AppearanceCell.Options.UseTextOptions = true;
            this.colSerie.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colSerie.Caption = "Série";
            this.colSerie.FieldName = "Serie";
            this.colSerie.Name = "colSerie";
            this.colSerie.OptionsColumn.AllowEdit = false;
            this.colSerie.OptionsColumn.AllowFocus = false;
            this.colSerie.OptionsColumn.AllowMove = false;
            this.colSerie.OptionsColumn.AllowSize = false;
            this.colSerie.OptionsColumn.FixedWidth = true;
            this.colSerie.OptionsColumn.ReadOnly = true;
            this.colSerie.OptionsColumn.TabStop = false;
            this.colSerie.Visible = true;
            this.colSerie.VisibleIndex = 1;
            this.colSerie.Width = 46;
            // 
            // colNumeroNota
            // 
            this.colNumeroNota.Caption = "Nr. Nota";
            this.colNumeroNota.DisplayFormat.FormatString = "N0";
            this.colNumeroNota.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colNumeroNota.FieldName = "NumeroNota";
            this.colNumeroNota.ImageAlignment = System.Drawing.StringAlignment.Far;
            this.colNumeroNota.Name = "colNumeroNota";
            this.colNumeroNota.OptionsColumn.AllowEdit = false;
            this.colNumeroNota.OptionsColumn.AllowFocus = false;
            this.colNumeroNota.OptionsColumn.AllowMove = false;
            this.colNumeroNota.OptionsColumn.AllowSize = false;
            this.colNumeroNota.OptionsColumn.FixedWidth = true;
            this.colNumeroNota.OptionsColumn.ReadOnly = true;
            this.colNumeroNota.OptionsColumn.TabStop = false;
            this.colNumeroNota.Visible = true;
            this.colNumeroNota.VisibleIndex = 2;
            this.colNumeroNota.Width = 59;
            // 
            // colChaveAcesso
            // 
            this.colChaveAcesso.Caption = "Autorização";
            this.colChaveAcesso.FieldName = "ChaveAcesso";
            this.colChaveAcesso.Name = "colChaveAcesso";
            this.colChaveAcesso.OptionsColumn.AllowEdit = false;
            this.colChaveAcesso.OptionsColumn.AllowFocus = false;
            this.colChaveAcesso.OptionsColumn.AllowMove = false;
            this.colChaveAcesso.OptionsColumn.AllowSize = false;
            this.colChaveAcesso.OptionsColumn.FixedWidth = true;
            this.colChaveAcesso.OptionsColumn.ReadOnly = true;
            this.colChaveAcesso.OptionsColumn.TabStop = false;
            this.colChaveAcesso.Visible = true;
            this.colChaveAcesso.VisibleIndex = 3;
            this.colChaveAcesso.Width = 80;
            // 
            // colTomador
            // 
            this.colTomador.Caption = "Cliente";
            this.colTomador.FieldName = "Tomador";
            this.colTomador.Name = "colTomador";
            this.colTomador.OptionsColumn.AllowEdit = false;
            this.colTomador.OptionsColumn.AllowFocus = false;
            this.colTomador.OptionsColumn.AllowMove = false;
            this.colTomador.OptionsColumn.AllowSize = false;
            this.colTomador.OptionsColumn.ReadOnly = true;
            this.colTomador.OptionsColumn.TabStop = false;
            this.colTomador.Visible = true;
            this.colTomador.VisibleIndex = 4;
            this.colTomador.Width = 200;
            // 
            // colDataMovto
            // 
            this.colDataMovto.Caption = "Data Movto";
            this.colDataMovto.DisplayFormat.FormatString = "d";
            this.colDataMovto.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDataMovto.FieldName = "DataMovimento";
            this.colDataMovto.Name = "colDataMovto";
            this.colDataMovto.OptionsColumn.AllowEdit = false;
            this.colDataMovto.OptionsColumn.AllowFocus = false;
            this.colDataMovto.OptionsColumn.AllowMove = false;
            this.colDataMovto.OptionsColumn.AllowSize = false;
            this.colDataMovto.OptionsColumn.FixedWidth = true;
            this.colDataMovto.OptionsColumn.ReadOnly = true;
            this.colDataMovto.OptionsColumn.TabStop = false;
            this.colDataMovto.Visible = true;
            this.colDataMovto.VisibleIndex = 5;
            this.colDataMovto.Width = 77;
            // 
            // colValorTotal
            // 
            this.colValorTotal.Caption = "Valor Total";
            this.colValorTotal.DisplayFormat.FormatString = "{0:c2}";
            this.colValorTotal.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colValorTotal.FieldName = "ValorTotal";
            this.colValorTotal.Name = "colValorTotal";
            this.colValorTotal.OptionsColumn.AllowEdit = false;
            this.colValorTotal.OptionsColumn.AllowFocus = false;
            this.colValorTotal.OptionsColumn.AllowMove = false;
            this.colValorTotal.OptionsColumn.AllowSize = false;
            this.colValorTotal.OptionsColumn.FixedWidth = true;
            this.colValorTotal.OptionsColumn.ReadOnly = true;
            this.colValorTotal.OptionsColumn.TabStop = false;
            this.colValorTotal.Visible = true;
            this.colValorTotal.VisibleIndex = 6;
            this.colValorTotal.Width = 100;
            // 
            // ucReimpressao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panCentro);
            this.Controls.Add(this.panBase);
            this.Controls.Add(this.panTopo);
            this.Name = "ucReimpressao";
            this.Size = new System.Drawing.Size(654, 474);
            this.Load += new System.EventHandler(this.ucReimpressao_Load);
            this.panTopo.ResumeLayout(false);
            this.panTopo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEntidadeFinal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEntidadeInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaFinal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtControleFinal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtControleInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties)).EndInit();
            this.panBase.ResumeLayout(false);
            this.panBase.PerformLayout();
            this.panCentro.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcNotas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotas)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panTopo;
        private System.Windows.Forms.Panel panBase;
        private DevExpress.XtraEditors.TextEdit txtEntidadeFinal;
        private DevExpress.XtraEditors.TextEdit txtEntidadeInicial;
        private DevExpress.XtraEditors.TextEdit txtNotaFinal;
        private DevExpress.XtraEditors.TextEdit txtNotaInicial;
        private DevExpress.XtraEditors.TextEdit txtControleFinal;
        private DevExpress.XtraEditors.TextEdit txtControleInicial;
        private System.Windows.Forms.Label lblEntidades;
        private System.Windows.Forms.Label lblNotas;
        private System.Windows.Forms.Label lblControles;
        private System.Windows.Forms.Label lblDatas;
        private System.Windows.Forms.Label lblFinal;
        private System.Windows.Forms.Label lblInicial;
        private DevExpress.XtraEditors.SimpleButton btnPesquisar;
        private DevExpress.XtraEditors.SimpleButton btnImprimir;
        private DevExpress.XtraEditors.DateEdit txtDataInicial;
        private DevExpress.XtraEditors.DateEdit txtDataFinal;
        private System.Windows.Forms.Label lblImprimindo;
        private System.Windows.Forms.Panel panCentro;
        private DevExpress.XtraGrid.GridControl gcNotas;
        private DevExpress.XtraGrid.Views.Grid.GridView gvNotas;
        private DevExpress.XtraGrid.Columns.GridColumn colEmpresa;
        private DevExpress.XtraGrid.Columns.GridColumn colTipoControle;
        private DevExpress.XtraGrid.Columns.GridColumn colCodControle;
        private DevExpress.XtraGrid.Columns.GridColumn colSerie;
        private DevExpress.XtraGrid.Columns.GridColumn colNumeroNota;
        private DevExpress.XtraGrid.Columns.GridColumn colChaveAcesso;
        private DevExpress.XtraGrid.Columns.GridColumn colTomador;
        private DevExpress.XtraGrid.Columns.GridColumn colDataMovto;
        private DevExpress.XtraGrid.Columns.GridColumn colValorTotal;
        private ManagerNFSe.Apresentacao.Relatorio.CachedcrPrincipal cachedcrPrincipal1;
    }
}
