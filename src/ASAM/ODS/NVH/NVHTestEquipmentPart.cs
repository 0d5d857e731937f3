using ASAM.ODS.BaseModel;
using Common;
using System.Xml;

namespace ASAM.ODS.NVH
{
    /// <summary>
    /// Implementation of the interface IAoTestEquipmentPart for NVH.
    /// </summary>
    public class NVHTestEquipmentPart : AoTestEquipmentPart
    {
        #region properties

        /// <summary>
        /// Member variable for sensitivity
        /// </summary>
        private float sensitivity = 0;

        /// <summary>
        /// Member variable for calib_offset
        /// </summary>
        private float calibOffset = 0;

        /// <summary>
        /// Member variable for calib_gain
        /// </summary>
        private float calibGain = 0;

        /// <summary>
        /// Member variable for sampleRate
        /// </summary>
        private float sampleRate = 0;

        /// <summary>
        /// Member variable for channel_status
        /// </summary>
        private ulong channelStatus = 0;

        /// <summary>
        /// Member variable for input_range
        /// </summary>
        private ulong inputRange = 0;

        /// <summary>
        /// Member variable for channel_id
        /// </summary>
        private ulong chanID = 0;

        /// <summary>
        /// Member variable for channel_type
        /// </summary>
        private ulong nChannelType = 0;

        /// <summary>
        /// Member variable for weighting
        /// </summary>
        private float fWeighting = 0;

        /// <summary>
        /// Member variable for SensorRange
        /// </summary>
        private float sensorRange = 0;

        /// <summary>
        /// Member variable for SensorSN
        /// </summary>
        private string sensorSN = null;

        /// <summary>
        /// Member variable for integration
        /// </summary>
        private int integration = 0;

        /// <summary>
        /// Member variable for EUName
        /// </summary>
        protected string strEUName = null;

        /// <summary>
        /// Member variable for PhyDimensionIndex
        /// </summary>
        private ulong phyDimension = 0;

        /// <summary>
        /// Member variable for EUFactor
        /// </summary>
        private double fEuFactor = 0;

        /// <summary>
        /// Member variable for EUOffset
        /// </summary>
        private double fEUOffSet = 0;

        /// <summary>
        /// Member variable for QuantityName
        /// </summary>
        private string strQuantityName = null;

        /// <summary>
        /// Member variable for DtType
        /// </summary>
        private ulong dataType = 0;

        /// <summary>
        /// Member variable for Rank
        /// </summary>
        private ulong rank = 0;

        /// <summary>
        /// Member variable for Len
        /// </summary>
        private float fLen = 0;

        /// <summary>
        /// Member variable for Mas
        /// </summary>
        private float fMas = 0;

        /// <summary>
        /// Member variable for Tim
        /// </summary>
        private float fTim = 0;

        /// <summary>
        /// Member variable for Cur
        /// </summary>
        private float fCur = 0;

        /// <summary>
        /// Member variable for Temp
        /// </summary>
        private float fTemp = 0;

        /// <summary>
        /// Member variable for Mol
        /// </summary>
        private float fMol = 0;

        /// <summary>
        /// Member variable for Lum
        /// </summary>
        private float fLum = 0;

        /// <summary>
        /// Member variable for Angle
        /// </summary>
        private float fAngle = 0;

        /// <summary>
        /// Member variable for LabelTitle
        /// </summary>
        private string strLabel = null;

        #endregion properties

        #region assessors

        /// <summary>
        /// Gets or sets the sensitivity
        /// </summary>
        public float Sensitivity
        {
            get { return sensitivity; }
            set { sensitivity = value; }
        }

        /// <summary>
        /// Gets or sets the calibOffset
        /// </summary>
        public float CalibOffset
        {
            get { return calibOffset; }
            set { calibOffset = value; }
        }

        /// <summary>
        /// Gets or sets the calibGain
        /// </summary>
        public float CalibGain
        {
            get { return calibGain; }
            set { calibGain = value; }
        }

        /// <summary>
        /// Gets or sets the sampleRate
        /// </summary>
        public float SampleRate
        {
            get { return sampleRate; }
            set { sampleRate = value; }
        }

