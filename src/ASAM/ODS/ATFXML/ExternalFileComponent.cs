/*
 * Represents one binary file of an ATFX storage component. It keeps the component identifier and
 * file path for XML and performs the raw reads and writes of float and double point data. One
 * lazily opened FileStream is shared by the read methods and Save. Whichever call opens the stream
 * first fixes its mode, read-only for reads or write-only on a newly created file for Save, until
 * CloseFileHandles or Dispose closes it. Read methods serialize on a per-instance lock, and the
 * block readers also lock a process-wide dictionary of reusable byte buffers. The FileName setter
 * records whether the volume is NTFS, which CanWrite uses to keep other volumes below the FAT32
 * size limit.
 */
using System;
using System.Xml;
using Common;
using System.IO;
using System.Diagnostics;
using ASAM.ODS.BaseModel;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Common.Spider;

namespace ASAM.ODS.ATFXML
{
	///<summary>
	///ExternalFileComponent
	///外部文件组件，外部文件是外部存储的文件，包含一个或者多个二进制的文件组件
	///一个外部表是一个二进制文件和一个本地列的集合。
	///外部文件组件对应着storages/urls/urlComponent节点
	///<urlComponent id="MDAFX_MDAList_eng$blob/_urlComponent" identifier="blob">
	///		<filename>0A800001_81FA_11d3_AC_82_00_10_C64834_4.bin</filename>
	///</urlComponent>
	///</summary>
	public class ExternalFileComponent : IXmlSerializer, IDisposable
	{
		#region 字段
		/// <summary>
		/// Opened on demand by the first read or Save and reset to null by CloseFileHandles; Offset
		/// reports its position.
		/// </summary>
		protected FileStream fileStream;
		protected BinaryWriter bwWriter;
		protected BinaryReader bwReader;
		private string identifier = string.Empty;
		private string fileName = string.Empty;
		private ulong refID;
		private string driverType;
		/// <summary>
		/// Set only by the FileName setter and false until then, which makes CanWrite apply the
		/// FAT32 check.
		/// </summary>
		private bool isNTFS;
		/// <summary>
		/// Per-instance lock taken by every read method; both block readers take it before
		/// dicReadBuffers, in the same order, so they cannot deadlock each other.
		/// </summary>
		private object lockObj;
		private static readonly string DT_NTFS;	
		private static readonly long FAT32_LIMIT;	
		/// <summary>
		/// Shared across all instances and keyed by byte size. Each buffer is allocated once per
		/// distinct size and kept for the life of the process. Readers lock the dictionary itself
		/// while they fill and decode a buffer.
		/// </summary>
		private static Dictionary<long, byte[]> dicReadBuffers;
		#endregion

		#region 构造函数
		/// <summary>
		/// 一个ATFX文件可以对应着多内部文件，我们需要通过id能够引用这些文件。
		/// </summary>
		public ExternalFileComponent()
		{
			this.lockObj = new object();
		}

		static ExternalFileComponent()
		{
			DT_NTFS = "NTFS";
			// 2^32 - 1 bytes, the largest file size FAT32 allows.
			FAT32_LIMIT = 4294967296L - 1;
			dicReadBuffers = new Dictionary<long, byte[]>();
		}
		#endregion

