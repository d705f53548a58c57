using System.Security.Cryptography;

namespace AzMailerInstaller.Classes
{
    public class PubString
    {

        /// <summary>
        /// Static and shared across the process; App's Startup assigns it the process arguments.
        /// </summary>
        public static string[] args;


        public PubString()
        { }

    }

}
