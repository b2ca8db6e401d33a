/*
 * Starts the UI with visual styles on an STA thread and runs FormMenu until it closes.
 */
using System;
using System.Windows.Forms;

namespace ManagerNFSe.Apresentacao
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FormMenu());
        }
    }
}
