/*
 * Groups AoParameter objects into a set that can be searched by position or by name, and stores it
 * in XML as a list of parameter ids. Loading reads only those ids into parameterIDs, which
 * Contians checks. The parameter objects themselves are added through AddParameter or the
 * Parameters property.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;

namespace ASAM.ODS.BaseModel
{
    [Serializable]
    public class AoParameterSet : AsamBaseEntity
    {
        public const long BID = 45;

        #region prop area
        //parameters
        protected List<AoParameter> m_parameters = null;
        protected List<ulong> parameterIDs = null;

        public AoParameter this[int index]
        {
            get
            {
                // An index at or beyond Count returns null instead of throwing.
                if (m_parameters != null && m_parameters.Count > index)
                {
                    return m_parameters[index];
                }
                else
                {
                    return null;
                }
            }
        }

        public AoParameter this[string name]
        {
            get
            {
                if (m_parameters != null && m_parameters.Count > 0)
                {
                    // Returns the first parameter whose Name equals name, or null when none
                    // matches or the list is empty.
                    foreach (AoParameter p in m_parameters)
                    {
                        if (p.Name == name)
                        {
                            return p;
                        }
                    }
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        public virtual List<AoParameter> Parameters
        {
            get 
			{
				// The list is created on first read, so this getter never returns null and
				// SaveToXML can always build an id string from it.
				if (m_parameters == null)
				{
					m_parameters = new List<AoParameter>();
				}
				return m_parameters; 
			}
            set { m_parameters = value; }
        }
        #endregion

        public virtual void AddParameter(AoParameter param)
        {
            if (AddChildInstance(ref m_parameters, param))
            {
                // Links the parameter back to this set only when AddChildInstance reports the add.
                param.ParameterSet = this;
            }
        }

        public bool Contians(ulong parameterId)
        {
            // Checks only the ids read by LoadFromXML, not the parameters held in m_parameters.
            if (parameterIDs == null) return false;
            return parameterIDs.Contains(parameterId);
        }

        public virtual void ImportFormDSPStruct(AoParamSetDSP quandsp)
        {
        }

        public virtual void ExportToDSPStruct(ref AoParamSetDSP quandsp)
        {
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);

            string pvsid = string.Empty;
            Utils.ReadChild<string>(node, CommonConstant.Parameters, NamespacePrefix, NsMgr, ref pvsid);
            if (!string.IsNullOrEmpty(pvsid))
            {
                // An empty Parameters child leaves parameterIDs as it was.
                parameterIDs = Utils.ParseIDString<ulong>(pvsid); 
            }
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            Utils.AddChild(node, CommonConstant.Parameters, BuildIDListString(Parameters), false);
        }
    }

}