        /// <summary>
        /// Gets or sets the ChannelStatus
        /// </summary>
        public ulong ChannelStatus
        {
            get { return channelStatus; }
            set { channelStatus = value; }
        }

        /// <summary>
        /// Gets or sets the inputRange
        /// </summary>
        public ulong InputRange
        {
            get { return inputRange; }
            set { inputRange = value; }
        }

        /// <summary>
        /// Gets or sets the chanID
        /// </summary>
        public ulong ChannelID
        {
            get { return chanID; }
            set { chanID = value; }
        }

        /// <summary>
        /// Gets or sets the nChannelType
        /// </summary>
        public ulong ChannelType
        {
            get { return nChannelType; }
            set { nChannelType = value; }
        }

        /// <summary>
        /// Gets or sets the fWeighting
        /// </summary>
        public float Weighting
        {
            get { return fWeighting; }
            set { fWeighting = value; }
        }

        /// <summary>
        /// Gets or sets the SensorRange
        /// </summary>
        public float SensorRange
        {
            get { return sensorRange; }
            set { sensorRange = value; }
        }

        /// <summary>
        /// Gets or sets the SensorSN
        /// </summary>
        public string SensorSN
        {
            get { return sensorSN; }
            set { sensorSN = value; }
        }

        /// <summary>
        /// Gets or sets the Intergration
        /// </summary>
        public int Intergration
        {
            get { return integration; }
            set { integration = value; }
        }

        /// <summary>
        /// Gets or sets the strEUName
        /// </summary>
        public string EUName
        {
            get { return strEUName; }
            set { strEUName = value; }
        }

        /// <summary>
        /// Gets or sets the PhyDimensionIndex
        /// </summary>
        public ulong PhyDimensionIndex
        {
            get { return phyDimension; }
            set { phyDimension = value; }
        }

        /// <summary>
        /// Gets or sets the EUFactor
        /// </summary>
        public double EUFactor
        {
            get { return fEuFactor; }
            set { fEuFactor = value; }
        }

        /// <summary>
        /// Gets or sets the EUOffset
        /// </summary>
        public double EUOffset
        {
            get { return fEUOffSet; }
            set { fEUOffSet = value; }
        }

        /// <summary>
        /// Gets or sets the QuantityName
        /// </summary>
        public string QuantityName
        {
            get { return strQuantityName; }
            set { strQuantityName = value; }
        }

        /// <summary>
        /// Gets or sets the DtType
        /// </summary>
        public ulong DtType
        {
            get { return dataType; }
            set { dataType = value; }
        }

        /// <summary>
        /// Rank-dimension of this physical dimension.
        /// </summary>
        public ulong Rank
        {
            get { return rank; }
            set { rank = value; }
        }

        /// <summary>
        /// Gets or sets the fLen
        /// </summary>
        public float Len
        {
            get { return fLen; }
            set { fLen = value; }
        }

        /// <summary>
        /// Gets or sets the fMas
        /// </summary>
        public float Mas
        {
            get { return fMas; }
            set { fMas = value; }
        }

        /// <summary>
        /// Gets or sets the fTim
        /// </summary>
        public float Tim
        {
            get { return fTim; }
            set { fTim = value; }
        }

        /// <summary>
        /// Gets or sets the fCur
        /// </summary>
        public float Cur
        {
            get { return fCur; }
            set { fCur = value; }
        }

        /// <summary>
        /// Gets or sets the fTemp
        /// </summary>
        public float Temp
        {
            get { return fTemp; }
            set { fTemp = value; }
        }

        /// <summary>
        /// Gets or sets the fMol
        /// </summary>
        public float Mol
        {
            get { return fMol; }
            set { fMol = value; }
        }

        /// <summary>
        /// Gets or sets the fLum
        /// </summary>
        public float Lum
        {
            get { return fLum; }
            set { fLum = value; }
        }

        /// <summary>
        /// Gets or sets the fAngle
        /// </summary>
        public float Angle
        {
            get { return fAngle; }
            set { fAngle = value; }
        }

