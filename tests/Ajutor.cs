using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Nexus;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nexus.Tests
{
    /// <summary>
    /// Temporary files, SQL Server stand-ins on the tests' own loopback ports, and the clicks that
    /// the tests make; restores ClientContext's passwords after each test.
    /// </summary>
    public abstract class Ajutor : IDisposable
    {
        private static int _port = 14400;
        private readonly string _parolaStandard = ClientContext.userpassword;
        protected readonly string Dosar = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected Ajutor()
        {
            Directory.CreateDirectory(Dosar);
        }

        public void Dispose()
        {
            ClientContext.userpassword = _parolaStandard;
            Directory.Delete(Dosar, true);
        }

        /// <summary>
        /// Starts a stand-in with these accounts ("user=password") and databases; its address.
        /// </summary>
        protected static string Server(string databases, params string[] accounts)
        {
            return "127.0.0.1," + Porneste(Interlocked.Increment(ref _port), "-", databases, accounts);
        }

        protected static int Porneste(int port, string instance, string databases, string[] accounts)
        {
            string[] args = new[] { port.ToString(), instance, databases }.Concat(accounts).ToArray();
            new Thread(new SqlServer.Program(args).Run) { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { Thread.Sleep(50); }
            }
            return port;
        }

        protected string Cfg(string text)
        {
            string cale = Path.Combine(Dosar, "Nexus.cfg");
            File.WriteAllText(cale, text);
            return cale;
        }

        protected static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Clicks the button; closes the message box that the click opens and returns its text
        /// (null when none opened). Mono keeps a message box's text in msgbox_text.
        /// </summary>
        protected static string Apasa(Form form, string button)
        {
            string text = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null)
                    return;
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            };
            timer.Start();
            if (!form.Visible)
                form.Show();
            Control<Button>(form, button).PerformClick();
            timer.Dispose();
            return text;
        }

        /// <summary>
        /// Opens the dialog on the config file, selects the server, types user and password and
        /// clicks OK; the message box's text, or null.
        /// </summary>
        protected static string Logare(Form form, string adresa, string user, string parola)
        {
            if (adresa != null)
                Control<ComboBox>(form, "cbServere").SelectedValue = adresa;
            Control<TextBox>(form, "txtUtilizator").Text = user;
            Control<TextBox>(form, "txtParola").Text = parola;
            return Apasa(form, "btnOk");
        }
    }
}
