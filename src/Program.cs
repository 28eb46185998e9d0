using System;
using System.IO;
using RFC;

namespace Slide3
{
    /// <summary>
    /// The start: opens the model named first on the command line, or creates a new one with its default
    /// properties when no such file exists, prints the load log and saves the model to the second path named,
    /// or back in place.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SlopeStability <model file> [<file to save to>]");
                return 2;
            }

            AppData.Generator = SlideAppDataGenerator.Instance;
            ILongActionHandler handler = new LongActionHandler();

            string log = "";
            SlideProject project = File.Exists(args[0])
                ? Persister.OpenProject(args[0], handler, out log)
                : new SlideProject(args[0], false, true, handler);
            Console.WriteLine(log);
            if (project == null)
                return 1;

            string target = args.Length > 1 ? args[1] : args[0];
            if (!Persister.SaveProject(project, target))
            {
                Console.Error.WriteLine("Could not save " + target);
                return 1;
            }
            Console.WriteLine("Saved " + target);
            return 0;
        }
    }
}
