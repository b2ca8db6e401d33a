using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// Drives the screens as a user would: clicks their buttons, and answers and records the dialogs
    /// they open (message boxes and modal forms), which would otherwise wait for a person. A dialog
    /// opened off the screens' thread is recorded with the prefix "fora da tela: ".
    /// </summary>
    public static class Tela
    {
        private const BindingFlags Membros = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private static Timer timer;

        public static readonly List<string> Dialogos = new List<string>();

        public static DialogResult Resposta = DialogResult.OK;

        static Tela()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        public static void Iniciar()
        {
            Dialogos.Clear();
            Resposta = DialogResult.OK;
            if (timer != null) return;
            timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => FecharDialogos();
            timer.Start();
        }

        private static void FecharDialogos()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList())
            {
                var texto = form.GetType().GetField("msgbox_text", Membros);
                Dialogos.Add((form.InvokeRequired ? "fora da tela: " : "") + (texto != null ? (string)texto.GetValue(form) : form.GetType().Name));
                form.DialogResult = Resposta;
            }
        }

        public static T Campo<T>(object tela, string nome)
        {
            return (T)tela.GetType().GetField(nome, Membros).GetValue(tela);
        }

        /// <summary>
        /// Raises the control's Click, as a click of the user does.
        /// </summary>
        public static void Clicar(object tela, string controle)
        {
            var alvo = Campo<Control>(tela, controle);
            typeof(Control).GetMethod("OnClick", Membros).Invoke(alvo, new object[] { EventArgs.Empty });
        }

        public static void Esperar(Func<bool> condicao, int segundos = 60)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (!condicao())
            {
                Assert.True(DateTime.Now < limite, "tempo esgotado");
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        public static Form Mostrar(Control tela)
        {
            var form = new Form { Width = 1000, Height = 700 };
            tela.Dock = DockStyle.Fill;
            form.Controls.Add(tela);
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