		#region 属性及索引
		/// <summary>
		/// 组件的标志。
		/// </summary>
		public string Identifier
		{
			get { return this.identifier; }
			set { this.identifier = value; }
		}
		/// <summary>
		/// Url路径下文件名名。
		/// </summary>
		public string FileName
		{
			get 
			{
				return this.fileName; 
			}
			set 
			{
				//two special equations.
				//driver#path ==> driver:/path
				//host#path ==> //host/path
				if (string.IsNullOrEmpty(value))
					return;
				// Values longer than three characters keep their first two characters, and every
				// later colon is replaced by a space, so a drive prefix survives: d:\data\a:b.bin
				// becomes d:\data\a b.bin.
				if (value.Length > 3)
				{
					string head = value.Substring(0, 2);
					string tail = value.Substring(2, value.Length - 2);
					tail = tail.Replace(':', ' ');
					this.fileName = head + tail;
				}
				else
					this.fileName = value;
				//根据编程接口的规范，文件路径的统一格式是指向本地磁盘名，如：d:\data\1.dat
				//特别注意：UNC格式是错误的，如：\\server_name\folder_name\1.dat,2006年4月7日
				//发现url的格式是site::Volume！
				//在某些时候为了兼容UNC格式我们需要处理一下。
				if (this.fileName.StartsWith("\\"))
				{
					this.isNTFS = false;
				}
				else
				{
					DriveInfo driver = new DriveInfo(Directory.GetDirectoryRoot(this.fileName));
					this.driverType = driver.DriveFormat;
					this.isNTFS = this.driverType == ExternalFileComponent.DT_NTFS;
				}
			}
		}
		
		public ulong RefID
		{
			get 
			{ 
				return this.refID;
			}
			set 
			{
				this.refID = value;
			}
		}

		public long Offset
		{
			get
			{
				// 0 when no stream is open, which CanWrite treats as an empty file.
				if (this.fileStream == null)
					return 0;
				return this.fileStream.Position;
			}
		}
		#endregion

		#region 公共函数

		public bool CanWrite(long dataLength,TypeSpec dataFormat)
		{
			// NTFS volumes and empty files always pass. Otherwise Float32 and Integer32 count 4
			// bytes per point, Double counts 8 and any other type 1. Example: at offset
			// 4,294,000,000, writing 1,000 Float32 points needs 4,000 bytes and ends at
			// 4,294,004,000, below 4,294,967,295, so the result is true.
			if (this.isNTFS)
			{
				return true;
			}
			else
			{
				if (this.Offset == 0)
				{
					return true;
				}
				long bytesCount = dataLength;
				if (dataFormat == TypeSpec.Float32 || dataFormat == TypeSpec.Integer32)
				{
					bytesCount *= 4;
				}
				else if (dataFormat == TypeSpec.Double)
				{
					bytesCount *= 8;
				}
				return ExternalFileComponent.FAT32_LIMIT> this.Offset + bytesCount;
			}
		}

		/// <summary>
		/// 保存ExternalFileComponent到node节点
		/// </summary>
		/// <param name="node"></param>
		public void SaveToXML(XmlNode node)
		{
			Utils.AddChild(node, CommonConstant.identifier, identifier,false);

			// Only the file name part is written; LoadFromXML rebuilds the full path from the ATFX
			// file's own location.
			string tempFileName = Path.GetFileName(this.fileName);
			
			Utils.AddChild(node, CommonConstant.filename, tempFileName, false);
		}


		public void LoadFromXML(XmlNode node)
		{
			// The name is read into the field directly, so the FileName setter's colon handling
			// and NTFS check do not run for loaded components.
			Utils.ReadChild<string>(node, CommonConstant.identifier,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.identifier);			
			Utils.ReadChild<string>(node, CommonConstant.filename,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fileName);
			string fileURL = node.OwnerDocument.BaseURI;
			if (fileURL.Substring(7, 1) == "/")
			{
				//文件在本地e:/2006.3.21mea/mea.atfx
				fileURL = fileURL.Remove(0, 8);
							
			}
			else
			{
				//文件在网络上
				fileURL = fileURL.Remove(0, 5);

				// When four groups of one to three digits start right after the leading //, the
				// host is an address and is left as is. Otherwise every occurrence of the server
				// name in the path is replaced by its upper-case form, so //srv/share/a.atfx
				// becomes //SRV/share/a.atfx.
				Match m = Regex.Match(fileURL, @"\d{1,3}.\d{1,3}.\d{1,3}.\d{1,3}");
				if (m.Success && fileURL.IndexOf(m.ToString())==2)
				{
					//使用IP的URL
				}
				else
				{
					//使用机器名的URL
					string servername = fileURL.Substring(2, fileURL.IndexOf("/", 2) - 2);
					fileURL = fileURL.Replace(servername, servername.ToUpper());
				}				
			}

			fileURL = fileURL.Replace('/', Path.DirectorySeparatorChar);
			
			// The component name is joined to the ATFX folder and both are resolved with
			// Path.GetFullPath. The resolved file must start with the resolved folder plus a
			// separator, compared without case, so a name such as ..\other.bin is rejected with
			// InvalidDataException.
			string baseDirectory = Path.GetDirectoryName(fileURL);
			string combinedName = baseDirectory + Path.DirectorySeparatorChar + this.fileName;
			string fullBase = Path.GetFullPath(baseDirectory);
			if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				fullBase += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(combinedName);
			if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException("The component file name must refer to a file inside the folder of the ATFX file.");
			}
			this.fileName = combinedName;
		}

