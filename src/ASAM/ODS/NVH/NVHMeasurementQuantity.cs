/*
 * Writes a measurement quantity to XML with defaults filled in: an unknown data type becomes a
 * channel-based sequence, and an empty description becomes "Measurement Quantity of " plus the
 * name. GetMimeType always returns empty here.
 */
using System.Xml;
using Common;

namespace ASAM.ODS.NVH
{
    public class NVHMeasurementQuantity : BaseModel.AoMeasurementQuantity
    {
        protected override string GetMimeType(bool isLongFormat)
        {
            return string.Empty;
        }
        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);
            if (!string.IsNullOrEmpty(MimeType))
            {
                Utils.AddChild(node, CommonConstant.MimeType, MimeType);
            }
            // The defaults are stored back into dataType and Description, so saving changes the
            // object itself and not just its XML.
            if (dataType == _DataType.eUnknowDataType)
            {
                dataType = _DataType.eChannelBasedSequence;
            }
            Utils.AddChild(node, CommonConstant.DataType, dataType.ToString());
            if (string.IsNullOrEmpty(Description))
                Description = "Measurement Quantity of " + Name;
            Utils.AddChild(node, CommonConstant.Description, Description);

            // Measurement, quantity and unit are dereferenced with no null checks, so all three
            // must be set before saving; the parameter set and local columns are optional.
            Utils.AddChild(node, CommonConstant.Measurement, Measurement.Id);
            Utils.AddChild(node, CommonConstant.Quantity, quantity.Id);
            Utils.AddChild(node, CommonConstant.Unit, unit.Id);
            if (paramset != null)
            {
                Utils.AddChild(node, CommonConstant.ParameterSet, paramset.Id);
            }
            if (LocalColumns != null && LocalColumns.Count > 0)
            {
                Utils.AddChild(node, CommonConstant.LocalColumns, BuildIDListString(localColumns));
            }
        }
    }
}
