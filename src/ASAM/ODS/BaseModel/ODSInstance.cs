/*
 * Holds an in-memory ASAM ODS model (environment, measurement, physical dimensions, units,
 * quantities, measurement quantities, submatrices, parameter sets, users and equipment) and moves
 * it between that object graph and XML. Objects come in through the Add methods, which resolve
 * integer indexes against lists already held, or through the two load paths, which read flat
 * entities and then relink them by Id. Before an ATFX save, and on every read of ODSObjects,
 * RefreshInstanceCollection rebuilds the flat InstanceCollection from the graph and prunes
 * submatrices, measurement quantities, units and parameters that nothing references any more. Most
 * members reach the current measurement through the Measurement property, which falls back to the
 * environment's default measurement. The index-resolving Add overloads look things up by position,
 * so physical dimensions must be added before units, and quantities and units before measurement
 * quantities.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common;
using ASAM.ODS.ATFXML;
using ASAM.ODS.CoCo80Model;
using ASAM.ODS.NVH;
using System.Diagnostics;

namespace ASAM.ODS.BaseModel
{
    public class ODSInstance : IXmlSerializer
    {
        #region Fields
        
        /// <summary>
        /// File header whose TestNote names the tests and the measurement's test, and whose total
        /// counts are refreshed just before SaveToXML writes.
        /// </summary>
        protected ODSFileHeader fileHeader;
        protected AoEnvironment environment;
        protected AoMeasurement measurement;
        /// <summary>
        /// Physical dimensions in insertion order; a unit's PhyDimentionIndex is a position in this
        /// list, so reordering it changes which dimension AddUnit attaches.
        /// </summary>
        protected List<AoPhysicalDimension> phyDimensions;
        protected List <AoParameterSet> paramSets = null;
        protected List<AoAny> anySet = null;
        protected AoUnitGroup unitGroup;
        protected AoQuantityGroup quantityGroup;
        protected AoUserGroup userGroup = null;
        protected ApplicationModel appModel;

        /// <summary>
        /// Flat list of every entity for ATFX reading and writing. RefreshInstanceCollection clears
        /// and refills it from the object graph, so anything placed here by hand is lost on the
        /// next refresh.
        /// </summary>
        protected InstanceCollection odsObjects;

        /// <summary>
        /// Exception logger, kept here and also handed to odsObjects by the LogException setter.
        /// </summary>
        protected delLogException delLog;

        private readonly object syncObject = new object();

        #endregion

        #region Construction

        /// <summary>
        /// Every field is built through the virtual Initialize, so a subclass can override it to
        /// start with its own environment or collections.
        /// </summary>
        public ODSInstance()
        {
            Initialize();
        }

        /// <summary>
        /// Get rid of the submatrices that do not have data (frame count = 0)
        /// </summary>
        public virtual void SimplifyRedundantItems()
        {
            // Empty submatrices are gathered first and removed afterwards, because removing from
            // Submatrices inside the foreach over it would throw an InvalidOperationException.
            List<AoSubmatrix> redundancy = new List<AoSubmatrix>();
            foreach (AoSubmatrix subMatrix in this.Submatrices)
            {
                // Only a frame count of exactly zero counts as empty; a matrix with one or more
                // frames stays.
                if (subMatrix.FrameCount == 0)
                {
                    redundancy.Add(subMatrix);
                }
            }
            if (redundancy.Count > 0)
            {
                foreach (AoSubmatrix subMatrix in redundancy)
                {
                    Submatrices.Remove(subMatrix);
                }
                redundancy.Clear();
                redundancy = null;
            }
        }
        
        /// <summary>
        /// Creates every collection and group empty, then lets the environment initialize itself so
        /// that its default measurement can be taken as the current measurement.
        /// </summary>
        protected virtual void Initialize()
        {
            fileHeader = new ODSFileHeader();
            environment = new AoEnvironment();
            phyDimensions = new List<AoPhysicalDimension>();
            paramSets = new List<AoParameterSet>();
            unitGroup = new AoUnitGroup();
            quantityGroup = new AoQuantityGroup();
            userGroup = new AoUserGroup();
            
            odsObjects = new InstanceCollection();

            anySet = new List<AoAny>();

            // Has to run before the next line, because DefaultMeasurement is read from the
            // environment only after it has been initialized.
            environment.Initialize();
            measurement = environment.DefaultMeasurement;
            
        }

        #endregion

        #region Public Function

        /// <summary>
        /// Add channel table to ODSObj
        /// </summary>
        /// <param name="chanTable">channel table</param>
        /// <returns>result</returns>
        public virtual bool AddChannelTable(ChannelTable chanTable)
        {
            // Builds one test equipment from the channel header and one equipment part per table
            // element, then registers the equipment with the environment. Header integers are cast
            // to ulong, so a negative header value becomes a very large unsigned number. The
            // result is always true.
            CoCo80TestEquipment equip = new CoCo80TestEquipment();
            equip.TotalChannelNum = (ulong)chanTable.ChannelHeader.nTotalChannelNum;
            equip.TotalDecimStages = (ulong)chanTable.ChannelHeader.nTotalDecimStages;
            equip.OutLength = (ulong)chanTable.ChannelHeader.nOutLength;
            equip.HardwareSampleRate = (ulong)chanTable.ChannelHeader.nHardwareSampleRate;
            equip.FilterType = (ulong)chanTable.ChannelHeader.nFilterType;
            equip.FilterLength = (ulong)chanTable.ChannelHeader.nFilterLength;
            equip.DecimFilterLength = (ulong)chanTable.ChannelHeader.nFlagIntDiff;
            equip.DecimStageInUse = (ulong)chanTable.ChannelHeader.nDecimStageInUse;

            // Each element adds exactly one part in table order, so a table with 8 elements gives
            // the equipment 8 parts.
            foreach (ChannelTableElem elem in chanTable.ChannelTableElems)
            {
                CoCo80TestEquipmentPart equipPart = new CoCo80TestEquipmentPart();
                equipPart.CalibGain = elem.fCalibGain;
                equipPart.CalibOffset = elem.fCalibOffset;
                equipPart.ChannelID = (ulong)elem.nChannelID;
                equipPart.ChannelStatus = (ulong)elem.nChannelStatus;
                equipPart.InputRange = (ulong)elem.nInputRange;
                equipPart.SampleRate = elem.HighPassFreq;
                equipPart.Sensitivity = elem.fSensitivity;

                equip.AddTestEquipmentPart(equipPart);
            }
            this.Environment.AddTestEquipment(equip);
            return true;
        }

        /// <summary>
        /// Does the same for a Spider table, but each part also carries unit, quantity,
        /// physical-dimension exponents, label and channel type. Every part is registered on both
        /// the equipment and the current measurement, and the equipment becomes the measurement's
        /// Device. That last step needs the current measurement to be an NVHMeasurement.
        /// </summary>
        public virtual bool AddChannelTable(SpiderChannelTable chanTable)
        {
            NVHTestEquipment equip = new NVHTestEquipment();
            equip.TotalChannelNum = (ulong)chanTable.ChannelHeader.nTotalChannelNum;
            equip.TotalDecimStages = (ulong)chanTable.ChannelHeader.nTotalDecimStages;
            equip.OutLength = (ulong)chanTable.ChannelHeader.nOutLength;
            equip.HardwareSampleRate = (ulong)chanTable.ChannelHeader.nHardwareSampleRate;
            equip.FilterType = (ulong)chanTable.ChannelHeader.nFilterType;
            equip.FilterLength = (ulong)chanTable.ChannelHeader.nFilterLength;
            equip.DecimFilterLength = (ulong)chanTable.ChannelHeader.nFlagIntDiff;
            equip.DecimStageInUse = (ulong)chanTable.ChannelHeader.nDecimStageInUse;
            // Links the equipment to the current measurement before any part is added.
            equip.AddMeasurement(this.Measurement);
            equip.MasterSN = 0;
            foreach (SpiderChannelTableElem elem in chanTable.ChannelTableElems)
            {
                NVHTestEquipmentPart equipPart = new NVHTestEquipmentPart();
                equipPart.CalibGain = elem.fCalibGain;
                equipPart.CalibOffset = elem.fCalibOffset;
                equipPart.ChannelID = (ulong)elem.nChannelID;
                equipPart.ChannelStatus = (ulong)elem.nChannelStatus;
                equipPart.InputRange = (ulong)elem.nInputRange;
                equipPart.SampleRate = elem.fHighPassFreq;
                equipPart.Sensitivity = elem.fSensitivity;
                // The element's reserved field is what fills SensorRange.
                equipPart.SensorRange = elem.nReserved0;
                equipPart.Intergration = (int)elem.fFlagIntDiff;
                equipPart.Weighting = elem.fWeighting;
                equipPart.EUName = elem.Unit.name;
                equipPart.PhyDimensionIndex = (ulong)elem.Unit.phys_Dimension;
                equipPart.EUFactor = elem.Unit.factor;
                equipPart.EUOffset = elem.Unit.offset;
                
                equipPart.QuantityName = elem.Quantity.name;
                equipPart.DtType = (ulong)elem.Quantity.default_datatype;
                equipPart.Rank = (ulong)elem.Quantity.default_rank;

                // The eight base-dimension exponents (length, mass, time, current, temperature,
                // amount, luminous intensity, angle) are copied one by one into the part.
                equipPart.Len = elem.PhysicalDimension.len;
                equipPart.Mas = elem.PhysicalDimension.mas;
                equipPart.Tim = elem.PhysicalDimension.tim;
                equipPart.Cur = elem.PhysicalDimension.cur;
                equipPart.Temp = elem.PhysicalDimension.temp;
                equipPart.Mol = elem.PhysicalDimension.mol;
                equipPart.Lum = elem.PhysicalDimension.lum;
                equipPart.Angle = elem.PhysicalDimension.angle;

                equipPart.LabelTitle = elem.Label;

                equipPart.ChannelType = (ulong)elem.nChannelType;
                
                equip.AddTestEquipmentPart(equipPart);
                // The part is recorded on both the equipment and the measurement, so both hold the
                // same part object.
                this.Measurement.AddTestEquipment(equipPart);
            }
            this.Environment.AddTestEquipment(equip);
            ((this.Measurement as NVHMeasurement)).Device = equip;
            return true;
        }


        /// <summary>
        /// Add PhysicalDimension to A_PHYS_DIMENSION
        /// </summary>
        /// <param name="dim">physial dimension</param>
        /// <returns>result</returns>
        public bool AddPhysicalDimension(AoPhysicalDimension dim)
        {
            // Duplicates are judged by List.Contains, that is by the dimension's Equals. Adding
            // the same instance twice returns false the second time and leaves the list unchanged.
            if (!(phyDimensions.Contains(dim)))
            {
                phyDimensions.Add(dim);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Add User to A_USER
        /// </summary>
        /// <param name="user">A User who has defined the measurement</param>
        /// <returns>result</returns>
        public bool AddUser(AoUser user)
        {
            // Always returns true; whether duplicates are kept is up to the user group.
            userGroup.AddUsers(user);
            return true;
        }

        /// <summary>
        /// Add unit to A_UNIT
        /// </summary>
        /// <param name="unit">unit</param>
        /// <returns>result</returns>
        public bool AddUnit(AoUnit unit)
        {
            // Resolves the unit's dimension by position. For example, with 3 dimensions held,
            // index 2 attaches the third dimension and succeeds, while index 3 or -1 returns false
            // and the unit is not added to the group.
            if (unit.PhyDimentionIndex >= 0 && unit.PhyDimentionIndex < this.phyDimensions.Count)
            {
                unit.PhysDimention = phyDimensions[unit.PhyDimentionIndex];
                unitGroup.AddUnits(unit);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add unit to A_UNIT
        /// </summary>
        /// <param name="unit">unit</param>
        /// <param name="bAsign">whether overwrite index</param>
        /// <returns>result</returns>
        public bool AddUnit(AoUnit unit, bool bAsign)
        {
            // When bAsign is false the index is ignored and the unit is added as is, which is how
            // the load paths add units whose dimension is linked later by Id.
            if (bAsign)
            {
                // Only the upper bound is checked here, unlike the single-argument overload, which
                // also requires the index to be at least zero.
                if (unit.PhyDimentionIndex < this.PhyDimensions.Count)
                {
                    unit.PhysDimention = phyDimensions[unit.PhyDimentionIndex];
                }
                else
                {
                    return false;
                }
            }
            unitGroup.AddUnits(unit);
            return true;
        }

        /// <summary>
        /// Add quantity to A_QUANTITY
        /// </summary>
        /// <param name="quantity">quantity</param>
        /// <returns></returns>
        public bool AddQuantity(AoQuantity quantity)
        {
            // Always returns true; the quantity list's position order is what QuantityIndex refers
            // to in AddMeasurementQuantity and GetODSObject.
            quantityGroup.AddQuantity(quantity);
            return true;
        }

        /// <summary>
        /// Add Measurement Quantity to Measurement.MeasurementQuantity
        /// </summary>
        /// <param name="measQuantity">measurement quantity</param>
        /// <returns>result</returns>
        public bool AddMeasurementQuantity(AoMeasurementQuantity measQuantity)
        {
            // Resolves QuantityIndex and then UnitIndex against the positions in the quantity and
            // unit groups. The measurement quantity is added to the current measurement only when
            // both are in range.
            if (measQuantity.QuantityIndex < quantityGroup.Quantities.Count)
            {
                // The quantity reference is set before the unit is checked, so it stays set on the
                // object even when the unit index then fails.
                measQuantity.Quantity = quantityGroup.Quantities[measQuantity.QuantityIndex];
                if (measQuantity.UnitIndex < unitGroup.Units.Count)
                {
                    measQuantity.Unit = unitGroup.Units[measQuantity.UnitIndex];
                    this.Measurement.AddMeasurementQuantities(measQuantity);
                    return true;
                }
                else
                { 
                    return false;
                }
            }
            else
            {
                // Only a quantity index that is out of range is traced; a bad unit index returns
                // false without output.
                Trace.WriteLine(string.Format("AddMeasurementQuantity: measQuantity.QuantityIndex = {0}, {1}",
                    measQuantity.QuantityIndex, quantityGroup.Quantities.Count));
                return false;
            }
        }

        /// <summary>
        /// Add Measurement Quantity to Measurement.MeasurementQuantity
        /// </summary>
        /// <param name="measQuantity">measurement quantity</param>
        /// <param name="bAsign">whether overwrite index</param>
        /// <returns>result</returns>
        public bool AddMeasurementQuantity(AoMeasurementQuantity measQuantity, bool bAsign)
        {
            // With bAsign true this delegates to the index-resolving overload and ignores its
            // result. Either way it returns true, and with false it makes no change to the
            // measurement.
            if (bAsign)
            {
                AddMeasurementQuantity(measQuantity);
            }
            return true;
        }

        /// <summary>
        /// Add a signal matrix to the instance
        /// </summary>
        /// <param name="signal">signal</param>
        /// <returns>result</returns>
        public bool AddSubmatrix(AoSubmatrix signal)
        {
            // The result is whatever the current measurement's AddSubmatrices reports.
            return this.Measurement.AddSubmatrices(signal);
        }

        /// <summary>
        /// Add LocalColumn to a A_SUBMATRIX's LocalColumn List
        /// </summary>
        /// <param name="column">localcolumn</param>
        /// <returns>result</returns>
        public bool AddLocalColumn(AoLocalColumn column)
        {
            // Without index assignment the column is attached to a submatrix only, not to a
            // measurement quantity.
            return AddLocalColumn(column, false);
        }

        /// <summary>
        /// Add LocalColumn to a A_SUBMATRIX's LocalColumn List
        /// </summary>
        /// <param name="column">localcolumn</param>
        /// <param name="bAsignIndex">whether overwirte index</param>
        /// <returns>result</returns>
        public bool AddLocalColumn(AoLocalColumn column, bool bAsignIndex)
        {
            // With index assignment the column is first added to the measurement quantity at
            // MeasurementQuantityIndex. If that index is out of range, nothing is attached and
            // false is returned.
            if (bAsignIndex)
            {
                if (column.MeasurementQuantityIndex < this.Measurement.MeasurementQuantities.Count)
                {
                    this.Measurement.MeasurementQuantities[column.MeasurementQuantityIndex].AddLocalColumns(column);
                }
                else
                {
                    return false;
                }
            }
            // The submatrix is chosen by position in the current measurement. When assignment was
            // requested the measurement quantity already holds the column at this point, and it
            // keeps it even if this range check fails.
            if (column.SubmatrixIndex < this.Measurement.Submatrices.Count)
            {
                AoSubmatrix matrix = this.Measurement.Submatrices[column.SubmatrixIndex];
                matrix.AddLocalColumns(column);
                return true;
            }
            else
            {
                return false;
            }            
        }

        /// <summary>
        /// Add AoParameterSet to AoParameterSet list
        /// </summary>
        /// <param name="set">param set</param>
        /// <returns>result</returns>
        public bool AddParameterSet(AoParameterSet set)
        {
            // The list can be set to null through the ParamSets setter, so it is recreated here
            // when needed.
            if (paramSets == null)
            {
                this.paramSets = new List<AoParameterSet>();
            }
            if (!this.paramSets.Contains(set))
            {
                this.paramSets.Add(set);
                // Links the new set to the first measurement quantity whose ParamSetId equals the
                // set's Id. The link is made through the CoCo80ParameterSet view of the set; later
                // quantities with the same id are not linked.
                foreach (AoMeasurementQuantity meaQuan in this.MeasQuantities)
                {
                    if (meaQuan.ParamSetId == set.Id)
                    {
                        (set as CoCo80ParameterSet).MeaQuantity = meaQuan;
                        break;
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Add any object to any object list
        /// </summary>
        /// <param name="any">any object</param>
        /// <returns>result</returns>
        public bool AddAny(AoAny any)
        {
            // Recreates the list if it was nulled through AnySet, then rejects an object already
            // present by List.Contains.
            if (anySet == null)
            {
                this.anySet = new List<AoAny>();
            }
            if (!this.anySet.Contains(any))
            {
                this.anySet.Add(any);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Add measurement to environment's measurement list
        /// </summary>
        /// <param name="measurement">measurement</param>
        /// <returns>result</returns>
        public bool AddMeasurement(AoMeasurement measurement)
        {
            // The argument is passed to the environment first, whatever its value. The null branch
            // works on a local copy of the parameter, so the current measurement field is not
            // changed by this method.
            this.environment.AddMeasurement(measurement);
            if (measurement == null)
            {
                measurement = new CoCo80Measurement();
                measurement.Name = "Measurement By CoCo";
                this.environment.AddMeasurement(new CoCo80Measurement());
            }
            return true;
        }

        /// <summary>
        /// Add enviroment to the doc
        /// </summary>
        /// <param name="environ">enviroment</param>
        /// <returns>result</returns>
        public bool AddEnvironment(AoEnvironment environ)
        {
            // Replaces the whole environment but leaves the measurement field as it was, so
            // Measurement may still return a measurement held by the previous environment.
            this.environment = environ;
            return true;
        }

        /// <summary>
        /// Find the index of MeasurementQuantity
        /// </summary>
        /// <param name="name">name of the MeasurementQuantity</param>
        /// <param name="bIndex">whether by index</param>
        /// <returns></returns>
        public int FindMeaQuantityIndex(string name, bool bIndex)
        {
            // Returns either the zero-based position or the Id of the first quantity with that
            // exact, case-sensitive name. For example, if the match is the third entry, nIndex has
            // been raised from -1 to 1 by the two misses, and ++nIndex yields 2.
            int nIndex = -1;
            foreach (AoMeasurementQuantity meaQuantity in this.Measurement.MeasurementQuantities)
            {
                if (meaQuantity.Name.Equals(name))
                {
                    // When bIndex is false the ulong Id is cast to int, so an Id above
                    // int.MaxValue would not come back unchanged.
                    return (bIndex ? ++nIndex : (int)meaQuantity.Id);                    
                }
                nIndex++;
            }
            // -1 means no quantity with that name exists.
            return -1;
        }

        /// <summary>
        /// Reset the instance
        /// </summary>
        public void Reset()
        {
            // Replaces every model part with a new empty one and registers a new base
            // AoMeasurement with the fresh environment. odsObjects, appModel and the logger are
            // not touched, and the refill of odsObjects happens on the next refresh.
            fileHeader = new ODSFileHeader();
            environment = new AoEnvironment();
            measurement = new AoMeasurement();
            phyDimensions = new List<AoPhysicalDimension>();
            unitGroup = new AoUnitGroup();
            quantityGroup = new AoQuantityGroup();
            paramSets = new List<AoParameterSet>();
            anySet = new List<AoAny>();
            userGroup = new AoUserGroup();
            environment.Initialize();
            environment.AddMeasurement(measurement);            
        }

        public AoQuantity GetQuantityByID(ulong id)
        {
            // Linear search in quantity-group order; the first quantity with an equal Id wins, and
            // null means none matched.
            foreach (AoQuantity temp in quantityGroup.Quantities)
            {
                if (temp.Id == id)
                {
                    return temp;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a quantity, measurement quantity or unit either by position or by Id. The type
        /// test uses exact equality, so passing a subclass type matches none of the branches. An
        /// out-of-range index, a missing Id or any other type returns null.
        /// </summary>
        public AsamBaseEntity GetODSObject(int id, bool byIndex, Type t)
        {
            if (t == typeof(AoQuantity))
            {
                if (byIndex)
                {
                    if (id < quantityGroup.Quantities.Count)
                    {
                        return quantityGroup.Quantities[id];
                    }
                }
                else
                {
                    foreach(AoQuantity temp in quantityGroup.Quantities)
                    {
                        // The ulong Id is cast to long before it is compared with the int
                        // argument, so only Ids in the int range can ever match.
                        if((long)temp.Id==id)
                            return temp;
                    }
                }
            }                 
            else if (t == typeof(AoMeasurementQuantity))
            {
                if (byIndex)
                {
                    // Only the upper bound is checked before indexing.
                    if (id < Measurement.MeasurementQuantities.Count)
                    {
                        return Measurement.MeasurementQuantities[id];
                    }
                }
                else
                {
                    foreach (AoMeasurementQuantity temp in Measurement.MeasurementQuantities)
                    {
                        if ((long)temp.Id == id)
                            return temp;
                    }
                }
            }
            else if (t == typeof(AoUnit))
            {
                if (byIndex)
                {
                    if (id < UnitGroup.Units.Count)
                    {
                        return UnitGroup.Units[id];
                    }
                }
                else
                {
                    foreach (AoUnit temp in this.unitGroup.Units)
                    {
                        if ((long)temp.Id == id)
                            return temp;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Pulbic Properities

        /// <summary>
        /// Write-only. The same delegate is stored locally and given to the instance collection, so
        /// both report through one logger.
        /// </summary>
        public delLogException LogException
        {
            set
            {
                delLog = value;
                odsObjects.LogException = delLog;
            }
        }

        /// <summary>
        /// Decided only by the reserved field of the file header, which must equal one of two
        /// marker values.
        /// </summary>
        public bool Is3DData
        {
            get
            {
                return (ODSHeader.nReserved1 == 305419896 || ODSHeader.nReserved1 == Common.CommonConstant.MultipleFramesBarCodeData);
            }
        }

        /// <summary>
        /// Uses the same reserved header field as Is3DData but compares it with two other marker
        /// values.
        /// </summary>
        public bool IsModalData
        {
            get
            {
                return (ODSHeader.nReserved1 == 8388608L || ODSHeader.nReserved1 == Common.CommonConstant.MDAFrameBarCodeData);
            }
        }

        /// <summary>
        /// True only when some measurement quantity has an "octave type" parameter that parses as
        /// an integer greater than zero, and a submatrix with the same name holds at least one
        /// frame. For example, a value of "3" with a matching matrix of 10 frames gives true, while
        /// "0", a non-number, or a matching matrix with 0 frames is skipped.
        /// </summary>
        public bool IsOctaveData
        {
            get
            {
                for (int i = 0; i < MeasQuantities.Count; i++ )
                {
                    AoMeasurementQuantity meaQuan = MeasQuantities[i];
                    AoParameter param = meaQuan.ParameterSet["octave type"];
                    if (param != null)
                    {
                        int nOct;
                        if (int.TryParse(param.Value, out nOct) && nOct > 0)
                        {
                            for (int j = 0; j < Submatrices.Count; j++)
                            {
                                AoSubmatrix matrix = Submatrices[j];
                                if (matrix.Name == meaQuan.Name && matrix.FrameCount > 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Application Model
        /// </summary>
        public ApplicationModel AppModel
        {
            get { return appModel; }
            set { appModel = value; }
        }

        /// <summary>
        /// SignalMatrixs
        /// </summary>
        public List<AoSubmatrix> Submatrices
        {
            // Reads through the Measurement property, so the first access may create and register
            // a fallback measurement.
            get 
            {                
                return this.Measurement.Submatrices;
            }
            set 
            {
                // Replaces the measurement's list object rather than its contents.
                this.Measurement.Submatrices = value;
            }
        }

        /// <summary>
        /// Measurement Quntities
        /// </summary>
        public List<AoMeasurementQuantity> MeasQuantities
        {
            get 
            {   
                return this.Measurement.MeasurementQuantities;
            }
            set 
            {
                this.Measurement.MeasurementQuantities = value;
            }
        }

        public List<AoPhysicalDimension> PhyDimensions
        {
            get
            {
                return phyDimensions;
            }
            set
            {
                phyDimensions = value;
            }
        }

        /// <summary>
        /// Environment
        /// </summary>
        public AoEnvironment Environment
        {
            get
            {
                return environment;
            }
            set
            {
                environment = value;
            }
        }

        /// <summary>
        /// Measurement
        /// </summary>
        public virtual AoMeasurement Measurement
        {
            // If no measurement is set, takes the environment's default. If that is also null,
            // creates a CoCo80 measurement, names it and registers it with the environment, so a
            // non-null measurement is always returned.
            get
            {
                if (measurement == null)
                {
                    measurement = this.environment.DefaultMeasurement;
                    if (measurement == null)
                    {
                        measurement = new CoCo80Measurement();
                        measurement.Name = "Measurement By CoCo";
                        this.environment.AddMeasurement(measurement);
                    }
                }
                return measurement;
            }
            set
            {
                measurement = value;
            }
        }

        /// <summary>
        /// Unit Group
        /// </summary>
        public AoUnitGroup UnitGroup
        {
            get
            {
                return unitGroup;
            }
            set
            {
                unitGroup = value;
            }
        }
        /// <summary>
        /// Quantity Group
        /// </summary>
        public AoQuantityGroup QuantityGroup
        {
            get
            {
                return quantityGroup;
            }
            set
            {
                quantityGroup = value;
            }
        }
        /// <summary>
        /// A User Group
        /// </summary>
        public AoUserGroup UserGroup
        {
            get 
            {
                return userGroup;
            }
            set 
            {
                userGroup = value;
            }
        }
        /// <summary>
        /// param set list
        /// </summary>
        public List<AoParameterSet> ParamSets
        {
            get
            {
                return paramSets;
            }
            set
            {
                paramSets = value;
            }
        }
        /// <summary>
        /// Any object list
        /// </summary>
        public List<AoAny> AnySet
        {
            get
            {
                return anySet;
            }
            set
            {
                anySet = value;
            }
        }

        public ODSFileHeader ODSHeader
        {
            get { return fileHeader; }
            // Setting the header also copies its TestNote onto the current measurement's test
            // name, which requires that measurement to have a Test.
            set 
            { 
                fileHeader = value;
                this.Measurement.Test.Name = fileHeader.TestNote;
            }
        }

        public InstanceCollection ODSObjects
        {
            // Every read rebuilds and prunes the collection first, so reading this property
            // changes the model: matrices, quantities and units that are not referenced are
            // dropped.
            get
            {
                RefreshInstanceCollection();
                return odsObjects;
            }
        }

        #endregion

        #region Private Function

        /// <summary>
        /// Update the information about file header
        /// </summary>
        private void UpdateFileHeaderInfo()
        {
            // Copies the current counts into the header so that the header written by SaveToXML
            // agrees with the lists written after it.
            fileHeader.nAoMesQuantity_TotalNum = this.Measurement.MeasurementQuantities.Count;
            fileHeader.nAoQuantity_TotalNum = this.quantityGroup.Quantities.Count;
            fileHeader.nAoUnit_TotalNum = this.unitGroup.Units.Count;
            fileHeader.nPhys_dimention_TotalNum = this.phyDimensions.Count;
            fileHeader.nSubMatrix_TotalNum = this.Measurement.Submatrices.Count;
        }

        /// <summary>
        /// Build A_MESQUANTILE's relations with other Objects
        /// </summary>
        protected virtual void BuildReferenceRelationAfterLoadATFXML()
        {
            // Local columns are only collected during the pass and attached at the end, after all
            // measurement quantities and submatrices have been added.
            List<AoLocalColumn> localColumns = new List<AoLocalColumn>();
            foreach (AsamBaseEntity odsObject in odsObjects.InstanceDatas)
            {
                if (odsObject == null)
                {
                    continue;
                }
                // The type tests run in order and the first match wins, so an entity that derives
                // from two of the tested types is handled by the earlier branch.
                if (odsObject is AoEnvironment)
                {
                    // An environment read from the file replaces the current one, and later tests
                    // and sub-tests are attached to the environment that is current at that point
                    // in the pass.
                    this.AddEnvironment(odsObject as AoEnvironment);
                }
                else if (odsObject is AoTest)
                {
                    environment.AddTest(odsObject as AoTest);
                }
                else if (odsObject is AoSubTest)
                {
                    // Sub-tests are always attached to the first test; if no test has been read
                    // yet they are dropped.
                    if (environment.Tests.Count > 0)
                    {
                        environment.Tests[0].AddSubTest(odsObject as AoSubTest);
                    }
                }
                else if (odsObject is AoMeasurement)
                {
                    this.AddMeasurement(odsObject as AoMeasurement);
                }

                else if (odsObject is AoPhysicalDimension)
                {
                    this.AddPhysicalDimension(odsObject as AoPhysicalDimension);
                }
                else if (odsObject is AoParameter)
                {                    
                    this.AddParameter(odsObject as AoParameter);
                }
                else if (odsObject is AoParameterSet)
                {
                    this.AddParameterSet(odsObject as AoParameterSet);
                }
                else if (odsObject is AoAny)
                {
                    this.AddAny(odsObject as AoAny);
                }
                else if (odsObject is AoUnit)
                {
                    // Units are added without index resolution; their dimension is linked by Id
                    // below, once every dimension has been read.
                    this.AddUnit(odsObject as AoUnit, false);
                }
                else if (odsObject is AoQuantity)
                {
                    this.AddQuantity(odsObject as AoQuantity);
                }
                else if (typeof(AoMeasurementQuantity).IsAssignableFrom(odsObject.GetType()))
                {
                    this.AddMeasurementQuantity(odsObject as AoMeasurementQuantity, false);
                }
                else if (odsObject is AoUser)
                {
                    this.AddUser(odsObject as AoUser);
                }
                else if (odsObject is AoUserGroup)
                {
                    this.userGroup = odsObject as AoUserGroup;
                }
                else if (odsObject is AoLocalColumn)
                {
                    localColumns.Add(odsObject as AoLocalColumn);
                }
                else if (odsObject is AoSubmatrix)
                {
                    AddSubmatrix(odsObject as AoSubmatrix);
                }
                else if (odsObject is CoCo80TestDevice && this.environment is CoCo80Environment)
                {
                    ((CoCo80Environment)this.environment).Device = odsObject as CoCo80TestDevice;
                }
            }
            // Links every unit to the first physical dimension whose Id equals the unit's
            // dimension Id; a unit with no match keeps whatever dimension it already had.
            foreach (AoUnit unit in unitGroup.Units)
            {
                foreach (AoPhysicalDimension phDim in phyDimensions)
                {
                    if (unit.PhyDimentionId == phDim.Id)
                    {
                        unit.PhysDimention = phDim;
                        break;
                    }
                }
            }
            // For each measurement quantity, links the parameter set (only for MeaQuantity
            // instances), then the unit and then the quantity, each by first matching Id.
            foreach (AoMeasurementQuantity meaQuan in this.MeasQuantities)
            {
                if (meaQuan is MeaQuantity)
                {
                    foreach (AoParameterSet paramSet in paramSets)
                    {
                        if (meaQuan.ParamSetId == paramSet.Id)
                        {
                            ((MeaQuantity)meaQuan).ParameterSet = paramSet;
                            break;
                        }
                    }
                }


                foreach (AoUnit unit in unitGroup.Units)
                {
                    if (meaQuan.UnitId == unit.Id)
                    {
                        meaQuan.Unit = unit;
                        break;
                    }
                }
                foreach (AoQuantity quantity in quantityGroup.Quantities)
                {
                    if (meaQuan.QuantityId == quantity.Id)
                    {
                        meaQuan.Quantity = quantity;
                        break;
                    }
                }
            }
            // A column joins only the first measurement quantity with its Id, but is added to
            // every submatrix whose Id matches.
            foreach (AoLocalColumn column in localColumns)
            {
                foreach (AoMeasurementQuantity quan in this.MeasQuantities)
                {
                    if (column.MeasQuantityId == quan.Id)
                    {
                        quan.AddLocalColumns(column);
                        break;
                    }
                }
                foreach (AoSubmatrix matrix in Submatrices)
                {
                    if (column.SubmatrixId == matrix.Id)
                    {
                        matrix.AddLocalColumns(column);
                    }
                }

            }
            // The measurement begin and end times are passed through the environment's
            // GetLocalTime; this acts on the default measurement, which need not be the same
            // object as the current Measurement.
            Environment.DefaultMeasurement.MeasurementBegin = Environment.GetLocalTime(
                    Environment.DefaultMeasurement.MeasurementBegin);
            this.Environment.DefaultMeasurement.MeasurementEnd = 
                this.Environment.GetLocalTime(this.Environment.DefaultMeasurement.MeasurementEnd);
        }

        /// <summary>
        /// Add AoParameter to the paramSets list
        /// </summary>
        /// <param name="aoParameter"></param>
        public void AddParameter(AoParameter aoParameter)
        {
            // Parameters are attached only to sets that already exist, so sets must be read before
            // their parameters or the parameter is dropped.
            if (this.paramSets == null || this.paramSets.Count == 0)
            {
                return;
            }
            foreach (AoParameterSet paraSet in this.paramSets)
            {
                // The parameter goes into the first set that reports its Id, and into no other
                // set.
                if (paraSet.Contians(aoParameter.Id))
                {
                    paraSet.AddParameter(aoParameter);
                    break;
                }
            }
        }

        /// <summary>
        /// Build Object's relations with others
        /// </summary>
        private void BuildReferenceRelationAfterLoadCSPScript()
        {
            // Same Id linking as the ATFX path, but the dimension loop does not stop at a match,
            // so if two dimensions share an Id the later one is kept.
            foreach (AoUnit unit in this.unitGroup.Units)
            {
                for (int i = 0; i < this.phyDimensions.Count; i++)
                {
                    AoPhysicalDimension phyDim = phyDimensions[i];
                    if (unit.PhyDimentionId == phyDim.Id)
                    {
                        unit.PhysDimention = phyDim;
                    }
                }
            }
            // Unit and quantity are taken by first Id match; a measurement quantity without a
            // match keeps its current reference.
            foreach (AoMeasurementQuantity meaQuan in this.Measurement.MeasurementQuantities)
            {
                for (int i = 0; i < unitGroup.Units.Count; i++)
                {
                    if (meaQuan.UnitId == unitGroup.Units[i].Id)
                    {
                        meaQuan.Unit = UnitGroup.Units[i];
                        break;
                    }
                }
                for (int i = 0; i < quantityGroup.Quantities.Count; i++)
                {
                    if (meaQuan.QuantityId == quantityGroup.Quantities[i].Id)
                    {
                        meaQuan.Quantity = quantityGroup.Quantities[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of the Id linking: it writes positions back into the index fields from the
        /// object references. A unit gets the position of the first dimension whose first unit has
        /// the same Id, and each measurement quantity gets the positions of its unit and quantity.
        /// It needs every dimension to have at least one unit and every measurement quantity to
        /// have a Unit and a Quantity.
        /// </summary>
        private void BuildReferenceIndexForDSP()
        {
            foreach (AoUnit unit in this.unitGroup.Units)
            {
                for (int i = 0; i < this.phyDimensions.Count; i++)
                {
                    AoPhysicalDimension phyDim = phyDimensions[i];
                    if (phyDim.Units[0].Id == unit.Id)
                    {
                        unit.PhyDimentionIndex = i;
                        break;
                    }
                }
            }
            foreach (AoMeasurementQuantity meaQuan in this.Measurement.MeasurementQuantities)
            {
                for (int i = 0; i < unitGroup.Units.Count; i++)
                {
                    if (meaQuan.Unit.Id == unitGroup.Units[i].Id)
                    {
                        meaQuan.UnitIndex = i;
                        break;
                    }
                }
                for (int i = 0; i < quantityGroup.Quantities.Count; i++)
                {
                    if (meaQuan.Quantity.Id == quantityGroup.Quantities[i].Id)
                    {
                        meaQuan.QuantityIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the flat collection in a fixed order (environment, tests and their children,
        /// measurement, submatrices, local columns, measurement quantities, quantities, units,
        /// dimensions, parameter sets and parameters, equipment, other objects, users, device) and
        /// prunes the graph on the way. Later steps rely on earlier ones, because the local-column
        /// pruning checks what has already been added.
        /// </summary>
        protected virtual void RefreshInstanceCollection()
        {
            odsObjects.ClearDatas();
            odsObjects.AddInstance(this.environment);

            // With a single test the test takes the header's TestNote as its name. With more tests
            // they are numbered from 1, for example "Note - 1" and "Note - 2".
            int nTestNo = 0;
            if (environment.Tests.Count > 1)
            {
                nTestNo = 1;
            }
            foreach (AoTest test in environment.Tests)
            {
                if (nTestNo == 0)
                {
                    test.Name = ODSHeader.TestNote;
                }
                else
                {
                    test.Name = string.Format("{0} - {1}", ODSHeader.TestNote, nTestNo++);
                }
                this.odsObjects.AddInstance(test);            
            }
            foreach (AoTest test in environment.Tests)
            {
                foreach (AsamBaseEntity child in test.Children)
                {
                    this.odsObjects.AddInstance(child);
                }
            }
            
            // Adds the measurement field directly, not the property, so the field must already be
            // set, as Initialize or an earlier read of Measurement does.
            this.odsObjects.AddInstance(measurement);

            //Remove redundant items.
            foreach (AoSubmatrix matrix in this.Measurement.Submatrices)
            {
                // Only submatrices with more than one local column are kept; a matrix with one or
                // no column goes to neither the collection nor, after this step, the measurement.
                if (matrix.LocalColumns.Count > 1)
                {
                    this.odsObjects.AddInstance(matrix);
                }
            }

            List<AoMeasurementQuantity> lstValidate = new List<AoMeasurementQuantity>();
            List<AoSubmatrix> lstRedundant = new List<AoSubmatrix>();
            // Walks the same matrices again to add their local columns and to record each distinct
            // measurement quantity that passes IsValidateMeaQuantity; the matrices with one column
            // or fewer are collected for removal.
            foreach (AoSubmatrix matrix in this.Measurement.Submatrices)
            {
                if (matrix.LocalColumns.Count > 1)
                {
                    foreach (AoLocalColumn localColumn in matrix.LocalColumns)
                    {
                        this.odsObjects.AddInstance(localColumn);

                        if (!lstValidate.Contains(localColumn.MeasurementQuantity) 
                            && IsValidateMeaQuantity(localColumn.MeasurementQuantity))
                        {
                            lstValidate.Add(localColumn.MeasurementQuantity);
                        }
                    }
                }
                else
                {
                    lstRedundant.Add(matrix);
                }
            }
            //remove redundant Submatrix
            foreach (AoSubmatrix matrix in lstRedundant)
            {
                // Removal is done after the loop because the list cannot change while it is being
                // enumerated.
                this.Measurement.Submatrices.Remove(matrix);
            }
            // For each kept measurement quantity, local columns that did not make it into the
            // collection are dropped, that is, columns whose submatrix was discarded. The quantity
            // itself is added after its columns are cleaned.
            foreach (AoMeasurementQuantity meaQuan in lstValidate)
            {
                List<AoLocalColumn> lstLocalColumnToRemove = new List<AoLocalColumn>();
                foreach (AoLocalColumn localCol in meaQuan.LocalColumns)
                {
                    if (!this.odsObjects.Contains(localCol))
                    {
                        lstLocalColumnToRemove.Add(localCol);
                    }
                }
                foreach (AoLocalColumn localCol in lstLocalColumnToRemove)
                {
                    meaQuan.LocalColumns.Remove(localCol);
                }
                this.odsObjects.AddInstance(meaQuan);
            }

            // Every measurement quantity not in lstValidate is removed from the measurement. That
            // includes those whose parameters lack a unit and those with no column in a kept
            // submatrix.
            List<AoMeasurementQuantity> lstMeaUnReferenced = new List<AoMeasurementQuantity>();
            foreach (AoMeasurementQuantity measurementQuantity in Measurement.MeasurementQuantities)
            {
                if (!lstValidate.Contains(measurementQuantity))
                {
                    lstMeaUnReferenced.Add(measurementQuantity);
                }
            }
            foreach (AoMeasurementQuantity meaQ in lstMeaUnReferenced)
            {
                this.Measurement.MeasurementQuantities.Remove(meaQ);
            }
            // The removed measurement quantities are taken off each CoCo80 quantity. A quantity is
            // written only if it is a CoCo80Quantity that still has measurement quantities, so a
            // quantity of any other type is never added.
            foreach (AoQuantity aoQuantity in this.quantityGroup.Quantities)
            {
                CoCo80Quantity quantity = aoQuantity as CoCo80Quantity;
                if (quantity != null && quantity.MeasurementQuantities != null && quantity.MeasurementQuantities.Count > 0)
                {
                    foreach (AoMeasurementQuantity meaQ in lstMeaUnReferenced)
                    {
                        if (quantity.MeasurementQuantities.Contains(meaQ))
                        {
                            quantity.MeasurementQuantities.Remove(meaQ);
                        }
                    }
                }
                if (quantity != null && quantity.MeasurementQuantities != null && quantity.MeasurementQuantities.Count > 0)
                {
                    this.odsObjects.AddInstance(aoQuantity);
                }
            }
            // Units follow the same rule, but a unit left without measurement quantities is also
            // removed from the unit group, and kept in lstUnit for the dimension step.
            List<AoUnit> lstUnit = new List<AoUnit>();
            foreach (AoUnit unit in this.unitGroup.Units)
            {
                foreach (AoMeasurementQuantity meaQ in lstMeaUnReferenced)
                {
                    if(unit.MeasurementQuantities != null && unit.MeasurementQuantities.Contains(meaQ))
                    {
                        unit.MeasurementQuantities.Remove(meaQ);
                    }
                }
                if (unit.MeasurementQuantities != null && unit.MeasurementQuantities.Count > 0)
                {
                    this.odsObjects.AddInstance(unit);
                }
                else
                {
                    lstUnit.Add(unit);
                }
            }
            foreach (AoUnit unit in lstUnit)
            {
                this.unitGroup.Units.Remove(unit);
            }

            // Removed units are taken off each physical dimension, and a dimension is written only
            // if it still holds a unit; a dimension that is emptied stays in phyDimensions but is
            // not written.
            foreach (AoPhysicalDimension aphd in this.phyDimensions)
            {
                if (aphd.Units != null && aphd.Units.Count > 0)
                {
                    foreach (AoUnit unit in lstUnit)
                    {
                        if (aphd.Units.Contains(unit))
                        {
                            aphd.Units.Remove(unit);
                        }
                    }
                    if (aphd.Units.Count > 0)
                        this.odsObjects.AddInstance(aphd);
                }
            }

            // Writes each remaining measurement quantity's parameter set and parameters and
            // remembers those parameters. Every remaining quantity must have a ParameterSet for
            // this to work.
            List<AoParameter> lstParams = new List<AoParameter>();
            foreach (AoMeasurementQuantity meaQuan in this.Measurement.MeasurementQuantities)
            {
                this.odsObjects.AddInstance(meaQuan.ParameterSet);
                foreach (AoParameter param in meaQuan.ParameterSet.Parameters)
                {
                    if (param.Unit == null)
                    {
                        // A parameter without a unit gets the first unit of the group, which needs
                        // the group to hold at least one unit after the pruning above.
                        param.Unit = this.unitGroup.Units[0];
                    }
                    this.odsObjects.AddInstance(param);
                    lstParams.Add(param);
                }
            }
            // Units in the collection drop any parameter that is not in a written parameter set,
            // so a unit never refers to a parameter that is not saved.
            foreach (AsamBaseEntity baseEntity in odsObjects.InstanceDatas)
            {
                AoUnit tempUnit = baseEntity as AoUnit;
                if (tempUnit != null 
                    && tempUnit.Parameters != null
                    && tempUnit.Parameters.Count > 0)
                {
                    List<AoParameter> lstParmToRemove = new List<AoParameter>();
                    foreach (AoParameter param in tempUnit.Parameters)
                    {
                        if (!lstParams.Contains(param))
                        {
                            lstParmToRemove.Add(param);
                        }
                    }
                    foreach (AoParameter param in lstParmToRemove)
                    {
                        tempUnit.Parameters.Remove(param);
                    }
                }
            }

            // Equipment and its parts are added only when the environment has an equipment list; a
            // null Children list adds the equipment alone.
            if (Environment.Equipments != null)
            {
                foreach (AoTestEquipment equip in Environment.Equipments)
                {
                    odsObjects.AddInstance(equip);
                    if (equip.Children != null)
                    {
                        foreach (AoTestEquipmentPart equipPart in equip.Children)
                        {
                            odsObjects.AddInstance(equipPart);
                        }
                    }
                }
            }
            foreach (AoAny any in this.anySet)
            {
                this.odsObjects.AddInstance(any);
            }

            // The user group is always added, even with no users.
            odsObjects.AddInstance(userGroup);
            if (userGroup.Users != null)
            {
                foreach (AoUser user in userGroup.Users)
                {
                    odsObjects.AddInstance(user);
                }
            }
            // Only a CoCo80 environment contributes its device; it is added whatever its value.
            CoCo80Environment coco80Environment = Environment as CoCo80Environment;
            if(coco80Environment != null)
            {
                odsObjects.AddInstance(coco80Environment.Device);
            }
        }

        /// <summary>
        /// A measurement quantity counts as valid only if every parameter in its set has a unit; an
        /// empty set counts as valid, and a null ParameterSet is not allowed.
        /// </summary>
        protected bool IsValidateMeaQuantity(AoMeasurementQuantity aoMeasurementQuantity)
        {
            foreach (AoParameter param in aoMeasurementQuantity.ParameterSet.Parameters)
            {
                if (param.Unit == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Save information to ATFX Document
        /// </summary>
        /// <param name="node">Node</param>
        public void SaveToATFXML(XmlNode node)
        {
            // Refreshing first means the saved document reflects the pruned graph, and the pruning
            // stays in the object model after the save.
            RefreshInstanceCollection();
            this.odsObjects.SaveToXML(node);
        }
        /// <summary>
        /// Load information from ATFX document
        /// </summary>
        /// <param name="node">Node</param>
        public void LoadFromATFXML(XmlNode node)
        {
            // The collection is loaded first so that the relation pass can walk its entities and
            // link them by Id; calling the relation pass alone would see an empty or stale
            // collection.
            odsObjects.LoadFromXML(node);
            BuildReferenceRelationAfterLoadATFXML();
        }

        /// <summary>
        /// Save information from IXmlSerializer Interface
        /// </summary>
        /// <param name="node">IXmlSerializer Interface</param>
        public void SaveToXML(XmlNode node)
        {
            // Writes the measurement and then dimensions, units, quantities, measurement
            // quantities and submatrices as sibling children of the node, each group in list
            // order. LoadFromXML reads the same element names back.
            UpdateFileHeaderInfo();
            XmlNode child = null;
            child = Utils.AddAndReturnChild(node, CommonConstant.Measurement, "");
            // The measurement goes first and is saved by its own SaveToXML, so its own contents
            // are written there rather than here.
            this.Measurement.SaveToXML(child);
            
            //phyDimensions
            if (phyDimensions.Count > 0)
            {
                foreach (AoPhysicalDimension dim in this.phyDimensions)
                {
                    child = Utils.AddAndReturnChild(node, CommonConstant.PhysicalDimension, "");
                    dim.SaveToXML(child);
                }
            }
            //Unit
            if (unitGroup.Units.Count > 0)
            {
                foreach (AoUnit unit in unitGroup.Units)
                {
                    child = Utils.AddAndReturnChild(node, CommonConstant.Unit, "");
                    unit.SaveToXML(child);
                }
            }
            //Quantity   
            if (quantityGroup.Quantities.Count > 0)
            {
                foreach (AoQuantity quantity in quantityGroup.Quantities)
                {
                    child = Utils.AddAndReturnChild(node, CommonConstant.Quantity, "");
                    quantity.SaveToXML(child);
                }
            }
            #region  MeasurementQuantity

            if (this.Measurement.MeasurementQuantities.Count > 0)
            {
                foreach (AoMeasurementQuantity quan in this.Measurement.MeasurementQuantities)
                {
                    child = Utils.AddAndReturnChild(node, CommonConstant.MeaQuantity, "");
                    quan.SaveToXML(child);
                }
            }
            #endregion

            #region SignalMatrixs

            if (this.Measurement.Submatrices.Count > 0)
            {
                foreach (AoSubmatrix matrix in this.Measurement.Submatrices)
                {
                    child = Utils.AddAndReturnChild(node, CommonConstant.Submatrix, "");
                    matrix.SaveToXML(child);
                }
            }
            #endregion
        }
        /// <summary>
        /// Load information from IXmlSerializer Interface
        /// </summary>
        /// <param name="node">IXmlSerializer Interface</param>        
        public void LoadFromXML(XmlNode node)
        {
            // SelectSingleNode takes the first matching child only; the measurement is loaded into
            // the current Measurement object rather than a new one.
            XmlNode child = null;
            child = node.SelectSingleNode(CommonConstant.Measurement);            
            this.Measurement.LoadFromXML(child);
            
            XmlNodeList childNodes = node.SelectNodes(CommonConstant.PhysicalDimension);
            if (childNodes.Count > 0)
            {
                foreach (XmlNode childNode in childNodes)
                {
                    AoPhysicalDimension physDim = new AoPhysicalDimension();
                    physDim.LoadFromXML(childNode);
                    // Dimensions are added through AddPhysicalDimension, so a dimension equal to
                    // one already held is skipped.
                    this.AddPhysicalDimension(physDim);
                }
            }

            childNodes = node.SelectNodes(CommonConstant.Unit);
            if (childNodes.Count > 0)
            {
                foreach (XmlNode childNode in childNodes)
                {
                    AoUnit unit = new AoUnit();
                    unit.LoadFromXML(childNode);
                    // Units are added without index resolution;
                    // BuildReferenceRelationAfterLoadCSPScript at the end links them to dimensions
                    // by Id.
                    AddUnit(unit, false);
                }
            }

            childNodes = node.SelectNodes(CommonConstant.Quantity);
            if (childNodes.Count > 0)
            {
                foreach (XmlNode childNode in childNodes)
                {
                    AoQuantity quantity = new AoQuantity();
                    quantity.LoadFromXML(childNode);
                    this.AddQuantity(quantity);
                }
            }

            childNodes = node.SelectNodes(CommonConstant.MeaQuantity);
            if (childNodes.Count > 0)
            {
                foreach (XmlNode childNode in childNodes)
                {
                    // Every measurement quantity read here is created as an NVH measurement
                    // quantity, whatever the subclass of this instance.
                    AoMeasurementQuantity meaQuan = new ASAM.ODS.ApplicationModel.NVH.NvhMeasurementQuantity();
                    meaQuan.LoadFromXML(childNode);
                    // The false flag means no index lookup takes place and the measurement's list
                    // is not changed by this call.
                    AddMeasurementQuantity(meaQuan, false);
                }
            }

            childNodes = node.SelectNodes(CommonConstant.Submatrix);
            if (childNodes.Count > 0)
            {
                foreach (XmlNode childNode in childNodes)
                {
                    // Each submatrix is loaded into a new base AoSubmatrix and added through the
                    // current measurement.
                    AoSubmatrix matrix = new AoSubmatrix();
                    matrix.LoadFromXML(childNode);
                    this.AddSubmatrix(matrix);
                }
            }

            // Linking by Id runs last, after every dimension, unit and quantity has been read, so
            // the order of the groups in the XML does not affect which references are found.
            BuildReferenceRelationAfterLoadCSPScript();
        }
        
        #endregion
    }
}
