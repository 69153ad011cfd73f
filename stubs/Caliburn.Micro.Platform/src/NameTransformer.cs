// Stand-in for the WPF platform part of Caliburn.Micro (not served here): turns a type name into candidate names by regular-expression rules.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Caliburn.Micro
{
    public class NameTransformer : Collection<NameTransformer.Rule>
    {
        public void AddRule(string replacePattern, string replaceValue, string globalFilterPattern = null)
        {
            AddRule(replacePattern, new[] { replaceValue }, globalFilterPattern);
        }

        public void AddRule(string replacePattern, IEnumerable<string> replaceValueList, string globalFilterPattern = null)
        {
            Add(new Rule(replacePattern, replaceValueList, globalFilterPattern));
        }

        /// <summary>
        /// Every matching rule gives names, the last added first; a rule applies when its global
        /// filter and its pattern match.
        /// </summary>
        public IEnumerable<string> Transform(string source)
        {
            var names = new List<string>();
            foreach (var rule in this.Reverse())
            {
                if (rule.GlobalFilter != null && !rule.GlobalFilter.IsMatch(source)) continue;
                if (!rule.Pattern.IsMatch(source)) continue;
                names.AddRange(rule.ReplacementValues.Select(value => rule.Pattern.Replace(source, value)));
            }
            return names;
        }

        public class Rule
        {
            public Rule(string replacePattern, IEnumerable<string> replacementValues, string globalFilterPattern)
            {
                ReplacementValues = replacementValues.ToArray();
                Pattern = new Regex(replacePattern, RegexOptions.Compiled);
                GlobalFilter = string.IsNullOrEmpty(globalFilterPattern) ? null : new Regex(globalFilterPattern, RegexOptions.Compiled);
            }

            public IEnumerable<string> ReplacementValues { get; }

            internal Regex Pattern { get; }

            internal Regex GlobalFilter { get; }
        }
    }
}
