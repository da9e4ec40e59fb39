using System.Data.SqlClient;
using System.Reflection;

namespace Nexus
{
    public static class ClientContext
    {
        #region "Variables"

        public static string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// parola standard a utilizatorului SQL "sysadmin"
        /// </summary>
        public static string userpassword = "NexusStandard1";

        /// <summary>
        /// parola utilizatorului SQL "sysadmin" specifica pentru intreprindere
        /// </summary>
        public static string companypassword = "NexusIntreprindere1";

        #endregion
        #region "Functii"

        /// <summary>
        /// verifica daca se poate deschide o conexiune la server cu utilizatorul dat
        /// </summary>
        /// <param name="address">adresa serverului; pentru intreprinderi in formatul server!baza de date</param>
        public static bool ConnectToSqlServer(string address, string user, string password, int timeoutSeconds)
        {
            string[] parti = address.Split(new[] { '!' }, 2);
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = parti[0],
                UserID = user,
                Password = password,
                ConnectTimeout = timeoutSeconds,
                Pooling = false
            };
            if (parti.Length == 2 && parti[1] != string.Empty)
                builder.InitialCatalog = parti[1];

            try
            {
                using (var conexiune = new SqlConnection(builder.ConnectionString))
                {
                    conexiune.Open();
                }
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        #endregion
    }
}
