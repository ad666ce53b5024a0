/*
 * Launches Ixnotro.exe as a separate process and returns without waiting for it.
 */
using System.Diagnostics;
using System.Security.Cryptography;

namespace Launcher
{
    class Program
    {
        static void Main(string[] args)
        {
            Process.Start("Ixnotro.exe");    
        }
    }
}