        /// <summary>
        /// Gets or sets the strLabel
        /// </summary>
        public string LabelTitle
        {
            get { return strLabel; }
            set { strLabel = value; }
        }

        #endregion assessors

        #region Xml configuration

        /// <summary>
        /// Load the test equipment part information from XML
        /// </summary>
        /// <param name="node">The xml node with the data</param>
        public override void LoadFromXML(XmlNode node)
        {
            // Base fields are read first, so any child element this override also reads wins over
            // the base value.
            base.LoadFromXML(node);
            // equipmentId belongs to the base class but is read here; SaveToXML writes no
            // Equipment element back, so it does not round-trip through this class.
            Utils.ReadChild<ulong>(node, CommonConstant.Equipment, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.equipmentId);
            Utils.ReadChild<ulong>(node, CommonConstant.ChannelID, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.chanID);
            Utils.ReadChild<ulong>(node, CommonConstant.InputRange, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.inputRange);
            Utils.ReadChild<ulong>(node, CommonConstant.ChannelStatus, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.channelStatus);
            Utils.ReadChild<float>(node, CommonConstant.SampleRate, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.sampleRate);
            Utils.ReadChild<float>(node, CommonConstant.CalibOffset, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.calibOffset);

            // Files without the HSignalSensitivity flag are read as unscaled, so gain and
            // sensitivity are taken exactly as stored.
            bool hSignalSensitivity = false;
            Utils.ReadChild<bool>(node, CommonConstant.HSignalSensitivity, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref hSignalSensitivity);
            Utils.ReadChild<string>(node, CommonConstant.HSignalLabel, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.strLabel);
            Utils.ReadChild<ulong>(node, CommonConstant.ChannelType, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.nChannelType);
            // When the flag is set, stored gain and sensitivity are 10000 times the in-memory
            // value, e.g. a stored 25000 gives 2.5.
            if (hSignalSensitivity)
            {
                // num starts at 1.0, so a missing CalibGain element yields a gain of 0.0001 rather
                // than 0.
                float num = 1.0f;
                Utils.ReadChild<float>(node, CommonConstant.CalibGain, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref num);
                this.calibGain = num / 10000;
                // num is reused without reset, so a missing Sensitivity element takes the raw gain
                // read just before, divided by 10000 again.
                Utils.ReadChild<float>(node, CommonConstant.Sensitivity, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref num);
                this.sensitivity = num / 10000;
            }
            else
            {
                // In the unscaled branch a missing element leaves the current field value
                // unchanged.
                Utils.ReadChild<float>(node, CommonConstant.CalibGain, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.calibGain);
                Utils.ReadChild<float>(node, CommonConstant.Sensitivity, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.sensitivity);
            }
            // Elements absent from the node keep whatever the fields held before the call, so
            // loading into a used object can mix old and new values.
            Utils.ReadChild<float>(node, CommonConstant.Weighting, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fWeighting);
            Utils.ReadChild<string>(node, CommonConstant.EUName, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.strEUName);
            Utils.ReadChild<ulong>(node, CommonConstant.PhyDimensionIndex, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.phyDimension);
            Utils.ReadChild<double>(node, CommonConstant.EuFactor, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fEuFactor);
            Utils.ReadChild<double>(node, CommonConstant.EuOffset, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fEUOffSet);
            Utils.ReadChild<string>(node, CommonConstant.QuantityName, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.strQuantityName);
            Utils.ReadChild<ulong>(node, CommonConstant.DtType, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.dataType);
            Utils.ReadChild<ulong>(node, CommonConstant.Rank, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.rank);
            Utils.ReadChild<float>(node, CommonConstant.Len, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fLen);
            Utils.ReadChild<float>(node, CommonConstant.Mas, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fMas);
            Utils.ReadChild<float>(node, CommonConstant.Tim, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fTim);
            Utils.ReadChild<float>(node, CommonConstant.Cur, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fCur);
            Utils.ReadChild<float>(node, CommonConstant.Temp, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fTemp);
            Utils.ReadChild<float>(node, CommonConstant.Mol, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fMol);
            Utils.ReadChild<float>(node, CommonConstant.Lum, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fLum);
            Utils.ReadChild<float>(node, CommonConstant.Angle, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.fAngle);
            Utils.ReadChild<float>(node, CommonConstant.SensorRange, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.sensorRange);
            Utils.ReadChild<string>(node, CommonConstant.SensorSN, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.sensorSN);
            Utils.ReadChild<int>(node, CommonConstant.Integration, AsamBaseEntity.NamespacePrefix, AsamBaseEntity.NsMgr, ref this.integration);
        }

