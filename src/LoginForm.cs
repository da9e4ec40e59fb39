/*
 * Shows a login dialog that lists database servers from an INI-style configuration file, restores
 * the last server and user, and checks the typed credentials against SQL Server. The constructor
 * fills the combo through PopuleazaListaServere, which reads the "live", "test" and
 * "intreprinderi" sections through StrReadSection and the Win32 profile functions. On OK,
 * btnOk_Click first connects with the fixed "sysadmin" account and passwords held in
 * ClientContext, which sets the chosen and confirmed addresses. Only when both are set does it try
 * the user's own credentials on the confirmed address, save server and user back to the file, and
 * close with OK. After the dialog closes, the public getters return the addresses, credentials and
 * country code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Nexus;

/// <summary>
/// Modal login dialog. Its results stay in the private fields and text boxes and are read back
/// through the getter methods.
/// </summary>
internal sealed class LoginForm : Form
{
    #region "Variables"

    /// <summary>
    /// fisier de configurare pentru aplicatie
    /// </summary>
    private string _fisierCfg;

    /// <summary>
    /// Servers bound to cbServere, sorted by Denumire. btnOk_Click searches this list for fallback
    /// servers and rewrites the Adresa of its items in place, so those changes last across clicks.
    /// </summary>
    private List<Server> _listaServere;

    /// <summary>
    /// server selectat de utilizator pentru conectare
    /// </summary>
    private string _serverSelectat = null;

    /// <summary>
    /// Address where the "sysadmin" connection succeeded. btnOk_Click resets it and _serverSelectat
    /// to null at the start of every OK click, so null means the last attempt failed.
    /// </summary>
    private string _serverUtilizat = null;

    /// <summary>
    /// Set once in the constructor from ReadCountryCode, and upper-case there.
    /// </summary>
    private string _countryCode = null;

    #endregion
    #region "Propertys"

    /// <summary>
    /// server de baza de date la care s-a confirmat conectarea
    /// </summary>
    public string GetConfirmedAddress()
    {
        return _serverUtilizat;
    }

    private void SetConfirmedAddress(string value)
    {
        _serverUtilizat = value;
    }

    /// <summary>
    /// server selectat pentru conectare
    /// (in unele cazuri serverul confirmat si serverul selectat pot fi diferite)
    /// </summary>
    public string GetChosenAddress()
    {
        return _serverSelectat;
    }

    private void SetChosenAddress(string value)
    {
        _serverSelectat = value;
    }

    /// <summary>
    /// utilizator SQL
    /// </summary>
    public string GetUserName()
    {
        // Trims, so "  ana " comes back as "ana". The text saved in the file is the untrimmed box
        // content.
        return txtUtilizator.Text.Trim();
    }

    private void SetUserName(string value)
    {
        txtUtilizator.Text = value;
    }

    /// <summary>
    /// parola pentru utilizator SQL
    /// </summary>
    public string GetPassword()
    {
        return txtParola.Text.Trim();
    }

    private void SetPassword(string value)
    {
        txtParola.Text = value;
    }

    /// <summary>
    /// verifica daca serverul selectat este de tip intreprinderi extindere
    /// </summary>
    public bool HasSelectedIntreprinderiServer()
    {
        // Returns false when nothing is selected, so it can be called before the combo is filled.
        return cbServere.SelectedItem != null && (cbServere.SelectedItem as Server).TipServer == ServerKind.IntreprinderiExtindere;
    }

    public string GetCountryCode()
    {
        return _countryCode;
    }

    private void SetCountryCode(string value)
    {
        _countryCode = value;
    }
    #endregion


    #region "Constructors"

    /// <summary>
    /// fromApp swaps the header to the embedded icon and logo. cfgName is the profile file that
    /// every read and write in this form uses.
    /// </summary>
    public LoginForm(bool fromApp, string cfgName)
    {
        InitializeComponent();
        #region "Init"

        this._fisierCfg = cfgName;
        // When fromApp is true, the branch below overwrites this label text.
        lblVersionAppl.Text = ClientContext.version;
        #endregion
        #region "Populate Combo"

        // prevent mouse wheel from selecting combo items
        cbServere.MouseWheel += (sender,e) => { if (e is HandledMouseEventArgs h) h.Handled = true; };

        #endregion
        if (fromApp)
        {
            using (Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Nexus.images.nexus-icon.ico"))
            {
                this.Icon = new Icon(iconStream);
            }
            using (Stream imgStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Nexus.images.nexus-logo.png"))
            {
                // Copies the image into a new Bitmap because an image from Image.FromStream needs
                // its stream kept open. The copy lets the using block dispose the stream.
                pbLogo.Image = new Bitmap(Image.FromStream(imgStream));
            }
            // AutoSize first, so pbLogo.Width is the image's real width when the version label is
            // placed 3 pixels to its right.
            pbLogo.SizeMode = PictureBoxSizeMode.AutoSize;
            pbLogo.Top -= 7;
            lblVersionAppl.ForeColor = Color.Black;
            lblVersionAppl.Left = pbLogo.Left + pbLogo.Width + 3;
            lblVersionAppl.Text = "Nexus";
        }
        //popularea lui cbServere cu denumiri si adrese
        _listaServere = PopuleazaListaServere(_fisierCfg);

        // DisplayMember and ValueMember are set before DataSource, so binding shows Denumire and
        // SelectedValue matches Adresa.
        cbServere.DisplayMember = "Denumire";
        cbServere.ValueMember = "Adresa";
        cbServere.DataSource = _listaServere;

        string serverSalvat = GetServerSalvat();
        // The saved server is restored only if an entry with that exact Adresa still exists.
        // Otherwise the first item is used. The list is never empty, because PopuleazaListaServere
        // adds a default live entry.
        if (serverSalvat != string.Empty && _listaServere.Any(s => s.Adresa == serverSalvat))
        {
            cbServere.SelectedValue = serverSalvat;
        }
        else
        {
            cbServere.SelectedIndex = 0;
        }

        //se preia utilizatorul
        string utilizator = GetUtilizatorSalvat();
        // With a saved user, focus starts in the password box.
        if (utilizator != string.Empty)
        {
            txtUtilizator.Text = utilizator;
            this.ActiveControl = txtParola;
        }

        //se realizeaza topologia ferestrei
        this.AcceptButton = btnOk;
        this.CancelButton = btnCancel;
        SetCountryCode(ReadCountryCode());
        // "ROROMANIA" is the default that ReadCountryCode passes in, so a missing file or key
        // keeps the designer labels. Any other value relabels four controls.
        if (GetCountryCode() != "ROROMANIA")
        {
            this.lblJudet.Text = "Seria:";
            this.lblOras.Text = "live";
            this.lblUtilizatorSql.Text = "Zona fiscala:";
            this.lblParola.Text = "Casa de marcat:";
        }
        // SystemEvents events are static and hold the handler's target, so OnClosed removes this
        // handler.
        SystemEvents.SessionEnded += new SessionEndedEventHandler(SystemEvents_SessionEnded);
    }
    #endregion
    #region "Functii"

    /// <summary>
    /// functie care populeaza lista de server
    /// Trebuie sa contina ServerKind-urile cu ordinea: Live,Test,IntreprinderiExtindere
    /// </summary>
    /// <returns></returns>
    private List<Server> PopuleazaListaServere(string fisierCfg)
    {
        // Sections are read in this order: live, then test, then intreprinderi. The final OrderBy
        // is stable, so entries with equal Denumire keep this order, but entries of different
        // kinds end up interleaved by name.
        List<Server> lista = new List<Server>();
        try
        {
            #region //adrese live
            // Each line of the section is parsed, and lines that give an empty address are
            // skipped.
            foreach (string rawServer in StrReadSection(fisierCfg, "live"))
            {
                (string adresaS, string numeS) = ParseServerString(rawServer);

                if (adresaS != string.Empty)
                {
                    lista.Add(new Server
                    {
                        Adresa = adresaS,
                        Denumire = numeS,
                        TipServer = ServerKind.Live
                    });
                }
            }

            // in cazul in care nu exista nicio adresa in sectiunea "live" se considera implicit serverul de productie
            if (lista.Count == 0)
            {
                // Added only when no "live" line produced an address, including when the section
                // exists but every line is unparsable. btnOk_Click maps the "SRVLOCAL" address to
                // the local SQL Express instance.
                lista.Add(new Server
                {
                    Adresa = "SRVLOCAL",
                    Denumire = "Serverul de productie",
                    TipServer = ServerKind.Live
                });
            }
            #endregion
            #region //adrese test
            // Test servers have no default entry. An empty or missing section simply adds nothing.
            foreach (string rawServer in StrReadSection(fisierCfg, "test"))
            {
                (string adresaS, string numeS) = ParseServerString(rawServer);

                if (adresaS != string.Empty)
                {
                    lista.Add(new Server
                    {
                        Adresa = adresaS,
                        Denumire = numeS,
                        TipServer = ServerKind.Test
                    });
                }
            }
            #endregion
            #region //adrese alte baze de date
            // Only lines containing '!' are taken from this section. The '!' stays part of the
            // parsed address.
            foreach (string rawServer in StrReadSection(fisierCfg, "intreprinderi").Where(s => s.Contains('!')))
            {
                (string adresaS, string numeS) = ParseServerString(rawServer);

                if (adresaS != string.Empty)
                {
                    lista.Add(new Server
                    {
                        Adresa = adresaS,
                        Denumire = numeS,
                        TipServer = ServerKind.IntreprinderiExtindere
                    });
                }
            }
            #endregion
        }
        catch (Exception) { throw; }

        // sortare dupa denumire
        return lista.OrderBy(s => s.Denumire).ToList();
    }
    /// <summary>
    /// parse the option
    /// </summary>
    /// <param name="rawServer">option in format Address=Adresa;Denumire</param>
    /// <returns></returns>
    private (string, string) ParseServerString(string rawServer)
    {
        // Example: "Address=srv1;Sediu" loses its first 8 characters, giving "srv1;Sediu", and
        // "Address = srv1/Sediu" loses "Address " and then the "=". Both give ("srv1", "Sediu"). A
        // bare "srv2" gives ("srv2", "srv2"). The prefix test ignores case.
        rawServer = rawServer.Trim();
        if (rawServer.ToLower().StartsWith("address"))
            rawServer = rawServer.Remove(0, 8);
        rawServer = rawServer.Trim();
        if (rawServer.StartsWith("="))
            rawServer = rawServer.Remove(0, 1);
        rawServer = rawServer.Trim();

        // A line whose value starts with ';' has no address. It returns empties, which the callers
        // skip.
        if (rawServer.StartsWith(";"))
            return (string.Empty, string.Empty);

        // ';' and '/' both separate address from name. Empty pieces are dropped, so "srv1;;Sediu"
        // still gives "Sediu" as the name.
        var split = rawServer.Split(new[] { ';', '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (split.Length == 0)
            return (string.Empty, string.Empty);

        var adresaS = split[0].Trim();
        var numeS = split.Length > 1 ? split[1].Trim() : adresaS;

        return (adresaS, numeS);
    }

    #region "Win files - read/write"
    /// <summary>
    /// Win32 INI-file functions. With the default ANSI marshaling they read and write the file's
    /// bytes in the ANSI code page.
    /// </summary>
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault,
        StringBuilder lpReturnedString, int nSize, string lpFileName);

    [DllImport("kernel32")]
    private static extern bool WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpString,
        string lpFileName);

    [DllImport("kernel32")]
    private static extern int GetPrivateProfileSection(string lpAppName, byte[] lpReturnedString, int nSize,
        string lpFileName);

    [DllImport("kernel32")]
    private static extern bool WritePrivateProfileSection(string lpAppName, string lpString, string lpFileName);

    #endregion
    /// <summary>
    /// citeste liniile unei sectiuni din fisierul de configurare
    /// </summary>
    /// <param name="fisier">fisierul</param>
    /// <param name="sectiune">sectiunea</param>
    /// <returns></returns>
    private string[] StrReadSection(string fisier, string sectiune)
    {
        // Stays empty when the section is missing or empty, so callers looping over it do nothing.
        string[] resString = new string[] { };
        // alocare memorie pentru [buffer]
        byte[] buffer = new byte[8192];

        //citeste sectiunea din fisier
        int resReadSection = GetPrivateProfileSection(sectiune, buffer, buffer.Length, fisier);

        if (resReadSection > 0)
        {
            // The profile function fills the buffer with null-separated lines, such as
            // "a=1\0b=2\0\0". The count minus one stops before the null that ends the last line,
            // so Split gives ["a=1","b=2"] with no empty trailing entry. ASCII decoding turns
            // bytes above 127 into '?'.
            resString = Encoding.ASCII.GetString(buffer, 0, resReadSection - 1).Split('\0');
        }

        return resString;
    }


    #region events

    /// <summary>
    /// Checks that the user and password are filled in, then finds a working "sysadmin" connection
    /// for the selected server kind. It then confirms the user's own credentials, saves the choice,
    /// and closes with OK. Any early return leaves the dialog open.
    /// </summary>
    private void btnOk_Click(object sender, EventArgs e)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(GetUserName()))
            {
                MessageBox.Show("Introduceti utilizatorul!", "Atentie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(GetPassword()))
            {
                MessageBox.Show("Introduceti parola!", "Atentie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // "sysadmin" is refused unless one command-line argument is exactly "--ember".
            if (GetUserName().ToLower() == "sysadmin" && !Environment.GetCommandLineArgs().Contains("--ember"))
            {
                string text = $"Utilizatorul nu poate fi folosit pentru autentificarea la server: '{GetUserName()}'!";
                MessageBox.Show(text, ClientContext.version);
                return;
            }

            SetChosenAddress(null);
            SetConfirmedAddress(null);

            bool connectionResult;
            var selectedServer = cbServere.SelectedItem as Server;
            // Server is a reference type, so this rewrites the item inside _listaServere itself.
            // SetServerSalvat maps the local instance back to "SRVLOCAL" when saving.
            if (selectedServer.Adresa == "SRVLOCAL" || selectedServer.Adresa == string.Empty)
                selectedServer.Adresa = @".\sqlexpress";

            bool isSysAdmin = GetUserName().Trim().ToLower() == "sysadmin";

            // For the "sysadmin" user, the typed password becomes the first password tried below.
            // For other users, the value already in ClientContext is used.
            if (isSysAdmin)
                ClientContext.userpassword = GetPassword();

            #region Trimitere user SQL / global
            // Every branch connects as "sysadmin". It tries ClientContext.userpassword first, then
            // companypassword only for users other than "sysadmin". On success the password that
            // worked is stored back as userpassword.
            switch (selectedServer.TipServer)
            {
                case ServerKind.Live:
                    string parolaStandard = ClientContext.userpassword;

                    // se incearca conectarea la adresa serverului selectat
                    connectionResult = ClientContext.ConnectToSqlServer(selectedServer.Adresa, "sysadmin", parolaStandard, 5);
                    // se verifica daca nu sa realizeat conectarea la server sau utilizatorul este diferit de cel "sistem"
                    if (connectionResult == false && GetUserName().Trim().ToLower() != "sysadmin")
                    {
                        parolaStandard = ClientContext.companypassword;
                        // se incearca se reincearca conectarea la server cu parola specifica pentru intreprindere
                        connectionResult = ClientContext.ConnectToSqlServer(selectedServer.Adresa, "sysadmin", parolaStandard, 5);
                    }
                    // daca conectarea s-a realizat cu succes la serverul selectat se actualizeaza (daca este cazul) parola standard
                    if (connectionResult == true)
                    {
                        ClientContext.userpassword = parolaStandard;
                        SetChosenAddress(selectedServer.Adresa);
                        SetConfirmedAddress(selectedServer.Adresa);
                    }
                    else //daca conectarea nu a fost reusita se parcurg restul serverelor live
                    {
                        // Tries the remaining live servers in list order, by Denumire, stopping at
                        // the first that accepts either password. The selected server is excluded
                        // here, so every remaining item gets the same sort key.
                        foreach (Server s in _listaServere.Where(srv => srv.TipServer == ServerKind.Live && srv != selectedServer).OrderBy(srv => srv != selectedServer ? 1 : 0))
                        {
                            if (s.Adresa == "SRVLOCAL" || s.Adresa == string.Empty)
                                s.Adresa = @".\sqlexpress";
                            connectionResult = ClientContext.ConnectToSqlServer(s.Adresa, "sysadmin", ClientContext.userpassword, 5);
                            if (connectionResult)
                            {
                                SetChosenAddress(s.Adresa);
                                SetConfirmedAddress(s.Adresa);
                                break;
                            }
                            else if (!connectionResult && GetUserName().Trim().ToLower() != "sysadmin")
                            {
                                connectionResult = ClientContext.ConnectToSqlServer(s.Adresa, "sysadmin", ClientContext.companypassword, 5);
                                if (connectionResult)
                                {
                                    ClientContext.userpassword = ClientContext.companypassword;
                                    SetChosenAddress(s.Adresa);
                                    SetConfirmedAddress(s.Adresa);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Test servers have no fallback. If the selected one refuses both passwords, both
                // addresses stay null.
                case ServerKind.Test:
                    string parolaStandard_test = ClientContext.userpassword;
                    // se incearca conectarea la adresa serverului selectat
                    connectionResult = ClientContext.ConnectToSqlServer(selectedServer.Adresa, "sysadmin", parolaStandard_test, 5);
                    // se verifica daca nu sa realizeat conectarea la server sau utilizatorul este diferit de cel "sistem"
                    if (connectionResult == false && GetUserName().Trim().ToLower() != "sysadmin")
                    {
                        parolaStandard_test = ClientContext.companypassword;
                        // se incearca se reincearca conectarea la server cu parola specifica pentru intreprindere
                        connectionResult = ClientContext.ConnectToSqlServer(selectedServer.Adresa, "sysadmin", parolaStandard_test, 5);
                    }
                    // daca conectarea s-a realizat cu succes la serverul selectat se actualizeaza (daca este cazul) parola standard
                    if (connectionResult == true)
                    {
                        ClientContext.userpassword = parolaStandard_test;
                        SetChosenAddress(selectedServer.Adresa);
                        SetConfirmedAddress(selectedServer.Adresa);
                    }
                    break;
                // Here the two addresses differ. The extension server becomes the confirmed
                // address, and the first live server that accepts the same password becomes the
                // chosen address. The live loop runs even when the extension server failed.
                case ServerKind.IntreprinderiExtindere:
                    string parolaStandard_intr = ClientContext.userpassword;
                    connectionResult = ClientContext.ConnectToSqlServer(selectedServer.Adresa, "sysadmin", parolaStandard_intr, 5);
                    if (!connectionResult && GetUserName().Trim().ToLower() != "sysadmin")
                    {
                        parolaStandard_intr = ClientContext.companypassword;
                        connectionResult = ClientContext.ConnectToSqlServer(selectedServer.Adresa, "sysadmin", parolaStandard_intr, 5);
                    }
                    if (connectionResult == true)
                    {
                        ClientContext.userpassword = parolaStandard_intr;
                        SetConfirmedAddress(selectedServer.Adresa);
                    }
                    // se cauta primul server live la care se poate realiza conectarea
                    foreach (Server local in _listaServere.Where(s => s.TipServer == ServerKind.Live))
                    {
                        if (local.Adresa == "SRVLOCAL" || local.Adresa == string.Empty)
                            local.Adresa = @".\sqlexpress";
                        connectionResult = ClientContext.ConnectToSqlServer(local.Adresa, "sysadmin", parolaStandard_intr, 5);
                        if (connectionResult)
                        {
                            SetChosenAddress(local.Adresa);
                            break;
                        }
                    }
                    break;
            }
            #endregion
            // This check comes first. Chosen null means no connection at all. Confirmed null alone
            // can only happen in the extension case, when a live server answered but the extension
            // server did not.
            if (GetChosenAddress() == null)
            {
                MessageBox.Show("Nu s-a putut deschide conexiunea la server. Verificati datele introduse!", ClientContext.version);
                return;
            }
            if (GetConfirmedAddress() == null)
            {
                MessageBox.Show("Nu s-a putut deschide conexiunea la server!", ClientContext.version);
                return;
            }
            //se verifica conectarea cu utilizatorul introdus
            connectionResult = ClientContext.ConnectToSqlServer(GetConfirmedAddress(), GetUserName(), GetPassword(), 5);
            if (!connectionResult)
            {
                // A match exists because the confirmed address is always copied from an item of
                // _listaServere after that item's Adresa was rewritten.
                string selectedServerDenumire = _listaServere.First(s => s.Adresa == GetConfirmedAddress()).Denumire;
                string text = $"Userul '{GetUserName()}' nu a putut fi logat la server-ul '{selectedServerDenumire}'!";
                MessageBox.Show(text, ClientContext.version);
                return;
            }

            // Saves the server the user selected, even when a fallback live server was the one
            // that connected.
            SetServerSalvat(selectedServer.Adresa);
            // This saves the user text as typed, untrimmed. GetUtilizatorSalvat returns the first
            // line of the section, after any '='.
            SetUtilizatorSalvat(txtUtilizator.Text);
            // Setting DialogResult closes the modal dialog.
            this.DialogResult = DialogResult.OK;
        }
        catch (Exception) { throw; }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
    }
    #endregion
    #region //FISIER CFG
    /// <summary>
    /// adresa ultimului server folosit
    /// </summary>
    /// <returns></returns>
    private string GetServerSalvat()
    {
        string result = string.Empty;
        // Takes the first line of "sectiune" containing "!" or "SRVLOCAL". A saved address with
        // neither is ignored, and the constructor falls back to index 0.
        string[] toFind = StrReadSection(_fisierCfg, "sectiune").Where(s => s.Contains("!") || s.Contains("SRVLOCAL")).ToArray();
        if (toFind.Length > 0)
        {
            // SetServerSalvat writes the bare address with no '=', so usually the whole line is
            // returned. A "key=value" line returns the text after the first '='.
            string[] args = toFind[0].Split(new[] { '=' }, 2);
            result = args.Length == 2 ? args[1] : args[0];
        }
        return result;
    }


    /// <summary>
    /// ultimul utilizator folosit
    /// </summary>
    /// <returns></returns>
    private string GetUtilizatorSalvat()
    {
        string result = string.Empty;
        // Reads the first line of the "version" section, which SetUtilizatorSalvat rewrites as a
        // single line.
        string[] toFind = StrReadSection(_fisierCfg, "version");
        if (toFind.Length > 0)
        {
            string[] args = toFind[0].Split(new[] { '=' }, 2);
            result = args.Length == 2 ? args[1] : args[0];
        }
        return result;
    }

    /// <summary>
    /// salveaza adresa serverului folosit
    /// </summary>
    /// <param name="adresa"></param>
    private void SetServerSalvat(string adresa)
    {
        // Example: ".\SQLEXPRESS" is stored as "SRVLOCAL", which matches the default live entry on
        // the next start.
        if (adresa.ToLower() == "srvlocal" || adresa.ToLower() == @".\sqlexpress")
        {
            adresa = "SRVLOCAL";
        }
        // A null key deletes the whole section first, so the section is rewritten to hold only
        // this one line.
        WritePrivateProfileString("sectiune", null, null, _fisierCfg);
        WritePrivateProfileSection("sectiune", adresa, _fisierCfg);
    }

    /// <summary>
    /// salveaza utilizatorul folosit
    /// </summary>
    /// <param name="utilizator"></param>
    private void SetUtilizatorSalvat(string utilizator)
    {
        // Same delete-then-write sequence as SetServerSalvat, keeping the user as the section's
        // only line.
        WritePrivateProfileString("version", null, null, _fisierCfg);
        WritePrivateProfileSection("version", utilizator, _fisierCfg);
    }

    /// <summary>
    /// citeste codul tarii din fisierul WIN.FIL
    /// </summary>
    /// <returns></returns>
    private string ReadCountryCode()
    {
        // Reads key "filepath" of section "justice" from WIN.FIL next to the executable. A missing
        // file or key returns the default, and the result is trimmed and upper-cased.
        String winFilPath = Path.Combine(Application.StartupPath, "WIN.FIL");
        StringBuilder sb = new StringBuilder(255);
        GetPrivateProfileString("justice", "filepath", "ROROMANIA", sb, sb.Capacity, winFilPath);
        return sb.ToString().Trim().ToUpper();
    }
    #endregion
    #endregion


    /// <summary>
    /// When the Windows session ends, the dialog is closed as cancelled.
    /// </summary>
    private void SystemEvents_SessionEnded(object sender, SessionEndedEventArgs e)
    {
        btnCancel_Click(null, null);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        // A new delegate for the same method and target counts as equal, so this removes the
        // handler added in the constructor.
        SystemEvents.SessionEnded -= new SessionEndedEventHandler(SystemEvents_SessionEnded);
    }

    #region "Designer"

    private System.ComponentModel.IContainer components = null;
    private Label lblUtilizatorSql;
    private Label lblParola;
    private Label lblJudet;
    private Button btnOk;
    private Button btnCancel;
    private Label lblOras;
    /// <summary>
    /// PasswordChar in InitializeComponent masks the input. GetPassword trims it.
    /// </summary>
    private TextBox txtParola;
    private TextBox txtUtilizator;
    private Label lblLinie;
    /// <summary>
    /// Its DropDownList style allows only servers from the bound list, and the constructor blocks
    /// mouse-wheel scrolling.
    /// </summary>
    private ComboBox cbServere;
    private Panel pnlContinut;
    private PictureBox pbLogo;
    private Label lblVersionAppl;
    private Panel pnlAntet;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the borderless layout with no control box. btnCancel carries DialogResult.Cancel and
    /// is the CancelButton, so Esc or its click closes the dialog. btnOk closes it only when its
    /// handler sets DialogResult.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
        this.lblLinie = new Label();
        this.txtParola = new TextBox();
        this.txtUtilizator = new TextBox();
        this.lblOras = new Label();
        this.lblJudet = new Label();
        this.lblParola = new Label();
        this.lblUtilizatorSql = new Label();
        this.cbServere = new ComboBox();
        this.btnCancel = new Button();
        this.btnOk = new Button();
        this.pnlContinut = new Panel();
        this.pbLogo = new PictureBox();
        this.lblVersionAppl = new Label();
        this.pnlAntet = new Panel();
        this.pnlContinut.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
        this.pnlAntet.SuspendLayout();
        this.SuspendLayout();
        //
        // lblLinie
        //
        this.lblLinie.BackColor = Color.FromArgb(101, 147, 207);
        this.lblLinie.Location = new Point(20, 34);
        this.lblLinie.Name = "lblLinie";
        this.lblLinie.Size = new Size(200, 1);
        this.lblLinie.TabIndex = 1;
        //
        // txtParola
        //
        this.txtParola.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.txtParola.Location = new Point(93, 100);
        this.txtParola.Margin = new Padding(0);
        this.txtParola.MaxLength = 0;
        this.txtParola.Name = "txtParola";
        this.txtParola.PasswordChar = '*';
        this.txtParola.Size = new Size(250, 22);
        this.txtParola.TabIndex = 7;
        //
        // txtUtilizator
        //
        this.txtUtilizator.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.txtUtilizator.Location = new Point(93, 73);
        this.txtUtilizator.Margin = new Padding(0);
        this.txtUtilizator.MaxLength = 0;
        this.txtUtilizator.Name = "txtUtilizator";
        this.txtUtilizator.Size = new Size(250, 22);
        this.txtUtilizator.TabIndex = 5;
        //
        // lblOras
        //
        this.lblOras.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.lblOras.AutoSize = true;
        this.lblOras.BackColor = Color.Transparent;
        this.lblOras.Font = new Font("Tahoma", 9F);
        this.lblOras.Location = new Point(20, 51);
        this.lblOras.Name = "lblOras";
        this.lblOras.Size = new Size(48, 14);
        this.lblOras.TabIndex = 2;
        this.lblOras.Text = "live";
        this.lblOras.TextAlign = ContentAlignment.MiddleLeft;
        //
        // lblJudet
        //
        this.lblJudet.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.lblJudet.AutoSize = true;
        this.lblJudet.BackColor = Color.Transparent;
        this.lblJudet.FlatStyle = FlatStyle.Flat;
        this.lblJudet.Font = new Font("Tahoma", 9F);
        this.lblJudet.Location = new Point(16, 12);
        this.lblJudet.Name = "lblJudet";
        this.lblJudet.Size = new Size(145, 14);
        this.lblJudet.TabIndex = 0;
        this.lblJudet.Text = "Autentificare";
        this.lblJudet.TextAlign = ContentAlignment.MiddleLeft;
        //
        // lblParola
        //
        this.lblParola.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.lblParola.AutoSize = true;
        this.lblParola.BackColor = Color.Transparent;
        this.lblParola.FlatStyle = FlatStyle.Flat;
        this.lblParola.Font = new Font("Tahoma", 9F);
        this.lblParola.Location = new Point(20, 105);
        this.lblParola.Name = "lblParola";
        this.lblParola.Size = new Size(47, 14);
        this.lblParola.TabIndex = 6;
        this.lblParola.Text = "Parola:";
        this.lblParola.TextAlign = ContentAlignment.MiddleLeft;
        //
        // lblUtilizatorSql
        //
        this.lblUtilizatorSql.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.lblUtilizatorSql.AutoSize = true;
        this.lblUtilizatorSql.BackColor = Color.Transparent;
        this.lblUtilizatorSql.FlatStyle = FlatStyle.Flat;
        this.lblUtilizatorSql.Font = new Font("Tahoma", 9F);
        this.lblUtilizatorSql.Location = new Point(20, 78);
        this.lblUtilizatorSql.Name = "lblUtilizatorSql";
        this.lblUtilizatorSql.Size = new Size(63, 14);
        this.lblUtilizatorSql.TabIndex = 4;
        this.lblUtilizatorSql.Text = "Utilizator:";
        this.lblUtilizatorSql.TextAlign = ContentAlignment.MiddleLeft;
        //
        // cbServere
        //
        this.cbServere.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cbServere.DropDownWidth = 279;
        this.cbServere.FlatStyle = FlatStyle.System;
        this.cbServere.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.cbServere.FormattingEnabled = true;
        this.cbServere.Location = new Point(93, 45);
        this.cbServere.Name = "cbServere";
        this.cbServere.Size = new Size(250, 22);
        this.cbServere.TabIndex = 3;
        //
        // btnCancel
        //
        this.btnCancel.AllowDrop = true;
        this.btnCancel.BackColor = Color.Transparent;
        this.btnCancel.Cursor = Cursors.Arrow;
        this.btnCancel.DialogResult = DialogResult.Cancel;
        this.btnCancel.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.btnCancel.Image = ((Image)(resources.GetObject("btnCancel.Image")));
        this.btnCancel.ImageAlign = ContentAlignment.MiddleLeft;
        this.btnCancel.Location = new Point(252, 131);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Padding = new Padding(3, 0, 0, 0);
        this.btnCancel.Size = new Size(90, 27);
        this.btnCancel.TabIndex = 9;
        this.btnCancel.Text = "Renunta";
        this.btnCancel.UseVisualStyleBackColor = false;
        this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
        //
        // btnOk
        //
        this.btnOk.AllowDrop = true;
        this.btnOk.BackColor = Color.White;
        this.btnOk.Cursor = Cursors.Arrow;
        this.btnOk.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.btnOk.Image = ((Image)(resources.GetObject("btnOk.Image")));
        this.btnOk.ImageAlign = ContentAlignment.MiddleLeft;
        this.btnOk.Location = new Point(166, 131);
        this.btnOk.Name = "btnOk";
        this.btnOk.Padding = new Padding(3, 0, 0, 0);
        this.btnOk.Size = new Size(80, 27);
        this.btnOk.TabIndex = 8;
        this.btnOk.Text = "OK";
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new EventHandler(this.btnOk_Click);
        //
        // pnlContinut
        //
        this.pnlContinut.BackColor = Color.FromArgb(216, 236, 251);
        this.pnlContinut.Controls.Add(this.lblJudet);
        this.pnlContinut.Controls.Add(this.cbServere);
        this.pnlContinut.Controls.Add(this.txtParola);
        this.pnlContinut.Controls.Add(this.lblParola);
        this.pnlContinut.Controls.Add(this.txtUtilizator);
        this.pnlContinut.Controls.Add(this.btnOk);
        this.pnlContinut.Controls.Add(this.lblLinie);
        this.pnlContinut.Controls.Add(this.btnCancel);
        this.pnlContinut.Controls.Add(this.lblOras);
        this.pnlContinut.Controls.Add(this.lblUtilizatorSql);
        this.pnlContinut.Location = new Point(1, 85);
        this.pnlContinut.Name = "pnlContinut";
        this.pnlContinut.Size = new Size(365, 170);
        this.pnlContinut.TabIndex = 0;
        //
        // pbLogo
        //
        this.pbLogo.Image = ((Image)(resources.GetObject("pbLogo.Image")));
        this.pbLogo.Location = new Point(12, 7);
        this.pbLogo.Name = "pbLogo";
        this.pbLogo.Size = new Size(72, 68);
        this.pbLogo.TabIndex = 14;
        this.pbLogo.TabStop = false;
        //
        // lblVersionAppl
        //
        this.lblVersionAppl.Font = new Font("Arial", 13F, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
        this.lblVersionAppl.ForeColor = Color.FromArgb(17, 104, 159);
        this.lblVersionAppl.Location = new Point(98, 29);
        this.lblVersionAppl.Name = "lblVersionAppl";
        this.lblVersionAppl.Size = new Size(128, 24);
        this.lblVersionAppl.TabIndex = 15;
        this.lblVersionAppl.Text = "versiune";
        //
        // pnlAntet
        //
        this.pnlAntet.BackColor = Color.White;
        this.pnlAntet.Controls.Add(this.pbLogo);
        this.pnlAntet.Controls.Add(this.lblVersionAppl);
        this.pnlAntet.Location = new Point(1, 1);
        this.pnlAntet.Name = "pnlAntet";
        this.pnlAntet.Size = new Size(365, 83);
        this.pnlAntet.TabIndex = 16;
        //
        // LoginForm
        //
        this.AcceptButton = this.btnOk;
        this.AutoScaleMode = AutoScaleMode.None;
        this.BackColor = Color.FromArgb(101, 147, 207);
        this.CancelButton = this.btnCancel;
        this.ClientSize = new Size(367, 256);
        this.ControlBox = false;
        this.Controls.Add(this.pnlAntet);
        this.Controls.Add(this.pnlContinut);
        this.DoubleBuffered = true;
        this.FormBorderStyle = FormBorderStyle.None;
        this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
        this.KeyPreview = true;
        this.Name = "LoginForm";
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = "Autentificare";
        this.pnlContinut.ResumeLayout(false);
        this.pnlContinut.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
        this.pnlAntet.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion
}
