using System;
using System.IO;
using Example;

namespace Tests
{
    /// <summary>
    /// Opens the example's sample drawing and loads both plug-ins through the example's host.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();
        private readonly PluginHost _host = new PluginHost();

        protected HostTest()
        {
            Console.SetOut(_output);
            Sample.Open();
            _host.Load(typeof(Civil3DIL.MyPlugin).Assembly, typeof(EVREDOR.CADClient.CadPlugin).Assembly);
        }

        /// <summary>What the load printed, or what the last Run printed.</summary>
        protected string Output => _output.ToString();

        /// <summary>Runs a typed line with the given picks as the following input.</summary>
        protected string Run(string line, string picks = "")
        {
            _output.GetStringBuilder().Clear();
            Console.SetIn(new StringReader(picks));
            _host.Run(line);
            return Output;
        }

        public void Dispose()
        {
            Console.SetOut(_console);
        }
    }
}
