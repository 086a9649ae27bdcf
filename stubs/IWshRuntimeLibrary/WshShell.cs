// Stand-in for the Windows Script Host Object Model COM interop (Interop.IWshRuntimeLibrary):
// WshShell.CreateShortcut and the shortcut object it returns. Only the members the callers use.
// A shortcut is a real .lnk file in the Shell Link binary format ([MS-SHLLINK]): the target as
// LinkInfo's local base path, then name, working folder, arguments and icon as string data.
// Opening an existing .lnk reads those back, as WScript.Shell does.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IWshRuntimeLibrary
{
    [Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    public interface IWshShell
    {
        /// <summary>
        /// Opens the shortcut at PathLink (.lnk), reading it if it exists; Save writes it.
        /// </summary>
        object CreateShortcut(string PathLink);
    }

    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    public class WshShell : IWshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShortcut : IWshShortcut
    {
        private const uint HasLinkTargetIdList = 0x1, HasLinkInfo = 0x2, HasName = 0x4, HasRelativePath = 0x8,
            HasWorkingDir = 0x10, HasArguments = 0x20, HasIconLocation = 0x40, IsUnicode = 0x80;

        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        private readonly string _fullName;

        public WshShortcut(string fullName)
        {
            _fullName = fullName;
            TargetPath = Arguments = Description = WorkingDirectory = "";
            IconLocation = ",0";
            WindowStyle = 1;
            if (File.Exists(fullName))
            {
                Read(File.ReadAllBytes(fullName));
            }
        }

        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string Description { get; set; }
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// "path,index" as WScript.Shell gives it.
        /// </summary>
        public string IconLocation { get; set; }

        /// <summary>
        /// 1 normal, 3 maximized, 7 minimized (the ShowCommand of the link).
        /// </summary>
        public int WindowStyle { get; set; }

        public void Save()
        {
            // The .lnk extension is only checked here at Save, and .url is refused too.
            // WScript.Shell instead rejects a path without .lnk or .url when CreateShortcut is
            // called, and for .url it returns a URL shortcut.
            if (!Path.GetExtension(_fullName).Equals(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                throw new COMException("The shortcut path must end with .lnk", unchecked((int)0x80020009));
            }
            string iconPath = IconLocation ?? "";
            int iconIndex = 0;
            int comma = iconPath.LastIndexOf(',');
            if (comma >= 0)
            {
                int.TryParse(iconPath.Substring(comma + 1), out iconIndex);
                iconPath = iconPath.Substring(0, comma);
            }
            uint flags = IsUnicode | HasLinkInfo | (Description.Length > 0 ? HasName : 0) | (WorkingDirectory.Length > 0 ? HasWorkingDir : 0)
                | (Arguments.Length > 0 ? HasArguments : 0) | (iconPath.Length > 0 ? HasIconLocation : 0);
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(0x4C);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(File.Exists(TargetPath) ? 0x20 : 0x10);
                // The three header times are all set to the moment of saving. A link made by the
                // shell holds the target file's own creation, access and write times.
                long now = DateTime.Now.ToFileTime();
                writer.Write(now);
                writer.Write(now);
                writer.Write(now);
                writer.Write(File.Exists(TargetPath) ? (int)new FileInfo(TargetPath).Length : 0);
                writer.Write(iconIndex);
                writer.Write(WindowStyle);
                writer.Write((short)0);
                writer.Write((short)0);
                writer.Write(0);
                writer.Write(0);
                // No LinkTargetIDList is written, so the flags never include HasLinkTargetIdList
                // and the target exists only as the LinkInfo path. A shortcut saved by
                // WScript.Shell also carries the target's item ID list.
                WriteLinkInfo(writer, TargetPath);
                foreach (string text in new[] { Description, WorkingDirectory, Arguments, iconPath })
                {
                    if (text.Length > 0)
                    {
                        writer.Write((ushort)text.Length);
                        writer.Write(Encoding.Unicode.GetBytes(text));
                    }
                }
                writer.Write(0);
                File.WriteAllBytes(_fullName, stream.ToArray());
            }
        }

        /// <summary>
        /// LinkInfo with a VolumeID and the target as local base path, in ANSI and Unicode.
        /// </summary>
        private static void WriteLinkInfo(BinaryWriter writer, string target)
        {
            byte[] volumeId = { 0x11, 0, 0, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0x10, 0, 0, 0, 0 };
            byte[] ansi = Encoding.Default.GetBytes(target + "\0");
            byte[] unicode = Encoding.Unicode.GetBytes(target + "\0");
            const int headerSize = 0x24;
            int localBasePath = headerSize + volumeId.Length;
            int commonPathSuffix = localBasePath + ansi.Length;
            int localBasePathUnicode = commonPathSuffix + 1;
            int commonPathSuffixUnicode = localBasePathUnicode + unicode.Length;
            writer.Write(commonPathSuffixUnicode + 2);
            writer.Write(headerSize);
            writer.Write(1);
            writer.Write(headerSize);
            writer.Write(localBasePath);
            writer.Write(0);
            writer.Write(commonPathSuffix);
            writer.Write(localBasePathUnicode);
            writer.Write(commonPathSuffixUnicode);
            writer.Write(volumeId);
            writer.Write(ansi);
            writer.Write((byte)0);
            writer.Write(unicode);
            writer.Write((short)0);
        }

        private void Read(byte[] data)
        {
            if (data.Length < 0x4C || BitConverter.ToInt32(data, 0) != 0x4C)
            {
                return;
            }
            uint flags = BitConverter.ToUInt32(data, 0x14);
            WindowStyle = BitConverter.ToInt32(data, 0x3C);
            int iconIndex = BitConverter.ToInt32(data, 0x38);
            int position = 0x4C;
            if ((flags & HasLinkTargetIdList) != 0)
            {
                position += 2 + BitConverter.ToUInt16(data, position);
            }
            if ((flags & HasLinkInfo) != 0)
            {
                int start = position;
                int headerSize = BitConverter.ToInt32(data, start + 4);
                if ((BitConverter.ToInt32(data, start + 8) & 1) != 0)
                {
                    TargetPath = headerSize >= 0x24
                        ? ReadString(data, start + BitConverter.ToInt32(data, start + 28), Encoding.Unicode)
                        : ReadString(data, start + BitConverter.ToInt32(data, start + 16), Encoding.Default);
                }
                position += BitConverter.ToInt32(data, start);
            }
            Encoding encoding = (flags & IsUnicode) != 0 ? Encoding.Unicode : Encoding.Default;
            int width = (flags & IsUnicode) != 0 ? 2 : 1;
            string icon = "";
            foreach (uint flag in new[] { HasName, HasRelativePath, HasWorkingDir, HasArguments, HasIconLocation })
            {
                if ((flags & flag) == 0)
                {
                    continue;
                }
                int count = BitConverter.ToUInt16(data, position);
                string text = encoding.GetString(data, position + 2, count * width);
                position += 2 + count * width;
                if (flag == HasName) Description = text;
                else if (flag == HasWorkingDir) WorkingDirectory = text;
                else if (flag == HasArguments) Arguments = text;
                else if (flag == HasIconLocation) icon = text;
            }
            IconLocation = icon + "," + iconIndex;
        }

        private static string ReadString(byte[] data, int offset, Encoding encoding)
        {
            int width = encoding == Encoding.Unicode ? 2 : 1;
            int end = offset;
            while (end + width <= data.Length && (data[end] != 0 || (width == 2 && data[end + 1] != 0)))
            {
                end += width;
            }
            return encoding.GetString(data, offset, end - offset);
        }
    }
}
