/*
 * Keeps the external file components of one storage and serializes them as a sequence of component
 * child nodes. LoadFromXML creates and loads one ExternalFileComponent per child and adds each
 * through AddFileComponent, so components with the same identifier and file name are kept once.
 */
using System;
using Common;
using System.Xml;
using System.Collections.Generic;
using ASAM.ODS.BaseModel;

namespace ASAM.ODS.ATFXML
{
	/// <summary>
	///表示一个外部文件，外部二进制文件包含一个或者多个外部文件表示的外部二进制文件 
	/// </summary>
	public class ExternalFiles : IXmlSerializer
	{
		#region 字段
		List<ExternalFileComponent> fileComponents;
		#endregion
		#region 构造函数
		public ExternalFiles()
		{
			this.fileComponents = new List<ExternalFileComponent>();
		}
		#endregion
		#region 属性
		/// <summary>
		/// 外部文件存储的组件
		/// </summary>
		public List<ExternalFileComponent> FileComponents
		{
			get
			{
				return this.fileComponents;
			}
			set
			{
				this.fileComponents = value;
			}
		}
		#endregion
		#region IXmlSerializer 成员
		public void SaveToXML(XmlNode node)
		{
			foreach (ExternalFileComponent fileComponent in this.fileComponents)
			{
				// Each component gets its own empty child node and fills it with its identifier
				// and file name.
				XmlNode comNode= Utils.AddAndReturnChild(node, CommonConstant.component, "");
				fileComponent.SaveToXML(comNode);				
			}
		}

		public void LoadFromXML(XmlNode node)
		{
			XmlNodeList nl = node.SelectNodes(AsamBaseEntity.NamespacePrefix + CommonConstant.component, AsamBaseEntity.NsMgr);
			foreach (XmlNode n in nl)
			{
				ExternalFileComponent efc = new ExternalFileComponent();
				// Loading throws InvalidDataException for a file outside the ATFX folder, which
				// ends the loop with the earlier components already added.
				efc.LoadFromXML(n);
				this.AddFileComponent(efc);
			}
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
		/// <summary>
		/// 增加一个外部文件组件
		/// </summary>
		/// <param name="comp">带增加的组件</param>
		public bool AddFileComponent(ExternalFileComponent comp)
		{
			// Recreates the list if FileComponents was set to null, and returns false without
			// adding when an equal component is already present.
			if (fileComponents == null)
			{
				this.fileComponents = new List<ExternalFileComponent>();
			}
			if (!this.fileComponents.Contains(comp))
			{
				fileComponents.Add(comp);
				return true;
			}
			return false;
		}

		public void Initialize()
		{
			this.fileComponents = new List<ExternalFileComponent>();
		}

		
	}
}
