using System.Security.Cryptography;

namespace AzMailerInstaller.Classes
{
    public class PubString
    {

        /// <summary>
        /// Static and shared across the process; nothing here assigns it.
        /// </summary>
        public static string[] args;


        public PubString()
        { }

    }

}
