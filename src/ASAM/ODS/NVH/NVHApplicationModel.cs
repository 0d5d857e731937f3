/*
 * Declares the NVH application model through the IntializeModel override. It creates each
 * application element under a paired base element name, gives it attributes and relations, and
 * finally registers the NVHAxisType enumeration. Element names and relation targets come from
 * typeof(...).Name, so each element is named after a C# type and changes name whenever that type
 * is renamed. Relations are declared on both ends: each names its target element and, as its
 * fourth argument, the relation declared back on that target, such as Tests on the environment and
 * Environment on the test. The class holds no state of its own beyond the constant upper-bound
 * string; everything is handed to the inherited CreateElement and CreateEnum.
 */
using System;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.NVH
{
    /// <summary>
    /// Supplies model content only: this class overrides nothing but IntializeModel, so element and
    /// enum creation go through the inherited CreateElement and CreateEnum.
    /// </summary>
    public class NVHApplicationModel : ASAM.ODS.BaseModel.ApplicationModel
    {
        /// <summary>
        /// String upper bound passed after a lower bound of 0 on most relations whose far end is
        /// not limited to one; ends limited to one pass the integer 1 instead. The user and
        /// user-group relations use CommonConstant.Many rather than this field.
        /// </summary>
        private static readonly string many = "Many";

        /// <summary>
        /// Relation targets are passed as element names, not element objects, so an element can
        /// name a target created further down. For example, the environment names NVHTest before
        /// the test element exists. The result of each AddAttribute, AddRelation and CreateEnum
        /// call is ignored.
        /// </summary>
        public override bool IntializeModel()
        {
            // CreateElement takes the new element's name, then a base name; every element here
            // pairs an NVH type with the matching Ao type in the same way, such as NVHEnvironment
            // with AoEnvironment.
            ApplicationElement environment = CreateElement(typeof(NVHEnvironment).Name, typeof(AoEnvironment).Name);
            // The arguments are the relation name, target element name, a lowercase constant or
            // string.Empty, the partner relation's name on the target, then the lower and upper
            // bounds. The partner Environment on the test is bounded 1 and 1, while this side is 0
            // to many.
            environment.AddRelation(new ApplicationRelationAttribute(CommonConstant.Tests, typeof(NVHTest).Name, CommonConstant.tests, CommonConstant.Environment, 0, many));
            //extra Attributes for NVHEnvironment
            environment.AddAttribute(new ApplicationAttribute(CommonConstant.TimeZone, CommonConstant.timezone, false));
            // The attribute constructor takes either a lowercase CommonConstant, as TimeZone does
            // above, or a _DataType value; the five string attributes here all use DT_STRING with
            // the flag false.
            environment.AddAttribute(new ApplicationAttribute(CommonConstant.TimeZoneString, _DataType.DT_STRING, false));
            environment.AddAttribute(new ApplicationAttribute(CommonConstant.SoftwareVersion, _DataType.DT_STRING, false));
            environment.AddAttribute(new ApplicationAttribute(CommonConstant.HardwareVersion, _DataType.DT_STRING, false));
            environment.AddAttribute(new ApplicationAttribute(CommonConstant.FirmwareVersion, _DataType.DT_STRING, false));
            environment.AddAttribute(new ApplicationAttribute(CommonConstant.BitVersion, _DataType.DT_STRING, false));

            // The measurement links up to one NVHTest and down to measurement quantities and
            // submatrices. Each of those declares Measurement back with bounds 1 and 1.
            ApplicationElement measurement = CreateElement(typeof(NVHMeasurement).Name, typeof(AoMeasurement).Name);
            //extra Attributes for NVHMeasurement
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.StartTime, CommonConstant.measurement_begin, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.EndTime, CommonConstant.measurement_end, false));
            // Pairs with Measurements on the test element, which is declared further down with 0
            // to many.
            measurement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Test, typeof(NVHTest).Name, CommonConstant.test, CommonConstant.Measurements, 1, 1));
            measurement.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantities, typeof(NVHMeasurementQuantity).Name, CommonConstant.measurement_quantities, CommonConstant.Measurement, 0, many));
            measurement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Submatrices, typeof(NVHSubmatrix).Name, CommonConstant.submatrices, CommonConstant.Measurement, 0, many));
            // Device and Equipments use the four-argument constructor with no bounds. Their
            // partners, Measurement on NVHTestEquipment and on NVHTestEquipmentPart, are declared
            // the same way, so neither end of either pair states bounds here.
            measurement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Device, typeof(NVHTestEquipment).Name, string.Empty, CommonConstant.Measurement));
            measurement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Equipments, typeof(NVHTestEquipmentPart).Name, CommonConstant.equipments, CommonConstant.Measurement));
            // From here on, the measurement's remaining attributes are all typed directly by
            // _DataType and pass false.
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.StartNanosecond, _DataType.DT_LONG, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.TriggerIndex, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.GPSEnabled, _DataType.DT_BOOLEAN, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.Longitude, _DataType.DT_DOUBLE, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.Latitude, _DataType.DT_DOUBLE, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.Altitude, _DataType.DT_DOUBLE, false));

            // Description is a plain DT_STRING here, whereas the measurement quantity's
            // Description passes the lowercase description constant.
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.Description, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.Channel_Overload, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.Overload_Start_Point, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.SigMap_SrcName, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.SigMap_SrcPath, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.SigMap_ChName, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.SigMap_ChCount, _DataType.DT_STRING, false));
            measurement.AddAttribute(new ApplicationAttribute(CommonConstant.SigMap_SourceFileName, _DataType.DT_STRING, false));

            ApplicationElement test = CreateElement(typeof(NVHTest).Name, typeof(AoTest).Name);
            // Partner of Tests on the environment; together the two declarations make each test
            // link to exactly one environment.
            test.AddRelation(new ApplicationRelationAttribute(CommonConstant.Environment, typeof(NVHEnvironment).Name, CommonConstant.environment, CommonConstant.Tests, 1, 1));
            // Partner of Test on the measurement. The third argument here is children, while every
            // other to-many relation in this method passes a lowercase form of its own relation
            // name or string.Empty.
            test.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurements, typeof(NVHMeasurement).Name, CommonConstant.children, CommonConstant.Test, 0, many));

            //extra Attributes for NVHTest
            test.AddAttribute(new ApplicationAttribute(CommonConstant.PartNum, _DataType.DT_STRING, false));
            test.AddAttribute(new ApplicationAttribute(CommonConstant.UserNum, _DataType.DT_STRING, false));
            test.AddAttribute(new ApplicationAttribute(CommonConstant.SerialNum, _DataType.DT_STRING, false));
            test.AddAttribute(new ApplicationAttribute(CommonConstant.InstrumentUsed, _DataType.DT_STRING, false));
            test.AddAttribute(new ApplicationAttribute(CommonConstant.Operator, _DataType.DT_STRING, false));
            test.AddAttribute(new ApplicationAttribute(CommonConstant.FileName, _DataType.DT_STRING, false));
            // ExternalReferences is the only attribute in this model typed DT_EXTERNALREFERENCE.
            test.AddAttribute(new ApplicationAttribute(CommonConstant.ExternalReferences, _DataType.DT_EXTERNALREFERENCE, false));

            // A measurement quantity has one measurement, one quantity and one unit, each bounded
            // 1 and 1. On the far side, the measurement, quantity and unit each declare
            // MeaQuantities with 0 to many.
            ApplicationElement measurementQuantity = CreateElement(typeof(NVHMeasurementQuantity).Name, typeof(AoMeasurementQuantity).Name);
            // DataType is the only attribute on this element that passes true.
            measurementQuantity.AddAttribute(new ApplicationAttribute(CommonConstant.DataType, CommonConstant.datatype, true));
            measurementQuantity.AddAttribute(new ApplicationAttribute(CommonConstant.Description, CommonConstant.description, false));
            measurementQuantity.AddAttribute(new ApplicationAttribute(CommonConstant.Index, _DataType.DT_LONG, false));
            measurementQuantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurement, typeof(NVHMeasurement).Name, CommonConstant.measurement, CommonConstant.MeaQuantities, 1, 1));
            measurementQuantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.Quantity, typeof(NVHQuantity).Name, CommonConstant.quantity, CommonConstant.MeaQuantities, 1, 1));
            measurementQuantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.Unit, typeof(NVHUnit).Name, CommonConstant.unit, CommonConstant.MeaQuantities, 1, 1));
            // Both ends of the parameter-set link are bounded 0 to many, and both pass
            // string.Empty as the third argument. The partner is MeaQuantity on the parameter set.
            measurementQuantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.ParameterSet, typeof(NVHParameterSet).Name, string.Empty, CommonConstant.MeaQuantity, 0, many));
            measurementQuantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.LocalColumns, typeof(NVHLocalColumn).Name, CommonConstant.local_columns, CommonConstant.MeaQuantity, 0, many));

            // NumberOfRows passes true with a lowercase constant; FrameCount is a plain DT_LONG
            // with false.
            ApplicationElement subMatrix = CreateElement(typeof(NVHSubmatrix).Name, typeof(AoSubmatrix).Name);
            subMatrix.AddAttribute(new ApplicationAttribute(CommonConstant.NumberOfRows, CommonConstant.number_of_rows, true));
            subMatrix.AddAttribute(new ApplicationAttribute(CommonConstant.FrameCount, _DataType.DT_LONG, false));
            subMatrix.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurement, typeof(NVHMeasurement).Name, CommonConstant.measurement, CommonConstant.Submatrices, 1, 1));
            subMatrix.AddRelation(new ApplicationRelationAttribute(CommonConstant.LocalColumns, typeof(NVHLocalColumn).Name, CommonConstant.local_columns, CommonConstant.Submatrix, 0, many));
            // The four self-relations form two pairs: x_axis_for_y_axis with y_axis_for_x_axis,
            // and z_axis_for_y_axis with y_axis_for_z_axis. Each names the other as its partner,
            // targets NVHSubmatrix itself, passes string.Empty and is bounded 0 and 1. Removing or
            // renaming one leaves its partner naming a relation that no longer exists on this
            // element.
            subMatrix.AddRelation(new ApplicationRelationAttribute(CommonConstant.x_axis_for_y_axis, typeof(NVHSubmatrix).Name, string.Empty, CommonConstant.y_axis_for_x_axis, 0, 1));
            subMatrix.AddRelation(new ApplicationRelationAttribute(CommonConstant.z_axis_for_y_axis, typeof(NVHSubmatrix).Name, string.Empty, CommonConstant.y_axis_for_z_axis, 0, 1));
            subMatrix.AddRelation(new ApplicationRelationAttribute(CommonConstant.y_axis_for_x_axis, typeof(NVHSubmatrix).Name, string.Empty, CommonConstant.x_axis_for_y_axis, 0, 1));
            subMatrix.AddRelation(new ApplicationRelationAttribute(CommonConstant.y_axis_for_z_axis, typeof(NVHSubmatrix).Name, string.Empty, CommonConstant.z_axis_for_y_axis, 0, 1));

            // All seven lowercase-constant attributes here pass false. A local column joins one
            // measurement quantity to one submatrix, and both of those parents declare
            // LocalColumns back with 0 to many.
            ApplicationElement localColumn = CreateElement(typeof(NVHLocalColumn).Name, typeof(AoLocalColumn).Name);
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.GlobalFlag, CommonConstant.global_flag, false));
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.Independent, CommonConstant.independent, false));
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.Maximum, CommonConstant.maximum, false));
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.Minimum, CommonConstant.minimum, false));
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.SequenceRepresentation, CommonConstant.sequence_representation, false));
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.GenerationParameters, CommonConstant.generation_parameters, false));
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.Values, CommonConstant.values, false));
            localColumn.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantity, typeof(NVHMeasurementQuantity).Name, CommonConstant.measurement_quantity, CommonConstant.LocalColumns, 1, 1));
            localColumn.AddRelation(new ApplicationRelationAttribute(CommonConstant.Submatrix, typeof(NVHSubmatrix).Name, CommonConstant.submatrix, CommonConstant.LocalColumns, 1, 1));
            // This is the third attribute constructor form, typed by the enum Type itself. The
            // same type is registered through CreateEnum only at the end of the method, after this
            // reference.
            localColumn.AddAttribute(new ApplicationAttribute(CommonConstant.AxisType, typeof(NVHAxisType), false));

            // The first seven exponents pass lowercase constants; AngleExponent is given DT_FLOAT
            // instead. All eight pass true.
            ApplicationElement physicalDimension = CreateElement(typeof(NVHPhysicalDimension).Name, typeof(AoPhysicalDimension).Name);
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.LengthExponent, CommonConstant.length_exp, true));
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.MassExponent, CommonConstant.mass_exp, true));
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.TimeExponent, CommonConstant.time_exp, true));
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.CurrentExponent, CommonConstant.current_exp, true));
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.TemperatureExponent, CommonConstant.temperature_exp, true));
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.MolarAmountExponent, CommonConstant.molar_amount_exp, true));
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.LuminousIntensityExponent, CommonConstant.luminous_intensity_exp, true));
            physicalDimension.AddAttribute(new ApplicationAttribute(CommonConstant.AngleExponent, _DataType.DT_FLOAT, true));
            // Four-argument form with no bounds. The partner PhysicalDimension on the unit is
            // bounded 1 and 1, so each unit names exactly one dimension.
            physicalDimension.AddRelation(new ApplicationRelationAttribute(CommonConstant.Units, typeof(NVHUnit).Name, CommonConstant.units, CommonConstant.PhysicalDimension));

            ApplicationElement unit = CreateElement(typeof(NVHUnit).Name, typeof(AoUnit).Name);
            // Factor and Offset are the only unit attributes that pass true.
            unit.AddAttribute(new ApplicationAttribute(CommonConstant.Factor, CommonConstant.factor, true));
            unit.AddAttribute(new ApplicationAttribute(CommonConstant.Offset, CommonConstant.offset, true));
            unit.AddRelation(new ApplicationRelationAttribute(CommonConstant.PhysicalDimension, typeof(NVHPhysicalDimension).Name, CommonConstant.phys_dimension, CommonConstant.Units, 1, 1));
            // Declared with any number of quantities per unit, while the quantity element links
            // back to exactly one default unit.
            unit.AddRelation(new ApplicationRelationAttribute(CommonConstant.Quantities, typeof(NVHQuantity).Name, CommonConstant.quantities, CommonConstant.Unit, 0, many));
            // Partner of Unit on the measurement quantity, which is bounded 1 and 1.
            unit.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantities, typeof(NVHMeasurementQuantity).Name, CommonConstant.measurement_quantities, CommonConstant.Unit, 0, many));
            // Partner of Unit on the parameter, which is bounded 0 and 1. A parameter may
            // therefore have no unit, while a unit may serve any number of parameters.
            unit.AddRelation(new ApplicationRelationAttribute(CommonConstant.Parameters, typeof(NVHParameter).Name, string.Empty, CommonConstant.Unit, 0, many));
            // dB and dB_reference_factor are plain typed attributes with the flag false, unlike
            // Factor and Offset above.
            unit.AddAttribute(new ApplicationAttribute(CommonConstant.dB, _DataType.DT_BOOLEAN, false));
            unit.AddAttribute(new ApplicationAttribute(CommonConstant.dB_reference_factor, _DataType.DT_FLOAT, false));
            // Units and unit groups are joined 0 to many on both ends. Here Units is the partner
            // on NVHUnitGroup, and both sides pass lowercase constants.
            unit.AddRelation(new ApplicationRelationAttribute(CommonConstant.UnitGroups, typeof(NVHUnitGroup).Name, CommonConstant.groups, CommonConstant.Units, 0, many));

            ApplicationElement unitGroup = CreateElement(typeof(NVHUnitGroup).Name, typeof(AoUnitGroup).Name);
            // Mirror of UnitGroups on the unit; the names in the first and fourth positions are
            // swapped between the two declarations.
            unitGroup.AddRelation(new ApplicationRelationAttribute(CommonConstant.Units, typeof(NVHUnit).Name, CommonConstant.units, CommonConstant.UnitGroups, 0, many));

            ApplicationElement quantity = CreateElement(typeof(NVHQuantity).Name, typeof(AoQuantity).Name);
            quantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.Unit, typeof(NVHUnit).Name, CommonConstant.default_unit, CommonConstant.Quantities, 1, 1));
            // Partner of Quantity on the measurement quantity, bounded 1 and 1 there.
            quantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantities, typeof(NVHMeasurementQuantity).Name, CommonConstant.measurement_quantities, CommonConstant.Quantity, 0, many));
            // Quantities and quantity groups are joined 0 to many on both ends, in the same way as
            // units and unit groups.
            quantity.AddRelation(new ApplicationRelationAttribute(CommonConstant.QuantityGroups, typeof(NVHQuantityGroup).Name, CommonConstant.groups, CommonConstant.Quantities, 0, many));

            ApplicationElement quantityGroup = CreateElement(typeof(NVHQuantityGroup).Name, typeof(AoQuantityGroup).Name);
            quantityGroup.AddRelation(new ApplicationRelationAttribute(CommonConstant.Quantities, typeof(NVHQuantity).Name, CommonConstant.quantities, CommonConstant.QuantityGroups, 0, many));

            // The eleven DT_LONG attributes all pass true; DeviceSNs is the one string here and
            // passes false.
            ApplicationElement testEquipment = CreateElement(typeof(NVHTestEquipment).Name, typeof(AoTestEquipment).Name);
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.TotalChannelNum, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.HardwareSampleRate, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.OutLength, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.FilterType, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.FilterLength, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.DecimFilterLength, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.FlagIntDiff, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.TotalDecimStages, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.DecimStageInUse, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.AllControlChannelsCRC, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.MasterSN, _DataType.DT_LONG, true));
            testEquipment.AddAttribute(new ApplicationAttribute(CommonConstant.DeviceSNs, _DataType.DT_STRING, false));
            // Partner of Device on the measurement. It passes string.Empty as the third argument
            // and gives no bounds, matching that side.
            testEquipment.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurement, typeof(NVHMeasurement).Name, string.Empty, CommonConstant.Device));

            ApplicationElement testEquipmentPart = CreateElement(typeof(NVHTestEquipmentPart).Name, typeof(AoTestEquipmentPart).Name);
            // The first seven attributes pass true; every later attribute of this element passes
            // false.
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.ChannelID, _DataType.DT_LONG, true));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.InputRange, _DataType.DT_LONG, true));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.ChannelStatus, _DataType.DT_LONG, true));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.SampleRate, _DataType.DT_FLOAT, true));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.CalibGain, _DataType.DT_FLOAT, true));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.CalibOffset, _DataType.DT_FLOAT, true));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Sensitivity, _DataType.DT_FLOAT, true));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.ChannelType, _DataType.DT_LONG, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Weighting, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.EUName, _DataType.DT_STRING, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.PhyDimensionIndex, _DataType.DT_LONG, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.EuFactor, _DataType.DT_DOUBLE, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.EuOffset, _DataType.DT_DOUBLE, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.QuantityName, _DataType.DT_STRING, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.DtType, _DataType.DT_LONG, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Rank, _DataType.DT_LONG, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Len, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Mas, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Tim, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Cur, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Temp, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Mol, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Lum, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Angle, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.HSignalLabel, _DataType.DT_STRING, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.HSignalSensitivity, _DataType.DT_BOOLEAN, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.SensorRange, _DataType.DT_FLOAT, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.SensorSN, _DataType.DT_STRING, false));
            testEquipmentPart.AddAttribute(new ApplicationAttribute(CommonConstant.Integration, _DataType.DT_LONG, false));
            // Partner of Equipments on the measurement, declared with the four-argument form like
            // its counterpart.
            testEquipmentPart.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurement, typeof(NVHMeasurement).Name, CommonConstant.measurement, CommonConstant.Equipments));

            ApplicationElement user = CreateElement(typeof(NVHUser).Name, typeof(AoUser).Name);
            user.AddAttribute(new ApplicationAttribute(CommonConstant.Password, CommonConstant.password, false));
            // This relation and its partner Users on the user group take CommonConstant.Many as
            // their upper bound, not the class field.
            user.AddRelation(new ApplicationRelationAttribute(CommonConstant.Groups, typeof(NVHUserGroup).Name, CommonConstant.groups, CommonConstant.Users, 0, CommonConstant.Many));

            ApplicationElement userGroup = CreateElement(typeof(NVHUserGroup).Name, typeof(AoUserGroup).Name);
            // SuperuserFlag is the only user-group attribute and passes true.
            userGroup.AddAttribute(new ApplicationAttribute(CommonConstant.SuperuserFlag, CommonConstant.superuser_flag, true));
            userGroup.AddRelation(new ApplicationRelationAttribute(CommonConstant.Users, typeof(NVHUser).Name, CommonConstant.users, CommonConstant.Groups, 0, CommonConstant.Many));

            ApplicationElement parameterSet = CreateElement(typeof(NVHParameterSet).Name, typeof(AoParameterSet).Name);
            parameterSet.AddAttribute(new ApplicationAttribute(CommonConstant.Version, CommonConstant.version, false));
            // Partner of ParameterSet on the measurement quantity; both ends are 0 to many.
            parameterSet.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantity, typeof(NVHMeasurementQuantity).Name, string.Empty, CommonConstant.ParameterSet, 0, many));
            // Partner of ParameterSet on the parameter, which is bounded 1 and 1, so each
            // parameter belongs to exactly one set.
            parameterSet.AddRelation(new ApplicationRelationAttribute(CommonConstant.Parameters, typeof(NVHParameter).Name, CommonConstant.parameters, CommonConstant.ParameterSet, 0, many));

            ApplicationElement parameter = CreateElement(typeof(NVHParameter).Name, typeof(AoParameter).Name);
            // DataType here passes parameter_datatype rather than the datatype constant used on
            // the measurement quantity.
            parameter.AddAttribute(new ApplicationAttribute(CommonConstant.DataType, CommonConstant.parameter_datatype, true));
            parameter.AddAttribute(new ApplicationAttribute(CommonConstant.Value, CommonConstant.pvalue, true));
            parameter.AddRelation(new ApplicationRelationAttribute(CommonConstant.ParameterSet, typeof(NVHParameterSet).Name, CommonConstant.parameter_set, CommonConstant.Parameters, 1, 1));
            // This is the only relation bounded 0 and 1 outside the submatrix self-relations.
            parameter.AddRelation(new ApplicationRelationAttribute(CommonConstant.Unit, typeof(NVHUnit).Name, CommonConstant.unit, CommonConstant.Parameters, 0, 1));

            Type axistype = typeof(NVHAxisType);
            // Registers the enum under its simple type name, using the same Type object that the
            // local column's AxisType attribute already refers to.
            CreateEnum(axistype.Name, axistype);

            // Returns true on every path; callers can never receive false from this override.
            return true;
        }
    }
}
