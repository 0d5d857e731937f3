/*
 * Maintains an NVH measurement's object graph and the flat instance collection that mirrors it.
 * Initialize creates the environment, groups, collection and default measurement, and
 * AddChannelTable fills the measurement's device and per-channel equipment parts from a channel
 * table. RefreshInstanceCollection flattens the graph into odsObjects, pruning quantities, units
 * and physical dimensions that nothing retained refers to. BuildReferenceRelationAfterLoadATFXML
 * goes the other way: it sorts a loaded flat collection by type and relinks objects through their
 * stored ids. Both read the fields Initialize creates, so it has to run first.
 */
using System;
using System.Collections.Generic;

using ASAM.ODS.BaseModel;
using ASAM.ODS.ATFXML;
using Common;

namespace ASAM.ODS.NVH
{
    /// <summary>
    /// NVH specialisation of ODSInstance that supplies the NVH environment, groups and application
    /// model and reads NVH-specific links such as the measurement's Device and submatrix axis
    /// references.
    /// </summary>
    public class NVHODSInstance : ODSInstance
    {
        #region public
        public NVHODSInstance()
        {
        }
        #endregion public

        #region protected

        /// <summary>
        /// Creates every container field fresh, so calling it again discards any existing graph.
        /// </summary>
        protected override void Initialize()
        {
            fileHeader = new ODSFileHeader();
            environment = new NVHEnvironment();
            phyDimensions = new List<AoPhysicalDimension>();
            paramSets = new List<AoParameterSet>();
            unitGroup = new NVHUnitGroup();
            quantityGroup = new NVHQuantityGroup();
            userGroup = new NVHUserGroup();
            odsObjects = new InstanceCollection();
            anySet = new List<AoAny>();

            //Initialize the envoriment. It will create the default Measurement and AER.
            environment.Initialize();
            // The environment's Initialize call must come first because it creates the default
            // measurement taken here; if that measurement is not an NVHMeasurement the cast leaves
            // the field null, and the Measurement getter then falls back to the uncast default.
            measurement = environment.DefaultMeasurement as NVHMeasurement;
            appModel = new NVHApplicationModel();
            appModel.IntializeModel();
        }
        
        /// <summary>
        /// Copies the channel header into the measurement's NVHTestEquipment and then creates one
        /// NVHTestEquipmentPart per channel; every int field is cast to ulong before it is stored.
        /// </summary>
        public override bool AddChannelTable(ChannelTable chanTable)
        {
            NVHTestEquipment nvhTE = (Measurement as NVHMeasurement).Device;
            nvhTE.TotalChannelNum = (ulong)chanTable.ChannelHeader.nTotalChannelNum;
            nvhTE.TotalDecimStages = (ulong)chanTable.ChannelHeader.nTotalDecimStages;
            nvhTE.OutLength = (ulong)chanTable.ChannelHeader.nOutLength;
            nvhTE.HardwareSampleRate = (ulong)chanTable.ChannelHeader.nHardwareSampleRate;
            nvhTE.FilterType = (ulong)chanTable.ChannelHeader.nFilterType;
            nvhTE.FilterLength = (ulong)chanTable.ChannelHeader.nFilterLength;
            nvhTE.DecimFilterLength = (ulong)chanTable.ChannelHeader.nFlagIntDiff;
            nvhTE.DecimStageInUse = (ulong)chanTable.ChannelHeader.nDecimStageInUse;
            nvhTE.MasterSN = 0;

            // The device is linked to the measurement before any channel part is added to it.
            nvhTE.AddMeasurement(Measurement);

            // The loop is bounded by nTotalChannelNum rather than the element count, so
            // ChannelTableElems must hold at least that many entries or indexing throws.
            for(int i =0; i < chanTable.ChannelHeader.nTotalChannelNum; i++)
            {
                ChannelTableElem chanElem = chanTable.ChannelTableElems[i];
                NVHTestEquipmentPart nvhTEP = new NVHTestEquipmentPart();
                // Names are one-based: the element at index 0 becomes "CH1", index 1 becomes
                // "CH2".
                nvhTEP.Name = string.Format("CH{0}", i+1);
                nvhTEP.CalibGain = chanElem.fCalibGain;
                nvhTEP.CalibOffset = chanElem.fCalibOffset;
                nvhTEP.ChannelID = (ulong)chanElem.nChannelID;
                nvhTEP.ChannelStatus = (ulong)chanElem.nChannelStatus;
                nvhTEP.InputRange = (ulong)chanElem.nInputRange;
                nvhTEP.SampleRate = chanElem.HighPassFreq;
                nvhTEP.Sensitivity = chanElem.fSensitivity;
                nvhTEP.EUName = chanElem.Unit.name;
                nvhTEP.EUFactor = chanElem.Unit.factor;
                nvhTEP.EUOffset = chanElem.Unit.offset;
                nvhTEP.QuantityName = chanElem.Quantity.name;
                nvhTEP.LabelTitle = chanElem.Label;
                // Each part is added through Measurement, so it goes to whatever the getter
                // returns, not to nvhTE directly.
                Measurement.AddTestEquipment(nvhTEP);
            }
            // The method has no failure path of its own; true is returned whenever no exception
            // was thrown.
            return true;
        }