		public void Export2DSPFormat(ref int offset, byte[] dspModule)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void UpdateDSPFormat(ref int offset, byte[] dspModule)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void ImportFormDSPFormat(ref int offset, byte[] dspModule)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion	

		#region 文件操作
		public float[] ReadDatasEx(long startOffset, long readPointCount, TypeSpec typeSpec)
		{
			// Reads readPointCount values from the absolute byte startOffset and returns null when
			// the file is missing, when startOffset is at or past the end, or when anything
			// throws. Float32 reads 4 bytes per point. Every other type sizes the buffer at 8
			// bytes per point, but only Double is decoded, so other types return an array of
			// zeros.
			lock(lockObj)
			lock (dicReadBuffers)
			{
				try
				{
					if (fileStream == null)
					{
						if (!File.Exists(this.fileName))
						{
							return null;
                        }
                        fileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
						bwReader = new BinaryReader(fileStream);
                    }
                    if (fileStream != null)
                    {
                        fileStream.Seek(startOffset, SeekOrigin.Begin);
                    }
                    if (fileStream.Position >= fileStream.Length)
					{
						return null;
					}
					float[] values = new float[readPointCount];
					// Example: 100 Float32 points need a 400-byte buffer; if only 240 bytes
					// remain, 60 values are decoded and the last 40 stay 0.
					long reqBufferSize = typeSpec == TypeSpec.Float32 ? readPointCount * 4 : readPointCount * 8;
					if (typeSpec == TypeSpec.Float32)
					{
						byte[] bufferBytes;
						// Buffers are reused by size across all instances, which is why the shared
						// dictionary stays locked until decoding ends.
						if (!dicReadBuffers.TryGetValue(reqBufferSize, out bufferBytes))
						{
							bufferBytes = new byte[reqBufferSize];
							dicReadBuffers[reqBufferSize] = bufferBytes;
						}
						// Only the bytes actually read are decoded. Near the end of the file the
						// remaining points stay zero.
						int readBytes = fileStream.Read(bufferBytes, 0, bufferBytes.Length);
						for (int i = 0, j = 0; i < readPointCount && j + 4 <= readBytes; j += 4, i++)
						{
							values[i] = BitConverter.ToSingle(bufferBytes, j);
						}
					}
					else if (typeSpec == TypeSpec.Double)
					{
						byte[] bufferBytes;
						if (!dicReadBuffers.TryGetValue(reqBufferSize, out bufferBytes))
						{
							bufferBytes = new byte[reqBufferSize];
							dicReadBuffers[reqBufferSize] = bufferBytes;
						}
						int readBytes = fileStream.Read(bufferBytes, 0, bufferBytes.Length);
						for (int i = 0, j = 0; i < readPointCount && j + 8 <= readBytes; j += 8, i++)
						{
							values[i] = (float)BitConverter.ToDouble(bufferBytes, j);
						}
					}
					return values;
				}
				catch
				{
					return null;
				}
			}
		}

