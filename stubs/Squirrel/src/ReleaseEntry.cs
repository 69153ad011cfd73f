// Small working replacement for Squirrel.Windows' ReleaseEntry (Squirrel is not served here): parses and writes the "SHA1 filename size" lines of a RELEASES list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NuGet;

namespace Squirrel
{
    public class ReleaseEntry : IReleaseEntry
    {
        private static readonly Regex EntryRegex = new Regex(@"^([0-9a-fA-F]{40})\s+(\S+)\s+(\d+)\s*$");
        private static readonly Regex NameVersionRegex = new Regex(@"^(?<name>.+?)-(?<version>\d+\.\d+.*)$");

        protected ReleaseEntry(string sha1, string filename, long filesize, string baseUrl = null)
        {
            SHA1 = sha1.ToUpperInvariant();
            Filename = filename;
            Filesize = filesize;
            BaseUrl = baseUrl;
            IsDelta = filename.EndsWith("-delta.nupkg", StringComparison.OrdinalIgnoreCase);
            var stem = Regex.Replace(filename, @"(-full|-delta)?\.nupkg$", string.Empty, RegexOptions.IgnoreCase);
            var match = NameVersionRegex.Match(stem);
            if (!match.Success) throw new FormatException("No package name and version in release file name: " + filename);
            Version = SemanticVersion.Parse(match.Groups["version"].Value);
        }

        public string SHA1 { get; }
        public string Filename { get; }
        public long Filesize { get; }
        public bool IsDelta { get; }
        public string BaseUrl { get; }
        public SemanticVersion Version { get; }

        public string EntryAsString => string.Format("{0} {1}{2} {3}", SHA1, BaseUrl, Filename, Filesize);

        /// <summary>
        /// Reads one line; a file name given as an absolute URL keeps its folder as BaseUrl.
        /// </summary>
        public static ReleaseEntry ParseReleaseEntry(string entry)
        {
            var hash = entry.IndexOf('#');
            // Everything after '#' is dropped, so a staging percentage written there (as in "#
            // 10%"), which Squirrel.Windows reads, is ignored in this stub.
            if (hash >= 0) entry = entry.Substring(0, hash);
            var match = EntryRegex.Match(entry.Trim());
            if (!match.Success) throw new FormatException("Invalid release entry: " + entry);
            var filename = match.Groups[2].Value;
            string baseUrl = null;
            if (Uri.TryCreate(filename, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http"))
            {
                var slash = filename.LastIndexOf('/');
                baseUrl = filename.Substring(0, slash + 1);
                // A query string after the file name is not split off into its own value as in
                // Squirrel.Windows; it stays part of the file name here.
                filename = filename.Substring(slash + 1);
            }
            return new ReleaseEntry(match.Groups[1].Value, Uri.UnescapeDataString(filename), long.Parse(match.Groups[3].Value), baseUrl);
        }

        /// <summary>
        /// Reads every non-blank, non-comment line of a RELEASES list.
        /// </summary>
        public static IEnumerable<ReleaseEntry> ParseReleaseFile(string fileContents)
        {
            if (string.IsNullOrEmpty(fileContents)) return new ReleaseEntry[0];
            return fileContents.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => !string.IsNullOrWhiteSpace(line) && !line.TrimStart().StartsWith("#"))
                .Select(ParseReleaseEntry)
                .ToArray();
        }

        public static ReleaseEntry GenerateFromFile(string path, string baseUrl = null)
        {
            using (var stream = File.OpenRead(path))
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            {
                var hash = BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", string.Empty);
                return new ReleaseEntry(hash, Path.GetFileName(path), new FileInfo(path).Length, baseUrl);
            }
        }

        public static void WriteReleaseFile(IEnumerable<ReleaseEntry> releaseEntries, string path)
        {
            File.WriteAllText(path, string.Join("\n", releaseEntries.OrderBy(x => x.Version).Select(x => x.EntryAsString)), Encoding.UTF8);
        }
    }
}
