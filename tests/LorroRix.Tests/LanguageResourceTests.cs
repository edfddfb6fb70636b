/*
 * Checks that every resource key the app's C# code asks for exists in both the English and zh-CN
 * dictionaries, or in App.xaml, with a non-blank value. It also checks that each string passed to
 * Format has exactly the placeholders {0} to {n-1} for the n arguments its call supplies. Keys and
 * argument counts are scraped with regular expressions from every .cs file under src. RepoRoot
 * finds the solution folder, SourceTexts reads the sources, Dictionary flattens a XAML file to key
 * and text, and CountArguments counts a Format call's top-level arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace LorroRix.Tests
{
    /// <summary>
    /// ResourceUtils.GetResource throws for a key the merged dictionary lacks, and the app swaps
    /// the English and Chinese dictionaries at run time, so every key the code asks for must be in
    /// both. The keys are read from the code itself.
    /// </summary>
    public class LanguageResourceTests
    {
        /// <summary>
        /// The XAML language namespace that holds x:Key; Dictionary keeps only elements that carry
        /// a key attribute in it.
        /// </summary>
        private static readonly XNamespace XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Every capture group of a match becomes a key, so InitData calls add three keys each and
        /// AddTreeViewItem only its second argument. Keys built from variables or concatenation are
        /// not seen. The lazy [^;]*? keeps SetDynamicResourceKey's match inside one statement,
        /// taking the literal just before its closing parenthesis.
        /// </summary>
        private static readonly Regex[] KeyPatterns =
        {
            new Regex(@"GetResource\(\s*""([^""]+)""\s*\)"),
            new Regex(@"SetDynamicResourceKey\([^;]*?""([^""]+)""\s*\)"),
            new Regex(@"FindResource\(\s*""([^""]+)""\s*\)"),
            new Regex(@"RepeatTab\.InitData\(\s*""([^""]+)""\s*,\s*""([^""]+)""\s*,\s*""([^""]+)""\s*\)"),
            new Regex(@"AddTreeViewItem\(\s*""[^""]*""\s*,\s*""([^""]+)"""),
        };

        /// <summary>
        /// Matches Format( followed by an optionally qualified GetResource("key"), as in
        /// string.Format(ResourceUtils.GetResource("key"). The match ends just after GetResource's
        /// closing parenthesis, where argument counting starts.
        /// </summary>
        private static readonly Regex FormatPattern = new Regex(@"Format\(\s*(?:[\w.]+\.)?GetResource\(\s*""([^""]+)""\s*\)");
        /// <summary>
        /// Captures only the index, so {1}, {1:N2} and {2,5} yield 1, 1 and 2.
        /// </summary>
        private static readonly Regex Placeholder = new Regex(@"\{(\d+)[^}]*\}");

        [Fact]
        public void EveryKeyTheCodeLooksUpIsInBothDictionaries()
        {
            string src = Path.Combine(RepoRoot(), "src");
            var en = Dictionary(Path.Combine(src, "Resources", "LanguageResource.xaml"));
            var cn = Dictionary(Path.Combine(src, "Resources", "LanguageResource.zh-CN.xaml"));
            var app = Dictionary(Path.Combine(src, "App.xaml"));

            // Ordinal set so a key found in many files counts once, and the failure message lists
            // keys in a stable order.
            var keys = new SortedSet<string>(StringComparer.Ordinal);
            foreach (string text in SourceTexts(src))
            {
                foreach (Regex rx in KeyPatterns)
                {
                    foreach (Match m in rx.Matches(text))
                    {
                        // Group 0 is the whole match, so captures start at 1.
                        for (int g = 1; g < m.Groups.Count; g++)
                        {
                            keys.Add(m.Groups[g].Value);
                        }
                    }
                }
            }
            // Guards against the scan finding almost nothing, such as from a wrong folder, which
            // would let the missing-key check pass with no keys.
            Assert.True(keys.Count > 400, "found only " + keys.Count + " keys in the code");

            // The brushes FindResource asks for live in App.xaml, which both languages share.
            var missing = keys.Where(k => !app.ContainsKey(k) && !(en.ContainsKey(k) && cn.ContainsKey(k)))
                .Select(k => k + (en.ContainsKey(k) ? " (zh-CN)" : cn.ContainsKey(k) ? " (en)" : " (both)"))
                .ToList();
            // Each missing key is labelled with the dictionary that lacks it. A key in neither
            // dictionary is labelled "(both)".
            Assert.True(missing.Count == 0, "missing keys: " + string.Join(", ", missing));
            // Only values of keys the code uses are checked. App.xaml entries are not, since the
            // brushes found there carry no text.
            Assert.All(en.Concat(cn).Where(p => keys.Contains(p.Key)), p => Assert.False(string.IsNullOrWhiteSpace(p.Value), p.Key + " is empty"));
        }

        [Fact]
        public void FormatStringsCarryOnePlaceholderPerArgument()
        {
            string src = Path.Combine(RepoRoot(), "src");
            var en = Dictionary(Path.Combine(src, "Resources", "LanguageResource.xaml"));
            var cn = Dictionary(Path.Combine(src, "Resources", "LanguageResource.zh-CN.xaml"));

            // Maps a key to its argument count. A key formatted in several places must get the
            // same count each time.
            var argCounts = new Dictionary<string, int>();
            foreach (string text in SourceTexts(src))
            {
                foreach (Match m in FormatPattern.Matches(text))
                {
                    // Counting starts right after GetResource(...), so the text seen is ", a, b)"
                    // for two arguments.
                    int n = CountArguments(text, m.Index + m.Length);
                    if (argCounts.TryGetValue(m.Groups[1].Value, out int seen))
                    {
                        Assert.True(seen == n, m.Groups[1].Value + " is formatted with " + seen + " and " + n + " arguments");
                    }
                    argCounts[m.Groups[1].Value] = n;
                }
            }
            // Anchors the scan on a known call with four arguments, so a broken pattern or counter
            // fails here rather than passing vacuously.
            Assert.Contains("CalendarVirtualNewAllTip", argCounts.Keys);
            Assert.Equal(4, argCounts["CalendarVirtualNewAllTip"]);

            foreach (var dict in new[] { en, cn })
            {
                foreach (var pair in dict)
                {
                    // Indexes are made distinct and sorted, so "{1} {0} {0}" gives 0,1 and passes
                    // for two arguments. "{1}" alone gives 1, which fails for one argument because
                    // it must be exactly 0.
                    var indexes = Placeholder.Matches(pair.Value).Select(m => int.Parse(m.Groups[1].Value)).Distinct().OrderBy(i => i).ToList();
                    // A key that string.Format never sees would show its braces as they are.
                    int expected = argCounts.TryGetValue(pair.Key, out int n) ? n : 0;
                    Assert.True(indexes.SequenceEqual(Enumerable.Range(0, expected)),
                        pair.Key + " has placeholders {" + string.Join("},{", indexes) + "} for " + expected + " arguments");
                }
            }
        }

        /// <summary>
        /// Counts the arguments that follow the format string, from just after GetResource(...)
        /// to the parenthesis that closes string.Format. Nested calls and string literals are
        /// skipped.
        /// </summary>
        private static int CountArguments(string text, int start)
        {
            // Depth counts every open bracket kind, so commas inside nested calls, indexers or
            // initializers are not counted as arguments.
            int depth = 0;
            int commas = 0;
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                // Skips a string literal. A backslash skips the next character, so \" does not end
                // it, and braces or commas inside it are ignored.
                if (c == '"')
                {
                    for (i++; i < text.Length && text[i] != '"'; i++)
                    {
                        if (text[i] == '\\') i++;
                    }
                }
                else if (c == '\'')
                {
                    // The same skip for char literals such as ',' or ')'.
                    for (i++; i < text.Length && text[i] != '\''; i++)
                    {
                        if (text[i] == '\\') i++;
                    }
                }
                else if (c == '(' || c == '[' || c == '{')
                {
                    depth++;
                }
                else if (c == ')' || c == ']' || c == '}')
                {
                    // A closer at depth 0 is Format's own parenthesis. Every top-level comma
                    // before it began one argument: ", a, f(b, c))" gives 2.
                    if (depth == 0) return commas;
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    commas++;
                }
            }
            // Reached only if the file ends before the call closes.
            throw new InvalidOperationException("string.Format call not closed");
        }

        /// <summary>
        /// Collects keyed elements at any depth, mapping the key to the element's text.
        /// ToDictionary throws on a key repeated in one file, which fails the test.
        /// </summary>
        private static Dictionary<string, string> Dictionary(string path)
        {
            return XDocument.Load(path).Descendants()
                .Where(e => e.Attribute(XamlNs + "Key") != null)
                .ToDictionary(e => e.Attribute(XamlNs + "Key").Value, e => e.Value);
        }

        /// <summary>
        /// Leaves out files under bin and obj folders, so generated sources add no keys.
        /// </summary>
        private static IEnumerable<string> SourceTexts(string src)
        {
            return Directory.EnumerateFiles(src, "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.Contains(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar)
                    && !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
                .Select(File.ReadAllText);
        }

        /// <summary>
        /// Walks up from the test's output folder to the first folder holding LorroRix.sln. If none
        /// is found, dir ends null and the assertion fails.
        /// </summary>
        private static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "LorroRix.sln")))
            {
                dir = dir.Parent;
            }
            Assert.NotNull(dir);
            return dir.FullName;
        }
    }
}
