using ManagerNFSe.Apresentacao.Properties;

namespace ManagerNFSe.Apresentacao.Controles
{
    partial class ucCancelamento
    {
        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.PanelControl panelBoth;
        private DevExpress.XtraEditors.SimpleButton btnCancelarNota;
        private DevExpress.XtraEditors.SimpleButton btnConsultarStatus;
        private DevExpress.XtraEditors.PanelControl panelTop;
        private DevExpress.XtraEditors.PanelControl panelFill;
        private DevExpress.XtraGrid.GridControl gridNotas;
        private DevExpress.XtraGrid.Views.Grid.GridView gvNotas;
        private DevExpress.XtraGrid.Columns.GridColumn colNumeroNota;
        private DevExpress.XtraGrid.Columns.GridColumn colSerie;
        private DevExpress.XtraEditors.TextEdit txtNotaFinal;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.TextEdit txtNotaInicial;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.DateEdit txtDataFinal;
        private DevExpress.XtraEditors.DateEdit txtDataInicial;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton btnPesquisar;
        private DevExpress.XtraGrid.Columns.GridColumn colTomador;
        private DevExpress.XtraGrid.Columns.GridColumn colValor;
        private DevExpress.XtraGrid.Columns.GridColumn colCodControle;
        private DevExpress.XtraGrid.Columns.GridColumn colCodigoVerificacao;
        private DevExpress.XtraGrid.Columns.GridColumn colDataMovimento;
        private DevExpress.XtraGrid.Columns.GridColumn colNumeroRps;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucCancelamento));
            this.panelBoth = new DevExpress.XtraEditors.PanelControl();
            this.btnConsultarStatus = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancelarNota = new DevExpress.XtraEditors.SimpleButton();
            this.panelTop = new DevExpress.XtraEditors.PanelControl();
            this.txtNotaFinal = new DevExpress.XtraEditors.TextEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.txtNotaInicial = new DevExpress.XtraEditors.TextEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.txtDataFinal = new DevExpress.XtraEditors.DateEdit();
            this.txtDataInicial = new DevExpress.XtraEditors.DateEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnPesquisar = new DevExpress.XtraEditors.SimpleButton();
            this.panelFill = new DevExpress.XtraEditors.PanelControl();
            this.gridNotas = new DevExpress.XtraGrid.GridControl();
            this.gvNotas = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colNumeroNota = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSerie = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCodControle = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTomador = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDataMovimento = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colValor = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCodigoVerificacao = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNumeroRps = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.panelBoth)).BeginInit();
            this.panelBoth.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).BeginInit();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaFinal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelFill)).BeginInit();
            this.panelFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridNotas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotas)).BeginInit();
            this.SuspendLayout();
            // 
            // panelBoth
            // 
            this.panelBoth.Controls.Add(this.btnConsultarStatus);
            this.panelBoth.Controls.Add(this.btnCancelarNota);
            this.panelBoth.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBoth.Location = new System.Drawing.Point(0, 357);
            this.panelBoth.Name = "panelBoth";
            this.panelBoth.Size = new System.Drawing.Size(620, 47);
            this.panelBoth.TabIndex = 3;
            // 
            // btnConsultarStatus
            // 
            this.btnConsultarStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnConsultarStatus.Image = ((System.Drawing.Image)(resources.GetObject("btnConsultarStatus.Image")));
            this.btnConsultarStatus.Location = new System.Drawing.Point(351, 6);
            this.btnConsultarStatus.Name = "btnConsultarStatus";
            this.btnConsultarStatus.Size = new System.Drawing.Size(130, 35);
            this.btnConsultarStatus.TabIndex = 1;
            this.btnConsultarStatus.Text = "Consultar RPS";
            this.btnConsultarStatus.Click += new System.EventHandler(this.btnConsultarStatus_Click);
            // 
            // btnCancelarNota
            // 
            this.btnCancelarNota.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancelarNota.Image = ((System.Drawing.Image)(resources.GetObject("btnCancelarNota.Image")));
            this.btnCancelarNota.Location = new System.Drawing.Point(485, 6);
            this.btnCancelarNota.Name = "btnCancelarNota";
            this.btnCancelarNota.Size = new System.Drawing.Size(130, 35);
            this.btnCancelarNota.TabIndex = 2;
            this.btnCancelarNota.Text = "Cancelar Nota";
            this.btnCancelarNota.Click += new System.EventHandler(this.btnCancelarNota_Click);
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.txtNotaFinal);
            this.panelTop.Controls.Add(this.labelControl5);
            this.panelTop.Controls.Add(this.txtNotaInicial);
            this.panelTop.Controls.Add(this.labelControl4);
            this.panelTop.Controls.Add(this.labelControl3);
            this.panelTop.Controls.Add(this.labelControl2);
            this.panelTop.Controls.Add(this.txtDataFinal);
            this.panelTop.Controls.Add(this.txtDataInicial);
            this.panelTop.Controls.Add(this.labelControl1);
            this.panelTop.Controls.Add(this.btnPesquisar);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(620, 53);
            this.panelTop.TabIndex = 2;
            // 
            // txtNotaFinal
            // 
            this.txtNotaFinal.EnterMoveNextControl = true;
            this.txtNotaFinal.Location = new System.Drawing.Point(365, 25);
            this.txtNotaFinal.Name = "txtNotaFinal";
            this.txtNotaFinal.Properties.Mask.EditMask = "n0";
            this.txtNotaFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtNotaFinal.Size = new System.Drawing.Size(95, 20);
            this.txtNotaFinal.TabIndex = 4;
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(367, 8);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(52, 13);
            this.labelControl5.TabIndex = 25;
            this.labelControl5.Text = "Nota Final:";
            // 
            // txtNotaInicial
            // 
            this.txtNotaInicial.EnterMoveNextControl = true;
            this.txtNotaInicial.Location = new System.Drawing.Point(264, 25);
            this.txtNotaInicial.Name = "txtNotaInicial";
            this.txtNotaInicial.Properties.Mask.EditMask = "n0";
            this.txtNotaInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtNotaInicial.Size = new System.Drawing.Size(95, 20);
            this.txtNotaInicial.TabIndex = 3;
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(266, 8);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(57, 13);
            this.labelControl4.TabIndex = 24;
            this.labelControl4.Text = "Nota Inicial:";
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(12, 28);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(33, 13);
            this.labelControl3.TabIndex = 23;
            this.labelControl3.Text = "Filtros:";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(158, 8);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(52, 13);
            this.labelControl2.TabIndex = 22;
            this.labelControl2.Text = "Data Final:";
            // 
            // txtDataFinal
            // 
            this.txtDataFinal.EditValue = null;
            this.txtDataFinal.EnterMoveNextControl = true;
            this.txtDataFinal.Location = new System.Drawing.Point(157, 25);
            this.txtDataFinal.Name = "txtDataFinal";
            this.txtDataFinal.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDataFinal.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTimeAdvancingCaret;
            this.txtDataFinal.Properties.MaxValue = new System.DateTime(7000, 12, 12, 0, 0, 0, 0);
            this.txtDataFinal.Properties.MinValue = new System.DateTime(1899, 1, 1, 0, 0, 0, 0);
            this.txtDataFinal.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataFinal.Size = new System.Drawing.Size(100, 20);
            this.txtDataFinal.TabIndex = 2;
            // 
            // txtDataInicial
            // 
            this.txtDataInicial.EditValue = null;
            this.txtDataInicial.EnterMoveNextControl = true;
            this.txtDataInicial.Location = new System.Drawing.Point(51, 25);
            this.txtDataInicial.Name = "txtDataInicial";
            this.txtDataInicial.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txtDataInicial.Properties.Mask.AutoComplete = DevExpress.XtraEditors.Mask.AutoCompleteType.None;
            this.txtDataInicial.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTimeAdvancingCaret;
            this.txtDataInicial.Properties.MaxValue = new System.DateTime(7000, 12, 12, 0, 0, 0, 0);
            this.txtDataInicial.Properties.MinValue = new System.DateTime(1899, 1, 1, 0, 0, 0, 0);
            this.txtDataInicial.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtDataInicial.Size = new System.Drawing.Size(100, 20);
            this.txtDataInicial.TabIndex = 1;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(52, 8);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(57, 13);
            this.labelControl1.TabIndex = 21;
            this.labelControl1.Text = "Data Inicial:";
            // 
            // btnPesquisar
            // 
            this.btnPesquisar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnPesquisar.Image = global::ManagerNFSe.Apresentacao.Properties.Resources.note_find;
            this.btnPesquisar.Location = new System.Drawing.Point(492, 10);
            this.btnPesquisar.Name = "btnPesquisar";
            this.btnPesquisar.Size = new System.Drawing.Size(123, 35);
            this.btnPesquisar.TabIndex = 5;
            this.btnPesquisar.Text = "&Pesquisar Notas";
            this.btnPesquisar.Click += new System.EventHandler(this.btnPesquisar_Click);
            // 
            // panelFill
            // 
            this.panelFill.Controls.Add(this.gridNotas);
            this.panelFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelFill.Location = new System.Drawing.Point(0, 53);
            this.panelFill.Name = "panelFill";
            this.panelFill.Size = new System.Drawing.Size(620, 304);
            this.panelFill.TabIndex = 4;
            // 
            // gridNotas
            // 
            this.gridNotas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridNotas.Location = new System.Drawing.Point(2, 2);
            this.gridNotas.MainView = this.gvNotas;
            this.gridNotas.Name = "gridNotas";
            this.gridNotas.Size = new System.Drawing.Size(616, 300);
            this.gridNotas.TabIndex = 0;
            this.gridNotas.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvNotas});
            // 
            // gvNotas
            // 
            this.gvNotas.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colNumeroNota,
            this.colNumeroRps,
            this.colSerie,
            this.colCodControle,
            this.colTomador,
            this.colDataMovimento,
            this.colValor,
            this.colCodigoVerificacao});
            this.gvNotas.GridControl = this.gridNotas;
            this.gvNotas.Name = "gvNotas";
            this.gvNotas.OptionsBehavior.Editable = false;
            this.gvNotas.OptionsView.ShowGroupPanel = false;
            this.gvNotas.OptionsView.ShowIndicator = false;
            // 
            // colNumeroNota
            // 
            this.colNumeroNota.Caption = "Numero";
            this.colNumeroNota.FieldName = "NumeroNota";
            this.colNumeroNota.MinWidth = 48;
            this.colNumeroNota.Name = "colNumeroNota";
            this.colNumeroNota.Visible = true;
            this.colNumeroNota.VisibleIndex = 0;
            this.colNumeroNota.Width = 62;
            // 
            // colSerie
            // 
            this.colSerie.Caption = "Serie";
            this.colSerie.FieldName = "Serie";
            this.colSerie.MinWidth = 43;
            this.colSerie.Name = "colSerie";
            this.colSerie.Visible = true;
            this.colSerie.VisibleIndex = 2;
            this.colSerie.Width = 46;
            // 
            // colCodControle
            // 
            this.colCodControle.Caption = "Cod Controle";
            this.colCodControle.FieldName = "CodControle";
            this.colCodControle.MinWidth = 73;
            this.colCodControle.Name = "colCodControle";
            this.colCodControle.Visible = true;
            this.colCodControle.VisibleIndex = 3;
            this.colCodControle.Width = 85;
            // 
            // colTomador
            // 
            this.colTomador.Caption = "Entidade";
            this.colTomador.FieldName = "Tomador";
            this.colTomador.Name = "colTomador";
            this.colTomador.Visible = true;
            this.colTomador.VisibleIndex = 4;
            this.colTomador.Width = 154;
            // 
            // colDataMovimento
            // 
            this.colDataMovimento.Caption = "Data";
            this.colDataMovimento.FieldName = "DataMovimento";
            this.colDataMovimento.MinWidth = 70;
            this.colDataMovimento.Name = "colDataMovimento";
            this.colDataMovimento.Visible = true;
            this.colDataMovimento.VisibleIndex = 5;
            this.colDataMovimento.Width = 70;
            // 
            // colValor
            // 
            this.colValor.Caption = "Valor";
            this.colValor.DisplayFormat.FormatString = "{0:c2}";
            this.colValor.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colValor.FieldName = "ValorTotal";
            this.colValor.MinWidth = 57;
            this.colValor.Name = "colValor";
            this.colValor.Visible = true;
            this.colValor.VisibleIndex = 6;
            this.colValor.Width = 82;
            // 
            // colCodigoVerificacao
            // 
            this.colCodigoVerificacao.Caption = "Cod Verificacao";
            this.colCodigoVerificacao.FieldName = "ChaveAcesso";
            this.colCodigoVerificacao.MinWidth = 106;
            this.colCodigoVerificacao.Name = "colCodigoVerificacao";
            this.colCodigoVerificacao.Visible = true;
            this.colCodigoVerificacao.VisibleIndex = 7;
            this.colCodigoVerificacao.Width = 113;
            // 
            // colNumeroRps
            // 
            this.colNumeroRps.Caption = "Num. RPS";
            this.colNumeroRps.FieldName = "NumeroRpsGerado";
            this.colNumeroRps.Name = "colNumeroRps";
            this.colNumeroRps.Visible = true;
            this.colNumeroRps.VisibleIndex = 1;
            // 
            // ucCancelamento
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.panelFill);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelBoth);
            this.Name = "ucCancelamento";
            this.Size = new System.Drawing.Size(620, 404);
            ((System.ComponentModel.ISupportInitialize)(this.panelBoth)).EndInit();
            this.panelBoth.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelTop)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaFinal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtNotaInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataFinal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDataInicial.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelFill)).EndInit();
            this.panelFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridNotas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNotas)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
