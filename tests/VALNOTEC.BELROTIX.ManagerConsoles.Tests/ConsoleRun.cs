/*
 * Copies one file from the repository root into a fresh temporary folder, makes that folder the
 * working directory, and runs a console entry point with canned standard input. Dispose puts back
 * the earlier input reader and working directory, then deletes the folder. Both the working
 * directory and Console.In belong to the whole process, so tests using this class must run one at
 * a time, which the assembly attribute below ensures.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALNOTEC.BELROTIX.ManagerConsoles.Tests
{
    /// <summary>
    /// Runs a console the way its users do: in a folder holding a copy of the file it edits,
    /// with the given text on standard input.
    /// </summary>
    public sealed class ConsoleRun : IDisposable
    {
        private readonly string previousDirectory = Directory.GetCurrentDirectory();
        private readonly TextReader previousIn = Console.In;

        public ConsoleRun(string shippedFile)
        {
            Folder = Directory.CreateTempSubdirectory("console").FullName;
            FilePath = Path.Combine(Folder, Path.GetFileName(shippedFile));
            File.Copy(Path.Combine(RepositoryRoot(), shippedFile), FilePath);
            Directory.SetCurrentDirectory(Folder);
        }

        public string Folder { get; }

        public string FilePath { get; }

        public int Run(Func<string[], int> main, string input, params string[] args)
        {
            Console.SetIn(new StringReader(input));
            return main(args);
        }

        public void Dispose()
        {
            Console.SetIn(previousIn);
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(Folder, true);
        }

        private static string RepositoryRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries' folder to the first folder holding the solution
            // file; if no ancestor holds it, Parent becomes null and the loop ends in an
            // exception.
            while (!File.Exists(Path.Combine(folder.FullName, "VALNOTEC.BELROTIX.slnx")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }
    }
}
