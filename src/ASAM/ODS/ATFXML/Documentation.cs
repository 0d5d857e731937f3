using System;
using Common;
using System.Xml;
using Common.Spider;
using System.Threading;
using System.Security.Principal;
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.ATFXML
{
	public class Documentation : IXmlSerializer
	{
		#region 静态方法
		/// <summary>
		/// Setting the principal policy to WindowsPrincipal applies to the whole application
		/// domain, and the identity name of the resulting WindowsPrincipal becomes the default
		/// user; if any step throws, the fallback name is stored instead so the type still
		/// initializes.
		/// </summary>
		static Documentation()
		{
			try
			{
				currentUserName = string.Empty;
				AppDomain domain = Thread.GetDomain();			
				domain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);			
				WindowsPrincipal principal = (WindowsPrincipal)Thread.CurrentPrincipal;			
				currentUserName = principal.Identity.Name;
			}
			catch
			{
				currentUserName = "Unkown User";
			}
		}
		#endregion

		#region 字段及常量定义
		public const string Version1202 = "1.2.0.2";
		public const string Version2000 = "2.0.0.0";
		/// <summary>
		/// Shared by every instance as the initial ExportedBy value.
		/// </summary>
		private static readonly string currentUserName;
		private string exportedBy;
		private string exporter;
		private TimeString exportDateTime;
		private string exporterVersion;
		private string bitmaps;
		private string attachFiles;
		private string customReportItemFiles;
		private string reviewFile;
		/// <summary>
		/// Parsed form of exporterVersion, kept in step by the ExporterVersion setter and exposed
		/// read-only through DocVersion.
		/// </summary>
		private System.Version version;
		private string shortDescription;
		private string longDescription;
		private bool escapeSpecialChars = false;
		private string fileGuid;
		/// <summary>
		/// Null until set or loaded; its presence, together with fileGuid, decides
		/// IsCompensatedStream and whether last_data_write_time_utc is written.
		/// </summary>
		private TimeString lastDataWriteTimeUTC;
		#endregion

        #region 构造函数
        /// <summary>
		/// 默认构造函数，初始化一些必要信息
		/// </summary>
		public Documentation()
		{
			exportedBy = currentUserName;
			exporter = "GALVENO Engineering Data Manager/ATFXML Writer";
			// exportDateTime must stay non-null, because SaveToXML, UpdateXML and the
			// LastDataWriteTimeUTC getter all dereference it.
			exportDateTime = new TimeString();
			exportDateTime.Time = DateTime.Now;
			exporterVersion = Documentation.Version1202;
			// Parsing here makes DocVersion match exporterVersion from the start; the
			// ExporterVersion setter repeats this on every change.
			version = new System.Version(exporterVersion);
			this.bitmaps = string.Empty;
		}
		#endregion

		#region 属性
		/// <summary>
		/// 导出人员名称
		/// </summary>
		public string ExportedBy
		{
			get { return this.exportedBy; }
			set { this.exportedBy = value; }
		}
		/// <summary>
		/// 导出工具名称
		/// </summary>
		public string Exporter
		{
			get { return this.exporter; }
			set { this.exporter = value; }
		}
		/// <summary>
		/// 导出时间
		/// </summary>
		public TimeString ExportDateTime
		{
			get { return this.exportDateTime; }
			set { this.exportDateTime = value; }
		}
		/// <summary>
		/// 导出工具版本，默认为1202。特别用于CustomReportItem属性的解析。
		/// </summary>
		public string ExporterVersion
		{
			get { return this.exporterVersion; }
			set
			{
				this.exporterVersion = value;
				this.version = new System.Version(exporterVersion);
			}
		}
		/// <summary>
		/// 图片扩展信息
		/// </summary>
		public string Bitmaps
		{
			get { return this.bitmaps; }
			set { this.bitmaps = value; }
		}
		/// <summary>
		/// 附件文件扩展信息
		/// </summary>
		public string AttachFiles
		{
			get { return this.attachFiles; }
			set { this.attachFiles = value; }
		}
		/// <summary>
		/// 自定义信息文件扩展信息
		/// </summary>
		public string CustomReportItemFiles
		{
			get { return this.customReportItemFiles; }
			set { this.customReportItemFiles = value; }
		}
		/// <summary>
		/// 审阅文件扩展信息
		/// </summary>
		public string ReviewFile
		{
			get { return this.reviewFile; }
			set { this.reviewFile = value; }
		}

		/// <summary>
		/// 文档版本号
		/// </summary>
		public Version DocVersion
		{
			get { return this.version; }
		}
		/// <summary>
		/// 短描述信息,对应report节点下的shortDesc
		/// </summary>
		public string ShortDescription
		{
			get { return this.shortDescription; }
			set { this.shortDescription = value; }
		}
		/// <summary>
		/// 长描述信息，对应report节点下的longDesc
		/// </summary>
		public string LongDescription
		{
			get { return this.longDescription; }
			set { this.longDescription = value; }
		}
		/// <summary>
		/// 标志文件是否为是包含特别字符的文件
		/// </summary>
		public bool IsEscapeSpecialChars
		{
			get { return this.escapeSpecialChars; }
			set { this.escapeSpecialChars = value; }
		}
		/// <summary>
		/// 文件的Guid,对应的节点为file,hyperlink,url
		/// </summary>
		public string FileGUID
		{
			get { return this.fileGuid; }
			set
			{
				// A value is stored only if the Guid constructor accepts it, and it is kept as
				// given, not normalized; a malformed or null string is swallowed and the previous
				// value stays.
				try
				{
					Guid g = new Guid(value);
					this.fileGuid = value;
				}
				catch (Exception)
				{
					return;
				}
			}
		}
		/// <summary>
		/// 文件的最后修改的UTC时间。
		/// </summary>
		public DateTime LastDataWriteTimeUTC
		{
			// Falls back to the export time when no write time was set, so callers always get a
			// value; only an explicit set or a loaded element makes IsCompensatedStream true.
			get 
			{
				if (this.lastDataWriteTimeUTC != null)
				{
					return this.lastDataWriteTimeUTC.Time;
				}
				return this.exportDateTime.Time;	
			}
			set 
			{
				// The TimeString is created on first set, so a null field keeps meaning that no
				// write time exists.
				if (this.lastDataWriteTimeUTC == null)
				{
					this.lastDataWriteTimeUTC = new TimeString();
				}
				this.lastDataWriteTimeUTC.Time = value;
			}
		}

		/// <summary>
		/// 文件的EDM版本号
		/// </summary>
		public string EDMVersion { get; set; }

		/// <summary>
		/// 用户注解
		/// </summary>
		public string UserAnnotation { get; set; }

		/// <summary>
		/// 测量类型：None,RFC,XCP
		/// </summary>
		public MeasurementConfigType MeasurementType { get; set; }

		/// <summary>
		/// 是否补偿流
		/// </summary>
		public bool IsCompensatedStream
		{
			get 
			{
				// True only when both markers are present; for example, a loaded file with
				// file_guid but without last_data_write_time_utc gives false.
				if (this.lastDataWriteTimeUTC != null  &&
					!string.IsNullOrEmpty(this.fileGuid))
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 文件的额外信息
		/// </summary>
		public string FileExtraInfo { get; set; }
		
		/// <summary>
		/// 是否存在File的额外信息
		/// </summary>
		public bool HasExtraInfo
		{
			get{ return !string.IsNullOrEmpty(this.FileExtraInfo); }
		}

		/// <summary>
		///清空补偿流
		/// </summary>
		public void ClearCompensatedStream()
		{
			// Resets both markers directly; this is the only way to clear fileGuid, because the
			// FileGUID setter ignores null.
			this.lastDataWriteTimeUTC = null;
			this.fileGuid = null;	
		}
		#endregion

		#region IXmlSerializer 成员

        /// <summary>
        /// 把Documentation的信息保存到XML文件中
        /// </summary>
        /// <param name="node">Documentation对应的XML节点</param>
		public void SaveToXML(XmlNode node)
		{
			// The four export fields and the escape flag are always written. Every other element
			// appears only when it has a value, matching UpdateXML element for element.
			Utils.AddChild(node, CommonConstant.exported_by, this.exportedBy, false);				
			Utils.AddChild(node, CommonConstant.exporter, this.exporter, false);
			Utils.AddChild(node, CommonConstant.export_date_time, this.exportDateTime.ToString(), false);
			Utils.AddChild(node, CommonConstant.exporter_version, this.exporterVersion, false);
			if (!string.IsNullOrEmpty(this.shortDescription))
			{
				Utils.AddChild(node, CommonConstant.export_short_desc, this.shortDescription, false);
			}
			if (!string.IsNullOrEmpty(this.longDescription))
			{
				Utils.AddChild(node, CommonConstant.export_long_desc, this.longDescription, false);
			}

			// Written as a bool; LoadFromXML also accepts an integer form of this element.
			Utils.AddChild(node, CommonConstant.export_escape_special_chars, this.escapeSpecialChars, false);
			if (!string.IsNullOrEmpty(this.fileGuid))
			{
				//file_guid属性必须单独保持且永久使用。
				//因为在导出的ATFX文件中，在某些节点下可能存在补偿流数据且使用file_guid属性，但在其它节点
				//或其它被导出的文件中，可能不存在补偿流数据。为了表明此ATFX文件的所有节点的数据都是来自
				//于同一个文件，必须在<documentation>节点下额外保持file_guid属性信息。
					Utils.AddChild(node, CommonConstant.file_guid, this.fileGuid, false);
			}
			// Only an explicitly set or loaded write time is written, never the export-time
			// fallback that the getter returns.
			if (this.lastDataWriteTimeUTC != null)
			{
				Utils.AddChild(node, CommonConstant.last_data_write_time_utc, this.lastDataWriteTimeUTC.ToString(), false);
			}			
			if (!string.IsNullOrEmpty(this.FileExtraInfo))
			{
				Utils.AddChild(node, CommonConstant.file_extra_info, this.FileExtraInfo, false);
			}
			if (!string.IsNullOrEmpty(this.Bitmaps))
			{
				Utils.AddChild(node, CommonConstant.file_extra_bitmaps, this.Bitmaps, false);
			}
			if (!string.IsNullOrEmpty(this.ReviewFile))
			{
				Utils.AddChild(node,CommonConstant.file_review_status,ReviewFile,false);
			}
			if (!string.IsNullOrEmpty(this.AttachFiles))
			{
				Utils.AddChild(node, CommonConstant.file_extra_attachFiles, this.AttachFiles, false);
			}
			if (!string.IsNullOrEmpty(this.CustomReportItemFiles))
			{
				Utils.AddChild(node, CommonConstant.file_extra_customReportItemFiles, this.CustomReportItemFiles, false);
			}
			if (!string.IsNullOrEmpty(this.EDMVersion))
			{
				Utils.AddChild(node, CommonConstant.file_extra_EDMVersion, this.EDMVersion, false);
			}
			if (!string.IsNullOrEmpty(this.UserAnnotation))
			{
				Utils.AddChild(node, CommonConstant.file_extra_userAnnotation, this.UserAnnotation, false);
			}
			// None is the default value and is not written.
			if (this.MeasurementType != MeasurementConfigType.MeasurementConfig_None)
			{
				Utils.AddChild(node, CommonConstant.file_extra_measurementType, this.MeasurementType, false);
			}
		}

        /// <summary>
        /// 从XML文件中读取Documentation的信息
        /// </summary>
        /// <param name="node">Documentation对应的XML节点</param>
		public void LoadFromXML(XmlNode node)
		{
			// temp serves the elements that need parsing or an emptiness test; it is reset to
			// empty before each of them, so each test only reacts to the element just read.
			string temp = string.Empty;

			// Plain string fields are read straight into their backing fields by ref.
			Utils.ReadChild<string>(node, CommonConstant.exported_by,AsamBaseEntity.NamespacePrefix,AsamBaseEntity.NsMgr, ref this.exportedBy);		
			Utils.ReadChild<string>(node, CommonConstant.exporter,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.exporter);
			Utils.ReadChild<string>(node, CommonConstant.export_date_time,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			// Only a non-empty value replaces the export time set by the constructor; the text is
			// parsed with TimeString.ParseODSDataString.
			if (!string.IsNullOrEmpty(temp))
			{
				this.exportDateTime = new TimeString();
				this.exportDateTime.Time = TimeString.ParseODSDataString(temp);
			}
			string strExportVersion = string.Empty;
			Utils.ReadChild<string>(node, CommonConstant.exporter_version,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref strExportVersion);
			if (!string.IsNullOrEmpty(strExportVersion))
			{
				// Assigned through the property so that DocVersion is reparsed; an empty element
				// keeps the current version.
				ExporterVersion = strExportVersion;
			}
			Utils.ReadChild<string>(node, CommonConstant.export_short_desc,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.shortDescription);
			Utils.ReadChild<string>(node, CommonConstant.export_long_desc,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.longDescription);
			
			// The flag may be stored as a bool or as an integer. When the bool read returns null,
			// the element is read again as an int: 1 gives true, and any other value, including
			// the start value -1, gives false.
			bool? val =Utils.ReadChild<bool>(node, CommonConstant.export_escape_special_chars, 
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.escapeSpecialChars);

			if (val == null)
			{
				int val1 = -1;
				Utils.ReadChild<int>(node, CommonConstant.export_escape_special_chars
					,AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref val1);
				this.escapeSpecialChars = (val1 == 1 ? true : false);
			}
			// Read into the field directly, so the Guid format check in the FileGUID setter is not
			// applied here.
			Utils.ReadChild<string>(node, CommonConstant.file_guid, 
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref fileGuid);

			temp = string.Empty;
			Utils.ReadChild<string>(node, CommonConstant.last_data_write_time_utc,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			if (!string.IsNullOrEmpty(temp))
			{
				// A TimeString is created only when the element has text; otherwise the field
				// stays as it was, which is null on a new instance.
				this.lastDataWriteTimeUTC = new TimeString();
				this.lastDataWriteTimeUTC.Time = TimeString.ParseODSDataString(temp);
			}
			
			temp = string.Empty; 
			Utils.ReadChild<string>(node, CommonConstant.file_extra_info,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			// The optional elements below follow one pattern: an empty or missing value leaves the
			// current property unchanged.
			if (!string.IsNullOrEmpty(temp))
			{
				this.FileExtraInfo = temp;
			}
			temp = string.Empty;
			Utils.ReadChild<string>(node, CommonConstant.file_extra_bitmaps,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			if (!string.IsNullOrEmpty(temp))
			{
				this.Bitmaps = temp;
			}
			temp = string.Empty;
			Utils.ReadChild<string>(node, CommonConstant.file_review_status,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			if (!string.IsNullOrEmpty(temp))
			{
				this.ReviewFile = temp;
			}
			temp = string.Empty;
			Utils.ReadChild<string>(node, CommonConstant.file_extra_attachFiles,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			if (!string.IsNullOrEmpty(temp))
			{
				this.AttachFiles = temp;
			}
			temp = string.Empty;
			// This element is read here and written back by SaveToXML and UpdateXML.
			Utils.ReadChild<string>(node, CommonConstant.file_extra_customReportItemFiles, 
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			if (!string.IsNullOrEmpty(temp))
			{
				this.CustomReportItemFiles = temp;
			}
			temp = string.Empty;
			Utils.ReadChild<string>(node, CommonConstant.file_extra_EDMVersion,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			if (!string.IsNullOrEmpty(temp))
			{
				this.EDMVersion = temp;
			}
			temp = string.Empty;
			Utils.ReadChild<string>(node, CommonConstant.file_extra_userAnnotation, 
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref temp);
			if (!string.IsNullOrEmpty(temp))
			{
				this.UserAnnotation = temp;
			}
			// type starts at None and is always assigned afterwards, so every load overwrites
			// MeasurementType.
			MeasurementConfigType type = MeasurementConfigType.MeasurementConfig_None;
			Utils.ReadChild<MeasurementConfigType>(node, CommonConstant.file_extra_measurementType,
				AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref type);
			this.MeasurementType = type;
		}
		/// <summary>
		/// 刷新节点信息
		/// </summary>
		/// <param name="node">Documentation节点</param>
		public void UpdateXML(XmlNode node)
		{
			// RemoveAll drops every child and attribute of the node, so UpdateXML rebuilds it from
			// the current fields instead of appending to it as SaveToXML does.
			node.RemoveAll();
			Utils.AddChildWithNS(node, CommonConstant.exported_by, exportedBy);
			Utils.AddChildWithNS(node, CommonConstant.exporter, exporter);
			Utils.AddChildWithNS(node, CommonConstant.export_date_time, exportDateTime.ToString());
			Utils.AddChildWithNS(node, CommonConstant.exporter_version, exporterVersion);
			if (!string.IsNullOrEmpty(shortDescription))
			{
				Utils.AddChildWithNS(node, CommonConstant.export_short_desc, shortDescription);
			}
			if (!string.IsNullOrEmpty(longDescription))
			{
				Utils.AddChildWithNS(node, CommonConstant.export_long_desc, longDescription);
			}
			Utils.AddChildWithNS(node, CommonConstant.export_escape_special_chars, escapeSpecialChars);	
			if (!string.IsNullOrEmpty(fileGuid))
			{
				//file_guid属性必须单独保持且永久使用。
				//因为在导出的ATFX文件中，在某些节点下可能存在补偿流数据且使用file_guid属性，但在其它节点
				//或其它被导出的文件中，可能不存在补偿流数据。为了表明此ATFX文件的所有节点的数据都是来自
				//于同一个文件，必须在<documentation>节点下额外保持file_guid属性信息。
				Utils.AddChildWithNS(node, CommonConstant.file_guid, fileGuid);
			}
			// Same rule as in SaveToXML: the getter's export-time fallback is never written.
			if (this.lastDataWriteTimeUTC != null)
			{
				Utils.AddChildWithNS(node, CommonConstant.last_data_write_time_utc, this.lastDataWriteTimeUTC.ToString());
			}
			if (!string.IsNullOrEmpty(FileExtraInfo))
			{
				Utils.AddChildWithNS(node, CommonConstant.file_extra_info, this.FileExtraInfo);					
			}
			if (!string.IsNullOrEmpty(Bitmaps))
			{
				Utils.AddChildWithNS(node, CommonConstant.file_extra_bitmaps, this.Bitmaps);
			}
			if (!string.IsNullOrEmpty(ReviewFile))
			{
				Utils.AddChildWithNS(node,CommonConstant.file_review_status,ReviewFile);
			}
			if (!string.IsNullOrEmpty(AttachFiles))
			{
				Utils.AddChildWithNS(node, CommonConstant.file_extra_attachFiles, this.AttachFiles);
			}
			if (!string.IsNullOrEmpty(this.CustomReportItemFiles))
			{
				Utils.AddChildWithNS(node, CommonConstant.file_extra_customReportItemFiles, this.CustomReportItemFiles);
			}
			if (!string.IsNullOrEmpty(this.EDMVersion))
			{
				Utils.AddChildWithNS(node, CommonConstant.file_extra_EDMVersion, this.EDMVersion);
			}
			if (!string.IsNullOrEmpty(this.UserAnnotation))
			{
				Utils.AddChildWithNS(node, CommonConstant.file_extra_userAnnotation,this.UserAnnotation);
			}
			if (this.MeasurementType != MeasurementConfigType.MeasurementConfig_None)
			{
				Utils.AddChildWithNS(node, CommonConstant.file_extra_measurementType, this.MeasurementType);
			}
		}

		public void Initialize()
		{
			
		}

		#endregion
		
	}
}
