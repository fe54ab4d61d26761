using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VersionConverter.Tests
{
    /// <summary>
    /// Runs the program's Main as the console does and keeps what it printed. The servers are the
    /// ones that README's test command starts; PGPORT and PGPASSWORD point at another one.
    /// </summary>
    public static class Run
    {
        public static string PgPort => Environment.GetEnvironmentVariable("PGPORT") ?? "5432";
        public static string PgPassword => Environment.GetEnvironmentVariable("PGPASSWORD") ?? "postgres";

        public static (int Code, string Out, string Error) Start(params string[] args)
        {
            var output = new StringWriter();
            var error = new StringWriter();
            var (oldOut, oldError) = (Console.Out, Console.Error);
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                return (Program.Main(args), output.ToString(), error.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldError);
            }
        }

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "vc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