        /// <summary>
        /// Lazily falls back to the environment's default measurement the first time the field is
        /// null and caches it.
        /// </summary>
        public override AoMeasurement Measurement
        {
            get
            {
                if (measurement == null)
                {
                    measurement = environment.DefaultMeasurement;
                }
                return measurement;
            }
        }
        /// <summary>
        /// Refresh the InstanceCollection
        /// </summary>
        protected override void RefreshInstanceCollection()
        {
            //Clear the collection of the ODS Instances. Initialize again
            odsObjects.ClearDatas();

            odsObjects.AddInstance(environment);

            foreach (AoTest test in environment.Tests)
            {
                odsObjects.AddInstance(test);
            }
            // The order of additions matters below: measurement quantities and parameters must
            // already be in odsObjects before quantities and units are pruned, because pruning
            // tests membership with Contains.
            odsObjects.AddInstance(measurement);

            foreach (AoSubmatrix subMat in Measurement.Submatrices)
            {
                NVHSubmatrix nvhSubMat = subMat as NVHSubmatrix;
                // Submatrices without a local column list contribute nothing, neither themselves
                // nor columns.
                if (nvhSubMat.LocalColumns == null)
                {
                    continue;
                }

                // no subelement for stave
                if (subMat.LocalColumns.Count <= 1 && nvhSubMat.XAXisForYAxis == null && nvhSubMat.YAxisForXAxis == null && nvhSubMat.YAxisForZAxis == null && nvhSubMat.ZAxisForYAxis == null)
                {
                    // A submatrix with zero or one local column and none of its four axis links is
                    // left out together with its column.
                    continue;
                }
                odsObjects.AddInstance(subMat);

                foreach (AoLocalColumn localColumn in subMat.LocalColumns)
                {
                    odsObjects.AddInstance(localColumn);
                }
            }

            // Every measurement quantity is added, including those whose submatrix was skipped
            // above.
            foreach(AoMeasurementQuantity measQuantity in MeasQuantities)
            {
                odsObjects.AddInstance(measQuantity);
            }

            foreach (AoParameterSet paramSet in paramSets)
            {
                odsObjects.AddInstance(paramSet);
                foreach (AoParameter param in paramSet.Parameters)
                {
                    // These three parameter names get their unit reassigned on each refresh; if no
                    // matching unit exists, the find helpers return null and the parameter's unit
                    // becomes null.
                    if (param.Name == "lin/exp averaging time constant" ||
                        param.Name == "exp averaging time constant")
                    {
                        param.Unit = FindTimeUnit(UnitGroup);
                    }
                    else if(param.Name == "reference rpm")
                    {
                        param.Unit = FindRPMUnit(UnitGroup);
                    }
                    odsObjects.AddInstance(param);
                }
            }

            // Quantities are pruned in two stages: stale measurement quantities are removed from
            // each quantity, then quantities left with none are removed from the group. Removals
            // are collected in lists and applied after each loop so no collection changes while it
            // is being enumerated.
            List<AoQuantity> removedQuantities = new List<AoQuantity>();
            foreach (AoQuantity quantity in quantityGroup.Quantities)
            {
                List<AoMeasurementQuantity> removeMeasurementQuantities = new List<AoMeasurementQuantity>();
                if (quantity.MeasurementQuantities != null)
                {
                    foreach (AoMeasurementQuantity measQuantity in quantity.MeasurementQuantities)
                    {
                        if(!odsObjects.Contains(measQuantity))
                        {
                            removeMeasurementQuantities.Add(measQuantity);
                        }
                    }
                }
                if(removeMeasurementQuantities.Count >0)
                {
                    foreach(AoMeasurementQuantity measQuantity in removeMeasurementQuantities)
                    {
                        quantity.MeasurementQuantities.Remove(measQuantity);
                    }
                }
                // A quantity is kept only if it still has at least one measurement quantity; for
                // example, one whose single measurement quantity is not in odsObjects drops to a
                // count of 0 and is removed from the group.
                if (quantity.MeasurementQuantities != null && quantity.MeasurementQuantities.Count > 0)
                {
                    odsObjects.AddInstance(quantity);
                }
                else
                {
                    removedQuantities.Add(quantity);
                }
            }
            if (removedQuantities.Count > 0)
            {
                foreach (AoQuantity q in removedQuantities)
                {
                    quantityGroup.Quantities.Remove(q);
                }
            }
            // The group is added after pruning, so it holds only the quantities that were added
            // above.
            odsObjects.AddInstance(quantityGroup);


            // Units are pruned the same way, and their parameter lists are also trimmed to
            // parameters present in odsObjects.
            List<AoUnit> removedUnits = new List<AoUnit>();
            foreach (AoUnit unit in unitGroup.Units)
            {
                List<AoMeasurementQuantity> removeMeasurementQuantities = new List<AoMeasurementQuantity>();
                if (unit.MeasurementQuantities != null)
                {
                    foreach (AoMeasurementQuantity measQuantity in unit.MeasurementQuantities)
                    {
                        if (!odsObjects.Contains(measQuantity))
                        {
                            removeMeasurementQuantities.Add(measQuantity);
                        }
                    }
                }
                if (removeMeasurementQuantities.Count > 0)
                {
                    foreach (AoMeasurementQuantity measQuantity in removeMeasurementQuantities)
                    {
                        unit.MeasurementQuantities.Remove(measQuantity);
                    }
                }

                List<AoParameter> removeParm = new List<AoParameter>();
                if (unit.Parameters != null)
                {
                    foreach (AoParameter param in unit.Parameters)
                    {
                        if(!odsObjects.Contains(param))
                        {
                            // parameter not in current odsObjects
                            removeParm.Add(param);
                        }
                    }
                }
                if(removeParm.Count > 0)
                {
                    foreach(AoParameter param in removeParm)
                    {
                        unit.Parameters.Remove(param);
                    }
                    removeParm.Clear();
                    removeParm = null;
                }
                // Whether a unit is kept depends only on its measurement quantities, so a unit
                // used only by parameters is removed from the group even though those parameters
                // may still point at it.
                if (unit.MeasurementQuantities != null && unit.MeasurementQuantities.Count > 0)
                {
                    odsObjects.AddInstance(unit);
                }
                else
                {
                    removedUnits.Add(unit);
                }
            }

            foreach (AoUnit unit in removedUnits)
            {
                unitGroup.Units.Remove(unit);
            }
            odsObjects.AddInstance(unitGroup);


            // A physical dimension survives only if some remaining unit's PhysDimention has the
            // same Id; each unit therefore needs PhysDimention set, or this comparison throws.
            List<AoPhysicalDimension> removedPhyDims = new List<AoPhysicalDimension>();
            foreach (AoPhysicalDimension dim in phyDimensions)
            {
                bool notFound = true;
                foreach (AoUnit unit in unitGroup.Units)
                {
                    if (unit.PhysDimention.Id == dim.Id)
                    {
                        notFound =false;
                        break;
                    }
                }
                if(notFound)
                {
                    removedPhyDims.Add(dim);
                }
                else
                {
                    odsObjects.AddInstance(dim);
                }
            }
            foreach (AoPhysicalDimension dim in removedPhyDims)
            {
                phyDimensions.Remove(dim);
            }

            // Each surviving dimension's own unit list is then trimmed to units still in the
            // group, keeping the two sides consistent.
            foreach (AoPhysicalDimension dim in phyDimensions)
            {
                List<AoUnit> rmUnits = new List<AoUnit>();
                foreach (AoUnit unit in dim.Units)
                {
                    if (!unitGroup.Units.Contains(unit))
                    {
                        rmUnits.Add(unit);
                    }
                }
                dim.Units.RemoveAll(rmUnits.Contains);
            }


            // The device is added before its equipment parts.
            odsObjects.AddInstance((Measurement as NVHMeasurement).Device);

            if(Measurement.Equipments != null)
            {
                foreach (AoTestEquipmentAbstract te in Measurement.Equipments)
                {
                    odsObjects.AddInstance(te);
                }
            }



            if(userGroup.Users != null)
            {
                foreach (AoUser user in userGroup.Users)
                {
                    odsObjects.AddInstance(user);

                }
            }
            // The user group is added last, after its users.
            odsObjects.AddInstance(userGroup);
            
        }

