/*
 * Reads probabilistic global-minimum results from files beside the project and turns each
 * factor-of-safety column into statistics for display. ResultsStatistics builds a base path from
 * the project location. ReadStatisticsResults clears the stored lists and calls
 * ReadGlobalMinStatistics, which parses marker-headed sections into a ResultsStatisticsMetaData;
 * processAndMatchInputData then links prop_data entries to the model's non-constant material
 * distributions. A second response-surface file is read the same way only for response-surface
 * sampling with overall-slope analysis. SlideStatsSamples wraps one sample column and derives
 * probability of failure, reliability indices, best-fit distribution and summary text, counting
 * negative values as invalid surfaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RFC;

namespace Slide3
{
    /// <summary>
    /// base class for results statistics
    /// </summary>
    public partial class ResultsStatistics
    {
        /// <summary>
        /// stats_data holds the main file's content; stats_response_data is refilled only when the
        /// project uses response-surface sampling with overall-slope analysis, and otherwise keeps
        /// whatever an earlier read left in it.
        /// </summary>
        public ResultsStatisticsMetaData stats_data          = new ResultsStatisticsMetaData();
        public ResultsStatisticsMetaData stats_response_data = new ResultsStatisticsMetaData();

        private readonly Project _proj;
        /// <summary>
        /// Project directory, separator and file name without extension; for a project at
        /// folder/slope.ext this is folder/slope. Results file names are derived from it.
        /// </summary>
        private          string  _baseFileName;
        /// <summary>
        /// Set by ReadStatisticsResults and reset by clearResults; after a response-surface read it
        /// reflects the second file, not the first.
        /// </summary>
        private          bool    is_read;

        protected const char SEPERATOR = ',';

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="proj"></param>
        public ResultsStatistics(Project proj)
        {
            _proj = proj;
            // UpdateBaseFileName runs again at every read, so a project location that changes
            // after construction is picked up then.
            UpdateBaseFileName();
        }

        /// <summary>
        /// Yields null when the project is not a SlideProject; ReadStatisticsResults dereferences
        /// it after a successful read, so a SlideProject is expected whenever a results file
        /// exists.
        /// </summary>
        private SlideProject SlideProj => _proj as SlideProject;

        private void UpdateBaseFileName()
        {
            // With a null project the base name keeps its previous value, which is null until a
            // project location has been seen.
            if (_proj != null)
            {
                _baseFileName = Path.GetDirectoryName(_proj.Location) + Path.DirectorySeparatorChar +
                                Path.GetFileNameWithoutExtension(_proj.Location);
            }
        }


        /// <summary>
        /// Only the flag is reset; the parsed lists stay until the next ReadStatisticsResults
        /// clears them.
        /// </summary>
        public void clearResults()
        {
            is_read = false;
        }

        public bool GetIsRead()
        {
            return is_read;
        }

        /// <summary>
        /// Returns true with log left null when every required file parses; otherwise log carries
        /// the message for the last failing file. A missing file counts as a failure.
        /// </summary>
        public bool ReadStatisticsResults(out string log)
        {
            // The section readers append to these lists, so without clearing, a second read would
            // duplicate every analysis name and deterministic value. The header counts are not
            // reset here; they are overwritten when the header section is parsed again.
            stats_data.method_fs_data.Clear();
            stats_data.prop_data.Clear();
            stats_data.method_fs_deterministic_mean_data.Clear();
            log = null;

            UpdateBaseFileName();
            // Resolves to the results folder name followed by gmin_prob.sl3p.
            string filename = ResultsStatisticsMetaData.getGlobalMinFilename(_baseFileName);
            is_read = ReadGlobalMinStatistics(stats_data, filename);

            if (!is_read)
            {
                log = "Error reading stats results";
            }
            else
            {
                // Matching runs only after a successful parse, so prop_data is never linked to
                // distributions from a partly read file.
                stats_data.processAndMatchInputData(SlideProj);
            }


            // Because is_read is tested first, SlideProj is not dereferenced when the main read
            // failed.
            if (is_read && SlideProj.StatsSetting.sampling_method ==
                StatisticsSettings.SamplingMethod.RESPONSE_SURFACE
                && SlideProj.StatsSetting.stats_analysis_type ==
                StatisticsSettings.StatsAnalysisType.OVERALL_SLOPE)
            {
                // has response surface.

                stats_response_data.method_fs_data.Clear();
                stats_response_data.prop_data.Clear();
                stats_response_data.method_fs_deterministic_mean_data.Clear();

                // Same folder as the main file, but with gmin_prob_response.sl3p as the name.
                string filename_response = ResultsStatisticsMetaData.getGlobalMinResponseFilename(_baseFileName);

                // Overwrites is_read, so a failed response-surface read makes the method return
                // false even though stats_data was filled successfully.
                is_read = ReadGlobalMinStatistics(stats_response_data, filename_response);

                if (!is_read)
                {
                    log = "Error reading response surface stats results";
                }
                else
                {
                    stats_response_data.processAndMatchInputData(SlideProj);
                }
            }

            return is_read;
        }


        /// <summary>
        /// Compares each entry's name_raw with the method's display name and returns the first
        /// match, or null when none matches or nothing has been read.
        /// </summary>
        public StatsSamples GetStatsSamplesByAnalysis(SlideAnalysisTypes method)
        {
            if (stats_data != null)
            {
                foreach (SlideStatsSamples fsms in stats_data.method_fs_data)
                {
                    if (fsms.name_raw.Equals(SlideAnalysisTypesExtension.ToDisplayName(method)))
                    {
                        return fsms;
                    }
                }
            }

            return null;
        }


        #region Static methods

        /// <summary>
        /// Scans the file line by line. A line that equals one of the marker strings exactly (case
        /// and spacing included) hands control to that section's reader, and every other line is
        /// skipped. Each reader leaves lineNum on the last line it consumed, and the increment at
        /// the loop's end moves past it. The method returns false for a missing or empty file or a
        /// failing section, and true once the end is reached.
        /// </summary>
        public static bool ReadGlobalMinStatistics(ResultsStatisticsMetaData rsm_data, string statsFilename)
        {
            int lineNum = 0;

            if (!File.Exists(statsFilename))
            {
                return false;
            }

            string[] resultsLines = File.ReadAllLines(statsFilename);
            int numLines          = resultsLines.Length;

            if (numLines < 1)
            {
                return false;
            }

            while (lineNum < numLines)
            {
                switch (resultsLines[lineNum])
                {
                    case "* #random variables, #samples, #analysis methods, sampling method":
                        // The values sit on the line directly after the marker.
                        lineNum++;
                        // Parse Line : e.g. 5, 1000, 9, average
                        string[] items = resultsLines[lineNum].Split(SEPERATOR);
                        // Exactly four comma-separated fields are required; any other count fails
                        // the whole read.
                        if (items.Length != 4)
                        {
                            return false;
                        }

                        // A field that does not parse leaves its count at 0, because TryParse
                        // writes the default value on failure. Surrounding spaces such as " 1000"
                        // still parse.
                        int.TryParse(items[0], out rsm_data.num_rand_variables);
                        int.TryParse(items[1], out rsm_data.num_samples);
                        int.TryParse(items[2], out rsm_data.num_analysis_method);

                        // Trimmed because fields after a comma start with a space, e.g. "
                        // average".
                        rsm_data.sampling_method = items[3].Trim();
                        break;

                    case "* Analysis name(s)":
                        // ReadAnalysisNames copies num_samples into each new entry, so the header
                        // section must come before the names for data_count to be set.
                        if (!ReadAnalysisNames(rsm_data, ref resultsLines, ref lineNum))
                        {
                            return false;
                        }

                        break;

                    case "* Random variable MatID and PropID":
                        if (!ReadRandomVariable(rsm_data, ref resultsLines, ref lineNum))
                        {
                            return false;
                        }

                        break;

                    case "* FS per method per sample":
                        if (!ReadFSValues(rsm_data, ref resultsLines, ref lineNum))
                        {
                            return false;
                        }

                        break;

                    // Both FS sections use the same reader, so they fill the same structures.
                    case "* FS per method per probabilistic sample":
                        if (!ReadFSValues(rsm_data, ref resultsLines, ref lineNum))
                        {
                            return false;
                        }

                        break;

                    case "* FS per method for deterministic data":
                        if (!ReadDeterministicFSValues(rsm_data, ref resultsLines, ref lineNum))
                        {
                            return false;
                        }

                        break;
                }

                lineNum++;
            }
            return true;
        }

        /// <summary>
        /// Reads one analysis name per line until a blank line or the end of the file. Each name
        /// becomes an FOS sample set with the "FS" prefix, so "MethodA" is displayed as "FS -
        /// MethodA". The method leaves currentLine on the terminating blank line and always returns
        /// true.
        /// </summary>
        protected static bool ReadAnalysisNames(ResultsStatisticsMetaData rsm_data, ref string[] resultsLines,
            ref int currentLine)
        {
            currentLine++;
            while (currentLine < resultsLines.Length && !string.IsNullOrWhiteSpace(resultsLines[currentLine]))
            {
                var fsms = new SlideStatsSamples(true, resultsLines[currentLine], "FS");
                fsms.data_count = rsm_data.num_samples;
                rsm_data.method_fs_data.Add(fsms);

                currentLine++;
            }

            return true;
        }

        protected static bool ReadDeterministicFSValues(ResultsStatisticsMetaData rsm_data, ref string[] resultsLines,
            ref int currentLine)
        {
            // Only the single line after the marker is read. It needs at least num_analysis_method
            // + 1 columns, with column 0 skipped. With 2 methods, "0,1.52,1.48" appends 1.52 then
            // 1.48. An unparseable field appends 0.
            currentLine++;
            double val;

            string[] dataLine = resultsLines[currentLine].Split(SEPERATOR);


            // The column index is offset by 1 to skip the random column index
            for (var analysis_method_index = 0;
                analysis_method_index < rsm_data.num_analysis_method;
                ++analysis_method_index)
            {
                double.TryParse(dataLine[analysis_method_index + 1], out val);
                rsm_data.method_fs_deterministic_mean_data.Add(val);
            }

            return true;
        }

        #endregion
    }

    //*******************************************************************************
    
    #region Meta Data Class

    /// <summary>
    /// meta info for results statistics
    /// </summary>
    public class ResultsStatisticsMetaData
    {
        /// <summary>
        /// File names are without extension; the .sl3p extension is added by the filename helpers
        /// below.
        /// </summary>
        private const string GLOBAL_MIN_PROB_FILE_NAME = "gmin_prob";
        private const string GLOBAL_MIN_PROB_RESPONSE_FILE_NAME = "gmin_prob_response";

        /// <summary>
        /// Filled from the header section and 0 until it is parsed.
        /// </summary>
        public int    num_rand_variables ;
        public int    num_samples ;
        public string sampling_method = "";
        public int    num_analysis_method ;

        /// <summary>
        /// One deterministic FS value per analysis method, in file column order.
        /// </summary>
        public List<double>            method_fs_deterministic_mean_data = new List<double>();
        public List<SlideStatsSamples> method_fs_data                    = new List<SlideStatsSamples>();
        public List<SlideStatsSamples> prop_data = new List<SlideStatsSamples>();

        /// <summary>
        /// Identical strings match. Otherwise both names must be keys in the map and point to the
        /// same group. "CohesionDatum" and "Cohesion1" both map to "Cohesion" and match, while
        /// "Phi1" and "Cohesion" do not. Names outside the map match only themselves, and the
        /// comparison is case-sensitive.
        /// </summary>
        public static bool IsStatsNameEquivalent(string name1, string name2)
        {
            // if equal then easy
            if (name1 == name2)
            {
                return true;
            }

            var dd = new Dictionary<string, string>();
            dd.Add("CohesionDatum", "Cohesion");
            dd.Add("CohesionDepth", "Cohesion");
            dd.Add("Cohesion", "Cohesion");
            dd.Add("Cohesion1", "Cohesion");
            dd.Add("Phi1", "Phi");
            dd.Add("Phi", "Phi");

            // use dictionary map to quickly see if they are eqivalient.
            if (dd.ContainsKey(name1) && dd.ContainsKey(name2) &&
                dd[name1] == dd[name2])
            {
                return true;
            }

            return false;
        }

        public static string getGlobalMinFilename(string baseFilename)
        {
            // The constant is appended directly after the folder name, with no separator inserted
            // here.
            return $"{Results.getResultsFolderName(baseFilename)}{GLOBAL_MIN_PROB_FILE_NAME}.sl3p";
        }

        public static string getGlobalMinResponseFilename(string baseFilename)
        {
            return $"{Results.getResultsFolderName(baseFilename)}{GLOBAL_MIN_PROB_RESPONSE_FILE_NAME}.sl3p";
        }

        /// <summary>
        /// Collects every non-constant stats property of each material, paired with the material
        /// ID. Each prop_data entry whose prop_guid equals that ID and whose name is equivalent
        /// takes the model distribution's backing_class. When several pairs match, the last one
        /// wins; entries with no match are left unchanged.
        /// </summary>
        public void processAndMatchInputData(SlideProject p)
        {
            // get all material stats
            var the_list = new List<Tuple<StatsDistribution, string>>();

            // OfType skips library entries that are not MaterialData.
            foreach (var mat in p.MaterialsLibrary.OfType<MaterialData>())
            {
                var props = RFCStatsPropertyGetter.GetAllStatsProperties(mat, p);

                foreach (var sl in props)
                {
                    if (sl.dist != StatsDistribution.StatsDistributionType.CONSTANT)
                    {
                        the_list.Add(new Tuple<StatsDistribution, string>(sl, mat.ID));
                    }
                }
            }


            // matching the_list inputs to prop_data
            foreach (var prop in prop_data)
            {
                foreach (var stats_prop in the_list)
                {
                    // if the guid is equal, and the "name" of the results is equal to
                    // the name in the input.
                    // currently results names=water_surface, cohesion1, fri_angle1
                    // so we need to bridge that gap as well.
                    //
                    // Note: it'd be better if the output file called them 
                    //       "method 1 name_raw" etc, this would be a lot less risky
                    //       however, we have one existing customer so let's play it
                    //       safe for now. 
                    if (prop.prop_guid.Equals(stats_prop.Item2) &&
                        IsStatsNameEquivalent(prop.name, stats_prop.Item1.prop_name))
                    {
                        // now we can match and set the input (model has the distribution).
                        // this copies over the distribution parameters etc from the model.
                        prop.backing_class = stats_prop.Item1.backing_class;
                        // Keeps the name from the results file rather than the model's property
                        // name, so the displayed label stays the file's label.
                        prop.prop_name = prop.name;
                    }
                }
            }
        }
    }
    #endregion

    //*******************************************************************************
    
    #region stats class 

    /// <summary>
    /// stats sampling.
    /// </summary>
    public class SlideStatsSamples : StatsSamples
    {
        /// <summary>
        /// True for factor-of-safety columns. When false, the statistics methods return sentinels
        /// (CONSTANT or double.MaxValue) and every value counts as valid.
        /// </summary>
        protected bool   m_fos_data;
        protected string fs_kc_text;

        /// <summary>
        /// For FOS data the display name is the prefix text, " - " and the name, e.g. "FS -
        /// MethodA". Without the flag the name is appended to whatever m_name the base constructor
        /// left.
        /// </summary>
        public SlideStatsSamples(bool fos_data, string name, string fs_or_kc_text, string prop_guid = "")
            : base(name)
        {
            fs_kc_text = fs_or_kc_text;
            m_fos_data = fos_data;
            m_prop_guid = prop_guid;

            if (fos_data)
            {
                m_name = $"{fs_kc_text} - ";
            }

            m_name += name;
        }

        public bool get_fos_data()
        {
            return m_fos_data;
        }


        /// <summary>
        /// Empty for non-FOS data. Failure means FS below 1.0, and the reliability index uses the
        /// lognormal formula only when the best fit is lognormal. With include_pf_ri false, only
        /// the best fit is shown. Otherwise the text stays empty when either value is the
        /// double.MaxValue sentinel, which happens for the index when the mean or standard
        /// deviation is near zero.
        /// </summary>
        public string get_PF_RI_text(string displayFormat, bool include_pf_ri = true, 
            Dictionary<StatsDistribution.StatsDistributionType,bool> SelectedDistributions = null)
        {
            var        txt = "";

            if (m_fos_data)
            {
                double prob_failure = get_prob_failure(1.0);
                StatsDistribution.StatsDistributionType best_fit = get_best_fit_distribution(SelectedDistributions);

                bool use_log_normal = StatsDistribution.StatsDistributionType.LOGNORMAL == best_fit;

                double rel_index = get_reliability_index(use_log_normal);

                if(!include_pf_ri)
                {
                    txt = $"  (best fit={EnumViewConverter.GetEnumDescription(best_fit)} distribution)";
                }else if (double.MaxValue != prob_failure &&
                    double.MaxValue != rel_index)
                {
                    txt = $"  (PF={Statistics.get_formatted_string(prob_failure, displayFormat)}% RI={Statistics.get_formatted_string(rel_index, displayFormat)}, best fit={EnumViewConverter.GetEnumDescription(best_fit)} distribution)";
                }
            }
            return txt;
        }


        /// <summary>
        /// Builds the sampled summary, then adds either the highlight note or the PF/RI text (never
        /// both), then the input description when is_input is set.
        /// </summary>
        public override string get_chart_footer_text(Statistics stats,
                                                     bool       is_highlight_only,
                                                     bool       is_input,
                                                     string     displayFormat,
                                                     Dictionary<StatsDistribution.StatsDistributionType, bool> SelectedDistributions = null)
        {
            string txt = get_sampled_string(stats, displayFormat);

            if (is_highlight_only)
            {
                txt += " (Highlighted Data Only)";
            }
            else
            {
                txt += get_PF_RI_text(displayFormat, true, SelectedDistributions);
            }

            if (is_input)
            {
                txt += get_input_string(this, displayFormat);
            }

            return txt;
        }
        

        /// <summary>
        /// Lists mean, standard deviation, minimum and maximum of the valid values. Unless
        /// advanced_seismic_analysis is set, it adds failure counts and both reliability indices.
        /// With 1000 samples of which 950 are valid and 38 are below 1.0, this gives "Probability
        /// of Failure: 4%(= 38 failed surfaces / 950 valid surfaces), 50 invalid surfaces". An
        /// empty sample list returns an empty string.
        /// </summary>
        public string get_stats_table(bool advanced_seismic_analysis)
        {
            var        sd  = "";
            var        txt = "";

            if (m_data.Count > 0)
            {
                var tmp_stats = new Statistics(true, true, 10116);

                List<double> valid_data;

                get_valid_data(out valid_data);

                tmp_stats.data += valid_data;


                // Header Row  1
                if (tmp_stats.num_data > 0)
                {
                    txt = $"\n{fs_kc_text}, mean: {tmp_stats.mean:G6}";
                    sd += txt;

                    txt = $"\n{fs_kc_text}, standard deviation: {tmp_stats.std_dev:G6}";
                    sd += txt;

                    txt = $"\n{fs_kc_text}, minimum: {tmp_stats.min:G6}";
                    sd += txt;

                    txt = $"\n{fs_kc_text}, maximum: {tmp_stats.max:G6}";
                    sd += txt;
                }

                long out_c_failed, out_c_valid, out_c_invalid;

                out_c_failed = out_c_valid = out_c_invalid = 0;

                if (!advanced_seismic_analysis)
                {
                    // Failure is judged against FS 1.0, and the three counters are filled for the
                    // text below.
                    double prob_failure = get_prob_failure(1.0, ref out_c_failed, ref out_c_valid, ref out_c_invalid);

                    if (double.MaxValue != prob_failure)
                    {
                        txt = $"\nProbability of Failure: {prob_failure:G6}%";
                        sd += txt;
                    }
                    else
                    {
                        // Reached only for non-FOS data, where the counters stay 0, so the
                        // following text reads "0 failed surfaces / 0 valid surfaces".
                        txt =  "\nProbability of Failure: Unavailable ";
                        sd += txt;
                    }

                    txt = $"(= {out_c_failed} failed surfaces / {out_c_valid} valid surfaces)";
                    sd += txt;

                    if (out_c_invalid > 0)
                    {
                        txt = $", {out_c_invalid} invalid surfaces";
                        sd += txt;
                    }

                    // No distribution filter is passed here, unlike get_PF_RI_text, so the fit can
                    // differ from the chart footer.
                    StatsDistribution.StatsDistributionType best_fit = get_best_fit_distribution();

                    double rel_index = get_reliability_index(false);

                    if (double.MaxValue != rel_index)
                    {
                        txt = $"\nReliability index: {rel_index:G6} (assuming normal distribution)";
                        if (StatsDistribution.StatsDistributionType.NORMAL == best_fit)
                        {
                            txt += " * best fit = Normal";
                        }

                        sd += txt;
                    }

                    double rel_index_log = get_reliability_index(true);

                    if (double.MaxValue != rel_index_log)
                    {
                        txt = $"\n Reliability index: {rel_index_log:G6} (assuming lognormal distribution)";
                        if (StatsDistribution.StatsDistributionType.LOGNORMAL == best_fit)
                        {
                            txt += " * best fit = Lognormal";
                        }

                        sd += txt;
                    }

                    // The best fit is named on its own line only when it is neither normal nor
                    // lognormal, which are already flagged on the index lines.
                    if (StatsDistribution.StatsDistributionType.NORMAL    != best_fit &&
                        StatsDistribution.StatsDistributionType.LOGNORMAL != best_fit)
                    {
                        sd  += "\n* best fit = ";
                        sd  += EnumViewConverter.GetEnumDescription(best_fit);
                    }
                }
            }

            return sd;
        }


        /// <summary>
        /// Fits a distribution to the non-negative values only, honouring selectedDistributions
        /// when given. Returns CONSTANT for non-FOS data or an empty list.
        /// </summary>
        public StatsDistribution.StatsDistributionType get_best_fit_distribution(Dictionary<StatsDistribution.StatsDistributionType, bool> selectedDistributions = null)
        {
            if (!m_fos_data)
            {
                return StatsDistribution.StatsDistributionType.CONSTANT;
            }

            if (m_data.Count > 0)
            {
                var tmp_stats = new Statistics(true, true, 10116);

                int i;

                for (i = 0;
                    i <
                    m_data.Count;
                    i++)
                {
                    if (is_valid_sf(m_data.ElementAt(i)))
                    {
                        tmp_stats.add_data_point(m_data.ElementAt(i), false);
                    }
                }

                var dist = new StatsDistribution();

                tmp_stats.fit_distribution_to_data(ref dist, selectedDistributions);
                return dist.dist;
            }
            return StatsDistribution.StatsDistributionType.CONSTANT;
        }

        /// <summary>
        /// Normal index: (mean - 1) / sd, so mean 1.5 and sd 0.25 give 2.0. Lognormal index: zeta =
        /// sqrt(ln(1 + (sd/mean)^2)) and RI = (ln mean - zeta^2/2) / zeta, so the same data give
        /// zeta ≈ 0.1655 and RI ≈ 2.37. Returns double.MaxValue for non-FOS data, empty data, or a
        /// mean or sd at or below 2.220446049250313e-16 in magnitude.
        /// </summary>
        public double get_reliability_index(bool log_normal)
        {
            if (!m_fos_data)
            {
                return double.MaxValue;
            }

            if (m_data.Count > 0)
            {
                var tmp_stats = new Statistics(true, true, 10116);

                int i;

                for (i = 0;
                    i <
                    m_data.Count;
                    i++)
                {
                    if (is_valid_sf(m_data.ElementAt(i)))
                    {
                        tmp_stats.add_data_point(m_data.ElementAt(i), false);
                    }
                }


                double mean              = tmp_stats.mean;
                double standard_dev      = tmp_stats.std_dev;


                if (Math.Abs(mean)         > 2.220446049250313e-16 &&
                    Math.Abs(standard_dev) > 2.220446049250313e-16)
                {
                    if (log_normal)
                    {
                        // Only non-negative values are added, so a mean past the threshold is
                        // positive and Math.Log(mean) is defined.
                        var rr = standard_dev / mean;
                        var ln_data_std_deviation = Math.Sqrt(Math.Log(1 + rr * rr));

                        return (Math.Log(mean) - 0.5 * ln_data_std_deviation * ln_data_std_deviation) / ln_data_std_deviation;
                    }
                    return (mean - 1.0) / standard_dev;
                }
            }
            return double.MaxValue;
        }

        /// <summary>
        /// Convenience overload that discards the failed, valid and invalid counts.
        /// </summary>
        public double get_prob_failure(double failed_criteria)
        {
            long out_c_failed, out_c_valid, out_c_invalid;

            out_c_failed = out_c_valid = out_c_invalid = 0;

            return get_prob_failure(failed_criteria, ref out_c_failed, ref out_c_valid, ref out_c_invalid);
        }

        /// <summary>
        /// A value is valid when it is non-negative, and it counts as failed when strictly below
        /// failed_criteria. The result is a percentage: 38 failed out of 950 valid gives 4.0. The
        /// invalid count is reset first, but for non-FOS data the failed and valid outputs keep the
        /// caller's values.
        /// </summary>
        public double get_prob_failure(double failed_criteria, ref long out_count_failed, ref long out_count_valid,
                                       ref long out_count_invalid)
        {
            out_count_invalid = 0;

            if (!m_fos_data)
            {
                return double.MaxValue;
            }

            long count_valid  = 0;
            long count_failed = 0;
            int i;


            for (i = 0;
                i <
                m_data.Count;
                i++)
            {
                double tmp = m_data.ElementAt(i);

                if (is_valid_sf(tmp))
                {
                    count_valid++;

                    if (tmp < failed_criteria)
                    {
                        count_failed++;
                    }
                }
                else
                {
                    out_count_invalid++;
                }
            }

            out_count_failed = count_failed;
            out_count_valid = count_valid;

            // With no valid values the result is 100, so a column of only invalid surfaces reads
            // as total failure.
            return count_valid > 0 ? 100.0 * count_failed / count_valid : 100.0;
        }

        /// <summary>
        /// Mean of the non-negative values; double.MaxValue for non-FOS data or an empty list.
        /// </summary>
        public double get_mean_fos()
        {
            if (!m_fos_data)
            {
                return double.MaxValue;
            }

            if (m_data.Count > 0)
            {
                var tmp_stats = new Statistics(true, true, 10116);

                for (var i = 0;
                    i <
                    m_data.Count;
                    i++)
                {
                    if (is_valid_sf(m_data.ElementAt(i)))
                    {
                        tmp_stats.add_data_point(m_data.ElementAt(i), false);
                    }
                }
                return tmp_stats.mean;
            }
            return double.MaxValue;
        }

        public void get_valid_data(out List<double> data_out)
        {
            data_out = new List<double>();
            // Capacity is preset to the full count because at most every value is kept.
            data_out.Capacity = m_data.Count;

            if (m_fos_data)
            {
                for (var i = 0;
                    i <
                    m_data.Count;
                    i++)
                {
                    if (is_valid_sf(m_data.ElementAt(i)))
                    {
                        data_out.Add(m_data.ElementAt(i));
                    }
                }
            }
            else
            {
                // For non-FOS data the output is the sample list itself, not a copy, so changes
                // through data_out alter the stored samples.
                data_out = m_data;
            }
        }

        /// <summary>
        /// Non-FOS data is always valid; FOS data is valid at the index only when it is
        /// non-negative.
        /// </summary>
        public override bool is_valid_data(int index)
        {
            return !m_fos_data || is_valid_sf(m_data.ElementAt(index));
        }

        public bool is_valid_sf(double sf_to_check)
        {
            // Zero is valid and, being below 1.0, counts as a failed surface; only negative values
            // mark invalid surfaces.
            return sf_to_check >= 0d;
        }
    }

    #endregion
}
