/*
 * Gathers the static helpers used around reading ATFX recordings: file and folder handling (unique
 * names, retried deletes, opening in the shell), XML node building with invariant-culture text,
 * text-encoding detection from a byte-order mark or a UTF-8 scan, unit-name conversion and JSON
 * round trips. Its larger part turns an IRecording or ISignal, cast to the ODS ATFX recording
 * types, into List<List<string>> rows for display: channel tables, parameter lists, profiles,
 * limits and merge maps. GetChannelTable chains device detection, GetInputMode, GetInputRange and
 * GetValidValues for each channel. The spectrum helpers share one fixed pairing of name index to
 * scaling enum. The time-stamp helpers read frames of time-stamp signals, turn nanosecond offsets
 * into DateTimeNano values, write a .tsdat side file and place markers where GPS time is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ALMELIX.Reader;
using Common;
using Common.Spider;
using EDM.Recording;
using EDM.RecordingInterface;
using ASAM.ODS.NVH;

namespace EDM.Utils
{
    /// <summary>
    /// ATFX common utility sets.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Device families that decide how GetInputMode and GetInputRange decode raw channel codes.
        /// GetChannelTable only ever selects Spider, GRS, CoCo90X, CoCo80X or Undefined, and every
        /// other member falls into the default branches of those decoders.
        /// </summary>
        public enum DeviceType : int
        {
            Undefined = 0,
            CoCo = 1,
            CoCo80 = 2,
            Simulator = 3,
            CoCo80X = 4,
            CoCo90X = 5,
            CoCo70X = 6,
            GRS = 7,
            Spider = 8,
        }

        /// <summary>
        /// Console the log with the specified ex.
        /// </summary>
        /// <param name="ex">Ex.</param>
        public static void Log(Exception ex)
        {
            // Writes the full exception text, including the stack trace and any inner exceptions,
            // to standard output. Several catch blocks in this class send failures here instead of
            // rethrowing them.
            Console.WriteLine(ex.ToString());
        }

        /// <summary>
        /// Gets the app data path.
        /// </summary>
        public static string AppDataPath
        {
            // The per-user roaming application data folder plus an ATFXReader subfolder. Reading
            // this property does not create the folder; only ReportImagePath creates a folder
            // under it.
            get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ATFXReader"); }
        }

        /// <summary>
        /// Gets the report image path.
        /// </summary>
        public static string ReportImagePath
        {
            get
            {
                // Each read makes sure the Report folder exists and returns a new GUID-named .emf
                // path, so each read gives a different path. The file itself is not created, and
                // the parts are joined with a backslash, which is the Windows separator.
                string imageDirectory = AppDataPath + "\\" + "Report";
                if (!Directory.Exists(imageDirectory))
                {
                    Directory.CreateDirectory(imageDirectory);
                }

                return imageDirectory + "\\" + Guid.NewGuid() + ".emf";
            }
        }

        /// <summary>
        /// Open directory of ATFX file.
        /// </summary>
        /// <param name="dir"></param>
        public static void OpenDirectory(string dir)
        {
            // Nothing is started unless dir passes the emptiness check and Directory.Exists finds
            // the folder at the time of the call.
            if (dir.IsNullOrEmpty() || !System.IO.Directory.Exists(dir))
            {
                return;
            }

            // Builds Explorer's /e switch followed by the folder in quotes, so a path with spaces
            // stays one argument; for example, C:\My Data becomes /e, "C:\My Data".
            string arg = string.Format("/e, \"{0}\"", dir);

            Process process = new Process();
            process.StartInfo.FileName = "explorer.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.Arguments = arg;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;

            // Waits at most 100 ms, then Close releases this Process object. Close does not end
            // Explorer, so the window stays open and the caller is not blocked.
            process.Start();
            process.WaitForExit(100);
            process.Close();
        }

        /// <summary>
        /// Deletes the file ex.
        /// </summary>
        /// <returns><c>true</c>, if file ex was deleted, <c>false</c> otherwise.</returns>
        /// <param name="fileName">File name.</param>
        public static bool DeleteFileEx(string fileName, uint timeout = 0)
        {
            // A missing file returns false at once, so false can mean either "not found" or "not
            // deleted".
            if (!File.Exists(fileName))
            {
                return false;
            }

            try
            {
                // With a timeout of 0 there is a single attempt, and a failure is logged and
                // returns false. Otherwise the delete is retried up to timeout times about 1 ms
                // apart, and false is returned if the file still exists.
                if (timeout == 0)
                {
                    File.Delete(fileName);
                }
                else if (0 != timeout)
                {
                    //超时时间
                    while (timeout-- != 0)
                    {
                        try
                        {
                            File.Delete(fileName);
                            break;
                        }
                        catch (Exception)
                        {
                            // ignored
                            System.Threading.Thread.Sleep(1);
                        }
                    }
                }

                return !File.Exists(fileName);
            }
            catch (Exception ex)
            {
                // Reached only from the single-attempt path, because the retry loop catches its
                // own exceptions. The exception is logged and false is returned.
                Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the directory ex.
        /// </summary>
        /// <returns><c>true</c>, if directory ex was deleted, <c>false</c> otherwise.</returns>
        /// <param name="dirName">Dir name.</param>
        public static bool DeleteDirectoryEx(string dirName)
        {
            try
            {
                if (!Directory.Exists(dirName))
                {
                    return false;
                }

                // The recursive delete removes all files and subfolders. Any exception during it,
                // such as a file in use, ends in the catch and returns false, and whatever was
                // removed before the failure stays removed.
                Directory.Delete(dirName, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the attribute.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <param name="attrName">Attribute name.</param>
        /// <param name="obj">Object.</param>
        public static void AddAttribute(XmlNode node, string attrName, object obj)
        {
            // The attribute is created through node.OwnerDocument, so node must belong to a
            // document; unlike AddChild, there is no branch for a document passed directly. A null
            // obj still appends the attribute, with an empty value.
            XmlAttribute attr = node.OwnerDocument.CreateAttribute(attrName);
            if (obj != null)
            {
                if (obj is IConvertible)
                {
                    // IConvertible values such as numbers, dates and bools are formatted with the
                    // invariant culture, so the XML reads the same on every locale; for example,
                    // 1.5 is written "1.5", never "1,5".
                    attr.Value = ((IConvertible)obj).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    attr.Value = obj.ToString();
                }
            }

            node.Attributes.Append(attr);
        }

        /// <summary>
        /// Adds the child.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <param name="eleName">Element name.</param>
        /// <param name="obj">Object.</param>
        public static void AddChild(XmlNode node, string eleName, object obj)
        {
            // An XmlDocument has no OwnerDocument of its own, so when the document itself is the
            // parent it creates the element directly. Any other node creates it through its owner.
            XmlDocument doc = node as XmlDocument;
            XmlNode eleNode = null;
            if (doc != null)
            {
                eleNode = doc.CreateElement(eleName);
            }
            else
            {
                eleNode = node.OwnerDocument.CreateElement(eleName);
            }

            // Null or empty text leaves InnerText unset, so AddChild(parent, "Rate", null) appends
            // an empty <Rate /> element, while AddChild(parent, "Rate", 2.5) appends
            // <Rate>2.5</Rate> as the last child.
            string text = string.Empty;
            if (obj != null)
            {
                if (obj is IConvertible)
                {
                    text = ((IConvertible)obj).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    text = obj.ToString();
                }
            }

            //用于无值子节点
            if (text.Length > 0)
                eleNode.InnerText = text;

            node.AppendChild(eleNode);
        }

        /// <summary>
        /// Adds the and return child.
        /// </summary>
        /// <returns>The and return child.</returns>
        /// <param name="node">Node.</param>
        /// <param name="eleName">Element name.</param>
        /// <param name="obj">Object.</param>
        public static XmlNode AddAndReturnChild(XmlNode node, string eleName, object obj)
        {
            // Follows the same steps as AddChild but returns the new element, so the caller can
            // nest further children or attributes under it.
            XmlDocument doc = node as XmlDocument;
            XmlNode eleNode = null;
            if (doc != null)
            {
                eleNode = doc.CreateElement(eleName);
            }
            else
            {
                eleNode = node.OwnerDocument.CreateElement(eleName);
            }

            string text = string.Empty;
            if (obj != null)
            {
                if (obj is IConvertible)
                {
                    text = ((IConvertible)obj).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    text = obj.ToString();
                }
            }

            //用于无值子节点
            if (text.Length > 0)
                eleNode.InnerText = text;

            node.AppendChild(eleNode);
            return eleNode;
        }

        /// <summary>
        /// IsCollection NullOr Empty
        /// </summary>
        /// <returns><c>true</c>, if collection null or empty was ised, <c>false</c> otherwise.</returns>
        /// <param name="collection">Collection.</param>
        public static bool IsCollectionNullOrEmpty(this ICollection collection)
        {
            // An extension on the non-generic ICollection, so arrays and most collections qualify;
            // GetNewNameIfFileExist calls it on its params array.
            return null == collection || collection.Count == 0;
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), every call to this method, together with the evaluation
        /// of its argument, is removed from builds where DEBUG is not defined. Exceptions passed
        /// here are therefore silent in release builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void WriteDebugString(object info)
        {
            Trace.WriteLine(info);
        }

        /// <summary>
        ///  获得查重文件名称
        /// </summary>
        /// <returns>
        /// 重名则返回true并修改path
        /// </returns>
        public static bool GetNewNameIfFileExist(ref string path)
        {
            try
            {
                // Splits the path into folder, bare name and extension, and asks the overload
                // below for a free bare name checked against that one extension. The path is
                // rebuilt only when a clash is found; for example, C:\d\a.txt with a.txt present
                // becomes C:\d\a(1).txt. Any exception leaves path unchanged and returns false.
                var dir = Path.GetDirectoryName(path);
                string fileName = Path.GetFileNameWithoutExtension(path);
                string ext = Path.GetExtension(path);
                if (GetNewNameIfFileExist(dir, ref fileName, ext))
                {
                    path = Path.Combine(dir, fileName + ext);
                    return true;
                }
            }
            catch (Exception exp)
            {
                WriteDebugString(exp);
            }

            return false;
        }

        /// <param name="dir"></param>
        /// <param name="fileNameWithoutExtension"></param>
        /// <param name="extensions"></param>
        /// <returns>bool 是否重名</returns>
        public static bool GetNewNameIfFileExist(string dir, ref string fileNameWithoutExtension, params string[] extensions)
        {
            try
            {
                // When no extensions are given, only .atfx is checked.
                if (IsCollectionNullOrEmpty(extensions))
                {
                    extensions = new string[] { ".atfx" };
                }

                string originFileName = fileNameWithoutExtension;
                // A name counts as taken when a file with that name exists under any of the
                // extensions, so the returned name is free for all of them at once.
                if (extensions.Any(p => File.Exists(Path.Combine(dir, originFileName + p))))
                {
                    int index = 1;
                    // A trailing "(n)" is treated as an existing counter: "run(3)" restarts from
                    // the base "run" at 4 instead of becoming "run(3)(1)". A name without a
                    // counter starts at 1, so "run" becomes "run(1)".
                    var match = Regex.Match(fileNameWithoutExtension, @"\((?<index>[0-9]+)\)$");
                    if (match.Success)
                    {
                        // A counter too large for int makes int.Parse throw, and the catch below
                        // turns that into false with the name unchanged.
                        index = int.Parse(match.Groups["index"].ToString()) + 1;
                        originFileName = fileNameWithoutExtension.Substring(0, match.Index);
                    }

                    string fileName = string.Format("{0}({1})", originFileName, index);
                    // Counts upward until no extension has a file with the candidate name. The
                    // disk is checked at each step, so a file created after this check can still
                    // clash with the returned name.
                    while (extensions.Any(p => File.Exists(Path.Combine(dir, fileName + p))))
                    {
                        index++;
                        fileName = string.Format("{0}({1})", originFileName, index);
                    }

                    fileNameWithoutExtension = fileName;
                    return true;
                }
            }
            catch (Exception exp)
            {
                WriteDebugString(exp);
            }
            return false;
        }

        /// <summary>
        /// Get the display Name of Value Unit Name.
        /// </summary>
        /// <param name="valueUnitName"></param>
        /// <returns></returns>
        public static string GetDisplayUnitName(string valueUnitName)
        {
            string str = string.Empty;
            if (null == valueUnitName)
                return str;
            // Matching ignores case, so "SECONDS" gives "s". Any name not listed, including "ms",
            // is returned exactly as given.
            switch (valueUnitName.ToLower())
            {
                case "hours":
                    str = "h";
                    break;
                case "minutes":
                    str = "m";
                    break;
                case "seconds":
                    str = "s";
                    break;
                case "millisecond":
                    str = "ms";
                    break;
                default:
                    str = valueUnitName;
                    break;
            }
            return str;
        }

        /// <summary>
        /// Get the Value of Display Unit Name.
        /// </summary>
        /// <param name="displayUnitName"></param>
        /// <returns></returns>
        public static string GetValueUnitName(string displayUnitName)
        {
            string str = string.Empty;
            if (null == displayUnitName)
                return str;
            // The reverse mapping of the single letters, also ignoring case. "ms" has no entry and
            // comes back unchanged, so this method and GetDisplayUnitName are not exact inverses
            // for milliseconds.
            switch (displayUnitName.ToLower())
            {
                case "h":
                    str = "Hours";
                    break;
                case "m":
                    str = "Minutes";
                    break;
                case "s":
                    str = "Seconds";
                    break;
                default:
                    str = displayUnitName;
                    break;
            }
            return str;
        }

        /// <summary>
        ///Is it time unit.
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static bool IsTimeUnit(string unitName)
        {
            // Letters are first widened through GetValueUnitName and then compared
            // case-sensitively. "h", "M" and "s" pass as "Hours", "Minutes" and "Seconds"; "ms"
            // and "millisecond" pass as given. A lower-case "hours" returns false, because it is
            // neither widened nor an exact match.
            string name = GetValueUnitName(unitName);
            return name == "ms" ||
                name == "millisecond" ||
                name == "Seconds" ||
                name == "Minutes" ||
                name == "Hours";
        }

        /// <summary>
        /// Determines whether minisecond unit
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static bool IsMilliSecondUnit(string unitName)
        {
            // unitName must not be null, because ToLower is called on it directly. Either the
            // short or the long form matches in any case, for example "MS" or "Millisecond".
            string unitLower = unitName.ToLower();
            return unitLower == "ms" || unitLower == "millisecond";
        }

        /// <summary>
        /// Determines whether is second unit
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static bool IsSecondUnit(string unitName)
        {
            // Same pattern as IsMilliSecondUnit: "S" and "SECONDS" both match.
            string unitLower = unitName.ToLower();
            return unitLower == "s" || unitLower == "seconds";
        }

        /// <summary>
        /// Determines whether minute unit
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static bool IsMinuteUnit(string unitName)
        {
            // The single letter m is read as minutes, the same letter GetDisplayUnitName produces
            // for "minutes".
            string unitLower = unitName.ToLower();
            return unitLower == "m" || unitLower == "minutes";
        }

        /// <summary>
        /// Determines whether is hour unit.
        /// </summary>
        /// <param name="unitName"></param>
        /// <returns></returns>
        public static bool IsHourUnit(string unitName)
        {
            string unitLower = unitName.ToLower();
            return unitLower == "h" || unitLower == "hours";
        }

        /// <summary>
        /// A semicolon-joined list of extensions recognised as extended ASCII formats.
        /// CheckASCIIExtendExtension searches it as one string, and GetASCIIExtendExts splits it
        /// into entries.
        /// </summary>
        private static readonly string asciiExtendList = ".ew;.ns;.ud";
        public static bool CheckASCIIExtendExtension(string extensionStr)
        {
            if (String.IsNullOrEmpty(extensionStr))
                return false;

            // The argument is trimmed and lowered, then found by a substring search over the whole
            // joined string rather than compared with each entry separately; for example, " .NS"
            // becomes ".ns" and is found.
            return asciiExtendList.Contains(extensionStr.Trim().ToLower());
        }

        public static string[] GetASCIIExtendExts()
        {
            if (String.IsNullOrEmpty(asciiExtendList))
                return null;

            // Splitting gives the three entries ".ew", ".ns" and ".ud", each with its leading dot.
            return asciiExtendList.Split(';');
        }

        /// <summary>
        /// 获得文件的编码方式
        /// </summary>
        /// <param name="fileName"></param>
        public static Encoding GetEncoding(string fileName)
        {
            // Falls back to Encoding.Default when no BOM is found. On .NET Core and later that is
            // UTF-8, not the system ANSI code page.
            return GetEncoding(fileName, Encoding.Default);
        }

        /// <summary>
        /// 获得文件的编码方式
        /// </summary>
        /// <param name="stream"></param>
        public static Encoding GetEncoding(FileStream stream)
        {
            return GetEncoding(stream, Encoding.Default);
        }

        /// <summary>
        /// 获得文件的编码方式
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="defaultEncoding"></param>
        public static Encoding GetEncoding(string fileName, Encoding defaultEncoding)
        {
            // FileShare.ReadWrite lets the file be probed while another process still has it open
            // for writing. The stream is disposed as soon as the probe returns.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return GetEncoding(fs, defaultEncoding);
            }
        }

        /// <summary>
        /// 获得文件的编码方式
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="defaultEncoding"></param>
        public static Encoding GetEncoding(FileStream stream, Encoding defaultEncoding)
        {
            Encoding targetEncoding = defaultEncoding;
            // Files shorter than 2 bytes keep the default. Only three byte-order marks are
            // recognised: FE FF gives big-endian UTF-16, FF FE little-endian UTF-16, and EF BB BF
            // UTF-8. Unlike GetEncodingBOM, the content is never scanned.
            if (stream != null && stream.Length >= 2)
            {
                //保存文件流的前4个字节
                byte byte1 = 0;
                byte byte2 = 0;
                byte byte3 = 0;
                byte byte4 = 0;
                // Seek returns the resulting position, which here is always 0, so the seek at the
                // end leaves the stream at the start of the file.
                long origStreamPos = stream.Seek(0, SeekOrigin.Begin);
                //定位文件流开始
                stream.Seek(0, SeekOrigin.Begin);
                //当从内存流中顺序取出4个byte型数据
                byte1 = Convert.ToByte(stream.ReadByte());
                // The reads are guarded by length, so ReadByte never returns -1, which
                // Convert.ToByte would reject. In a 2-byte file byte3 stays 0, so the three-byte
                // UTF-8 test cannot match.
                byte2 = Convert.ToByte(stream.ReadByte());
                if (stream.Length >= 3)
                {
                    //判断文件是否有3个字节
                    byte3 = Convert.ToByte(stream.ReadByte());
                }

                if (stream.Length >= 4)
                {
                    byte4 = Convert.ToByte(stream.ReadByte());
                }


                // These are separate ifs, but their leading byte pairs differ, so at most one of
                // them sets the result.
                if (byte1 == 0xFE && byte2 == 0xFF)///UNICODE
                {
                    targetEncoding = System.Text.Encoding.BigEndianUnicode;
                }
                if (byte1 == 0xFF && byte2 == 0xFE)
                {
                    targetEncoding = System.Text.Encoding.Unicode;
                }
                if (byte1 == 0xEF && byte2 == 0xBB && byte3 == 0xBF) //有BOM
                {
                    //UTF8(EF  BB  BF)带BOM
                    targetEncoding = System.Text.Encoding.UTF8;
                }
                //恢复文件流的读取位置
                stream.Seek(origStreamPos, SeekOrigin.Begin);
            }
            return targetEncoding;
        }

        /// <summary>
        /// Unlike GetEncoding, this also recognises UTF-8 without a BOM by scanning the content.
        /// The file is opened with FileShare.Read, so the open fails while another process holds
        /// the file for writing.
        /// </summary>
        public static Encoding GetEncodingBOM(string recordingPath)
        {
            Encoding e = Encoding.Default;
            Stream stream = new FileStream(recordingPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader reader = new BinaryReader(stream, Encoding.Default);
            // The reader shares the stream's position, so the later ReadBytes continues after
            // these first four bytes.
            Byte[] chars = reader.ReadBytes(4);
            // The big-endian and UTF-8 checks need a third specific byte. Big-endian UTF-16 text
            // whose third byte is not 00 is passed on to the UTF-8 scan instead.
            if ((chars[0] == 0xFE) && (chars[1] == 0xFF) && (chars[2] == 0x00))
            {
                e = Encoding.BigEndianUnicode;
            }
            else if ((chars[0] == 0xFF) && (chars[1] == 0xFE))
            {
                e = Encoding.Unicode;
            }
            else if ((chars[0] == 0xEF) && (chars[1] == 0xBB) && (chars[2] == 0xBF))
            {
                e = Encoding.UTF8;
            }
            else
            {
                // The whole file length is passed as the count, but ReadBytes stops at the end of
                // the stream, so the scan covers every byte after the first four. A length above
                // int.MaxValue fails TryParse and leaves length 0; an empty array is then scanned
                // and counts as UTF-8.
                int length;
                int.TryParse(stream.Length.ToString(), out length);
                chars = reader.ReadBytes(length);
                if (IsUTF8Bytes(chars)) e = Encoding.UTF8;
            }
            stream.Close();
            reader.Close();
            return e;
        }

        /// <summary>
        /// Clamps instead of throwing: input "abcdef" with start 4 and length 5 gives "ef", and a
        /// start at or past the end gives an empty string. isTrimEnd trims trailing white space,
        /// since TrimEnd with an empty char array does that. input must not be null.
        /// </summary>
        public static string SubStringEx(string input, int start, int length, bool isTrimEnd = false)
        {
            string str = string.Empty;
            if (input.Length >= start + length)
            {
                str = input.Substring(start, length);
            }
            else if (input.Length > start)
            {
                str = input.Substring(start);
            }
            if (isTrimEnd)
                str = str.TrimEnd(Array.Empty<Char>());
            return str;
        }

        /// <summary>
        /// Decodes a string of hex pairs as UTF-8 text; for example, "4142" gives "AB". An odd
        /// length, or any pair that is not two hex digits, returns the input unchanged. Plain text
        /// therefore passes through unless it happens to be even-length valid hex.
        /// </summary>
        public static string ASCIIStringToString(string asciiString)
        {
            string str = asciiString;
            if ((asciiString.Length % 2) == 0)
            {
                byte[] buf = new byte[asciiString.Length / 2];
                for (int i = 0; i < asciiString.Length; i += 2)
                {
                    string str1 = asciiString.Substring(i, 2);
                    // The HexNumber style accepts upper- and lower-case digits, so "4a" and "4A"
                    // both give 0x4A.
                    if (Byte.TryParse(str1, System.Globalization.NumberStyles.HexNumber, null, out byte b))
                    {
                        buf[i / 2] = b;
                    }
                    else return asciiString;
                }
                str = Encoding.UTF8.GetString(buf);
            }
            return str;
        }

        /// <summary>
        /// Appends value to the list stored under key, creating a one-element list for a new key.
        /// With checkContains, a value the list already holds (by Equals, through List.Contains) is
        /// skipped; without it, duplicates are kept.
        /// </summary>
        public static void AddObjectToDicList<T1, T2>(IDictionary<T1, List<T2>> dic, T1 key, T2 value, bool checkContains = false)
        {
            List<T2> refValue;
            if (dic.TryGetValue(key, out refValue))
            {
                if (!checkContains || !refValue.Contains(value))
                {
                    refValue.Add(value);
                }
            }
            else
            {
                dic[key] = new List<T2> { value };
            }
        }

        #region Private Fuction
        /// <summary>
        /// 判断是否是不带 BOM 的 UTF8 格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool IsUTF8Bytes(byte[] data)
        {
            // charByteCounter is 1 between characters. Inside a multi-byte character it is one
            // more than the number of continuation bytes still expected.
            int charByteCounter = 1;　 //计算当前正分析的字符应还有的字节数 
            byte curByte; //当前分析的字节. 
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    // The leading 1 bits of a lead byte give the sequence length. 0xE4 (1110 0100)
                    // shifts to 0xC8 and then 0x90 before its top bit clears, so the counter
                    // reaches 3 and two continuation bytes must follow. A byte such as 0x80, with
                    // a single leading 1, leaves the counter at 1 and is rejected, as is any lead
                    // with more than six leading 1 bits.
                    if (curByte >= 0x80)
                    {
                        //判断当前 
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　 
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1 
                    if ((curByte & (0xC0)) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Data that ends partway through a multi-byte sequence is not valid UTF-8, so false
            // is returned.
            if (charByteCounter > 1)
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Chooses a step from the size of the count: up to 10 gives 1, 11 to 100 gives 5, 101 to
        /// 1000 gives 20, 1001 to 10000 gives 50, and anything larger gives 100. Zero and negative
        /// counts fall into the first band.
        /// </summary>
        public static int CalculateStep(int cout)
        {
            int step = 5;
            if (10 >= cout)
            {
                step = 1;
            }
            else if (cout > 10 && cout <= 100)
            {
                step = 5;
            }
            else if (cout > 100 && cout <= 1000)
            {
                step = 20;
            }
            else if (cout > 1000 && cout <= 10000)
            {
                step = 50;
            }
            else
            {
                step = 100;
            }
            return step;
        }

        /// <summary>
        /// Uses DataContractJsonSerializer, so T must follow data-contract serialization rules, and
        /// the bytes it writes are decoded as UTF-8. Any failure is logged and returns an empty
        /// string.
        /// </summary>
        public static string JsonSerializer<T>(T t)
        {
            try
            {
                var ser = new DataContractJsonSerializer(typeof(T));

                string jsonString = string.Empty;
                using (MemoryStream ms = new MemoryStream())
                {
                    ser.WriteObject(ms, t);
                    jsonString = Encoding.UTF8.GetString(ms.ToArray());
                }
                return jsonString;
            }
            catch (Exception ex)
            {
                Log(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The counterpart of JsonSerializer: parses a UTF-8 JSON string into T. Malformed JSON, a
        /// type mismatch or a null jsonString (which makes GetBytes throw) is logged and returns
        /// default(T), which is null for reference types; GetSignalProfileOrLimit handles that with
        /// ??.
        /// </summary>
        public static T JsonDeserialize<T>(string jsonString)
        {
            T t = default(T);
            try
            {
                var ser = new DataContractJsonSerializer(typeof(T));

                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    t = (T)ser.ReadObject(ms);
                }

                return t;
            }
            catch(Exception e)
            {
                Log(e);
                return t;
            }
        }

        /// <summary>
        /// Returns the header's absolute times for a TimeStampSignal, and an empty array for any
        /// other signal or for null.
        /// </summary>
        public static SystemTime[] GetTimeStampSignalAbosulteTime(ISignal sig)
        {
            TimeStampSignal signal = sig as TimeStampSignal;
            if (signal != null)
            {
                return ((signal).Header.AbosulteTimes).ToArray();
            }
            return new SystemTime[0];
        }

        public static List<List<string>> GetChannelTable(IRecording rec)
        {
            // Builds one twelve-column row per channel sensitivity: label, channel type, quantity,
            // unit, sensitivity, input mode, input range, SensorSN, sensor range, integration,
            // weight and sample rate. A recording that is not ODS NVH ATFX gives an empty table.
            List<List<string>> info = new List<List<string>>();
            DeviceType deviceType = DeviceType.Undefined;
            var odsRec = rec as ODSNVHATFXMLRecording;
            if (odsRec == null)
            {
                return info;
            }

            var recProperty = odsRec.RecordingProperty;
            // The first pass totals Weighting over channels of type 1 or 2 (Control and
            // Control+Limit in ToChannelTypeString); the second pass uses that total as the
            // percentage base. controlChannelCount is counted only when the first signal has no
            // control-strategy parameter, and any strategy other than "Weighted Average" leaves
            // both values at 0.
            float totalWeight = 0;
            int controlChannelCount = 0;
            foreach (var channelSensitivity in odsRec.ChnSensitivities)
            {
                var equipmentPart = channelSensitivity.EquipmentPart;
                if (rec.Signals[0].GetParameter<string>(NVHParameterSet.PARA_CI_CONTROL_STRATEGY) == "Weighted Average")
                {
                    if (equipmentPart.ChannelType == 1 || equipmentPart.ChannelType == 2)
                    {
                        totalWeight = totalWeight + equipmentPart.Weighting;
                    }
                }
                else if (rec.Signals[0].GetParameter<string>(NVHParameterSet.PARA_CI_CONTROL_STRATEGY) == null)
                {
                    if (equipmentPart.ChannelType == 1 || equipmentPart.ChannelType == 2)
                    {
                        totalWeight = totalWeight + equipmentPart.Weighting;
                        controlChannelCount = controlChannelCount + 1;
                    }
                }
            }
            foreach (var channelSensitivity in odsRec.ChnSensitivities)
            {
                var equipmentPart = channelSensitivity.EquipmentPart;
                var recProp = rec.RecordingProperty;
                // The device type is set per channel but from recording-level data: first an
                // instrument name containing "spider" in any case, then an exact "GRS", then the
                // master serial number. The CoCo90X range lies inside the CoCo80X range, so it
                // must be tested first, or every CoCo90X would be classed as CoCo80X.
                if (recProp.Instruments.ToLower().Contains("spider")) deviceType = DeviceType.Spider;
                else if (recProp.Instruments == "GRS") deviceType = DeviceType.GRS;
                else if (IsCoCo90XDevice(recProperty.MasterSN)) deviceType = DeviceType.CoCo90X;
                else if (IsCoCo80XSeriesDevice(recProperty.MasterSN)) deviceType = DeviceType.CoCo80X;
                else deviceType = DeviceType.Undefined;

                var quantity = String.Empty;

                // Renames two quantity names to the spelling used to query
                // SensitivityController.GetSelectedEU; every other name passes through unchanged.
                switch (equipmentPart.QuantityName)
                {
                    case "Mass":
                        quantity = "MASS";
                        break;
                    case "Dynamic Strain":
                        quantity = "Strain";
                        break;
                    default:
                        quantity = equipmentPart.QuantityName;
                        break;
                }

                if (equipmentPart != null)
                {
                    NVHUnit eu = SensitivityController.GetSelectedEU(quantity);
                    string calStandardValInV, calInputMode, calSampleRate, calInputRange, calSensorSN, calValueIEU;
                    // With no unit selected for the quantity, the stored sensitivity is shown in
                    // the channel's own unit, and that unit becomes the display unit. When the
                    // selected unit equals the channel unit, the raw value is shown. Otherwise the
                    // value is divided by the channel's EUFactor (0 is treated as 1) and
                    // multiplied by the selected unit's Factor; for example, 100 with EUFactor 1
                    // and Factor 0.1 shows as "10.00 mv/(unit)".
                    if (string.IsNullOrEmpty(eu.Name))
                    {
                        calStandardValInV = GetValidValues(equipmentPart.Sensitivity, 4) + (string.IsNullOrEmpty(equipmentPart.EUName) ? "" : (" mv/(" + equipmentPart.EUName + ")"));
                        eu.Name = equipmentPart.EUName;
                    }
                    else
                    {
                        if (equipmentPart.EUName == eu.Name)
                        {
                            calStandardValInV = String.Format("{0}(mv/{1})", equipmentPart.Sensitivity, eu.Name);
                        }
                        else
                        {
                            calStandardValInV = GetValidValues((float)((equipmentPart.Sensitivity / (equipmentPart.EUFactor == 0 ? 1 : equipmentPart.EUFactor)) * eu.Factor), 4) + " mv/(" + eu.Name + ")";
                        }

                    }
                    calInputMode = GetInputMode(equipmentPart.ChannelStatus, deviceType);
                    calSampleRate = String.Format("{0}Hz", equipmentPart.SampleRate);

                    calInputRange = GetInputRange(equipmentPart.InputRange, deviceType);
                    var weight = "N/A";
                    // A weight is shown only for Control or Control+Limit channels, and only under
                    // "Weighted Average" or when more than one control channel was counted. For
                    // example, weights 2 and 3 give a total of 5, so the first channel shows
                    // "40%(2.0000)". Every other channel shows "N/A".
                    if ((rec.Signals[0].GetParameter<string>(NVHParameterSet.PARA_CI_CONTROL_STRATEGY) == "Weighted Average"
                        || controlChannelCount > 1) && (equipmentPart.ChannelType == 1 || equipmentPart.ChannelType == 2))
                    {
                        weight = String.Format("{0}%({1})", (equipmentPart.Weighting / totalWeight * 100).ToString("#.##"), equipmentPart.Weighting.ToString("F4"));
                    }
                    calSensorSN = GetValidValues((float)(channelSensitivity.GetStandardValue() * eu.Factor), 4) + " mv/(" + eu.Name + ")";
                    calValueIEU = string.IsNullOrEmpty(equipmentPart.LabelTitle) ? equipmentPart.Name : equipmentPart.LabelTitle;
                    List<String> listInfo = new List<string>()
                    {
                        calValueIEU,
                        ToChannelTypeString(equipmentPart.ChannelType),
                        equipmentPart.QuantityName,
                        eu.Name,
                        calStandardValInV,
                        calInputMode,
                        calInputRange,
                        equipmentPart.SensorSN,
                        equipmentPart.SensorRange.ToString(),
                        ToChannelIntegrationString(equipmentPart.Intergration),
                        weight,
                        calSampleRate
                    };

                    info.Add(listInfo);
                }
            }
            return info;
        }

        /// <summary>
        /// Maps integration codes 1 to 4 to names; 0 and any unknown code read as "No Integration".
        /// </summary>
        public static string ToChannelIntegrationString(this int val)
        {
            switch (val)
            {
                case 1: return "Differentiation";
                case 2: return "Double Differentiation";
                case 3: return "Integration";
                case 4: return "Double Integration";
                default: return "No Integration";
            }
        }

        /// <summary>
        /// Looks for the SpiderInputRange member whose numeric value equals val. Both sides are
        /// cast to int, so only the low 32 bits of val are compared, and no match gives an empty
        /// string.
        /// </summary>
        public static string ToChannelRangeString(this UInt64 val)
        {
            foreach (var enumValue in Enum.GetValues(typeof(SpiderInputRange)))
            {
                if ((int)val == (int)enumValue)
                {
                    return enumValue.ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Codes 0 to 5 name channel roles; GetChannelTable treats types 1 and 2 as control
        /// channels when it computes weights.
        /// </summary>
        public static string ToChannelTypeString(this UInt64 val)
        {
            switch (val)
            {
                case 0: return "Off";
                case 1: return "Control";
                case 2: return "Control+Limit";
                case 3: return "Monitor";
                case 4: return "Monitor+Limit";
                case 5: return "COLA";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// The XOR is zero only when both flag sets are identical, so this is an exact match
        /// against the pattern InputMode2BitFlags gives each SpiderSensorInputMode member. When two
        /// members share a pattern, such as Calibration and SensorBias, the one Enum.GetValues
        /// lists first wins. A pattern with no matching member gives an empty string.
        /// </summary>
        public static string ToChannelStatusString(this UInt64 bitFlags)
        {
            foreach (var enumValue in Enum.GetValues(typeof(SpiderSensorInputMode)))
            {
                if ((bitFlags ^ (ulong)InputMode2BitFlags((SpiderSensorInputMode)enumValue)) == 0)
                {
                    return enumValue.ToString();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Decodes a raw range code for each device family; a code not listed for that family gives
        /// an empty string. The same code can mean different things: 1 is "2V" on CoCo90X,
        /// "Full/20" on GRS, "Full" on Spider and "0.2V" on any other device.
        /// </summary>
        public static string GetInputRange(UInt64 inputRange, DeviceType deviceType)
        {
            string str = string.Empty;
            switch (deviceType)
            {
                case DeviceType.CoCo90X:
                    switch (inputRange)
                    {
                        case 0:
                            str = "20V";
                            break;
                        case 1:
                            str = "2V";
                            break;
                        case 2:
                            str = "0.2V";
                            break;
                    }
                    break;
                case DeviceType.GRS:
                    switch (inputRange)
                    {
                        case 0:
                            str = "Auto";
                            break;
                        case 1:
                            str = "Full/20";
                            break;
                        case 3:
                            str = "Full";
                            break;
                    }
                    break;
                case DeviceType.Spider:
                    switch (inputRange)
                    {
                        case 0:
                            str = "Auto";
                            break;
                        case 1:
                            str = "Full";
                            break;
                        case 2:
                            str = "1/100 of Full";
                            break;
                    }
                    break;
                default:
                    switch (inputRange)
                    {
                        case 0:
                            str = "Auto";
                            break;
                        case 1:
                            str = "0.2V";
                            break;
                        case 3:
                            str = "20V";
                            break;
                    }
                    break;
            }
            return str;
        }

        public static string GetInputMode(UInt64 flag, DeviceType deviceType)
        {
            string str = string.Empty;
            SpiderSensorInputMode mode;
            switch (deviceType)
            {
                case DeviceType.Spider:
                    // When no pattern matches, BitFlags2InputMode leaves mode at IepeAcDiff, and
                    // that value is what gets passed to Find.
                    BitFlags2InputMode((int)flag, out mode);
                    var inputModeEnums = new ESM_SpiderSensorInputMode();
                    var inputModeStr = inputModeEnums.Find(mode);
                    return inputModeStr;
                case DeviceType.CoCo80X:
                case DeviceType.GRS:
                    // For CoCo80X and GRS, bit 0x10 means IEPE and takes priority. Otherwise bit
                    // 0x1 selects differential over single-ended, and bit 0x2 selects AC over DC.
                    // For example, 0x3 gives "AC-Differential" and 0x0 gives "DC-Single End".
                    if ((flag & 0x00010) == 0x00010)//IEPE
                    {
                        return "IEPE";
                    }
                    else
                    {
                        if ((flag & 0x00001) == 0x00001)
                        {
                            if ((flag & 0x00002) == 0x00002)
                            {
                                return "AC-Differential";
                            }
                            else
                            {
                                return "DC-Differential";
                            }
                        }
                        else
                        {
                            if ((flag & 0x00002) == 0x00002)
                            {
                                return "AC-Single End";
                            }
                            else
                            {
                                return "DC-Single End";
                            }
                        }
                    }
                default:
                    // Other devices use a different bit layout. Bits 1, 2 and 3, tested in that
                    // order, mean IEPE, TEDs On and Calib Enable. Only when all three are clear
                    // does bit 0 choose DC (set) or AC (clear), and bit 4 choose Differential. For
                    // example, 0x11 gives "DC-Differential", while 0x12 gives "IEPE" because bit 1
                    // wins.
                    if (((flag >> 0x1) & 0x0001) == 0x0001) //IEPE
                    {
                        return "IEPE";
                    }
                    else if (((flag >> 0x2) & 0x0001) == 0x0001) //TEDs On
                    {
                        return "TEDs On";
                    }
                    else if (((flag >> 0x3) & 0x0001) == 0x0001) //Calib Enable
                    {
                        return "Calib Enable";
                    }
                    else
                    {
                        if ((flag & 0x00001) == 0x00001)
                        {
                            str += "DC-";
                        }
                        else
                        {
                            str += "AC-";
                        }
                        if (((flag >> 0x4) & 0x0001) == 0x0001)
                        {
                            str += "Differential";
                        }
                        else
                        {
                            str += "Single End";
                        }
                    }
                    break;
            }
            return str;
        }

        /// <summary>
        /// Gives the fixed flag pattern for each Spider input mode, used for exact matching in both
        /// directions. Any mode without a case gets 0, the same pattern as DcSEnd.
        /// </summary>
        private static UInt32 InputMode2BitFlags(SpiderSensorInputMode inputMode)
        {
            UInt32 bitFlags = 0;
            switch (inputMode)
            {
                case SpiderSensorInputMode.IepeAcSEnd:
                    bitFlags = 0x0001 | 0x0002;
                    break;
                case SpiderSensorInputMode.IepeDcSEnd:
                    bitFlags = 0x0001;
                    break;
                case SpiderSensorInputMode.AcSEnd:
                    bitFlags = 0x0002;
                    break;
                case SpiderSensorInputMode.DcSEnd:
                    bitFlags = 0;
                    break;
                case SpiderSensorInputMode.IepeAcDiff:
                    bitFlags = 0x0002 | 0x0010;
                    break;
                case SpiderSensorInputMode.Calibration:
                case SpiderSensorInputMode.SensorBias:
                    bitFlags = 0x0020;
                    break;
                case SpiderSensorInputMode.DcAcDiffPower:
                    bitFlags = 0x0020 | 0x0040;
                    break;
                case SpiderSensorInputMode.AcAcDiffPower:
                    bitFlags = 0x0002 | 0x0010 | 0x0080;
                    break;
                case SpiderSensorInputMode.AcDiff:
                    bitFlags = 0x0008;
                    break;
                case SpiderSensorInputMode.IepeDcSEndLocal:
                    bitFlags = 0x0100;
                    break;
                case SpiderSensorInputMode.IepeDcDiffLocal:
                    bitFlags = 0x0400;
                    break;
                case SpiderSensorInputMode.DcDiffShield:
                    bitFlags = 0x0200;
                    break;
                case SpiderSensorInputMode.DcSEndTEDS:
                    bitFlags = 0x0800 | 0x0002;
                    break;
                case SpiderSensorInputMode.DcDiffTEDS:
                    bitFlags = 0x0100 | 0x0001;
                    break;
                case SpiderSensorInputMode.IepeAcDiffTEDS:
                    bitFlags = 0x0200 | 0x0001;
                    break;
                case SpiderSensorInputMode.IepeAcSEndLocal:
                    bitFlags = 0x1000 | 0x0002;
                    break;
            }
            return bitFlags;
        }

        /// <summary>
        /// The reverse of InputMode2BitFlags: walks the enum members in Enum.GetValues order and
        /// returns the first one whose pattern equals bitFlags exactly. When nothing matches, it
        /// returns false and leaves IepeAcDiff in inputMode.
        /// </summary>
        private static bool BitFlags2InputMode(int bitFlags, out SpiderSensorInputMode inputMode)
        {
            inputMode = SpiderSensorInputMode.IepeAcDiff;
            foreach (var enumValue in Enum.GetValues(typeof(SpiderSensorInputMode)))
            {
                if ((bitFlags ^ (int)InputMode2BitFlags((SpiderSensorInputMode)enumValue)) == 0)
                {
                    inputMode = (SpiderSensorInputMode)enumValue;
                    return true;
                }
            }
            return false;
        }

        public static List<IRecording> GetListOfAllRecordings(IRecording rec)
        {
            var recList = new List<IRecording>();
            // rec is cast with as and then used directly, so it must be an ODSATFXMLRecording. No
            // external files gives null, not a one-element list. Otherwise the main recording
            // comes first, followed by a new recording for each existing external .ts, .gps or
            // .tsdat file, in FileComponents order.
            var extFiles = (rec as ODSATFXMLRecording).ExternalFiles.FileComponents;
            if (extFiles.Count == 0)
            {
                return null;
            }
            recList.Add(rec);
            foreach (var fc in extFiles)
            {
                // The suffix tests are case-sensitive, so a file ending in .TS is skipped. Files
                // that are missing on disk are also skipped rather than reported.
                if (!(fc.FileName.EndsWith(".ts") || fc.FileName.EndsWith(".gps") || fc.FileName.EndsWith(".tsdat")))
                {
                    continue;
                }
                if (!File.Exists(fc.FileName))
                {
                    continue;
                }
                // Each call opens fresh recordings through CommonRecording.CreateRecording.
                var subRec = CommonRecording.CreateRecording(fc.FileName);
                recList.Add(subRec);
            }
            return recList;
        }

        public static List<ISignal> GetListOfAllSignals(IRecording rec)
        {
            // Unlike GetListOfAllRecordings, this accepts any recording and never returns null.
            // The recording's own signals come first; for ODS ATFX recordings, the signals of each
            // existing .ts, .gps or .tsdat external file follow in order.
            var sigList = new List<ISignal>();
            foreach (var sig in rec.Signals)
            {
                sigList.Add(sig);
            }
            if (rec is ODSATFXMLRecording)
            {
                var extFiles = (rec as ODSATFXMLRecording).ExternalFiles.FileComponents;
                foreach (var fc in extFiles)
                {
                    if (!(fc.FileName.EndsWith(".ts") || fc.FileName.EndsWith(".gps") || fc.FileName.EndsWith(".tsdat")))
                    {
                        continue;
                    }
                    if (!File.Exists(fc.FileName))
                    {
                        continue;
                    }
                    var subRec = CommonRecording.CreateRecording(fc.FileName);
                    foreach (var sig in subRec.Signals)
                    {
                        sigList.Add(sig);
                    }
                }
            }
            return sigList;
        }
        public static List<String> GetListOfNVHParameterSet()
        {
            List<String> retList = new List<string>();
            List<String> keyParaList = new List<string>();
            List<String> otherParaList = new List<string>();
            // Reflects over NVHParameterSet and takes only public static fields that are
            // compile-time constants (Literal) of type string, so readonly or non-string fields
            // are ignored.
            FieldInfo[] myFields = typeof(NVHParameterSet).GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (FieldInfo info in myFields)
            {
                if ((info.Attributes & FieldAttributes.Literal) == FieldAttributes.Literal && info.FieldType == typeof(string))
                {
                    var id = info.GetValue(null)?.ToString();
                    // Each id goes to the key list if KeyParameters holds it, and to the other
                    // list otherwise. The switch below appends section headers after certain ids,
                    // so where the headers land depends on the order in which GetFields returns
                    // the fields.
                    if (KeyParameters.Contains(id)) keyParaList.Add(id);
                    else otherParaList.Add(id);
                    switch (info.GetValue(null)?.ToString())
                    {
                        // Headers go into the other list right after their triggering id is
                        // handled, even when that id itself went to the key list; for example,
                        // "_CI_PCTimeTrace" is followed by "## For Spider ##" and then "## Common
                        // Attributes ##".
                        case "_CI_PCTimeTrace":
                            otherParaList.Add("## For Spider ##");
                            otherParaList.Add("## Common Attributes ##");
                            break;
                        case "_CI_totalRepeat":
                            otherParaList.Add("## TDR ##");
                            break;
                        case "_CI_controlStrategy":
                            otherParaList.Add("## Random ##");
                            break;
                        case "_CI_adjustLevelStep":
                            otherParaList.Add("## TWR ##");
                            break;
                        case "_CI_averageStrategy":
                            otherParaList.Add("## Motor Vibration ##");
                            break;
                        case "_CI_isInputHistogramSignal":
                            otherParaList.Add("## Sine ##");
                            break;
                        case "_CI_levelChangingIncrement":
                            otherParaList.Add("## Shock On Random ##");
                            break;
                        case "_CI_maximumDrive":
                            otherParaList.Add("## Shock ##");
                            break;
                        case "_CI_hUpdateRadio":
                            otherParaList.Add("## DSA ##");
                            otherParaList.Add("## FFT && Acoustic ##");
                            break;
                        case "_CI_blackBoxMode":
                            otherParaList.Add("## Rotor Dynamics ##");
                            break;
                        case "_CI_initialDrive":
                            otherParaList.Add("## Sine Reduction ##");
                            break;
                        case "_CI_reviewOffset":
                            otherParaList.Add("## EMA ##");
                            break;
                        case "_CI_testNotchLimit":
                            otherParaList.Add("## VCS Common Attribute ##");
                            break;
                        case "_CI_movement":
                            otherParaList.Add("## Order Tracking ##");
                            break;
                        case "_CI_streamExtractRate":
                            otherParaList.Add("## Sweep Sine FRF ##");
                            break;
                        case "_CI_filterType":
                            otherParaList.Add("## Other DSA Parameters ##");
                            break;
                        case "_CI_Tacho2RPM":
                            otherParaList.Add("## MIMO ##");
                            break;
                        case "_CI_dwellingFreqsForEMASine":
                            otherParaList.Add("## VCS Properties ##");
                            break;

                    }
                }
            }
            // The output is the key group under its header, then the other group under its own
            // header. A group with no entries gets no header.
            if (keyParaList.Count > 0)
            {
                retList.Add("## Key Parameters ##");
                retList.AddRange(keyParaList);
            }
            if (otherParaList.Count > 0)
            {
                retList.Add("## Other Parameters ##");
                retList.AddRange(otherParaList);
            }

            return retList;
        }
        /// <summary>
        /// The parameter ids that GetListOfNVHParameterSet lists first, in field order. A HashSet
        /// keeps each membership test constant-time.
        /// </summary>
        private static HashSet<string> KeyParameters { get; } = new HashSet<string>()
                  {NVHParameterSet.PARA_CI_TEST_PROFILE, NVHParameterSet.PARA_CI_TEST_RUN_FOLDER, NVHParameterSet.PARA_CI_TEST_SCHEDULE, NVHParameterSet.PARA_CI_TEST_ABORT_LIMIT, NVHParameterSet.PARA_CI_TEST_NAME, NVHParameterSet.PARA_CI_TEST_TYPE, NVHParameterSet.PARA_CI_TEST_STATUS, NVHParameterSet.PARA_CI_TEST_STOP_REASON,
                NVHParameterSet.PARA_CI_TEST_ALARM_LIMIT, NVHParameterSet.PARA_CI_TEST_SPIDER_SN, NVHParameterSet.PARA_CI_TEST_NOTCH_LIMIT, NVHParameterSet.PARA_CI_TEST_FULL_LEVEL_ELAPSED, NVHParameterSet.PARA_CI_TEST_REMAINING, NVHParameterSet.PARA_CI_TEST_TOTAL_ELAPSED, NVHParameterSet.PARA_CI_TEST_CONTROL_PEAK, NVHParameterSet.PARA_CI_TEST_CONTROL_RMS,
                NVHParameterSet.PARA_CI_TEST_TARGET_PEAK, NVHParameterSet.PARA_CI_TEST_TARGET_RMS, NVHParameterSet.PARA_CI_TEST_DISPLACEMENT_PK_PK, NVHParameterSet.PARA_CI_TEST_VELOCITY_PK, NVHParameterSet.PARA_CI_TEST_DRIVE_PK, NVHParameterSet.PARA_CI_TEST_CURRENT_FREQ, NVHParameterSet.PARA_CI_TEST_VCS_LEVEL, NVHParameterSet.PARA_CI_TEST_SWEEP_COUNT,
                NVHParameterSet.PARA_CI_TEST_SIGMA_CLIPPING, NVHParameterSet.PARA_CI_TEST_SAMPLE_RATE, NVHParameterSet.PARA_CI_TEST_AVERAGE, NVHParameterSet.PARA_CI_TEST_DOF, NVHParameterSet.PARA_CI_TEST_LINES, NVHParameterSet.PARA_CI_TEST_SIGNAL_PLOT_POINTS, NVHParameterSet.PARA_CI_TEST_PROFILE_RMS, NVHParameterSet.PARA_CI_CONTROL_STRATEGY, NVHParameterSet.PARA_CI_TEST_LINEAR_AVERAGE_NUMBER
            };

        /// <summary>
        /// A fixed version value returned as is; it is not read from the assembly.
        /// </summary>
        public static Version AppVersion { get; } = new Version("7.0.0.0");

        public static List<List<string>> GetListOfProperties(object item, bool showPublicField = false)
        {
            List<List<string>> listStr = new List<List<string>>();

            // Returns [name, value] rows built from the ToString of each public instance property.
            // Properties named RecordingProperties or CreateTime, or starting with DicTrace, are
            // skipped, as is Duration on a SignalProperties of frequency type. A null or empty
            // value produces no row.
            PropertyInfo[] properties = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var propertyInfo in properties)
            {
                if (propertyInfo.Name == "RecordingProperties" || propertyInfo.Name.StartsWith("DicTrace") || propertyInfo.Name.Equals("CreateTime"))
                    continue;

                var prop = (item as SignalProperties);
                if (prop != null && prop.SignalType == SignalType.Frequency && propertyInfo.Name.Equals("Duration"))
                    continue;

                var propValue = propertyInfo.GetValue(item, null)?.ToString();
                if (!string.IsNullOrEmpty(propValue))
                {
                    List<string> strProperty = new List<string>();
                    strProperty.Add(propertyInfo.Name);
                    strProperty.Add(propValue);
                    listStr.Add(strProperty);
                }
            }
            if (showPublicField)
            {
                // With showPublicField, public instance fields are added the same way after all
                // the properties, except multiSineTonesInfo.
                var fields = item.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
                foreach (var fieldInfo in fields)
                {
                    if (fieldInfo.Name == "multiSineTonesInfo")
                        continue;
                    var propValue = fieldInfo.GetValue(item)?.ToString();
                    if (!string.IsNullOrEmpty(propValue))
                    {
                        List<string> strProperty = new List<string>();
                        strProperty.Add(fieldInfo.Name);
                        strProperty.Add(propValue);
                        listStr.Add(strProperty);
                    }
                }
            }
            return listStr;
        }

        public static bool IsCoCo80XSeriesDevice(ulong serialNumber)
        {
            // Serial numbers are decoded as (sn - 20000) / 32 with integer division; for example,
            // 4,180,000 gives 130000 and counts as CoCo80X series. Values above Int32.MaxValue
            // make Convert.ToInt32 throw OverflowException.
            int devTypeCode = (Convert.ToInt32(serialNumber) - 20000) / 32;
            return (devTypeCode >= 130000 && devTypeCode <= 139999);
        }

        public static bool IsCoCo90XDevice(ulong serialNumber) 
        {
            // Uses the same decoding. The range 134000 to 135999 lies inside the CoCo80X range, so
            // 20000 + 32 × 134000 = 4,308,000 satisfies both checks.
            int devTypeCode = (Convert.ToInt32(serialNumber) - 20000) / 32;
            return (devTypeCode >= 134000 && devTypeCode <= 135999);
        }

        /// <summary>
        /// Formats fValue to a given number of significant digits and pads the trailing zeros that
        /// G formatting drops. Non-positive digits gives plain ToString, and zero uses fixed-point,
        /// so 0 with 4 digits gives "0.0000".
        /// </summary>
        public static string GetValidValues(float fValue, int digits)
        {
            var strDot = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (digits <= 0)
            {
                return fValue.ToString();
            }
            var strFormatter = "";
            if (fValue == 0)
            {
                strFormatter = "F" + digits.ToString();
                return fValue.ToString(strFormatter);
            }
            string strValue = fValue.ToString();
            int valueStart = -1;
            // valueStart is the index of the first character that is neither '0' nor the decimal
            // separator; in "0.05" that is 3. A minus sign also counts as that first character, so
            // "-3" starts at 0.
            for (int i = 0; i < strValue.Length; i++)
            {
                if ((strValue[i] != '0') && (strValue[i] != strDot[0]))
                {
                    valueStart = i;
                    break;
                }
            }
            strFormatter = "G" + digits.ToString();
            if (valueStart < 0)
            {
                return fValue.ToString(strFormatter);
            }
            var strRet = fValue.ToString(strFormatter);
            var retLen = strRet.Length;
            // decimals is digits minus the number of characters from valueStart to the end of the
            // G output, and that many zeros are appended, adding a separator if none is present.
            // With 4 digits, 10 gives "10" with valueStart 0, so two zeros and a separator make
            // "10.00"; 0.05 gives "0.05" with valueStart 3, so three zeros make "0.05000".
            var decimals = digits - (retLen - valueStart);
            if (decimals > 0)
            {
                if (strRet.IndexOf(strDot) < 0)
                {
                    strRet += strDot;
                }
                for (int i = 0; i < decimals; i++)
                {
                    strRet += "0";
                }
            }
            return strRet;
        }

        public static List<string> GetSignalNVHParameter(ISignal sig, string parameterKey)
        {
            List<String> list = new List<string>();
            if (sig != null && !string.IsNullOrEmpty(parameterKey))
            {
                // Returns the two-item list [type, value] for a parameter with a non-empty string
                // value, and an empty list otherwise; a null signal or an empty key also gives an
                // empty list.
                var value = sig.GetParameter<string>(parameterKey);
                string type = sig.GetParameterType(parameterKey);
                if (!string.IsNullOrEmpty(value))
                {
                    list.Add(type);
                    list.Add(value);
                }
            }
            return list;
        }
        public static List<List<string>> GetSignalProfileOrLimit(ISignal sig, string parameterKey)
        {
            List<List<String>> list = new List<List<string>>();
            if (sig != null && !string.IsNullOrEmpty(parameterKey))
            {
                var value = sig.GetParameter<string>(parameterKey);
                if (!string.IsNullOrEmpty(value))
                {
                    // The profile is stored as JSON. Each element gives one six-column row:
                    // frequency, profile, high abort, high alarm, low alarm and low abort. JSON
                    // that cannot be parsed deserializes to null, which ?? turns into no rows.
                    if (parameterKey == NVHParameterSet.PARA_CI_TEST_PROFILE)
                    {
                        var profile = Utility.JsonDeserialize<List<ProfileElemDsp>>(value);
                        foreach (var item in profile ?? new List<ProfileElemDsp>())
                        {
                            var info = new List<String>()
                            {
                                item.fFreq.ToString(),
                                item.fProfile.ToString(),
                                item.fHighAbort.ToString(),
                                item.fHighAlarm.ToString(),
                                item.fLowAlarm.ToString(),
                                item.fLowAbort.ToString()
                            };
                            list.Add(info);
                        }
                    }
                    else if (parameterKey == NVHParameterSet.PARA_CI_TEST_ABORT_LIMIT ||
                        parameterKey == NVHParameterSet.PARA_CI_TEST_ALARM_LIMIT ||
                        parameterKey == NVHParameterSet.PARA_CI_TEST_NOTCH_LIMIT)
                    {
                        // Limits are stored as JSON keyed by channel name and kept sorted by key.
                        // Each channel adds a one-column row with its name, then one [frequency,
                        // value] row per segment start, and a closing row with the last segment's
                        // end point. Three segments therefore give a name row, three start rows
                        // and one end row; a channel with no segments gives only its name row.
                        var limit = Utility.JsonDeserialize<SortedList<string, List<SpiderChannelLimitElem>>>(value);
                        foreach (KeyValuePair<string, List<SpiderChannelLimitElem>> item in limit ?? new SortedList<string, List<SpiderChannelLimitElem>>())
                        {
                            List<string> chn = new List<string>();
                            chn.Add(item.Key);
                            list.Add(chn);
                            for (int i = 0; i < item.Value.Count; i++)
                            {
                                var infoStart = new List<String>()
                                {
                                    item.Value[i].fStartFreq.ToString(),
                                    item.Value[i].fStartVal.ToString()
                                };
                                list.Add(infoStart);
                                if ((i + 1) == item.Value.Count)
                                {
                                    var infoEnd = new List<String>()
                                    {
                                        item.Value[i].fEndFreq.ToString(),
                                        item.Value[i].fEndVal.ToString()
                                    };
                                    list.Add(infoEnd);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns [source name, channel name, recording name, signal name] rows from the
        /// measurement's signal map, and sets sigMapCount to the number of map sources. A recording
        /// that is not ODS NVH gives an empty list and 0.
        /// </summary>
        public static List<List<string>> GetMergeInfo(IRecording rec, out int sigMapCount)
        {
            List<List<String>> list = new List<List<string>>();
            sigMapCount = 0;
            var odsRec = rec as ODSNVHATFXMLRecording;
            if (odsRec != null)
            {
                var measure = odsRec.ODSInstance.Measurement as NVHMeasurement;
                var recProperty = rec.RecordingProperty;
                sigMapCount = measure.SigMap_SrcName.Count;
            
                if (sigMapCount > 0)
                {
                    if (!(rec is ODSNVHATFXMLRecording)) return null;
                    var odsNvhRec = (rec as ODSNVHATFXMLRecording);
                    if (odsNvhRec.ODSInstance.Measurement as NVHMeasurement == null)
                        return null;
                    var measurePart = odsNvhRec.ODSInstance.Measurement as NVHMeasurement;

                    if (sigMapCount == 0)
                    {
                        for (int i = 0; i < rec.Signals.Count; i++)
                        {
                            List<string> info = new List<string>();
                            info.Add("");
                            info.Add("");
                            info.Add(recProperty.RecordingName);
                            info.Add(rec.Signals[i].Properties.SignalName);
                            list.Add(info);
                        }
                    }
                    else
                    {
                        var index = 0;
                        // SigMap_ChCount[i] is the number of channels from source i. Channel names
                        // and signals are flat lists, so index is the running offset into both.
                        // For example, counts 2 and 3 give rows for entries 0 and 1 under source 0
                        // and entries 2 to 4 under source 1, so both lists need at least 5
                        // entries.
                        for (int i = 0; i < sigMapCount; i++)
                        {
                            int count = Convert.ToInt32(measurePart.SigMap_ChCount[i]);
                            for (int j = 0; j < count; j++)
                            {
                                List<string> info = new List<string>();
                                info.Add(measurePart.SigMap_SrcName[i]);
                                info.Add(measurePart.SigMap_ChName[j + index]);
                                info.Add(recProperty.RecordingName);
                                info.Add(rec.Signals[j + index].Properties.SignalName);
                                list.Add(info);
                            }
                            index += count;
                        }
                    }
                }
            }
            return list;
        }

        public static List<String> GetListOfSpectrumTypes(ISignal signal)
        {
            List<String> strs = new List<string>();
            // The offered scaling names depend on the recording and signal: a Sine recording gets
            // three, a tached spectrum two, Spectrum, Spectrummatrix and FRF signals all eight,
            // PSD two, order signals six, and any other type none. Names are picked by index from
            // spectrumScalingTypeNames, using the index-to-enum pairing fixed in GetSpectrumType.
            if (signal.Recording.RecordingProperty.MeasurementType == MeasurementConfigType.Sine)
            {
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[2]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[1]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[6]);
                return strs;
            }
            if (signal.Properties.MeasurementType == MeasurementConfigType.Tached &&
            signal.Properties.NvhType == _NVHType.Spectrum)
            {
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[3]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[7]);
                return strs;
            }
            if (signal.Properties.NvhType == _NVHType.Spectrum ||
                signal.Properties.NvhType == _NVHType.Spectrummatrix || signal.Properties.NvhType == _NVHType.FRF)
            {
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[0]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[2]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[1]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[6]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[4]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[3]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[5]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[7]);
            }
            else if (signal.Properties.NvhType == _NVHType.Psd)
            {
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[0]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[2]);
            }
            else if (signal.Properties.NvhType == _NVHType.Order)
            {
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[0]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[2]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[1]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[6]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[5]);
                strs.Add(ConstantEnumList.spectrumScalingTypeNames[7]);
            }
            return strs;
        }

        public static _SpectrumScalingType GetSpectrumType(string spectrumType)
        {
            // A reverse lookup by index into spectrumScalingTypeNames: 0 DB, 1 RMS, 2 PEAK, 3
            // SORTED_PEAK, 4 POWER_SPECTRUM, 5 PSD, 6 LINEAR_SPECTRUM, 7 ESD. The comparison is
            // exact and case-sensitive, and an unknown or null name gives DB.
            // GetSpectrumTypeString must keep the same pairing for round trips to work.
            if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[0])
            {
                return _SpectrumScalingType.DB;
            }
            else if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[2])
            {
                return _SpectrumScalingType.PEAK;
            }
            else if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[1])
            {
                return _SpectrumScalingType.RMS;
            }
            else if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[6])
            {
                return _SpectrumScalingType.LINEAR_SPECTRUM;
            }
            else if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[4])
            {
                return _SpectrumScalingType.POWER_SPECTRUM;
            }
            else if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[3])
            {
                return _SpectrumScalingType.SORTED_PEAK;
            }
            else if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[5])
            {
                return _SpectrumScalingType.PSD;
            }
            else if (spectrumType == ConstantEnumList.spectrumScalingTypeNames[7])
            {
                return _SpectrumScalingType.ESD;
            }
            else return _SpectrumScalingType.DB;
        }

        public static string GetSpectrumTypeString(_SpectrumScalingType spectrumType)
        {
            // The inverse of GetSpectrumType, with the same index pairing. Any enum value outside
            // the eight listed returns the name at index 0.
            if (spectrumType == _SpectrumScalingType.DB)
            {
                return ConstantEnumList.spectrumScalingTypeNames[0];
            }
            else if (spectrumType == _SpectrumScalingType.PEAK)
            {
                return ConstantEnumList.spectrumScalingTypeNames[2];
            }
            else if (spectrumType == _SpectrumScalingType.RMS)
            {
                return ConstantEnumList.spectrumScalingTypeNames[1];
            }
            else if (spectrumType == _SpectrumScalingType.LINEAR_SPECTRUM)
            {
                return ConstantEnumList.spectrumScalingTypeNames[6];
            }
            else if (spectrumType == _SpectrumScalingType.POWER_SPECTRUM)
            {
                return ConstantEnumList.spectrumScalingTypeNames[4];
            }
            else if (spectrumType == _SpectrumScalingType.SORTED_PEAK)
            {
                return ConstantEnumList.spectrumScalingTypeNames[3];
            }
            else if (spectrumType == _SpectrumScalingType.PSD)
            {
                return ConstantEnumList.spectrumScalingTypeNames[5];
            }
            else if (spectrumType == _SpectrumScalingType.ESD)
            {
                return ConstantEnumList.spectrumScalingTypeNames[7];
            }
            else return ConstantEnumList.spectrumScalingTypeNames[0];
        }

        public static string[] GetSignalQuantityEngiUnitStrings(ISignal signal)
        {
            // Chooses the unit list for the signal's quantity name. "Dynamic Strain" and "Strain"
            // share one list, "MASS" and "Mass" share another, and "Percentage" maps to the
            // SweptTHD list. An unknown quantity returns null, so callers must check for it.
            var quantity = signal.GetQuantity(1);
            switch (quantity)
            {
                case "Acceleration":
                    return AccelerationUnitEnumString.ArrayString;
                case "Displacement":
                    return DisplacementUnitEnumString.ArrayString;
                case "Velocity":
                    return VelocityUnitEnumString.ArrayString;
                case "Pressure":
                    return PressureUnitEnumString.ArrayString;
                case "Humidity":
                    return HumidityUnitEnumString.ArrayString;
                case "Force":
                    return ForceUnitEnumString.ArrayString;
                case "Angle":
                    return AngleUnitEnumString.ArrayString;
                case "Tacho":
                    return TachoUnitEnumString.ArrayString;
                case "Order":
                    return OrderUnitEnumString.ArrayString;
                case "Sound Pressure":
                    return SoundPressureUnitEnumString.ArrayString;
                case "Dynamic Strain":
                    return StrainUnitEnumString.ArrayString;
                case "Voltage":
                    return VoltageUnitEnumString.ArrayString;
                case "Current":
                    return CurrentUnitEnumString.ArrayString;
                case "Time":
                    return TimeUnitEnumString.ArrayString;
                case "MASS":
                case "Mass":
                    return MASSUnitEnumString.ArrayString;
                case "Moment":
                    return MomentUnitEnumString.ArrayString;
                case "Strain":
                    return StrainUnitEnumString.ArrayString;
                case "Resistance":
                    return ResistanceUnitEnumString.ArrayString;
                case "Frequency":
                    return FrequencyUnitEnumString.ArrayString;
                case "Percentage":
                    return SweptTHDUnitEnumString.ArrayString;
                case "Angular Velocity":
                    return AngularVelocityUnitEnumString.ArrayString;
                case "Angular Acceleration":
                    return AngularAccelerationUnitEnumString.ArrayString;
                case "Temperature":
                    return TemperatureUnitEnumString.ArrayString;
            }
            return null;
        }

        public static string GetChannelOverload(IRecording rec)
        {
            string str = "";
            var odsRec = rec as ODSNVHATFXMLRecording;
            if (odsRec != null)
            {
                // Overload flags are matched to signals by position, flag i with Signals[i]. The
                // names of flagged channels are joined with ", ", for example "Ch1, Ch3". "None"
                // is returned when no channel is flagged or the recording is not ODS NVH.
                var measure = odsRec.Measurement as NVHMeasurement;
                for (var i = 0; i < measure.Channel_Overload.Count; ++i)
                {
                    var isOverloaded = measure.Channel_Overload[i];
                    var chName = odsRec.Signals[i].Name;
                    if (isOverloaded)
                    {
                        if (str != "") str += ", ";
                        str += chName;
                    }
                }
            }
            if (str == "") str = "None";
            return str;
        }

        public static UInt64[][] ReadTimeStampData(ISignal signal, int startIndex, int endIndex = -1)
        {
            // Only TimeStampDataSignal instances are read. endIndex -1 selects the one-index
            // GetFrame overload; any other value passes both indices.
            if (!(signal is TimeStampDataSignal)) return null;
            if (endIndex != -1)
            {
                return signal.GetFrame<UInt64>(startIndex, endIndex);
            }
            else
            {
                return signal.GetFrame<UInt64>(startIndex);
            }
        }

        public static UInt64[][] ReadTimeStampData(IRecording rec, int startIndex, int endIndex = -1)
        {
            // Reads from the recording's first signal, so the recording needs at least one signal.
            var signal = rec.Signals[0];
            return ReadTimeStampData(signal, startIndex, endIndex);
        }

        public static List<DateTimeNano> ReadTimeStampDataUTCFormat(out UInt64[] frame, ISignal signal, int startIndex, int endIndex = -1)
        {
            // frame starts as an empty array, so the out parameter is set even when null is
            // returned.
            frame = new UInt64[0];
            if (!(signal is TimeStampDataSignal)) return null;
            var strs = new List<DateTimeNano>();
            var datetime = signal.Properties.GeneratedTime;
            // GeneratedTime is shifted back by the local UTC offset in force at that time. Ticks *
            // 100 converts 100 ns ticks to nanoseconds, so an offset of +8 h becomes
            // -28,800,000,000,000 ns.
            datetime = datetime.AddNanoSeconds(-(TimeZone.CurrentTimeZone.GetUtcOffset(datetime._DateTime).Ticks * 100));
            UInt64[][] values;
            if (endIndex != -1)
            {
                values = signal.GetFrame<UInt64>(startIndex, endIndex);
            }
            else
            {
                values = signal.GetFrame<UInt64>(startIndex);
            }
            if (values == null)
                return null;
            // values[1] holds nanosecond offsets, each added to the shifted GeneratedTime to give
            // one DateTimeNano, and values[0] is handed back through frame, so the two outputs
            // line up by index. For example, offsets 0 and 1,000,000 give two times 1 ms apart.
            for (var i = 0; i < values[1].Length; i++)
            {
                var datetimeItem = datetime.AddNanoSeconds((Int64)values[1][i]);
                strs.Add(datetimeItem);
            }
            frame = values[0];
            return strs;
        }
        public static List<DateTimeNano> ReadTimeStampDataUTCFormat(out UInt64[] frame, IRecording rec, int startIndex, int endIndex = -1)
        {
            var signal = rec.Signals[0];
            return ReadTimeStampDataUTCFormat(out frame, signal, startIndex, endIndex);
        }

        public static void GenerateTSDATFile(IRecording rec)
        {
            // The .tsdat file sits next to the recording with the same base name. If one already
            // exists, it is kept as is and nothing is written.
            string tsdataPath = Path.ChangeExtension(rec.RecordingProperty.RecordingPath, "tsdat");
            if (File.Exists(tsdataPath))
            {
                return;
            }
            FileStream fs = null;
            BinaryWriter bw = null;
            try
            {
                fs = new FileStream(tsdataPath, FileMode.Create, FileAccess.Write);
                bw = new BinaryWriter(fs);
                TimeStampReader.WriteTsdatheader(rec, bw);
                // After the header, each frame is written by sample range: frame i covers i ×
                // FrameSize through (i + 1) × FrameSize - 1. With FrameSize 1024, frame 0 covers 0
                // to 1023 and frame 1 covers 1024 to 2047.
                var count = rec.Signals[0].FrameCount;
                for (UInt64 i = 0; i < count; i++)
                {
                    TimeStampReader.GetFrameDataUseTimeStamp(rec.Signals[0], i * rec.Signals[0].FrameSize, (i + 1) * rec.Signals[0].FrameSize - 1, bw);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
                if (bw != null)
                {
                    bw.Close();
                    bw.Dispose();
                }
                if (fs != null)
                {
                    fs.Close();
                    // Closing also happens in finally, so this path disposes the objects twice;
                    // the error is logged and the partial .tsdat file is removed.
                    fs.Dispose();
                }
                DeleteFileEx(tsdataPath);
            }
            finally
            {
                if (bw != null)
                {
                    bw.Close();
                    bw.Dispose();
                }
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

        public static void GenerateSatelliteStatusFile(string recordingPath, bool useUTC)
        {
            // Passes the path and useUTC straight through to TimeStampReader.
            TimeStampReader.GenerateSatelliteStatusfile(recordingPath, useUTC);
        }
        public static void GenerateTSandTSDATCompareFile(ISignal signal, string recordingPath, bool useUTC)
        {
            // The compare file is produced only when TimeStampReader.Match accepts this path and
            // signal together; otherwise nothing happens.
            if (TimeStampReader.Match(recordingPath, signal))
                TimeStampReader.GenerateTSandTSDATComparefile(signal, recordingPath, useUTC);
        }
        public static UInt64[][] GetTSDATatPoint(IRecording rec, int startindex, int endindex = -1)
        {
            if (!(rec is ODSATFXMLRecording)) return null;
#pragma warning disable CS0219 // Variable is assigned but its value is never used
            UInt64[] values = null;
#pragma warning restore CS0219 // Variable is assigned but its value is never used
            // endindex -1 selects a single sample, with end equal to start. max is the last sample
            // index, FrameCount × FrameSize - 1, so 10 frames of 100 samples allow indices 0 to
            // 999. A range past max, or one ending before its start, gives null, and a negative
            // startindex becomes a huge unsigned value that the max test rejects.
            var start = (UInt64)startindex;
            UInt64 end = 0;
            if (endindex != -1) end = (UInt64)endindex;
            else end = start;
            var max = rec.Signals[0].FrameCount * rec.Signals[0].FrameSize - 1;
            if ((start > max || end > max)) return null;
            if (startindex < -1 || (endindex != -1 && endindex < startindex)) return null;
            if (endindex != -1)
            {
                values = TimeStampReader.GetNanoXDataUseTimeStamp(rec.Signals[0], start, end);
            }
            else
            {
                values = TimeStampReader.GetNanoXDataUseTimeStamp(rec.Signals[0], start, end);
            }
            // Returns two rows of equal length: row 0 holds consecutive sample indices starting at
            // start, and row 1 the values TimeStampReader returned. For example, start 10 with
            // three values gives indices 10, 11 and 12.
            var retVals = new UInt64[2][];
            retVals[0] = new UInt64[values.Length];
            retVals[1] = new UInt64[values.Length];

            var k = start;
            for (int i = 0; i < values.Length; i++)
            {
                retVals[0][i] = k;
                k++;
            }
            retVals[1] = values;
            return retVals;
        }

        public static List<DateTimeNano> GetTSDATatPointUTCFormat(out UInt64[] frame, IRecording rec, int startindex, int endindex = -1)
        {
            var values = GetTSDATatPoint(rec, startindex, endindex);
            frame = new UInt64[0];
            if (values == null) return null;
            var signal = rec.Signals[0];
            var strs = new List<DateTimeNano>();
            var datetime = signal.Properties.GeneratedTime;
            // Applies the same UTC shift as ReadTimeStampDataUTCFormat, then adds each value in
            // row 1 as nanoseconds. Row 0, the sample indices, goes out through frame.
            datetime = datetime.AddNanoSeconds(-(TimeZone.CurrentTimeZone.GetUtcOffset(datetime._DateTime).Ticks * 100));
            for (var i = 0; i < values[1].Length; i++)
            {
                var datetimeItem = datetime.AddNanoSeconds((Int64)values[1][i]);
                strs.Add(datetimeItem);
            }
            frame = values[0];
            return strs;

        }
        public static int DoesTSHaveLostSegments(string tsfilepath)
        {
            int index;
            // Returns only the index that TimeStampReader reports through its out parameter, using
            // a 60-second tolerance.
            TimeStampReader.HaveLostsegments(tsfilepath, 60, out index);
            return index;
        }

        public static double[][] GetTSFrameData(out List<int> index, out List<string> insertStrings, ISignal signal, int frameIndex)
        {
            index = new List<int>();
            insertStrings = new List<String>();
            if (!(signal is TimeStampSignal)) return null;
            var path = signal.Recording.RecordingProperty.RecordingPath;
            // TimeStampReader keeps a shared dictionary of prepared time-stamp data. If no entry's
            // recording path equals this signal's path, the .atfx file with the same base name is
            // opened and its first signal is prepared before the frame is read; if that open
            // fails, the step is skipped silently.
            var ts = TimeStampReader.TimeStampDic.FirstOrDefault(p => p.Value.RecordingProperty.RecordingPath.Equals(path));
            if (ts.Key == null || ts.Value == null)
            {
                var odsPath = Path.ChangeExtension(path, "atfx");
                IRecording tsODSRecording;
                if (RecordingManager.Manager.OpenRecording(odsPath, out tsODSRecording))
                {
                    TimeStampReader.PrePareTimeStampFie(tsODSRecording.Signals[0]);
                }
            }

            // Besides the requested frame, index and insertStrings receive the marker positions
            // and texts from IsGPSLost, as two parallel lists.
            var frame = signal.GetFrame(frameIndex);
            var retDic = IsGPSLost(signal);
            foreach (var item in retDic)
            {
                index.Add(item.Key);
                insertStrings.Add(item.Value);
            }
            return frame;
        }

        private static Dictionary<int, string> IsGPSLost(ISignal signal)
        {
            // Markers are always computed from frame 0, whose row 0 is the time axis compared
            // below.
            var v = signal.GetFrame(0);
            int markerCount = 0;
            Dictionary<int, string> retDic = new Dictionary<int, string>();
            if (signal is TimeStampSignal)
            {
                int toleranceSecond = 60; // GPS lost tolerance second
                // The 60-second tolerance is converted to the display time unit by dividing by the
                // time factor. When times are shown as absolute HH:MM:SS, it is further turned
                // into days through TimeSpan ticks (seconds × 10^7); with a factor of 1, 60 s
                // becomes 600,000,000 ticks, about 0.000694 days.
                var Tolerance = toleranceSecond / SensitivityController.GetTimeFactor();
                if (TimeFormatSetting.Current.DisplayInHHMMSS)
                {
                    if (TimeFormatSetting.Current.IsAbsolute)
                    {
                        TimeSpan ts = new TimeSpan((Int64)(Tolerance * Math.Pow(10, 7)));
                        Tolerance = ts.TotalDays;
                    }
                }
                // The loop runs one step past the last sample. i == 0 checks for loss before the
                // data, i == Length checks for loss after it, and every other i compares the gap
                // from the previous time with Tolerance.
                for (int i = 0; i <= v[0].Length; i++)
                {
                    if (i == 0)
                    {
                        if (TimeStampReader.IsGPSLostInFront(signal, toleranceSecond))
                        {
                            retDic.Add(0, "**** TS lost ****");
                            markerCount++;
                        }
                    }
                    else if (i == v[0].Length)
                    {
                        // if it's the last frame, the following doesn't work.
                        if (TimeStampReader.IsGPSLostInLast(signal, toleranceSecond))
                        {
                            retDic.Add(i + markerCount, "**** TS lost ****");
                            markerCount++;
                        }
                    }
                    else
                    {
                        if (v[0][i] - v[0][i - 1] >= Tolerance)
                        {
                            // Keys are shifted by the number of markers already added, so they are
                            // positions in the list after insertion. Gaps before samples 3 and 7,
                            // with no loss at the front, give keys 3 and 8.
                            retDic.Add(i + markerCount, "**** TS lost ****");
                            markerCount++;
                        }
                    }
                }
            }
            return retDic;
        }

        public static void OpenFile(string fileName)
        {
            if (null == fileName) return;
            string path = fileName;
            try
            {
                // Opens the file with its associated program. If that fails, Explorer opens the
                // containing folder with the file selected on Windows; elsewhere it is only logged.
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            //if failed to open file, open the directory and select it
            catch (Exception e)
            {
                Log(e);
                if (OperatingSystem.IsWindows())
                    Process.Start("Explorer.exe", "/select," + path);
            }
        }
    }
}
