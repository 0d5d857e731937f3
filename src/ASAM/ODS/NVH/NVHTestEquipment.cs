/*
 * Test equipment record that holds acquisition settings as unsigned integers, plus a master serial
 * and a comma-separated list of device serials, with XML load and save. MasterSN and DeviceSNs
 * fill in for each other. A zero master serial falls back to the first entry of the list, and
 * reading an empty list fills it from a nonzero master serial. SaveToXML writes the raw fields,
 * not these derived values. Measurements are attached through AddMeasurement and saved as an id
 * list.
 */
using ASAM.ODS.BaseModel;
using Common;
using System;
using System.Linq;
using System.Xml;

namespace ASAM.ODS.NVH
{
    /// <summary>
    /// NVH test equipment
    /// </summary>
    public class NVHTestEquipment : AoTestEquipment
    {
        /// <summary>
        /// The setting fields are stored exactly as given; the setters do no range checks.
        /// </summary>
        private ulong totalChannelNum;
        private ulong hardwareSampleRate;
        private ulong outLength;
        private ulong filterType;
        private ulong filterLength;
        private ulong decimFilterLength;
        private ulong flagIntDiff;
        private ulong totalDecimStages;
        private ulong decimStageInUse;
        private ulong allControlChannelsCRC;

        /// <summary>
        /// Zero means the master serial is not set, and MasterSN then derives its value from
        /// deviceSNs.
        /// </summary>
        private ulong masterSN;
        /// <summary>
        /// Comma-separated serial list. Its first entry is the fallback for MasterSN.
        /// </summary>
        private string deviceSNs;

        /// <summary>
        /// TotalChannelNum
        /// </summary>
        public ulong TotalChannelNum
        {
            get
            {
                return totalChannelNum;
            }
            set
            {
                totalChannelNum = value;
            }
        }
        /// <summary>
        /// HardwareSampleRate
        /// </summary>
        public ulong HardwareSampleRate
        {
            get
            {
                return hardwareSampleRate;
            }
            set
            {
                hardwareSampleRate = value;
            }
        }
        /// <summary>
        /// OutLength
        /// </summary>
        public ulong OutLength
        {
            get
            {
                return outLength;
            }
            set
            {
                outLength = value;
            }
        }
        /// <summary>
        /// FilterType
        /// </summary>
        public ulong FilterType
        {
            get
            {
                return filterType;
            }
            set
            {
                filterType = value;
            }
        }
        /// <summary>
        /// FilterLength
        /// </summary>
        public ulong FilterLength
        {
            get
            {
                return filterLength;
            }
            set
            {
                filterLength = value;
            }
        }
        /// <summary>
        /// DecimFilterLength
        /// </summary>
        public ulong DecimFilterLength
        {
            get
            {
                return decimFilterLength;
            }
            set
            {
                decimFilterLength = value;
            }
        }
        /// <summary>
        /// FlagIntDiff
        /// </summary>
        public ulong FlagIntDiff
        {
            get
            {
                return flagIntDiff;
            }
            set
            {
                flagIntDiff = value;
            }
        }
        /// <summary>
        /// TotalDecimStages
        /// </summary>
        public ulong TotalDecimStages
        {
            get
            {
                return totalDecimStages;
            }
            set
            {
                totalDecimStages = value;
            }
        }
        /// <summary>
        /// DecimStageInUse
        /// </summary>
        public ulong DecimStageInUse
        {
            get
            {
                return decimStageInUse;
            }
            set
            {
                decimStageInUse = value;
            }
        }
        /// <summary>
        /// AllControlChannelsCRC
        /// </summary>
        public ulong AllControlChannelsCRC
        {
            get
            {
                return allControlChannelsCRC;
            }
            set
            {
                allControlChannelsCRC = value;
            }
        }

        public ulong MasterSN
        {
            get { 
                // A stored nonzero master serial takes priority over the device list.
                if (masterSN != 0)
                {
                    return masterSN;
                }
                // Only the first comma-separated entry is parsed. For example, "123,456" returns
                // 123, while "abc,456" or a null list fails to parse and falls through. The getter
                // does not modify deviceSNs here, because masterSN is 0 at this point.
                string[] devices = DeviceSNs?.Split(',');
                string deviceStr = devices?.FirstOrDefault();
                ulong serial = 0;
                if (ulong.TryParse(deviceStr, out serial))
                {
                    return serial;
                }
                // This line is reached only when masterSN is 0, so it returns 0.
                return masterSN; }
            set { masterSN = value; }
        }

