/*
 * Shows the login dialog on the Nexus.cfg beside the executable and, only when the user confirms
 * it, prints the confirmed and chosen addresses, user name, enterprise flag and country code.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Nexus
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            using (var login = new LoginForm(true, Path.Combine(Application.StartupPath, "Nexus.cfg")))
            {
                if (login.ShowDialog() == DialogResult.OK)
                {
                    Console.WriteLine($"confirmat={login.GetConfirmedAddress()} selectat={login.GetChosenAddress()} utilizator={login.GetUserName()} intreprinderi={login.HasSelectedIntreprinderiServer()} tara={login.GetCountryCode()}");
                }
            }
        }
    }
}