        /// <summary>
        /// Save the test equipment part to XML
        /// </summary>
        /// <param name="node">The xml node for the data</param>
        public override void SaveToXML(XmlNode node)
        {
            // The element order below is what the file gets; readers that expect a fixed sequence
            // depend on it.
            base.SaveToXML(node);
            // Measurements are written as an ID list here, but LoadFromXML does not read this
            // element back.
            Utils.AddChild(node, CommonConstant.Measurement, BuildIDListString(Measurements));
            Utils.AddChild(node, CommonConstant.ChannelID, chanID);
            Utils.AddChild(node, CommonConstant.InputRange, inputRange);
            Utils.AddChild(node, CommonConstant.ChannelStatus, channelStatus);
            Utils.AddChild(node, CommonConstant.SampleRate, sampleRate);
            // Output always carries the flag as true, so gain and sensitivity are always written
            // scaled by 10000 and LoadFromXML divides them back.
            bool hSignalSensitivity = true;
            Utils.AddChild(node, CommonConstant.HSignalSensitivity, hSignalSensitivity);
            Utils.AddChild(node, CommonConstant.HSignalLabel, this.strLabel);
            Utils.AddChild(node, CommonConstant.ChannelType, nChannelType);
            // Scaling is done in float, so a gain of 2.5 is written as 25000, and very large gains
            // lose precision or reach infinity.
            float num = this.calibGain * 10000;
            Utils.AddChild(node, CommonConstant.CalibGain, num);
            // CalibOffset is written unscaled in both modes, matching how it is read.
            Utils.AddChild(node, CommonConstant.CalibOffset, calibOffset);
            num = Sensitivity * 10000;
            Utils.AddChild(node, CommonConstant.Sensitivity, num);
            Utils.AddChild(node, CommonConstant.Weighting, fWeighting);
            // Spaces in the unit name would make the unit unusable in downstream EGT/EGK files, so
            // it is trimmed before writing.
            Utils.AddChild(node, CommonConstant.EUName, TrimUnitString(strEUName));// EGT/EGK中包含空格会无法使用
            Utils.AddChild(node, CommonConstant.PhyDimensionIndex, phyDimension);
            Utils.AddChild(node, CommonConstant.EuFactor, fEuFactor);
            Utils.AddChild(node, CommonConstant.EuOffset, fEUOffSet);
            Utils.AddChild(node, CommonConstant.QuantityName, strQuantityName);
            Utils.AddChild(node, CommonConstant.DtType, dataType);
            Utils.AddChild(node, CommonConstant.Rank, rank);
            Utils.AddChild(node, CommonConstant.Len, fLen);
            Utils.AddChild(node, CommonConstant.Mas, fMas);
            Utils.AddChild(node, CommonConstant.Tim, fTim);
            Utils.AddChild(node, CommonConstant.Cur, fCur);
            Utils.AddChild(node, CommonConstant.Temp, fTemp);
            Utils.AddChild(node, CommonConstant.Mol, fMol);
            Utils.AddChild(node, CommonConstant.Lum, fLum);
            Utils.AddChild(node, CommonConstant.Angle, fAngle);
            Utils.AddChild(node, CommonConstant.SensorRange, sensorRange);
            // SensorSN, LabelTitle, EUName and QuantityName may be null when never set or loaded.
            Utils.AddChild(node, CommonConstant.SensorSN, sensorSN);
            Utils.AddChild(node, CommonConstant.Integration, integration);
        }

        #endregion Xml configuration
    }
}
