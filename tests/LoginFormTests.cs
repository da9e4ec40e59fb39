/*
 * Drives LoginForm through its controls, each case with its own temporary Nexus.cfg and local
 * SqlServer programs that Ajutor starts on loopback ports. The first region checks startup, the
 * reading of the [live], [test] and [intreprinderi] sections, the remembered [sectiune] and
 * [version] choice, the country taken from WIN.FIL, and the checks that OK makes before it
 * connects. The second region logs in for real. Each server holds sysadmin with either the
 * standard or the company password, or a different one, plus the user's own account, so which
 * servers accept which password decides where the form ends up. Tests run one at a time and share
 * ClientContext.userpassword, which Ajutor restores after each one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Nexus.Tests
{
    public class LoginFormTests : Ajutor
    {
        /// <summary>
        /// These are built once, when the class is first used, from the passwords as they stand at
        /// that point, in the user=password form that the local servers take.
        /// </summary>
        private static readonly string Standard = "sysadmin=" + ClientContext.userpassword;
        private static readonly string Intreprindere = "sysadmin=" + ClientContext.companypassword;

        private static string[] Servere(LoginForm form)
        {
            // Gives each item as Denumire=Adresa:TipServer in list order, so one array comparison
            // checks names, addresses, kinds and sorting together.
            return Control<ComboBox>(form, "cbServere").Items.Cast<Server>().Select(s => $"{s.Denumire}={s.Adresa}:{s.TipServer}").ToArray();
        }

        #region Pornire si fisierul de configurare

        [Fact]
        public void Start_CancelClosesTheDialogAndPrintsNothing()
        {
            // Console output is captured so that the test can show Main prints nothing on Cancel,
            // and the original writer is put back afterwards.
            TextWriter original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            string antet = null;
            string[] servere = null;
            // ShowDialog inside Main blocks this thread in a modal loop, so the form is reached
            // from a timer tick that runs inside that loop. The timer is stopped first so that
            // later ticks do not click again.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<LoginForm>().FirstOrDefault();
                if (form == null)
                    return;
                timer.Stop();
                antet = Control<Label>(form, "lblVersionAppl").Text;
                servere = Servere(form);
                Control<Button>(form, "btnCancel").PerformClick();
            };
            timer.Start();
            // Runs Program.Main, which opens the dialog on the Nexus.cfg beside the executable,
            // not on a temporary file.
            typeof(LoginForm).Assembly.EntryPoint.Invoke(null, new object[0]);
            timer.Dispose();
            Console.SetOut(original);

            Assert.Equal("Nexus", antet);
            // Only a non-empty list is checked, since the test does not set what the Nexus.cfg
            // beside the executable holds.
            Assert.NotEmpty(servere);
            Assert.Equal("", output.ToString());
        }

        [Fact]
        public void MouseWheel_OverTheServerListKeepsTheDialogOpen()
        {
            // The test has no assertion: it passes if the wheel event sent to the combo box throws
            // nothing. A delta of -120 is one notch down.
            using (var form = new LoginForm(true, Cfg("")))
            {
                // Mono raises MouseWheel with a plain MouseEventArgs.
                typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Control<ComboBox>(form, "cbServere"), new object[] { new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120) });
            }
        }

        [Fact]
        public void ServerList_ReadsTheThreeSectionsSortedByName()
        {
            // Expected reading: the key is matched in any letter case and trimmed, and either ';'
            // or '/' separates the address from the name. An empty address is dropped, and a line
            // with no name takes its address as the name. An enterprise line without '!' is
            // dropped. All sections are then sorted together by name: Alfa, Beta, SRVT, Zeta.
            string cfg = Cfg("[live]\r\nAddress=SRVZ;Zeta\r\naddress = SRVB/Beta\r\nAddress=;Fara adresa\r\n" +
                             "[test]\r\nSRVT\r\n[intreprinderi]\r\nSRVI!Firma;Alfa\r\nSRVX;Fara semn\r\n");
            using (var form = new LoginForm(true, cfg))
            {
                Assert.Equal(new[] { "Alfa=SRVI!Firma:IntreprinderiExtindere", "Beta=SRVB:Live", "SRVT=SRVT:Test", "Zeta=SRVZ:Live" }, Servere(form));
            }
            using (var form = new LoginForm(true, Cfg("[test]\r\nSRVT;Test\r\n")))
            {
                // With no [live] section, a Live entry for SRVLOCAL named Serverul de productie is
                // expected, sorted in with the rest.
                Assert.Equal(new[] { "Serverul de productie=SRVLOCAL:Live", "Test=SRVT:Test" }, Servere(form));
            }
        }

        [Fact]
        public void RememberedChoice_SelectsTheSavedServerAndFillsTheUser()
        {
            // [sectiune] holds the remembered address and [version] the remembered user. Here
            // lines end in \n alone, while the previous test uses \r\n.
            string cfg = Cfg("[live]\nSRVA;Alfa\n[intreprinderi]\nSRVI!Firma;Zeta\n[sectiune]\nSRVI!Firma\n[version]\nion\n");
            using (var form = new LoginForm(true, cfg))
            {
                Assert.Equal("SRVI!Firma", Control<ComboBox>(form, "cbServere").SelectedValue);
                Assert.Equal("ion", form.GetUserName());
            }
            // A saved server that the config no longer lists leaves the first entry selected.
            using (var form = new LoginForm(true, Cfg("[live]\nSRVA;Alfa\n[sectiune]\nSRVX!Gone\n")))
            {
                Assert.Equal("SRVA", Control<ComboBox>(form, "cbServere").SelectedValue);
            }
        }

        [Fact]
        public void Country_WinFilBesideTheExeSwitchesTheLabels()
        {
            // WIN.FIL is read from the executable's folder, so the test writes it there and
            // deletes it in finally, so that later forms see the default country.
            string winFil = Path.Combine(Application.StartupPath, "WIN.FIL");
            File.WriteAllText(winFil, "[justice]\nfilepath = mdmoldova\n");
            try
            {
                using (var form = new LoginForm(true, Cfg("")))
                {
                    // The filepath value under [justice] is expected upper-cased as the country
                    // code.
                    Assert.Equal("MDMOLDOVA", form.GetCountryCode());
                    Assert.Equal("Seria:", Control<Label>(form, "lblJudet").Text);
                    Assert.Equal("Casa de marcat:", Control<Label>(form, "lblParola").Text);
                }
            }
            finally
            {
                File.Delete(winFil);
            }
            using (var form = new LoginForm(true, Cfg("")))
            {
                Assert.Equal("ROROMANIA", form.GetCountryCode());
                Assert.Equal("Autentificare", Control<Label>(form, "lblJudet").Text);
            }
        }

        [Fact]
        public void OkChecks_RefuseEmptyFieldsAndSysadminWithoutEmber()
        {
            using (var form = new LoginForm(true, Cfg("")))
            {
                // The checks are expected in this order: a user that is blank once trimmed, then
                // an empty password, then sysadmin in any letter case. That name is quoted trimmed
                // but keeps its case.
                Assert.Equal("Introduceti utilizatorul!", Logare(form, null, " ", "x"));
                Assert.Equal("Introduceti parola!", Logare(form, null, "ion", ""));
                Assert.Equal("Utilizatorul nu poate fi folosit pentru autentificarea la server: 'SysAdmin'!", Logare(form, null, "SysAdmin", "x"));
                Assert.Equal("Utilizatorul nu poate fi folosit pentru autentificarea la server: 'sysadmin'!", Logare(form, null, " sysadmin ", "x"));
                // None of these refusals closes the dialog.
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
        }

        #endregion
        #region Logarea la server

        [Fact]
        public void LiveLogin_FallsBackToTheNextLiveServerWithTheCompanyPassword()
        {
            // cazut takes neither sysadmin password, and viu takes the company one. After cazut is
            // chosen, the form is expected to move on to the next Live server, confirm and choose
            // viu, and leave the company password in ClientContext.userpassword.
            string cazut = Server("-", "sysadmin=alta");
            string viu = Server("-", Intreprindere, "ion=parola1");
            using (var form = new LoginForm(true, Cfg($"[live]\n{cazut};Alfa\n{viu};Beta\n")))
            {
                Assert.Null(Logare(form, cazut, "ion", "parola1"));
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(viu, form.GetConfirmedAddress());
                Assert.Equal(viu, form.GetChosenAddress());
                Assert.Equal(ClientContext.companypassword, ClientContext.userpassword);
            }
        }

        [Fact]
        public void TestLogin_HasNoFallback()
        {
            // The test server refuses sysadmin while a working Live server exists. The login still
            // fails, and no address is chosen.
            string test = Server("-", "sysadmin=alta", "ion=parola1");
            string viu = Server("-", Standard, "ion=parola1");
            using (var form = new LoginForm(true, Cfg($"[live]\n{viu};Alfa\n[test]\n{test};Test\n")))
            {
                Assert.Equal("Nu s-a putut deschide conexiunea la server. Verificati datele introduse!", Logare(form, test, "ion", "parola1"));
                Assert.Null(form.GetChosenAddress());
            }
        }

        [Fact]
        public void EnterpriseLogin_ConfirmsTheEnterpriseServerAndChoosesALiveOne()
        {
            string viu = Server("-", Standard);
            // The "!Firma" suffix becomes the initial catalog, so this server must list Firma. The
            // form is expected to confirm the enterprise address but choose viu, the Live server.
            string firma = Server("Firma", Standard, "ion=parola1") + "!Firma";
            using (var form = new LoginForm(true, Cfg($"[live]\n{viu};Alfa\n[intreprinderi]\n{firma};Firma SRL\n")))
            {
                Assert.Null(Logare(form, firma, "ion", "parola1"));
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(firma, form.GetConfirmedAddress());
                Assert.Equal(viu, form.GetChosenAddress());
                Assert.True(form.HasSelectedIntreprinderiServer());
            }
        }

        [Fact]
        public void LoginErrors_NameTheFailingStep()
        {
            // A failed enterprise server leaves the company password as the last one tried, and
            // the Live search reuses it.
            string viu = Server("-", Intreprindere, "ion=parola1");
            string cazut = Server("-", "sysadmin=alta");
            using (var form = new LoginForm(true, Cfg($"[live]\n{viu};Alfa\n[intreprinderi]\n{viu}!Alta;Alta SRL\n")))
            {
                Assert.Equal("Userul 'ion' nu a putut fi logat la server-ul 'Alfa'!", Logare(form, viu, "ion", "gresita"));
                // The server at viu has no database Alta, so it refuses this login with error
                // 4060, and the enterprise step fails with the general connection message.
                Assert.Equal("Nu s-a putut deschide conexiunea la server!", Logare(form, viu + "!Alta", "ion", "parola1"));
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
            // A single Live server that refuses both sysadmin passwords leaves nothing to fall
            // back to.
            using (var form = new LoginForm(true, Cfg($"[live]\n{cazut};Alfa\n")))
            {
                Assert.Equal("Nu s-a putut deschide conexiunea la server. Verificati datele introduse!", Logare(form, cazut, "ion", "parola1"));
            }
        }

        [Fact]
        public void Saving_TheNextDialogPreselectsServerAndUser()
        {
            string viu = Server("Firma", Standard, "ion=parola1");
            string cfg = Cfg($"[live]\n{viu};Alfa\n[intreprinderi]\n{viu}!Firma;Zeta\n");
            using (var form = new LoginForm(true, cfg))
            {
                Assert.Null(Logare(form, viu + "!Firma", "ion", "parola1"));
            }
            // Only the tail is checked: the remembered server and user are written last, as lines
            // ending in \n.
            Assert.EndsWith($"[sectiune]\n{viu}!Firma\n[version]\nion\n", File.ReadAllText(cfg));
            using (var form = new LoginForm(true, cfg))
            {
                Assert.Equal(viu + "!Firma", Control<ComboBox>(form, "cbServere").SelectedValue);
                Assert.Equal("ion", form.GetUserName());
            }
        }

        [Fact]
        public void SrvLocal_ReachesTheSqlExpressInstanceAndIsSavedAsSrvLocal()
        {
            // Uses the fixed port 14399, below the ports from 14401 upward that Server hands out.
            // The browser answer on UDP 1434 gives the client that port for the SQLEXPRESS
            // instance.
            Porneste(14399, "SQLEXPRESS", "-", new[] { Standard, "ion=parola1" });
            // The file is not created beforehand, so the form starts from its default list. Its
            // selected SRVLOCAL entry is expected to connect as .\sqlexpress.
            string cfg = Path.Combine(Dosar, "Nexus.cfg");
            using (var form = new LoginForm(true, cfg))
            {
                Assert.Null(Logare(form, null, "ion", "parola1"));
                Assert.Equal(@".\sqlexpress", form.GetConfirmedAddress());
            }
            // The file written holds only the remembered choice, saved as SRVLOCAL rather than the
            // .\sqlexpress address that was connected to.
            Assert.Equal("[sectiune]\nSRVLOCAL\n[version]\nion\n", File.ReadAllText(cfg));
        }

        #endregion
    }
}
