using ASAM.ODS.BaseModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

using System.Diagnostics;

namespace ASAM.ODS.ATFXML
{
    using CommonConstant = Common.CommonConstant;
    using Utils          = Common.Utils;

    public class InstanceCollection : Common.IXmlSerializer 
    {
        private System.Collections.Generic.HashSet<ASAM.ODS.BaseModel.AsamBaseEntity> instanceDatas;
        protected ASAM.ODS.BaseModel.delLogException delLog;
       
        public InstanceCollection() 
            : base()
        {
            this.instanceDatas = new HashSet<ASAM.ODS.BaseModel.AsamBaseEntity>();
        }
       
        public ASAM.ODS.BaseModel.delLogException LogException 
        {
            set { delLog = value; }
        }

        public System.Collections.Generic.List<ASAM.ODS.BaseModel.AsamBaseEntity> InstanceDatas
        {
            get
            {
                return this.instanceDatas.ToList();
            }
            set
            {
                this.instanceDatas.Clear();
                foreach (ASAM.ODS.BaseModel.AsamBaseEntity entity in value)
                {
                    this.AddInstance(entity);
                }
            }
        }
        public void SaveToXML(System.Xml.XmlNode node)
        {
            foreach (ASAM.ODS.BaseModel.AsamBaseEntity entity in this.instanceDatas)
            {
                System.Xml.XmlNode childNode = Common.Utils.AddAndReturnChild(node, this.GetNodeName(entity), string.Empty);
                entity.SaveToXML(childNode);
            }
        }

        System.Reflection.BindingFlags bf = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance;

        public void LoadFromXML(System.Xml.XmlNode node)
        {
            System.Xml.XmlNode currentNode = null;
            try
            {
                if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                {
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        currentNode = childNode;
                        ASAM.ODS.BaseModel.AsamBaseEntity entity = this.CreateInstance(childNode); 
                        entity.LoadFromXML(childNode);
                        this.AddInstance(entity);
                    }
                }
            }
            catch (System.Exception exp)
            {
                if (delLog != null)
                {
                    delLog(currentNode.Name);
                    delLog(exp.StackTrace);
                    delLog(exp.Message);
                }
                throw exp;
            }
            finally
            {
                
            }
        }

        private ASAM.ODS.BaseModel.AsamBaseEntity CreateInstance(System.Xml.XmlNode node)
        {
            string typeName = node.Name;
            if (typeName.IndexOf("CoCo80", 0, System.StringComparison.OrdinalIgnoreCase) > -1 || typeName == "MeaQuantity")
            {
                typeName = "ASAM.ODS.CoCo80Model." + typeName;
            }
            else
                if(typeName.Substring(0 , 3) == "Nvh")
                {
                    typeName = "ASAM.ODS.BaseModel." + "Ao" + typeName;
                }
                else
                {
                    typeName = "ASAM.ODS.NVH." + typeName; 
                }

            Type type = System.Type.GetType(typeName);

#if (DEBUG)
            object vObject = type.InvokeMember(null, this.bf, null, null, null);
            Debug.Assert(vObject != null);
            Debug.Assert(typeof(ASAM.ODS.BaseModel.AsamBaseEntity).IsAssignableFrom(vObject.GetType()));

            return vObject as ASAM.ODS.BaseModel.AsamBaseEntity;
#else
            return type.InvokeMember(null, this.bf, null, null, null) as AsamBaseEntity;
#endif

        }

        private string GetNodeName(ASAM.ODS.BaseModel.AsamBaseEntity entity)
        {
            return entity.GetType().Name.Replace("Ao", string.Empty);
        }
        public void AddInstance(ASAM.ODS.BaseModel.AsamBaseEntity entity)
        {
            if (!this.Contains(entity))
            {
                this.instanceDatas.Add(entity);
            }
        }

        internal void ClearDatas()
        {
            this.instanceDatas.Clear();
        }

        internal bool Contains(ASAM.ODS.BaseModel.AsamBaseEntity obj)
        {
            return this.instanceDatas.Contains(obj);
        }
    }
}