        public string DeviceSNs
        {
            get
            {
                // The getter writes masterSN's decimal text into deviceSNs the first time it is
                // read while empty. For example, masterSN 5000 with no list stores and returns
                // "5000".
                if (string.IsNullOrEmpty(deviceSNs) && masterSN != 0)
                {
                    deviceSNs = masterSN.ToString();
                }
                return deviceSNs;
            }
            set { deviceSNs = value; }
        }
        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            Utils.ReadChild<ulong>(node, CommonConstant.TotalChannelNum, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref totalChannelNum);
            Utils.ReadChild<ulong>(node, CommonConstant.HardwareSampleRate, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref hardwareSampleRate);
            Utils.ReadChild<ulong>(node, CommonConstant.OutLength, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref outLength);
            Utils.ReadChild<ulong>(node, CommonConstant.FilterType, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref filterType);
            Utils.ReadChild<ulong>(node, CommonConstant.FilterLength, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref filterLength);
            Utils.ReadChild<ulong>(node, CommonConstant.DecimFilterLength, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref decimFilterLength);
            Utils.ReadChild<ulong>(node, CommonConstant.FlagIntDiff, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref flagIntDiff);
            Utils.ReadChild<ulong>(node, CommonConstant.TotalDecimStages, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref totalDecimStages);
            Utils.ReadChild<ulong>(node, CommonConstant.DecimStageInUse, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref decimStageInUse);
            Utils.ReadChild<ulong>(node, CommonConstant.AllControlChannelsCRC, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref allControlChannelsCRC);
            Utils.ReadChild<string>(node, CommonConstant.DeviceSNs, AsamBaseEntity.namespacePrefix, AsamBaseEntity.nsMgr, ref deviceSNs);
            Utils.ReadChild<ulong>(node, CommonConstant.MasterSN, AsamBaseEntity.namespacePrefix, AsamBaseEntity.nsMgr, ref masterSN);
        }

        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            // Measurements are saved as an id list built by BuildIDListString under the singular
            // Measurement element. This LoadFromXML does not read that element.
            Utils.AddChild(node, CommonConstant.Measurement, BuildIDListString(Measurements));
            Utils.AddChild(node, CommonConstant.TotalChannelNum, TotalChannelNum);
            Utils.AddChild(node, CommonConstant.HardwareSampleRate, HardwareSampleRate);
            Utils.AddChild(node, CommonConstant.OutLength, OutLength);
            Utils.AddChild(node, CommonConstant.FilterType, FilterType);
            Utils.AddChild(node, CommonConstant.FilterLength, FilterLength);
            Utils.AddChild(node, CommonConstant.DecimFilterLength, DecimFilterLength);
            Utils.AddChild(node, CommonConstant.FlagIntDiff, FlagIntDiff);
            Utils.AddChild(node, CommonConstant.TotalDecimStages, TotalDecimStages);
            Utils.AddChild(node, CommonConstant.DecimStageInUse, DecimStageInUse);
            Utils.AddChild(node, CommonConstant.AllControlChannelsCRC, AllControlChannelsCRC);
            // The raw masterSN is written, so 0 is saved when the serial exists only in deviceSNs.
            // The fallback that the MasterSN getter computes is not persisted.
            Utils.AddChild(node, CommonConstant.MasterSN, masterSN);
            // The field is read directly, skipping the getter. As a result, the list filled in
            // from masterSN is saved only if DeviceSNs was read before saving.
            if (!string.IsNullOrWhiteSpace(deviceSNs))
            {
                Utils.AddChild(node, CommonConstant.DeviceSNs, deviceSNs);
            }
        }
        /// <summary>
        /// Add measurement
        /// </summary>
        /// <param name="measurement"></param>
        public void AddMeasurement(AoMeasurement measurement)
        {
            // m_measurements is passed by ref, so the helper can assign the field itself, not only
            // add to the list it holds.
            AddChildInstance<AoMeasurement>(ref m_measurements, measurement);
        }

    }
}