        /// <summary>
        /// Returns the first unit whose name equals CommonConstant.rpmResult ignoring case, or null
        /// when none matches.
        /// </summary>
        private AoUnit FindRPMUnit(AoUnitGroup aoUnitGroup)
        {
            AoUnit unit = null;
            foreach (AoUnit u in aoUnitGroup.Units)
            {
                if (u.Name.ToLower() == CommonConstant.rpmResult.ToLower())
                {
                    unit = u;
                    break;
                }
            }
            return unit;
        }

        /// <summary>
        /// Only the unit name is lowercased here, so a match requires CommonConstant.s to equal the
        /// lowercased name exactly as written; returns the first match or null.
        /// </summary>
        private AoUnit FindTimeUnit(AoUnitGroup aoUnitGroup)
        {
            AoUnit unit = null;
            foreach(AoUnit u in aoUnitGroup.Units)
            {
                if(u.Name.ToLower() == CommonConstant.s)
                {
                    unit = u;
                    break;
                }
            }
            return unit;
        }

        /// <summary>
        /// First pass sorts the flat collection by type. For singletons such as environment, test,
        /// measurement, user, groups and device, the last instance seen wins; everything else is
        /// gathered into lists.
        /// </summary>
        protected override void BuildReferenceRelationAfterLoadATFXML()
        {
            AoEnvironment tEnv = null;
            AoMeasurement tMeasurement = null;
            AoTest tTest = null;
            AoUnitGroup tUnitGroup = null;
            AoQuantityGroup tQuantityGroup = null;

            AoUserGroup tUserGroup = null;
            AoUser tUser = null;
            AoTestEquipment tTE = null;
            List<AoTestEquipmentPart> tTEParts = new List<AoTestEquipmentPart>();
            List<AoQuantity> tQuantities = new List<AoQuantity>();
            List<AoUnit> tUnits = new List<AoUnit>();
            List<AoPhysicalDimension> tPhyDims = new List<AoPhysicalDimension>();
            List<AoParameterSet> tParamSets = new List<AoParameterSet>();
            List<AoParameter> tParams = new List<AoParameter>();
            List<AoLocalColumn> tLocalCols = new List<AoLocalColumn>();
            List<AoMeasurementQuantity> tMeasQuantities = new List<AoMeasurementQuantity>();
            List<AoSubmatrix> tSubMatrices = new List<AoSubmatrix>();

            foreach (AsamBaseEntity tObj in odsObjects.InstanceDatas)
            {
                if (tObj == null)
                    continue;
                // The branches are tested in order and the first matching type wins, so an object
                // that matches several types is filed under the earliest branch only.
                if (tObj is AoEnvironment)
                {
                    tEnv = tObj as AoEnvironment;
                }
                else if (tObj is AoTest)
                {
                    tTest = tObj as AoTest;
                }
                else if (tObj is AoMeasurement)
                {
                    tMeasurement = tObj as AoMeasurement;
                }
                else if (tObj is AoPhysicalDimension)
                {
                    tPhyDims.Add(tObj as AoPhysicalDimension);
                }
                else if (tObj is AoParameter)
                {
                    tParams.Add(tObj as AoParameter);
                }
                else if (tObj is AoParameterSet)
                {
                    tParamSets.Add(tObj as AoParameterSet);
                }
                else if (tObj is AoUnit)
                {
                    tUnits.Add(tObj as AoUnit);
                }
                else if (tObj is AoQuantity)
                {
                    tQuantities.Add(tObj as AoQuantity);
                }
                else if (tObj is AoMeasurementQuantity)
                {
                    tMeasQuantities.Add(tObj as AoMeasurementQuantity);
                }
                else if (tObj is AoUser)
                {
                    tUser = tObj as AoUser;
                }
                else if(tObj is AoUserGroup)
                {
                    tUserGroup = tObj as AoUserGroup;
                }
                else if (tObj is AoUnitGroup)
                {
                    tUnitGroup = tObj as AoUnitGroup;
                }
                else if (tObj is AoQuantityGroup)
                {
                    tQuantityGroup = tObj as AoQuantityGroup;
                }
                else if (tObj is AoLocalColumn)
                {
                    tLocalCols.Add(tObj as AoLocalColumn);
                }
                else if (tObj is AoSubmatrix)
                {
                    tSubMatrices.Add(tObj as AoSubmatrix);
                }
                else if (tObj is AoTestEquipment)
                {
                    tTE = tObj as AoTestEquipment;
                }
                else if (tObj is AoTestEquipmentPart)
                {
                    tTEParts.Add(tObj as AoTestEquipmentPart);
                }

                else
                    continue;
            }  // foreach (AsamBaseEntity tObj in odsObjects.InstanceDatas)              
            
            // Assignment goes through the properties, so any logic they hold runs here.
            Environment = tEnv;
            Measurement = tMeasurement;
            PhyDimensions = tPhyDims;
            ParamSets = tParamSets;
            // Adding units needs a unit group in the file; a file that has units but no unit group
            // throws here, and the same holds for quantities and the quantity group below.
            foreach (AoUnit unit in tUnits)
            {
                tUnitGroup.AddUnits(unit);
            }
            UnitGroup = tUnitGroup;
            foreach (AoQuantity qnt in tQuantities)
            {
                tQuantityGroup.AddQuantity(qnt);
            }
            QuantityGroup = tQuantityGroup;
            Submatrices = tSubMatrices;
            // The loaded user is added to the existing userGroup field, which is then assigned
            // back through the property.
            userGroup.AddUsers(tUser);
            UserGroup = userGroup;

            MeasQuantities = tMeasQuantities;

            (tTest as NVHTest).Measurement = Measurement;
            // The test is linked to the measurement before it is added to the environment; the
            // test must be an NVHTest, or the cast yields null and the assignment throws.
            Environment.AddTest(tTest);

            // Units are linked to their physical dimension by PhyDimentionId, taking the first
            // dimension whose Id matches.
            if (unitGroup != null && unitGroup.Units != null)
            {
                foreach (AoUnit u in unitGroup.Units)
                {
                    foreach(AoPhysicalDimension phyDim in phyDimensions)
                    {
                        if(u.PhyDimentionId == phyDim.Id)
                        {
                            u.PhysDimention = phyDim;
                            break;
                        }
                    }
                }
            }
            // find units and output to quantities
            foreach (AoMeasurementQuantity measQuantity in MeasQuantities)
            {
                // Only NVH measurement quantities carry the ids used here; others are skipped
                // without links.
                NVHMeasurementQuantity nvhMeasQuantity = measQuantity as NVHMeasurementQuantity;
                if (nvhMeasQuantity == null)
                {
                    continue;
                }

                // Parameter set, unit and quantity are each resolved by id to the first match;
                // when no id matches, the property is left unchanged.
                foreach (AoParameterSet paramSet in paramSets)
                {
                    if (nvhMeasQuantity.ParamSetId == paramSet.Id)
                    {
                        nvhMeasQuantity.ParameterSet = paramSet;
                        break;
                    }
                }

                foreach (AoUnit unit in unitGroup.Units)
                {
                    if (nvhMeasQuantity.UnitId == unit.Id)
                    {
                        nvhMeasQuantity.Unit = unit;
                        break;
                    }
                }

                foreach (AoQuantity qnt in quantityGroup.Quantities)
                {
                    if (nvhMeasQuantity.QuantityId == qnt.Id)
                    {
                        nvhMeasQuantity.Quantity = qnt;
                        break;
                    }
                }
            }



            // find out the mearurement quantity for each AoLocalColumn and submatrix
            foreach (AoLocalColumn localColumn in tLocalCols)
            {
                // associate measurementquantity with local column and localcolum with measurement q.
                foreach (AoMeasurementQuantity measQuantity in MeasQuantities)
                {
                    // A column joins only the first measurement quantity with a matching id.
                    if (localColumn.MeasQuantityId == measQuantity.Id)
                    {
                        measQuantity.AddLocalColumns(localColumn);
                        break;
                    }
                }

                // find out submatix and associate local column with submatrix
                foreach (AoSubmatrix subMat in Submatrices)
                {
                    // There is no break here, so a column is added to every submatrix that shares
                    // its SubmatrixId.
                    if (localColumn.SubmatrixId == subMat.Id)
                    {
                        subMat.AddLocalColumns(localColumn);
                    }
                }
            }

            // add submatrix to the measurement
            foreach (AoSubmatrix subMat in Submatrices)
            {
                // Submatrices are attached only after their columns are linked, so the 3D relation
                // rebuild that follows sees complete submatrices.
                measurement.AddSubmatrices(subMat);
            }

            (measurement as NVHMeasurement).Rebuild3DRelationOfSubmatrix();

            NVHMeasurement nvhMeasurement = Measurement as NVHMeasurement;

            // If the file held no AoTestEquipment, or held one that is not an NVHTestEquipment,
            // the device becomes null.
            nvhMeasurement.Device = (tTE as NVHTestEquipment);

            foreach(AoTestEquipmentPart tep in tTEParts)
            {
                nvhMeasurement.AddTestEquipment(tep);
            }

            // Parameters are matched to sets by ParentSetID, comparing every set with every
            // parameter; without a break, a parameter whose id matches several sets is added to
            // each of them.
            foreach (AoParameterSet paramSet in tParamSets)
            {
                foreach (AoParameter param in tParams)
                {
                    if (param.ParentSetID == paramSet.Id)
                    {
                        paramSet.AddParameter(param);
                    }
                }
            }

            // Stored begin and end times are converted to local time through the environment after
            // all links are rebuilt.
            Measurement.MeasurementBegin = Environment.GetLocalTime(Measurement.MeasurementBegin);
            Measurement.MeasurementEnd = Environment.GetLocalTime(Measurement.MeasurementEnd);
        }

        #endregion protected
    }
}
