using System;
using System.Threading;
using log4net.Config;
using Lorvinor.IsLicense;

namespace IsLicenseExample
{
    /// <summary>
    /// Does the host program's part: checks the licence (close the activation dialog to go on),
    /// releases the stored key and checks for updates.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            BasicConfigurator.Configure();
            var license = new IsLicenseMain();
            Console.WriteLine("License state: {0}", license.CheckLicense());
            Console.WriteLine("Machine name: {0}", license.YourMachineName);
            Console.WriteLine("Release: {0}", license.ReleaseLicenseKey());
            license.NewVersionDetected += (sender, args) => Console.WriteLine("New version: {0}", args.UpdateInfo.Response);
            license.CheckForUpdates();
            Thread.Sleep(2000);
        }
    }
}