		public float[] ReadDatasEx_CRC(long startOffset, long readPointCount, TypeSpec typeSpec,bool isclip)
		{
			// Performs the same block read as ReadDatasEx, then reads and discards 4 more bytes,
			// and another 4 when isclip is true. The discarded bytes only move the stream
			// position, because the next call to this method or ReadDatasEx seeks again.
			lock (lockObj)
			lock (dicReadBuffers)
			{
				try
				{
					if (fileStream == null)
					{
						if (!File.Exists(this.fileName))
						{
							return null;
						}
                        fileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
						bwReader = new BinaryReader(fileStream);
					}
                    if (fileStream != null)
                    {
                        fileStream.Seek(startOffset, SeekOrigin.Begin);
                    }
                    if (fileStream.Position >= fileStream.Length)
					{
						return null;
					}
					float[] values = new float[readPointCount];
					long reqBufferSize = typeSpec == TypeSpec.Float32 ? readPointCount * 4 : readPointCount * 8;
					if (typeSpec == TypeSpec.Float32)
					{
						byte[] bufferBytes;
						if (!dicReadBuffers.TryGetValue(reqBufferSize, out bufferBytes))
						{
							bufferBytes = new byte[reqBufferSize];
							dicReadBuffers[reqBufferSize] = bufferBytes;
						}
						int readBytes = fileStream.Read(bufferBytes, 0, bufferBytes.Length);
						for (int i = 0, j = 0; i < readPointCount && j + 4 <= readBytes; j += 4, i++)
						{
							values[i] = BitConverter.ToSingle(bufferBytes, j);
						}

						byte[] skippedBytes = new byte[4];
						fileStream.Read(skippedBytes, 0, skippedBytes.Length);
						if (isclip)
						{
							fileStream.Read(skippedBytes, 0, skippedBytes.Length);
						}
					}
					else if (typeSpec == TypeSpec.Double)
					{
						byte[] bufferBytes;
						if (!dicReadBuffers.TryGetValue(reqBufferSize, out bufferBytes))
						{
							bufferBytes = new byte[reqBufferSize];
							dicReadBuffers[reqBufferSize] = bufferBytes;
						}
						int readBytes = fileStream.Read(bufferBytes, 0, bufferBytes.Length);
						for (int i = 0, j = 0; i < readPointCount && j + 8 <= readBytes; j += 8, i++)
						{
							values[i] = (float)BitConverter.ToDouble(bufferBytes, j);
						}
						byte[] skippedBytes = new byte[4];
						fileStream.Read(skippedBytes, 0, skippedBytes.Length);
						if (isclip)
						{
							fileStream.Read(skippedBytes, 0, skippedBytes.Length);
						}
					}
					return values;
				}
				catch
				{
					return null;
				}
			}
		}

		public float[] ReadDatas(long startOffset, long readLength, long valueOffset, TypeSpec typeSpec)
		{
			// Starts valueOffset points past startOffset; for example, Double with startOffset
			// 1024 and valueOffset 10 starts at byte 1104. It reads through the BinaryReader, so
			// running past the end throws inside the loop and null is returned instead of a
			// zero-padded array. Types other than Float32 and Double skip the seek and return
			// zeros.
			lock (lockObj)
			{
				try
				{
					if (fileStream == null)
					{
						if (!File.Exists(this.fileName))
						{
							return null;
						}
						fileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
						bwReader = new BinaryReader(fileStream);
					}
					if (fileStream != null)
					{
						if (typeSpec == TypeSpec.Float32)
						{
							fileStream.Seek(startOffset + valueOffset * 4, SeekOrigin.Begin);
						}
						else if (typeSpec == TypeSpec.Double)
						{
							fileStream.Seek(startOffset + valueOffset * 8, SeekOrigin.Begin);
						}
						
					}
					// Only an exact end-of-file position returns null here; a position beyond the
					// end fails on the first read and is caught.
					if (fileStream.Position == fileStream.Length)
					{
						return null;
					}
					float[] values = new float[readLength];
					if (typeSpec == TypeSpec.Float32)
					{
						for (int i = 0; i < readLength; i++)
						{
							values[i] = bwReader.ReadSingle();
						}
					}
					else if (typeSpec == TypeSpec.Double)
					{
						for (int i = 0; i < readLength; i++)
						{
							values[i] = (float)bwReader.ReadDouble();
						}
					}
					return values;
				}
				catch
				{
					return null;
				}
			}
		}

