/*
 * Declares an empty public class with only a parameterless constructor.
 */
using Newtonsoft.Json;

namespace AzMailerInstaller.Classes
{
    public class Printer
    {
        

        public Printer()
        {
           
        }

    }

   
}
