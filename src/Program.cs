using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RFC;

namespace Slide3
{
    /// <summary>
    /// The start: opens the model named first on the command line, or creates a new one with its default
    /// properties when no such file exists, prints the load log and the results the model has, and saves the
    /// model to the second path named, or back in place. --compute also writes the engine input file into the
    /// saved model; --export-sections exports the model's sections as one 2-D model and starts the 2-D engine on it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var paths = new List<string>();
            bool compute = false;
            string exportTo = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--compute")
                    compute = true;
                else if (args[i] == "--export-sections")
                    exportTo = i + 1 < args.Length ? args[++i] : "";
                else
                    paths.Add(args[i]);
            }
            if (paths.Count < 1 || exportTo == "")
            {
                Console.Error.WriteLine("usage: SlopeStability <model file> [<file to save to>] [--compute] [--export-sections <2-D model file.slmd>]");
                return 2;
            }
            // The results folder is built from the model's directory, which a bare file name lacks.
            paths = paths.ConvertAll(Path.GetFullPath);

            // Model, engine and 2-D files hold numbers with a decimal point, whatever the machine's locale.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            AppData.Generator = SlideAppDataGenerator.Instance;
            ILongActionHandler handler = new LongActionHandler();

            string log = "";
            SlideProject project = File.Exists(paths[0])
                ? Persister.OpenProject(paths[0], handler, out log)
                : new SlideProject(paths[0], false, true, handler);
            Console.WriteLine(project == null && string.IsNullOrEmpty(log) ? "Could not open " + paths[0] : log);
            if (project == null)
                return 1;

            if (project.ResultsAvailable && !project.CachedResults.check_version())
                Console.WriteLine(project.CachedResults.ResultsErrorMessage);
            else if (project.ResultsAvailable)
                PrintResults(project);
            if (exportTo != null)
                ExportSections(project, exportTo);

            string target = paths.Count > 1 ? paths[1] : paths[0];
            // As a Save As does, so the results folder and notifyAfterSave follow the file saved.
            project.Location = target;
            if (!Persister.SaveProject(project, target))
            {
                Console.Error.WriteLine("Could not save " + target);
                return 1;
            }
            Console.WriteLine("Saved " + target);
            if (compute && !Persister.save_compute_file(project, target, out log))
            {
                Console.Error.WriteLine("Could not write the engine input file into " + target + ": " + log);
                return 1;
            }
            project.notifyAfterSave();
            return 0;
        }

        /// <summary>Reads the model's results as the results view does and prints a line for each reader.</summary>
        static void PrintResults(SlideProject project)
        {
            ResultsCache results = project.CachedResults;
            results.ReadGlobalMinimums();
            Console.WriteLine("Global minima: " + string.Join(", ", results.GlobalMinResults.Select(m => Results.SL_ANALYSIS_METHODS[(int)m.Key] + " " + m.Value.fos)
                .Concat(results.results_error_extended_message)));
            results.ReadSafetyMapData(out string log);
            Console.WriteLine("Safety map: " + (log ?? "read for " + results.SafetyMap.Count + " methods"));
            results.ReadSearchGridResults(out log);
            Console.WriteLine("Search grid: " + (log ?? "read for " + results.SearchGridResults.Count + " methods"));
            results.ReadVoxelGridResults(out log);
            Console.WriteLine("Voxel grid: " + (log ?? "read for " + results.VoxelGrid.Count + " methods"));
            results.ReadBoltResults(project.GeomGraph.GlobalOffset, out log);
            Console.WriteLine("Support results: " + (log ?? "read " + results.bolt_results.bolt_force_diagrams.Count + " force diagrams"));

            if (!project.StatsSetting.is_probabilistic)
                return;
            if (!project.StatsResults.ReadStatisticsResults(out log))
                Console.WriteLine("Statistics: " + log);
            else
                foreach (SlideStatsSamples fs in project.StatsResults.stats_data.method_fs_data)
                    Console.WriteLine($"Statistics: {fs.name}: {fs.data_count} samples, mean factor of safety {fs.get_mean_fos()}");
        }

        /// <summary>Exports the model's sections for the first stage into one 2-D model and starts the 2-D engine on it.</summary>
        static void ExportSections(SlideProject project, string file)
        {
            var sections = project.GeomGraph.Nodes.OfType<SectionPlaneNode>().Select(n => n.section_data).OfType<SlideSectionPlaneNodeData>().ToList();
            if (sections.Count == 0)
            {
                Console.WriteLine("The model has no section planes; nothing exported.");
                return;
            }
            var export = new Slide2SectionComputeAndExport(project, project.Stages[0], sections, true, false, false, null, null, null);
            if (!export.CreateMultiScenarioSlideFileForExport(file, out Dictionary<string, string> issues, out string failure_reason, new V1BCMesher()))
            {
                Console.Error.WriteLine("Could not export the sections: " + failure_reason);
                return;
            }
            foreach (var issue in issues)
                Console.WriteLine(issue.Key + ": " + issue.Value);
            Console.WriteLine(export.ComputeSlideFileUsingSlideEngine(file) ? "Started the 2-D engine on " + file : "No 2-D engine was started");
        }
    }
}