		public AoLocalColumnDSP GetLocalColumn(long localOffset)
		{
			// Reads ret.Size bytes at localOffset and decodes them with ImportFormDSPFormat; a
			// missing file or any exception returns the default-constructed object rather than
			// null.
			lock (lockObj)
			{
				AoLocalColumnDSP ret = new AoLocalColumnDSP();
				try
				{
					if (fileStream == null)
					{
						if (!File.Exists(this.fileName))
						{
							return ret;
						}
						// The BinaryReader is created with the stream so a later ReadDatas can use it.
						fileStream = new FileStream(this.fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
						bwReader = new BinaryReader(fileStream);
					}
					fileStream.Seek(localOffset, SeekOrigin.Begin);
					byte[] dspModule = new byte[ret.Size];
					fileStream.Read(dspModule, 0, dspModule.Length);
					int offset = 0;
					ret.ImportFormDSPFormat(ref offset, dspModule);
					return ret;
				}
				catch
				{
					return ret;
				}
			}
		}
		/// <summary>
		/// 把Column Test Quantity datas保存到具体的文件中
		/// </summary>
		/// <param name="typeSpec">存储文件时的数据类型</param>
		/// <param name="p">起始偏移量</param>
		/// <param name="val">数值</param>
		/// <returns></returns>
		public bool Save(TypeSpec typeSpec, long p, object val)
		{
			// Appends val, which must be a float[], at the current stream position. The first call
			// on a closed component deletes any existing file and creates it anew, so Save after
			// CloseFileHandles starts the file over. Double widens each float to 8 bytes; every
			// other type writes 4-byte floats. The stream is flushed on each call, and errors are
			// printed with Debug.Print and rethrown.
			try
			{
				float[] values = val as float[];
				Debug.Assert(values != null);
				
				if (this.fileStream == null)
				{
					if (File.Exists(this.fileName))
					{
						File.Delete(this.fileName);
					}
					this.fileStream = new FileStream(this.fileName, FileMode.CreateNew, FileAccess.Write);
					bwWriter = new BinaryWriter(fileStream);									
				}
				if (typeSpec == TypeSpec.Double)
				{
					foreach (float vi in values)
					{
						bwWriter.Write((double)(vi));
					}
				}
				else
				{
					foreach (float vi in values)
					{
						bwWriter.Write(vi);
					}
				}
				this.fileStream.Flush();
				return true;
			}
			catch (Exception ex)
			{
				Debug.Print("ExternalFileComponent-Save:Error!!!!!");
				Debug.Print(ex.Message);
				Debug.Print(ex.StackTrace);
				throw ex;
			}
		}

		public void Flush()
		{
			if (this.fileStream != null)
			{
				this.fileStream.Flush();
			}
		}

		public void Dispose()
		{
			this.CloseFileHandles();
		}

		public void CloseFileHandles()
		{
			// Closes the stream and sets the stream, reader and writer to null, so the next read
			// or Save opens the file again.
			if (this.fileStream != null)
			{
				this.fileStream.Close();
				this.fileStream.Dispose();
				this.fileStream = null;
			}
			if (bwReader != null)
			{
				bwReader.Close();
				bwReader = null;
			}
			if (bwWriter != null)
			{
				bwWriter.Close();
				bwWriter = null;
			}
		}
		#endregion
		/// <summary>
		/// 重载被Contains接口调用，用于ExternalFileComponent的唯一性。
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Two components are equal when Identifier and FileName both match;
			// ExternalFiles.AddFileComponent relies on this through List.Contains to skip
			// duplicates.
			ExternalFileComponent comp = obj as ExternalFileComponent;
			if (comp == null)
			{
				return false;
			}
			return comp.Identifier == this.Identifier && comp.FileName == this.FileName;
		}
		/// <summary>
		/// 重载基类以评后用户过多的类型转换。
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
