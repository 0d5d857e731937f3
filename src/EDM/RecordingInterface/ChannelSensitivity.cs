/*
 * Tracks a channel's sensitivity in mV per engineering unit and rescales it when the unit changes.
 * SetSensitivity copies quantity, sensitivity and unit name from an equipment part and keeps the
 * reciprocal of its unit factor as Factor. ChangeUnit folds the old Factor and the new unit's
 * factor into the sensitivity, then replaces Factor. The GetOrig and GetStandardOrig methods read
 * the retained EquipmentPart, so later unit changes do not affect them.
 */
using ASAM.ODS.NVH;
using ASAM.ODS.BaseModel;

namespace EDM.RecordingInterface
{
    public class ChannelSensitivity
    {
       

        public string Unit;

        private float sensitivity;

        public float Sensitivity
        {
            get { return sensitivity; }
            set { sensitivity = value; }
        }

        public float Factor;

        public NVHTestEquipmentPart EquipmentPart;

        public string Quantity;

        public ChannelSensitivity(NVHTestEquipmentPart part)
        {
            // A null part leaves every field at its default: sensitivity and Factor 0, Unit,
            // Quantity and EquipmentPart null.
            SetSensitivity(part);
        }

        public void SetSensitivity(NVHTestEquipmentPart part)
        {
            if (part != null)
            {
                this.Quantity = part.QuantityName;
                this.sensitivity = part.Sensitivity;
                // Factor is the reciprocal of the part's unit factor, with 0 treated as 1 so it
                // never divides by zero; e.g. EUFactor 0.001 gives Factor 1000.
                this.Factor = (float)(1.0 / (part.EUFactor == 0 ? 1 : part.EUFactor));
                this.Unit = string.Format("mV/({0})", part.EUName);
                this.EquipmentPart = part;
            }
        }

        public void ChangeUnit(AoUnit newUnit)
        {
            // Quantity is empty when no part was given or the part had no quantity name, and the
            // sensitivity is then left untouched.
            if (string.IsNullOrEmpty(Quantity))
            {
                return;
            }
            if (newUnit != null)
            {
                // Must run before Factor is overwritten, because it uses the old Factor. Example:
                // sensitivity 100, Factor 1, new unit factor 0.001 gives 0.1 and Factor becomes
                // 1000, so GetStandardValue stays 0.1 * 1000 = 100.
                sensitivity = (float)(sensitivity * Factor * (newUnit.Factor == 0 ? 1 : newUnit.Factor));
                this.Factor = (float)(1.0 / (newUnit.Factor == 0 ? 1 : newUnit.Factor));
                this.Unit = string.Format("mV/({0})", newUnit.Name);
            }
        }

        //获取原始输入的sensitivity 及单位（toelt）， 用于衡量当前的值比如-120dBFS
        public double GetOrigSensitivity(out string origEUName, out double origEUFactor ,out string origQuantity)
        {
            origEUName = string.Empty;
            origQuantity = string.Empty;
            origEUFactor = 1.0;
            double origSensi = 0.0;
            if (EquipmentPart!=null)
            {
                origEUName = EquipmentPart.EUName;
                origQuantity = EquipmentPart.QuantityName;
                origEUFactor = EquipmentPart .EUFactor;
                origSensi = EquipmentPart.Sensitivity;
            }
            return origSensi;
        }

        public double GetOrigSensitivity()
        {
            double origSensi = 0;
            if (EquipmentPart != null)
            {
                origSensi = EquipmentPart.Sensitivity;
            }
            return origSensi;
        }

        public double GetStandardOrigValue()
        {
            double origFactor = 1;
            double standValue = 0;
            if (EquipmentPart != null)
            {
                origFactor = 1.0 / (EquipmentPart.EUFactor == 0 ? 1 : EquipmentPart.EUFactor);
                standValue = EquipmentPart.Sensitivity;
            }

            return standValue * origFactor;
        }

        public double GetStandardValue()
        {
            return Sensitivity * Factor;
        }
    }
}
