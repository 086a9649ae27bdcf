using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// The language dictionaries of SyreBex.Language (RalvaNia.Language, zh-CN.xaml and en-US.xaml) against
    /// every resource key that the code and XAML of the repo look up. The dictionaries are read as
    /// XML text, not through WPF. A key defined in another XAML file of the repo (a window's own
    /// resources) is not required in them.
    /// </summary>
    public class LanguageTests
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>Lookups by a literal key in C#: FindResource, TryFindResource, Resources[...],
        /// and the indexer of a loaded language dictionary (ShareData: rd["..."]).</summary>
        private static readonly Regex[] CsLookups =
        {
            new Regex(@"\b(?:Try)?FindResource\s*\(\s*@?""([^""]+)""\s*\)"),
            new Regex(@"\b(?:Resources|rd)\s*\[\s*@?""([^""]+)""\s*\]"),
        };

        /// <summary>Key literals that reach a lookup through a variable or a parameter.</summary>
        private static readonly Regex[] CsIndirectKeys =
        {
            // InstallCloudFailedWindow.SetErrorMsg: FindResource(errorTitle) / FindResource(errorMsg)
            new Regex(@"\berror(?:Msg|Title)\s*=\s*""([^""]+)"""),
            // MainWindow: FindResource(warningSource)
            new Regex(@"\bwarningSource\s*=\s*""([^""]+)"""),
            // ProblemFeedbackWindowViewModel.GetFrequency: FindResource(item.Key)
            new Regex(@"\bdictFrequency\.Add\(\s*""([^""]+)"""),
            // Geometry names handed to GalleryViewModel.AssignAlbumInfo: FindResource(imageSign)
            new Regex(@"""(Svg_[^""]*[^""_])"""),
            // GalleryUserControlViewModel: TryFindResource(currentShowAblumId) for that album id
            new Regex(@"""([^""]+)""\.Equals\(currentShowAblumId\)"),
            // MainWindow.CreatePopup(ReLogin): FindResource(param[0]), the key MainWindowViewModel's PopupRequest carries
            new Regex(@"""(ErrorMessage_[^""]+)"""),
        };

        /// <summary>Lookups by a literal key in XAML.</summary>
        private static readonly Regex[] XamlLookups =
        {
            new Regex(@"\{\s*(?:Dynamic|Static)Resource\s+(?:ResourceKey\s*=\s*)?([^\s{},]+)\s*\}"),
            new Regex(@"<(?:Dynamic|Static)Resource\s+ResourceKey\s*=\s*""([^""]+)"""),
        };

        private static readonly Regex XamlKeyDefinition = new Regex(@"\bx:Key\s*=\s*""([^""{]+)""");

        private static readonly Regex Placeholder = new Regex(@"\{(\d+)[^}]*\}");

        /// <summary>
        /// GalleryOperateType values whose GalleryDeleteCommitNotice_ key asks for confirmation (the
        /// dialog's OK button reads "Delete"); restore, move, upload, download and share have none.
        /// </summary>
        private static readonly string[] DeleteKinds =
        {
            "GalleryDelete", "Delete", "DELETE", "SyncDelete", "DEL_ALL_ALBUMS", "CompleteDelete",
            "RecycleAndDelete", "DeleteEntity", "DeleteDirect", "Clear"
        };

        [Fact]
        public void EveryLookedUpKey_IsDefinedInBothLanguageDictionaries()
        {
            string root = FindRepoRoot();
            string languageDir = Path.Combine(root, "SyreBex.Language");
            var zh = ReadDictionary(Path.Combine(languageDir, "src", "zh-CN.xaml"));
            var en = ReadDictionary(Path.Combine(languageDir, "src", "en-US.xaml"));

            var sources = SourceFiles(root)
                .Where(f => !f.StartsWith(languageDir + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                .ToList();
            var csTexts = sources.Where(f => f.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
                .ToDictionary(f => f, File.ReadAllText);
            var xamlTexts = sources.Where(f => f.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .ToDictionary(f => f, File.ReadAllText);

            var definedElsewhere = new HashSet<string>(
                xamlTexts.Values.SelectMany(t => XamlKeyDefinition.Matches(t).Cast<Match>().Select(m => m.Groups[1].Value)));

            // key -> where it is looked up (first place found)
            var used = new SortedDictionary<string, string>(StringComparer.Ordinal);
            var problems = new List<string>();
            Action<string, string> use = (key, where) =>
            {
                if (!used.ContainsKey(key))
                {
                    used[key] = where;
                }
            };

            foreach (var file in csTexts)
            {
                foreach (var regex in CsLookups.Concat(CsIndirectKeys))
                {
                    foreach (Match m in regex.Matches(file.Value))
                    {
                        use(m.Groups[1].Value, Relative(root, file.Key));
                    }
                }
            }
            foreach (var file in xamlTexts)
            {
                foreach (var regex in XamlLookups)
                {
                    foreach (Match m in regex.Matches(file.Value))
                    {
                        use(m.Groups[1].Value, Relative(root, file.Key));
                    }
                }
            }

            // Keys the code builds at run time, from the enum or constant they are built from.
            var allCs = csTexts.Values.ToList();
            var taskExceptions = EnumMembers(allCs, "TaskException", problems);
            var galleryOperations = EnumMembers(allCs, "GalleryOperateType", problems);
            var userStates = EnumMembers(allCs, "UserState", problems);
            var albumIds = StringArray(allCs, "DEFAULTSYSTEMALBUMIDS", problems);
            var albumPaths = StringArray(allCs, "DEFAULTSYSTEMALBUMLPATHS", problems);
            var phoneAlbumPaths = StringArray(allCs, "DICPHONEALBUMLPATHS", problems)
                .Concat(StringArray(allCs, "DICPHONEALBUMLPATHSCANRENAME", problems));

            foreach (var name in taskExceptions)
            {
                use("Error_" + name, "\"Error_\" + TaskException");
            }
            foreach (var name in galleryOperations)
            {
                use("GalleryLoading_" + name, "\"GalleryLoading_\" + GalleryOperateType");
            }
            foreach (var name in DeleteKinds)
            {
                if (!galleryOperations.Contains(name))
                {
                    problems.Add("GalleryOperateType has no member " + name + " (DeleteKinds in this test)");
                }
                use("GalleryDeleteCommitNotice_" + name, "\"GalleryDeleteCommitNotice_\" + GalleryOperateType");
            }
            foreach (var name in userStates)
            {
                use(name, "NotifyIconWindow: tray icon per UserState");
            }
            foreach (var id in albumIds.Concat(albumPaths).Concat(phoneAlbumPaths))
            {
                use("Album_" + id, "\"Album_\" + system album id or path");
            }
            foreach (var id in albumIds.Concat(albumPaths))
            {
                use("Svg_DefaultAlbum_" + id, "\"Svg_DefaultAlbum_\" + system album id or path");
            }

            foreach (var pair in used)
            {
                if (definedElsewhere.Contains(pair.Key))
                {
                    continue;
                }
                if (!zh.ContainsKey(pair.Key))
                {
                    problems.Add("zh-CN.xaml lacks \"" + pair.Key + "\" (" + pair.Value + ")");
                }
                if (!en.ContainsKey(pair.Key))
                {
                    problems.Add("en-US.xaml lacks \"" + pair.Key + "\" (" + pair.Value + ")");
                }
            }

            // Both languages hold the same keys, and each string takes the same format arguments.
            foreach (var key in zh.Keys.Except(en.Keys))
            {
                problems.Add("only zh-CN.xaml defines \"" + key + "\"");
            }
            foreach (var key in en.Keys.Except(zh.Keys))
            {
                problems.Add("only en-US.xaml defines \"" + key + "\"");
            }
            foreach (var key in zh.Keys.Intersect(en.Keys))
            {
                if (zh[key] == null || en[key] == null)
                {
                    continue;
                }
                string zhArgs = Placeholders(zh[key]);
                string enArgs = Placeholders(en[key]);
                if (zhArgs != enArgs)
                {
                    problems.Add("\"" + key + "\" takes {" + zhArgs + "} in zh-CN but {" + enArgs + "} in en-US");
                }
            }

            Assert.True(used.Count > 400, "only " + used.Count + " looked-up keys found under " + root);
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        #region helpers

        /// <summary>Walks up from the test assembly to the folder holding RalvaNia.sln.</summary>
        private static string FindRepoRoot()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(LanguageTests).Assembly.Location));
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "RalvaNia.sln")))
            {
                dir = dir.Parent;
            }
            Assert.True(dir != null, "RalvaNia.sln not found above the test assembly");
            return dir.FullName;
        }

        /// <summary>The repo's .cs and .xaml files, without build output, git data and the tests.</summary>
        private static IEnumerable<string> SourceFiles(string root)
        {
            var skip = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "bin", "obj", ".git", "tests" };
            var pending = new Stack<string>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                string dir = pending.Pop();
                foreach (var sub in Directory.GetDirectories(dir))
                {
                    if (!skip.Contains(Path.GetFileName(sub)))
                    {
                        pending.Push(sub);
                    }
                }
                foreach (var file in Directory.GetFiles(dir))
                {
                    if (file.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                    {
                        yield return file;
                    }
                }
            }
        }

        /// <summary>x:Key -> text of a sys:String entry, or null for any other entry.</summary>
        private static Dictionary<string, string> ReadDictionary(string path)
        {
            var keys = new Dictionary<string, string>(StringComparer.Ordinal);
            XName keyName = XName.Get("Key", XamlNamespace);
            foreach (var element in XDocument.Load(path).Root.Elements())
            {
                var key = element.Attribute(keyName);
                if (key == null)
                {
                    continue;
                }
                Assert.False(keys.ContainsKey(key.Value), Path.GetFileName(path) + " defines \"" + key.Value + "\" twice");
                keys[key.Value] = element.Name.LocalName == "String" ? element.Value : null;
            }
            return keys;
        }

        /// <summary>The member names of an enum declared in one of the sources.</summary>
        private static List<string> EnumMembers(IEnumerable<string> sources, string enumName, List<string> problems)
        {
            var declaration = new Regex(@"\benum\s+" + enumName + @"\b[^{]*\{([^}]*)\}");
            foreach (var text in sources)
            {
                var m = declaration.Match(text);
                if (!m.Success)
                {
                    continue;
                }
                string body = Regex.Replace(m.Groups[1].Value, @"//[^\n]*|/\*.*?\*/|#[^\n]*|\[[^\]]*\]", "", RegexOptions.Singleline);
                return body.Split(',')
                    .Select(part => part.Split('=')[0].Trim())
                    .Where(name => name.Length > 0)
                    .ToList();
            }
            problems.Add("enum " + enumName + " not found");
            return new List<string>();
        }

        /// <summary>
        /// The items of a string array field declared in one of the sources: string literals and
        /// enum values turned into strings (X.Member.ToString()).
        /// </summary>
        private static List<string> StringArray(IEnumerable<string> sources, string fieldName, List<string> problems)
        {
            var declaration = new Regex(@"\b" + fieldName + @"\s*=\s*new\s+string\s*\[[^\]]*\]\s*\{([^}]*)\}");
            var item = new Regex(@"""([^""]*)""|\b\w+\.(\w+)\.ToString\(\)");
            foreach (var text in sources)
            {
                var m = declaration.Match(text);
                if (!m.Success)
                {
                    continue;
                }
                return item.Matches(m.Groups[1].Value).Cast<Match>()
                    .Select(i => i.Groups[1].Success ? i.Groups[1].Value : i.Groups[2].Value)
                    .ToList();
            }
            problems.Add("string array " + fieldName + " not found");
            return new List<string>();
        }

        private static string Placeholders(string text)
        {
            return string.Join(",", Placeholder.Matches(text).Cast<Match>()
                .Select(m => int.Parse(m.Groups[1].Value)).Distinct().OrderBy(i => i));
        }

        private static string Relative(string root, string path)
        {
            return path.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
        }

        #endregion
    }
}
