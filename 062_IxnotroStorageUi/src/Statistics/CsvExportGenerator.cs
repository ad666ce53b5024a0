/*
 * Writes statistics exports as comma-separated text files. For each distinct rule guid, the
 * histogram report holds the rule name, then a localized counter-histogram header, one row per
 * histogram with its time and raw values, and a total row that sums the values by position; the
 * lifetime histogram section follows the same layout. The events report writes one line per event.
 * Labels come from the current WPF application's resources, so an Application must exist.
 * Exceptions raised while writing are caught and logged.
 */
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using Loggers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.Ui.Statistics
{
    public class CsvExportGenerator
    {
        static ICollection<string> GenerateHistogramReport(ZoneHistogram[] histograms)
        {
            var report = new List<string>();

            // group by rule
            histograms
                .Select(it => it.RuleGuid)
                .Distinct()
                .ForEach(rule => {
                    // The rule name is taken from the first histogram that carries this guid.
                    report.Add(histograms.FirstOrDefault(h => h.RuleGuid == rule)?.RuleName);

                    // counter histogram
                    report.Add((string)Application.Current.FindResource("CounterHistogram"));
                    // The totals list grows to the longest row seen. For example, rows "1,2" and
                    // "3,4,5" give totals 4,6,5.
                    var counterTotals = new List<double>();
                    histograms
                        .Where(h => h.RuleGuid == rule, ex => ex.Log())
                        .ForEach(h => {
                            var values = h.CounterHistogram.Split(',');
                            for (int i = 0; i < values.Length; i++)
                            {
                                double x = 0.0;
                                // A value that fails to parse counts as 0 and still takes its
                                // position, so later columns stay aligned.
                                double.TryParse(values[i], out x);
                                if (counterTotals.Count() <= i)
                                    counterTotals.Add(x);
                                else
                                    counterTotals[i] += x;
                            }
                            // The time uses hyphens between hour and minute, and the raw value
                            // string is copied unchanged.
                            report.Add(string.Format("{0:yyyy-MM-dd HH-mm},{1}", h.Time, h.CounterHistogram));
                        }, ex => ex.Log());
                    // Totals use "0.#" with the invariant culture, so 4.0 prints as "4" and 1.5 as
                    // "1.5". The trailing NewLine, added before WriteLine ends the line, leaves a
                    // blank line between sections.
                    report.Add((string)Application.Current.FindResource("Total") + "," + string.Join(",", counterTotals.Select(c => c.ToString("0.#", CultureInfo.InvariantCulture))) + Environment.NewLine);

                    // lifetime histogram
                    report.Add((string)Application.Current.FindResource("LifetimeHistogram"));
                    // Lifetime values are summed as integers by position, in the same way as the
                    // counter totals.
                    var lifetimeTotals = new List<int>();
                    histograms
                        .Where(h => h.RuleGuid == rule)
                        .ForEach(h => {
                            var values = h.LifetimeHistogram.Split(',');
                            for (int i = 0; i < values.Length; i++)
                            {
                                int x = 0;
                                int.TryParse(values[i], out x);
                                if (lifetimeTotals.Count() <= i)
                                    lifetimeTotals.Add(x);
                                else
                                    lifetimeTotals[i] += x;
                            }
                            report.Add(string.Format("{0:yyyy-MM-dd HH-mm},{1}", h.Time, h.LifetimeHistogram));
                        }, ex => ex.Log());
                    // The trailing NewLine separates this rule's block from the next rule's name.
                    report.Add((string)Application.Current.FindResource("Total") + "," + string.Join(",", lifetimeTotals.Select(c => c.ToString()).ToArray()) + Environment.NewLine);
                }, ex => ex.Log());

            return report;
        }

        static string GetLocalDateTimeMsFormat()
        {
            // For en-US this turns "M/d/yyyy h:mm:ss tt" into "M/d/yyyy h:mm:ss.fff tt". Every
            // "ss" in the combined pattern is replaced.
            return (CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern).Replace("ss", "ss" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "fff");
        }

        public static void StoreHistogramReport(string filename, ZoneHistogram[] histograms)
        {
            try
            {
                // The StreamWriter is created without append, so an existing file at the path is
                // overwritten.
                using (var w = new StreamWriter(filename))
                {
                    GenerateHistogramReport(histograms).ForEach(it => w.WriteLine(it), ex => ex.Log());
                    w.Flush();
                }
            }
            catch (Exception ex)
            {
                ex.Log($"Histogram export error: {filename}");
            }
        }

        /// <summary>
        /// The channel name, then one line per event: local time with milliseconds, event type,
        /// origin, rule, object number and snapshot file. Write errors are logged and swallowed,
        /// as for histograms.
        /// </summary>
        public static void StoreEventsReport(string filename, ExportEventsModel model)
        {
            try
            {
                using (var w = new StreamWriter(filename))
                {
                    w.WriteLine(model.ChannelName);
                    // The format is computed once and reused for every event line.
                    var timeFormat = GetLocalDateTimeMsFormat();
                    // Fields are joined without quoting. A null rule or a missing snapshot
                    // produces an empty field.
                    model.Events.ForEach(e => w.WriteLine(string.Join(",",
                        e.EventTime.ToLocalTime().ToString(timeFormat),
                        e.EventType,
                        e.Origin,
                        e.Rule?.Name,
                        e.ObjectNumber,
                        e.Snapshot == null ? "" : e.Snapshot.FileName + "." + e.Snapshot.FileExtension)), ex => ex.Log());
                    w.Flush();
                }
            }
            catch (Exception ex)
            {
                ex.Log($"Events export error: {filename}");
            }
        }
    }
}
