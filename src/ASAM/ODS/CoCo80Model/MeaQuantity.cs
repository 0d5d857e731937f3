/*
 * Measurement quantity whose XML output adds its data type and the ids of its measurement, local
 * columns, quantity, unit and, when set, parameter set.
 */
using System.Xml;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.CoCo80Model
{
    public class MeaQuantity : AoMeasurementQuantity
    {
        public override void SaveToXML(XmlNode node)
        {
            base.SaveToXML(node);

            // Replaces DT_UNKNOWN with DT_FLOAT on the object itself, so saving changes dataType
            // for every later use.
            if (dataType == _DataType.DT_UNKNOWN) dataType = _DataType.DT_FLOAT;
            Utils.AddChild(node, CommonConstant.DataType, dataType.ToString(), false);

            Utils.AddChild(node, CommonConstant.Measurement, this.m_measurement.Id, false);

            if (LocalColumns != null)//can be null
            Utils.AddChild(node, CommonConstant.LocalColumns, BuildIDListString(localColumns), false);

            // Quantity and unit are written without the null checks applied to local columns and
            // the parameter set.
            Utils.AddChild(node, CommonConstant.Quantity, quantity.Id, false);

            Utils.AddChild(node, CommonConstant.Unit, unit.Id, false);

            if ( paramset != null )
            {
                Utils.AddChild(node, CommonConstant.ParameterSet, paramset.Id, false);
            }
        }
    }
}
