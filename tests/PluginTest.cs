using System.Text.RegularExpressions;
using BepInEx;
using Example;
using Xunit;

// The engine's stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the plugin as the example host does, with its config file in a new folder, and reads
    /// what the stand-ins print. Each test destroys what it made when it ends.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private Host host;

        protected string ConfigFile => Path.Combine(Paths.ConfigPath, "VAMithrix.cfg");

        protected string Output => output.ToString();

        /// <summary>Settings are written to the config file before start, as a user would.</summary>
        protected Host Start(string settings = null)
        {
            Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
            if (settings != null) File.WriteAllText(ConfigFile, settings);
            Console.SetOut(output);
            return host = new Host();
        }

        /// <summary>How many times the event was posted on the object.</summary>
        protected int Posts(string eventName, string objectName) => Regex.Matches(Output, $"post {Regex.Escape(eventName)} on {Regex.Escape(objectName)} \\(").Count;

        public void Dispose()
        {
            host?.Dispose();
            Console.SetOut(console);
        }
    }
}
