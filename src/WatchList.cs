/*
 * Loads calls and descriptions from a WatchList.txt in a settings folder derived from the user
 * settings path into one shared static list, then answers call lookups against that list.
 * OpenWatchListFile has to run before the searches can find anything, and each run clears and
 * rebuilds the list. Lookups match calls exactly and are case-sensitive.
 */
using EngineLibrary;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class WatchList
    {
        public static void OpenWatchListFile()
        {
            string acLogpath = MainWorker.userPathSettings;
            // Renaming this folder segment points at the sibling ACLog settings folder; if that
            // folder is missing, the method returns before clearing, so the list keeps its
            // previous records.
            acLogpath = acLogpath.Replace("ARRL-Nov-Sweep", "ACLog");
            if (!ApplicationPath.DirectoryExists(acLogpath))
                return;
            acLogpath += "\\WatchList.txt";
            try
            {
                // Clearing first means a missing file leaves an empty list; if reading fails
                // partway, the records added so far stay in the list.
                WatchListRecords.WatchlistRecords.Clear();
                if (ApplicationPath.FileExists(acLogpath))
                {
                    string[] linesFromFile = FileFunctions.ReadAsciiFile(acLogpath, true);
                    foreach (string lineRead in linesFromFile)
                    {
                        VariablesWatchListRecords newWatchListRecords = new VariablesWatchListRecords();
                        // If a line parses into fewer than two fields, indexing the second one
                        // throws, which stops the load and shows the error message.
                        List<string> parsedArray = StringFunctions.ParseCommaDelimitedData(lineRead);
                        newWatchListRecords.Call = parsedArray[0];
                        newWatchListRecords.Description = parsedArray[1];
                        WatchListRecords.WatchlistRecords.Add(newWatchListRecords);
                    }
                }
            }
            catch (Exception exceptionObject)
            {
                MessageBox.Show(exceptionObject.Message, "Error Opening Watch List", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

        }
        public static string SearchWatchList(string Callsign)
        {
            // Find returns the first match in file order, so later duplicates of a call never
            // show; no match gives an empty string.
            VariablesWatchListRecords match = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);
            if (match != null)
                return match.Description;
            else
                return "";

        }

        public static bool SearchWatchListBool(string Callsign)
        {
            try
            {
                var match = WatchListRecords.WatchlistRecords.Find(c => c.Call == Callsign);
                if (match != null)
                {
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }

        }
    }

    public class WatchListRecords
    {
        public WatchListRecords()
        {
        }
        /// <summary>
        /// Shared by every lookup and refilled by OpenWatchListFile.
        /// </summary>
        public static List<VariablesWatchListRecords> WatchlistRecords = new List<VariablesWatchListRecords>();
    }
    public class VariablesWatchListRecords
    {
        public string Call;
        public string Description;
    }
    public class DXSpotsListACLog
    {
        public DXSpotsListACLog()
        {
        }
        public static List<VariablesWatchListRecords> DXSpotslist = new List<VariablesWatchListRecords>();
    }
}
