/*
 * Normalizes vendor media URLs. RewriteToCloudFrontUrl replaces any of ten known scheme-and-host
 * prefixes with the media.usercontent.example HTTPS host, and UniformS3Url turns a virtual-hosted
 * S3 host into path-style form. URLs that match neither form come back unchanged.
 */
namespace Lorvino.Pitch.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using JalleRio.Windows.Common.Interfaces;

    public class PitchUrlRewriter : IUrlRewriter
    {
        /// <summary>
        /// S3BucketNamedRegexGroup is a const, so it can be used here even though it is declared
        /// further down.
        /// </summary>
        private static readonly string S3HostToRewritePattern = $"(?<{S3BucketNamedRegexGroup}>.*)\\." +
                                                               $"static.vendor.example\\.s3.amazonaws.com";

        private static readonly Regex S3HostToRewriteRegex =
            new Regex(S3HostToRewritePattern, RegexOptions.Compiled);

        private const string S3BucketNamedRegexGroup = "s3Bucket";
        private readonly IEnumerable<string> S3MediaUrlPrefixes;

        public PitchUrlRewriter()
        {
            var domains = new[]
            {
                "0101.static.vendor.example/", "0102.static.vendor.example/", "0103.static.vendor.example/",
                "0103.static.vendor.example.s3.amazonaws.com/",
                "s3.amazonaws.com/0103.static.vendor.example/"
            };

            // Two schemes times five domains give ten prefixes. The query is deferred, so it runs
            // again on each lookup.
            S3MediaUrlPrefixes = new[] { "https://", "http://" }.SelectMany(prefix =>
                                                                                domains.Select(domain => prefix + domain));
        }

        public string RewriteToCloudFrontUrl(string url)
        {
            var matchingPrefix = S3MediaUrlPrefixes.FirstOrDefault(prefix
                => url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));

            if (matchingPrefix != null)
            {
                return $"https://media.usercontent.example/{url.Substring(matchingPrefix.Length)}";
            }

            return url;
        }

        public string UniformS3Url(string url)
        {
            var uri = new Uri(url);
            var match = S3HostToRewriteRegex.Match(uri.Host);

            if (!match.Success)
            {
                return url;
            }

            return $"https://s3.amazonaws.com/{match.Groups[S3BucketNamedRegexGroup]}.static.vendor.example{uri.AbsolutePath}";
        }
    }
}
