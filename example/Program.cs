using System;

namespace Example
{
    /// <summary>
    /// Opens the sample drawing, loads the two plug-ins as the host does, then runs each typed line.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Sample.Open();
            var host = new PluginHost();
            host.Load(typeof(Civil3DIL.MyPlugin).Assembly, typeof(EVREDOR.CADClient.CadPlugin).Assembly);
            string line;
            while ((line = ReadCommand()) != null)
            {
                host.Run(line);
            }
            host.Terminate();
        }

        private static string ReadCommand()
        {
            Console.Write("\nCommand: ");
            return Console.ReadLine();
        }
    }
}
