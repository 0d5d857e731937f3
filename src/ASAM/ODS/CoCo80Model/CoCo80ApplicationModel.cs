/*
 * Builds the CoCo80 application model: one element per CoCo80 entity class, each based on an ASAM
 * ODS base type named by an Ao class, plus the element's attributes and relations, then a set of
 * enumeration types. Element names and relation targets both come from typeof(...).Name, so an
 * element is named after its CLR class, and renaming a class renames its element everywhere in
 * this method at once. Relations are declared from both ends. Each relation's last name argument
 * is the name the target element gives the relation leading back, so every declaration here has a
 * matching partner on its target.
 */
using System;
using ASAM.ODS.BaseModel;
using Common;

namespace ASAM.ODS.CoCo80Model
{
    /// <summary>
    /// Application model whose one override fills in the elements; CreateElement and CreateEnum are
    /// not defined here and come from the base ApplicationModel.
    /// </summary>
    public class CoCo80ApplicationModel : ASAM.ODS.BaseModel.ApplicationModel
    {
        /// <summary>
        /// Each element is created before its own relations are added. Relation targets are passed
        /// as names, not element objects, so a relation can name an element created further down,
        /// as the environment's relations do for the test, equipment and device elements.
        /// </summary>
        public override bool IntializeModel()
        {
            //Environment
            ApplicationElement envElement = CreateElement(typeof(CoCo80Environment).Name, typeof(AoEnvironment).Name);               
            // Relation arguments, as used throughout, are: the relation's own name, the target
            // element's name, a lower-case constant, and the name of the matching relation on the
            // target. Here the test element declares Environment with Tests as its inverse.
            envElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Tests, typeof(CoCo80Test).Name,
                CommonConstant.tests, CommonConstant.Environment));
            // Pairs with the Environment relation declared on the equipment element further down.
            envElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Equipments, typeof(CoCo80TestEquipment).Name,
                CommonConstant.equipments, CommonConstant.Environment));
            // Passes string.Empty where most relations pass a lower-case constant; its partner,
            // the device element's Environment relation, does the same.
            envElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Device, typeof(CoCo80TestDevice).Name,
               string.Empty, CommonConstant.Environment));   
          
            //measurement
            ApplicationElement measElement = CreateElement(typeof(CoCo80Measurement).Name, typeof(AoMeasurement).Name);
            // Attribute arguments are: the attribute's name, then either a lower-case constant or
            // a _DataType, then a flag. Both time attributes pass false, as do DefaultDimension,
            // Password and EnumType further down.
            measElement.AddAttribute(new ApplicationAttribute(CommonConstant.StartTime,
                    CommonConstant.measurement_begin, false));
            measElement.AddAttribute(new ApplicationAttribute(CommonConstant.EndTime,
                    CommonConstant.measurement_end, false));
            // The measurement links up only to its subtest. The test reaches its measurements
            // through its SubTests relation, not directly.
            measElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.SubTest, typeof(CoCo80SubTest).Name,
                CommonConstant.test, CommonConstant.Measurements));
            // MeaQuantity is the only element class without the CoCo80 prefix, so its element name
            // is just MeaQuantity.
            measElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantities, typeof(MeaQuantity).Name,
                    CommonConstant.measurement_quantities, CommonConstant.Measurement));
            // Pairs with the submatrix's Measurement relation, which names Submatrices as its
            // inverse.
            measElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Submatrices, typeof(CoCo80Submatrix).Name,
                    CommonConstant.submatrices, CommonConstant.Measurement));
          
            //Test
            ApplicationElement tsElement = CreateElement(typeof(CoCo80Test).Name, typeof(AoTest).Name);
            // Back-link for the environment's Tests relation.
            tsElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Environment, typeof(CoCo80Environment).Name,
                    CommonConstant.environment, CommonConstant.Tests));
            // Named SubTests but uses the children constant as its lower-case name; the subtest's
            // Measurements and the equipment's Channels use children too.
            tsElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.SubTests, typeof(CoCo80SubTest).Name,
                    CommonConstant.children, CommonConstant.Test));

            //SubTest
            ApplicationElement sbTestElement = CreateElement(typeof(CoCo80SubTest).Name, typeof(AoSubTest).Name);
            // parent_test pairs with the children constant on the test's SubTests, as
            // parent_equipment does for the equipment's Channels.
            sbTestElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Test, typeof(CoCo80Test).Name,
                    CommonConstant.parent_test, CommonConstant.SubTests));
            // The inverse name is SubTest, matching the name the measurement element declares this
            // relation under, so the two names have to be kept in step by hand.
            sbTestElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurements, typeof(CoCo80Measurement).Name,
                    CommonConstant.children, CommonConstant.SubTest));

            //measurement quantity
            ApplicationElement meaQuantityElement = CreateElement(typeof(MeaQuantity).Name, typeof(AoMeasurementQuantity).Name);
            // The measurement quantity, the local column and the parameter each have an attribute
            // named DataType. Each pairs it with its own constant: datatype, raw_datatype and
            // parameter_datatype.
            meaQuantityElement.AddAttribute(new ApplicationAttribute(CommonConstant.DataType,
                CommonConstant.datatype, true));
            meaQuantityElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurement, typeof(CoCo80Measurement).Name,
                CommonConstant.measurement, CommonConstant.MeaQuantities));
            // Pairs with the local column's MeaQuantity relation. The local column is also linked
            // to a submatrix below, so it has two parents.
            meaQuantityElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.LocalColumns, typeof(CoCo80LocalColumn).Name,
                    CommonConstant.local_columns, CommonConstant.MeaQuantity));
            meaQuantityElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Quantity, typeof(CoCo80Quantity).Name,
                CommonConstant.quantity, CommonConstant.MeaQuantities));
            meaQuantityElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Unit, typeof(CoCo80Unit).Name,
                CommonConstant.unit, CommonConstant.MeaQuantities));
            // Both this relation and its partner on the parameter set element pass string.Empty as
            // the lower-case name.
            meaQuantityElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.ParameterSet, typeof(CoCo80ParameterSet).Name,
                string.Empty, CommonConstant.MeaQuantity));
           
            //submatrix
            ApplicationElement subMatrixElement = CreateElement(typeof(CoCo80Submatrix).Name, typeof(AoSubmatrix).Name);
            // NumberOfRows uses a lower-case constant, while FrameCount below is declared by the
            // data type DT_LONG alone.
            subMatrixElement.AddAttribute(new ApplicationAttribute(CommonConstant.NumberOfRows,
                CommonConstant.number_of_rows, true));
            subMatrixElement.AddAttribute(new ApplicationAttribute(CommonConstant.FrameCount,
                     _DataType.DT_LONG, true));
                      
            subMatrixElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Measurement, typeof(CoCo80Measurement).Name,
                CommonConstant.measurement, CommonConstant.Submatrices));
            // Pairs with the local column's Submatrix relation, which gives LocalColumns as its
            // inverse.
            subMatrixElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.LocalColumns, typeof(CoCo80LocalColumn).Name,
                    CommonConstant.local_columns, CommonConstant.Submatrix));
           
            //Local Column
            ApplicationElement localColumnElement = CreateElement(typeof(CoCo80LocalColumn).Name, typeof(AoLocalColumn).Name);
            // All seven local column attributes are flagged true.
            localColumnElement.AddAttribute(new ApplicationAttribute(CommonConstant.GlobalFlag,
                CommonConstant.global_flag, true));
            localColumnElement.AddAttribute(new ApplicationAttribute(CommonConstant.Flags,
                CommonConstant.flags, true));
            localColumnElement.AddAttribute(new ApplicationAttribute(CommonConstant.Independent,
                CommonConstant.independent, true));
            localColumnElement.AddAttribute(new ApplicationAttribute(CommonConstant.SequenceRepresentation,
                CommonConstant.sequence_representation, true));
            localColumnElement.AddAttribute(new ApplicationAttribute(CommonConstant.GenerationParameters,
                CommonConstant.generation_parameters, true));
            localColumnElement.AddAttribute(new ApplicationAttribute(CommonConstant.DataType,
                CommonConstant.raw_datatype, true));
            localColumnElement.AddAttribute(new ApplicationAttribute(CommonConstant.Values,
                CommonConstant.values, true));
             localColumnElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantity, typeof(MeaQuantity).Name,
                CommonConstant.measurement_quantity, CommonConstant.LocalColumns));
            localColumnElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Submatrix, typeof(CoCo80Submatrix).Name,
                CommonConstant.submatrix, CommonConstant.LocalColumns));
            //phys dimension
            ApplicationElement phyDimElement = CreateElement(typeof(CoCo80PhysDimension).Name, typeof(AoPhysicalDimension).Name);
            // One exponent attribute for each of the seven SI base dimensions, all flagged true.
            phyDimElement.AddAttribute(new ApplicationAttribute(CommonConstant.LengthExponent,
                CommonConstant.length_exp, true));
            phyDimElement.AddAttribute(new ApplicationAttribute(CommonConstant.MassExponent,
                CommonConstant.mass_exp, true));
            phyDimElement.AddAttribute(new ApplicationAttribute(CommonConstant.TimeExponent,
                CommonConstant.time_exp, true));
            phyDimElement.AddAttribute(new ApplicationAttribute(CommonConstant.CurrentExponent,
                CommonConstant.current_exp, true));
            phyDimElement.AddAttribute(new ApplicationAttribute(CommonConstant.TemperatureExponent,
                CommonConstant.temperature_exp, true));
            phyDimElement.AddAttribute(new ApplicationAttribute(CommonConstant.MolarAmountExponent,
               CommonConstant.molar_amount_exp, true));
            phyDimElement.AddAttribute(new ApplicationAttribute(CommonConstant.LuminousIntensityExponent,
                CommonConstant.luminous_intensity_exp, true));
            // Pairs with the unit's PhysicalDimension relation, which names Units as its inverse.
            phyDimElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Units, typeof(CoCo80Unit).Name,
                CommonConstant.units, CommonConstant.PhysicalDimension));

            //unit
            ApplicationElement unitElement = CreateElement(typeof(CoCo80Unit).Name, typeof(AoUnit).Name);
            // Factor and offset are the unit's only attributes. Its links go to the physical
            // dimension, the measurement quantities and the parameters.
            unitElement.AddAttribute(new ApplicationAttribute(CommonConstant.Factor, CommonConstant.factor, true));
            unitElement.AddAttribute(new ApplicationAttribute(CommonConstant.Offset, CommonConstant.offset, true));

            unitElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.PhysicalDimension,
                    typeof(CoCo80PhysDimension).Name, CommonConstant.phys_dimension, CommonConstant.Units));
            unitElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantities, typeof(MeaQuantity).Name,
                    CommonConstant.measurement_quantities, CommonConstant.Unit));
            // Passes string.Empty and no extra arguments. Its partner, the parameter's Unit
            // relation, passes the constant unit and explicit 1, 1.
            unitElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Parameters, typeof(CoCo80Parameter).Name,
                    string.Empty, CommonConstant.Unit));

            //quantity
            ApplicationElement quantityElement = CreateElement(typeof(CoCo80Quantity).Name, typeof(AoQuantity).Name);
            // DefaultDimension is the only quantity attribute flagged false.
            quantityElement.AddAttribute(new ApplicationAttribute(CommonConstant.DefaultRank, CommonConstant.default_rank, true));
            quantityElement.AddAttribute(new ApplicationAttribute(CommonConstant.DefaultDimension, CommonConstant.default_dimension, false));
            quantityElement.AddAttribute(new ApplicationAttribute(CommonConstant.DefaultDatatype, CommonConstant.default_datatype, true));
            quantityElement.AddAttribute(new ApplicationAttribute(CommonConstant.DefaultTypeSize, CommonConstant.default_type_size, true));
            quantityElement.AddAttribute(new ApplicationAttribute(CommonConstant.DefaultMqName, CommonConstant.default_mq_name, true));
            quantityElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantities, typeof(MeaQuantity).Name,
                    CommonConstant.measurement_quantities, CommonConstant.Quantity));
            
            //test Equipment
            ApplicationElement equipmentElement = CreateElement(typeof(CoCo80TestEquipment).Name, typeof(AoTestEquipment).Name);
            // All nine equipment attributes are declared by the data type DT_LONG alone, with no
            // lower-case constant.
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.TotalChannelNum, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.HardwareSampleRate, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.OutLength, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.FilterType, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.FilterLength, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.DecimFilterLength, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.FlagIntDiff, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.TotalDecimStages, _DataType.DT_LONG, true));
            equipmentElement.AddAttribute(new ApplicationAttribute(CommonConstant.DecimStageInUse, _DataType.DT_LONG, true));

            // Channels points at the equipment parts; its partner is the part's Equipment
            // relation.
            equipmentElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Channels, typeof(CoCo80TestEquipmentPart).Name,
                    CommonConstant.children, CommonConstant.Equipment));
            equipmentElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Environment, typeof(CoCo80Environment).Name,
                    CommonConstant.environment, CommonConstant.Equipments));

            //test equipment Part
            ApplicationElement equipmentPartElement = CreateElement(typeof(CoCo80TestEquipmentPart).Name, typeof(AoTestEquipmentPart).Name);
            // The first three part attributes are DT_LONG; SampleRate, CalibGain, CalibOffset and
            // Sensitivity are DT_FLOAT.
            equipmentPartElement.AddAttribute(new ApplicationAttribute(CommonConstant.ChannelID, _DataType.DT_LONG, true));
            equipmentPartElement.AddAttribute(new ApplicationAttribute(CommonConstant.InputRange, _DataType.DT_LONG, true));
            equipmentPartElement.AddAttribute(new ApplicationAttribute(CommonConstant.ChannelStatus, _DataType.DT_LONG, true));
            equipmentPartElement.AddAttribute(new ApplicationAttribute(CommonConstant.SampleRate, _DataType.DT_FLOAT, true));
            equipmentPartElement.AddAttribute(new ApplicationAttribute(CommonConstant.CalibGain, _DataType.DT_FLOAT, true));
            equipmentPartElement.AddAttribute(new ApplicationAttribute(CommonConstant.CalibOffset, _DataType.DT_FLOAT, true));
            equipmentPartElement.AddAttribute(new ApplicationAttribute(CommonConstant.Sensitivity, _DataType.DT_FLOAT, true));
            equipmentPartElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Equipment, typeof(CoCo80TestEquipment).Name,
                    CommonConstant.parent_equipment, CommonConstant.Channels));

            //test device
            ApplicationElement deviceElement = CreateElement(typeof(CoCo80TestDevice).Name, typeof(AoTestDevice).Name);
            // The device carries no attributes, only this link back to the environment's Device
            // relation.
            deviceElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Environment, typeof(CoCo80Environment).Name,
                    string.Empty, CommonConstant.Device));

            //user
            ApplicationElement userElement = CreateElement(typeof(CoCo80User).Name, typeof(AoUser).Name);
            userElement.AddAttribute(new ApplicationAttribute(CommonConstant.Password, CommonConstant.password, false));
            // User and group both pass 0 and CommonConstant.Many as two extra arguments. Apart
            // from these two, only the parameter's Unit relation passes extra arguments.
            userElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Groups, typeof(CoCo80UserGroup).Name,
                    CommonConstant.groups, CommonConstant.Users, 0, CommonConstant.Many));

            //user group
            ApplicationElement groupElement = CreateElement(typeof(CoCo80UserGroup).Name, typeof(AoUserGroup).Name);
            groupElement.AddAttribute(new ApplicationAttribute(CommonConstant.SuperuserFlag, CommonConstant.superuser_flag, true));
            
            // Partner of the user's Groups relation, declared with the same 0 and Many arguments.
            groupElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Users, typeof(CoCo80User).Name,
                    CommonConstant.users, CommonConstant.Groups, 0, CommonConstant.Many));

            //user parameterset
            ApplicationElement paramsetElement = CreateElement(typeof(CoCo80ParameterSet).Name, typeof(AoParameterSet).Name);
            // Partner of the measurement quantity's ParameterSet relation; both sides pass
            // string.Empty.
            paramsetElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.MeaQuantity, typeof(MeaQuantity).Name,
                    string.Empty, CommonConstant.ParameterSet));
            paramsetElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Parameters, typeof(CoCo80Parameter).Name,
                    CommonConstant.parameters, CommonConstant.ParameterSet));

            //user parameter
            ApplicationElement paramElement = CreateElement(typeof(CoCo80Parameter).Name, typeof(AoParameter).Name);
            paramElement.AddAttribute(new ApplicationAttribute(CommonConstant.DataType, CommonConstant.parameter_datatype, true));
            paramElement.AddAttribute(new ApplicationAttribute(CommonConstant.Value, CommonConstant.pvalue, true));
            // Declared as DT_STRING because CoCo80Parameter saves an enum parameter's type as the
            // type's short name.
            paramElement.AddAttribute(new ApplicationAttribute(CommonConstant.EnumType, _DataType.DT_STRING, false));


            paramElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.ParameterSet, typeof(CoCo80ParameterSet).Name,
                    CommonConstant.parameter_set, CommonConstant.Parameters));
            // The two 1 arguments are given on this side only; the unit's Parameters side passes
            // none.
            paramElement.AddRelation(new ApplicationRelationAttribute(CommonConstant.Unit, typeof(CoCo80Unit).Name,
                    CommonConstant.unit, CommonConstant.Parameters, 1, 1));              

            //Enum

            Type enumType = typeof(Common._NVHType);
            // Each enum is registered under its CLR type name, leading underscore included where
            // the type has one. Renaming an enum type therefore changes the name it is registered
            // under.
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common._AcqCalcMethod);
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common._WindowType);
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common.WindowCorrectionMode);
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common._AcousticWeighting);
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common._AmplitudeScaling);
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common._SpectrumFormat);
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common.SpectrumAverageMode);
            CreateEnum(enumType.Name, enumType);

            enumType = typeof(Common._FilterType);
            CreateEnum(enumType.Name, enumType);

            // Returns true in every case; nothing the method calls is checked for failure here.
            return true;
        }
    }

}
