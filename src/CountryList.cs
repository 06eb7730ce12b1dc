using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZalleDor
{
    /// <summary>
    /// One entity of the country file, or one of its prefixes with zones of its own.
    /// </summary>
    public class CountryEntity
    {
        public string Name, Prefix, Continent;
        public int CQZone, ITUZone;
        // Degrees, north and east positive (the file counts west as positive).
        public double Latitude, Longitude;
    }

    /// <summary>
    /// The entities of the country file (cty.dat format) in userPathShared, found by a call's
    /// longest matching prefix. The small file shipped beside the program is copied there
    /// when none is present.
    /// </summary>
    public static class CountryList
    {
        public static string DownloadAddress = "https://www.country-files.com/cty/cty.dat";

        // The entity names, sorted, for the country box's type-ahead.
        public static List<string> countryNameUnique = new List<string>();
        public static int countryCounterUnique;
        public static List<CountryEntity> Entities = new List<CountryEntity>();

        private static Dictionary<string, CountryEntity> prefixes = new Dictionary<string, CountryEntity>();
        private static string loadedFrom;

        // The first touch of the list (the type-ahead, a lookup) loads the file.
        static CountryList()
        {
            EnsureLoaded();
        }

        public static string LocalFile
        {
            get { return MainWorker.userPathShared + @"\cty.dat"; }
        }

        /// <summary>
        /// Loads the shared folder's file unless it is loaded already, first copying in the
        /// shipped one when the folder has none.
        /// </summary>
        public static void EnsureLoaded()
        {
            if (loadedFrom == LocalFile)
                return;
            try
            {
                string shipped = Path.Combine(Path.GetDirectoryName(typeof(CountryList).Assembly.Location), "cty.dat");
                if (!ApplicationPath.FileExists(LocalFile) && ApplicationPath.FileExists(shipped))
                {
                    Directory.CreateDirectory(MainWorker.userPathShared);
                    ApplicationPath.CopyFile(shipped, LocalFile);
                }
                Load(LocalFile);
            }
            catch (Exception)
            {
                // An unreadable file leaves the list empty; lookups then find nothing.
            }
            loadedFrom = LocalFile;
        }

        /// <summary>
        /// Reads a country file and makes it the list; returns its number of entities. A file
        /// without any leaves the list as it was.
        /// </summary>
        public static int Load(string path)
        {
            List<CountryEntity> entities = new List<CountryEntity>();
            Dictionary<string, CountryEntity> byPrefix = new Dictionary<string, CountryEntity>();
            foreach (string record in File.ReadAllText(path).Split(';'))
            {
                // Name: CQ: ITU: Continent: Lat: Lon: GMT offset: Prefix: then the alias prefixes.
                string[] f = record.Split(new[] { ':' }, 9);
                int cq, itu;
                double lat, lon;
                if (f.Length < 9 || !int.TryParse(f[1], out cq) || !int.TryParse(f[2], out itu)
                    || !double.TryParse(f[4], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                    || !double.TryParse(f[5], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                    continue;
                CountryEntity entity = new CountryEntity { Name = f[0].Trim(), CQZone = cq, ITUZone = itu, Continent = f[3].Trim(), Latitude = lat, Longitude = -lon, Prefix = f[7].Trim().TrimStart('*') };
                entities.Add(entity);
                // An alias is a prefix, or =CALL for one call, and may give (CQ) and [ITU] zones of its own.
                foreach (Match m in Regex.Matches(f[8], @"(=?[A-Z0-9/]+)(?:\((\d+)\)|\[(\d+)\]|<[^>]*>|\{[^}]*\}|~[^~]*~)*"))
                {
                    CountryEntity e = entity;
                    if (m.Groups[2].Success || m.Groups[3].Success)
                        e = new CountryEntity { Name = entity.Name, Prefix = entity.Prefix, Continent = entity.Continent, Latitude = entity.Latitude, Longitude = entity.Longitude,
                            CQZone = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : cq, ITUZone = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : itu };
                    byPrefix[m.Groups[1].Value] = e;
                }
            }
            if (entities.Count == 0)
                return 0;
            Entities = entities;
            prefixes = byPrefix;
            countryNameUnique = entities.Select(e => e.Name).Distinct().OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
            countryCounterUnique = countryNameUnique.Count;
            loadedFrom = path;
            return entities.Count;
        }

        /// <summary>
        /// The part of a call that names its entity: KH6/W1AW and W1AW/KH6 give KH6, while
        /// W1AW/P or W1AW/7 stay W1AW.
        /// </summary>
        private static string LookupPart(string call)
        {
            string[] parts = call.Split('/').Where(p => p.Length > 0 && !new[] { "P", "M", "MM", "AM", "QRP", "A" }.Contains(p) && !(p.Length == 1 && char.IsDigit(p[0]))).ToArray();
            return parts.Length == 0 ? call : parts.OrderBy(p => p.Length).First();
        }

        /// <summary>
        /// The call's entity by its =CALL entry or else its longest matching prefix; null when none matches.
        /// </summary>
        public static CountryEntity Lookup(string call)
        {
            EnsureLoaded();
            call = (call ?? "").Trim().ToUpperInvariant();
            CountryEntity found;
            if (call.Length > 0 && prefixes.TryGetValue("=" + call, out found))
                return found;
            string part = LookupPart(call);
            for (int length = part.Length; length > 0; length--)
            {
                if (prefixes.TryGetValue(part.Substring(0, length), out found))
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The call's own prefix, up to its last digit: VE3ABC gives VE3, KH6/W1AW KH6 and W1AW/7 W7.
        /// </summary>
        public static string CallPrefix(string call)
        {
            call = (call ?? "").Trim().ToUpperInvariant();
            string part = LookupPart(call);
            int digit = part.Length - 1;
            while (digit >= 0 && !char.IsDigit(part[digit]))
                digit--;
            string prefix = digit < 0 ? part.Substring(0, Math.Min(2, part.Length)) + "0" : part.Substring(0, digit + 1);
            string area = call.Split('/').Skip(1).FirstOrDefault(p => p.Length == 1 && char.IsDigit(p[0]));
            return area != null ? prefix.Substring(0, prefix.Length - 1) + area : prefix;
        }

        public const double EarthRadiusMiles = 3958.8;

        /// <summary>
        /// Great-circle bearing (degrees, 0 to 360) and distance (miles) from one entity to another.
        /// </summary>
        public static void BearingAndDistance(CountryEntity from, CountryEntity to, out double bearing, out double miles)
        {
            double rad = Math.PI / 180, lat1 = from.Latitude * rad, lat2 = to.Latitude * rad, dLon = (to.Longitude - from.Longitude) * rad;
            bearing = (Math.Atan2(Math.Sin(dLon) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon)) / rad + 360) % 360;
            double a = Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            miles = 2 * EarthRadiusMiles * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }
}
