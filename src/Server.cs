namespace Nexus
{
    /// <summary>
    /// tipul unui server din fisierul de configurare
    /// </summary>
    public enum ServerKind
    {
        Live,
        Test,
        IntreprinderiExtindere
    }

    /// <summary>
    /// server de baza de date afisat in lista de autentificare
    /// </summary>
    public class Server
    {
        public string Adresa { get; set; }

        public string Denumire { get; set; }

        public ServerKind TipServer { get; set; }
    }
}
