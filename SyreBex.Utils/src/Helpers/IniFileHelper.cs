/*
 * Edits ini files by reading all lines into a list, changing the list and writing every line back.
 * Lookups go through FindSection, FindKey and TryParse. New items go through InsertItems, which
 * adds them at the end of the section or adds the section at the end of the file. Every public
 * method holds the one static lock around its whole read-change-write; the lock only orders
 * callers within this process. Files are read as UTF-8 and written as UTF-8 without a byte order
 * mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// Ini配置文件读写类
    /// Reads and writes the file itself in managed code, with the rules of the Windows profile
    /// API: section and key names match without regard to case, a missing value reads as "".
    /// </summary>
    public class IniFileHelper
    {
        #region private members

        /// <summary>
        /// One lock for all ini files, so two instances on the same path never interleave a
        /// read-modify-write.
        /// </summary>
        private static readonly object FileLock = new object();

        private readonly string _path;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">ini文件路径</param>
        public IniFileHelper(string path)
        {
            // No file access happens here. A missing file reads as empty and is created on the
            // first write.
            _path = path;
        }

        #region public methods

        /// <summary>
        /// 读取值；key为null时返回该节所有键名（以'\0'分隔）
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            lock (FileLock)
            {
                var lines = ReadLines();
                int start = FindSection(lines, section);
                if (start < 0)
                {
                    return "";
                }
                var names = new List<string>();
                // A section ends at the next header line or at the end of the file. If a key
                // appears twice, its first line wins.
                for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
                {
                    if (TryParse(lines[i], out string name, out string value))
                    {
                        if (key == null)
                        {
                            names.Add(name);
                        }
                        else if (string.Equals(name, key, StringComparison.OrdinalIgnoreCase))
                        {
                            return value;
                        }
                    }
                }
                // Example: a section holding "a=1" and "b=2", read with a null key, yields "a\0b".
                // A missing key reads as "".
                return key == null ? string.Join("\0", names) : "";
            }
        }

        /// <summary>
        /// 写入值（节或键不存在时添加）
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            lock (FileLock)
            {
                var lines = ReadLines();
                // sectionLine is kept so a missing key is added to the existing section instead of
                // under a second header.
                int line = FindKey(lines, section, key, out int sectionLine);
                if (line >= 0)
                {
                    // The stored key keeps its own spelling, as with WritePrivateProfileString.
                    TryParse(lines[line], out string name, out _);
                    // Spaces around "=" are dropped when the line is rewritten, so "Port = 1"
                    // becomes "Port=2".
                    lines[line] = name + "=" + value;
                }
                else
                {
                    InsertItems(lines, sectionLine, section, new[] { key + "=" + value });
                }
                WriteLines(lines);
            }
        }

        /// <summary>
        /// 键不存在时写入值，已有的值保持不变
        /// </summary>
        public void IniCheckOrAddValue(string section, string key, string value)
        {
            lock (FileLock)
            {
                var lines = ReadLines();
                // The file is written only when the key is absent, so an existing file with the
                // key is left untouched.
                if (FindKey(lines, section, key, out int sectionLine) < 0)
                {
                    InsertItems(lines, sectionLine, section, new[] { key + "=" + value });
                    WriteLines(lines);
                }
            }
        }

        /// <summary>
        /// 用items（"key=value"，多项以'\0'分隔）替换path文件中该节的全部内容
        /// </summary>
        public void INIWriteItems(string path, string section, string items)
        {
            // Works on the file at path, not on this instance's own file; the same static lock
            // still covers it.
            var target = new IniFileHelper(path);
            lock (FileLock)
            {
                var lines = target.ReadLines();
                int start = FindSection(lines, section);
                if (start >= 0)
                {
                    int end = start + 1;
                    while (end < lines.Count && !IsSection(lines[end]))
                    {
                        end++;
                    }
                    // Removes every line between the header and the next section, including
                    // comments and blank lines. The header itself stays.
                    lines.RemoveRange(start + 1, end - start - 1);
                }
                // When the section did not exist, start is -1 and InsertItems adds a new header at
                // the end. Empty entries from repeated or trailing '\0' are dropped.
                InsertItems(lines, start, section, (items ?? "").Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries));
                target.WriteLines(lines);
            }
        }

        #endregion

        #region private methods

        private List<string> ReadLines()
        {
            return File.Exists(_path) ? File.ReadAllLines(_path, Encoding.UTF8).ToList() : new List<string>();
        }

        private void WriteLines(List<string> lines)
        {
            // GetFullPath resolves a bare file name against the current directory, so
            // GetDirectoryName does not come back empty.
            string folder = Path.GetDirectoryName(Path.GetFullPath(_path));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(_path, lines, new UTF8Encoding(false));
        }

        private static bool IsSection(string line)
        {
            string text = line.Trim();
            // Surrounding whitespace is ignored, so "  [Main] " is a header, while "[a]b" is not.
            return text.StartsWith("[") && text.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            // Brackets and the spaces inside them are trimmed, so "[ Main ]" matches "main".
            return lines.FindIndex(l => IsSection(l) &&
                string.Equals(l.Trim().Trim('[', ']').Trim(), section, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Splits "key=value"; comment lines (';') and lines without '=' are no items.
        /// </summary>
        private static bool TryParse(string line, out string name, out string value)
        {
            name = value = null;
            int index = line.IndexOf('=');
            // An index of 0 means a line like "=value", which has no name and is not an item.
            if (index <= 0 || line.TrimStart().StartsWith(";"))
            {
                return false;
            }
            name = line.Substring(0, index).Trim();
            value = line.Substring(index + 1).Trim();
            return true;
        }

        /// <summary>
        /// Index of the key's line, or -1; sectionLine is the section header's index or -1.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionLine)
        {
            sectionLine = FindSection(lines, section);
            for (int i = sectionLine + 1; sectionLine >= 0 && i < lines.Count && !IsSection(lines[i]); i++)
            {
                if (TryParse(lines[i], out string name, out _) && string.Equals(name, key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds items at the end of the section, or a new section at the end of the file.
        /// </summary>
        private static void InsertItems(List<string> lines, int sectionLine, string section, IEnumerable<string> items)
        {
            if (sectionLine < 0)
            {
                lines.Add("[" + section + "]");
                lines.AddRange(items);
                return;
            }
            int end = sectionLine + 1;
            while (end < lines.Count && !IsSection(lines[end]))
            {
                end++;
            }
            // Steps back over trailing blank lines, so new items go right after the last filled
            // line and blank lines stay before the next header. Example: a header, "a=1", "",
            // "[Next]" puts the new item right after "a=1".
            while (end > sectionLine + 1 && string.IsNullOrWhiteSpace(lines[end - 1]))
            {
                end--;
            }
            lines.InsertRange(end, items);
        }

        #endregion
    }
}
