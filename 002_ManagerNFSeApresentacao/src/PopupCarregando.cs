/*
 * Shows a small borderless, centred window with a red "Aguarde" label and a marquee progress bar
 * while other work runs, kept off the taskbar. ShowPopup restores, raises and shows the form and
 * repaints it at once, and ClosePopup hides and then closes it. Both methods swallow any exception
 * they hit, so callers get no error back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;


namespace ManagerNFSe.Apresentacao
{
    public class PopupCarregando : DevExpress.XtraEditors.XtraForm
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lblAguarde;
        private DevExpress.XtraEditors.LabelControl lblTempo;
        private ProgressBar progressBarPopup;

        public PopupCarregando()
        {
            InitializeComponent();
        }

        public void ShowPopup()
        {
            try
            {
                WindowState              = FormWindowState.Normal;      // Change over to a normal window.
                BringToFront();                                         // bring to front if it is already open.
                progressBarPopup.Visible = true;
                // lblTempo is hidden on every show; it is created with zero width and no text.
                lblTempo.Visible         = false; 
                this.Show();
                // Refresh repaints the form right away, so the label and bar are drawn even if the
                // calling thread stays busy after this returns.
                this.Refresh();
                
            }
            catch (Exception) { }
        }

        public void ClosePopup()
        {
            try
            {
                this.Hide();
                this.Close();
            }
            catch (Exception)
            {
                // The retry of Hide and Close runs only when the call is already on the form's own
                // thread; otherwise the exception is dropped.
                if (this.InvokeRequired == false)
                {
                   try
                   {
                       this.Hide();
                       this.Close();
                   }
                   catch {}
                }
            }


        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblAguarde       = new DevExpress.XtraEditors.LabelControl();
            this.lblTempo         = new DevExpress.XtraEditors.LabelControl();
            this.progressBarPopup = new ProgressBar();

            
            this.SuspendLayout();
            // this.lblAguarde
            this.lblAguarde.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblAguarde.Appearance.ForeColor = System.Drawing.Color.Red;
            this.lblAguarde.Appearance.Options.UseFont = true;
            this.lblAguarde.Appearance.Options.UseForeColor = true;
            this.lblAguarde.Location = new System.Drawing.Point(94, 7);
            this.lblAguarde.Name = "lblAguarde";
            this.lblAguarde.Size = new System.Drawing.Size(56, 16);
            this.lblAguarde.TabIndex = 3;
            this.lblAguarde.Text = "Aguarde";
           
            this.lblTempo.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblTempo.Appearance.ForeColor = System.Drawing.Color.Red;
            this.lblTempo.Appearance.Options.UseFont = true;
            this.lblTempo.Appearance.Options.UseForeColor = true;
            this.lblTempo.Location = new System.Drawing.Point(112, 7);
            this.lblTempo.Name = "lblTempo";
            this.lblTempo.Size = new System.Drawing.Size(0, 16);
            this.lblTempo.TabIndex = 4;

            this.progressBarPopup.Location               = new System.Drawing.Point(39, 29);
            this.progressBarPopup.MarqueeAnimationSpeed  = 50;
            this.progressBarPopup.Name                   = "progressBarPopup";
            this.progressBarPopup.Size                   = new System.Drawing.Size(182, 23);
            this.progressBarPopup.Style                  = ProgressBarStyle.Marquee;
            this.progressBarPopup.TabIndex               = 6;
         
            // PopupCarregando
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 61);

            this.Controls.Add(this.progressBarPopup);
            this.Controls.Add(this.lblAguarde);
            this.Controls.Add(this.lblTempo);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "PopupCarregando";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "PopupCarregando";
            
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
