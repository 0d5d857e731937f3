/*
 * Keeps static tables of measured quantities, their engineering units and their physical-dimension
 * exponents, and converts between unit labels, quantities and dimensions using them. The static
 * constructor fills every table once. The selected-unit maps are then read and changed through
 * paired Set and Get methods: one pair serves the normal mode, one serves VDC mode, and
 * GetSelectedEUByWorkingMode picks between them. Unit labels go through DecompositionUnit and then
 * ParseUnit or ParseUnitEx, which look the label up in the unit lists, fall back to
 * GetPhyDimensionByUnitLabel for powered labels, and finally divide '/'-separated parts into one
 * composed dimension and factor. The unit table and the dimension table do not share every key.
 */
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;

using Common;
using EDM.RecordingInterface;

using System;
using System.Collections.Generic;

namespace EDM.Recording
{
    /// <summary>
    /// All state is static and shared by every caller in the process. No member takes a lock. The
    /// Set methods replace map entries, or change in place unit objects that other lookups also
    /// hand out.
    /// </summary>
    public static class SensitivityController
    {
        /// <summary>
        /// Maps a quantity name to its NVHQuantity object, one per key of the unit table.
        /// GetQuantity returns these stored objects and builds a new, unstored object for any other
        /// name.
        /// </summary>
        private static Dictionary<string, NVHQuantity> dicQuantities = null;
        /// <summary>
        /// Maps a quantity name to its ordered list of units. Index 0 is the default unit
        /// (GetDefaultUnit, GetUnit(name, 0)), and GetDefaultUnitName(string, EUType) relies on
        /// fixed positions 2, 3 and 6, so inserting or reordering units in the constructor changes
        /// what those calls return. Names such as "Pa", "g", "m", "ft", "RPM" and "Rad/s" sit under
        /// more than one quantity, so a scan that stops at the first match depends on the
        /// dictionary's enumeration order.
        /// </summary>
        private static Dictionary<string, List<NVHUnit>> dicUnitOfQuantity = null;
        /// <summary>
        /// Maps a quantity name to its dimension exponents. Several entries are equal: Hz and
        /// Frequency; Pressure and SoundPressure; Displacement and Altitude; Level and Strain;
        /// Angularvelocity, Tacho and RotationSpeed. A dimension lookup that stops at the first
        /// match and one that keeps the last match can therefore name different quantities for the
        /// same input.
        /// </summary>
        private static Dictionary<string, NVHPhysicalDimension> dicWellknownPhyDim = null;
        /// <summary>
        /// Holds the normal-mode selected unit per quantity. Entries are the very NVHUnit instances
        /// stored in the unit lists, so changing a selected unit's dBReferenceFactor also changes
        /// what GetUnit and GetUnits return for that unit. A quantity without an entry falls back
        /// to its index-0 unit in every getter.
        /// </summary>
        private static Dictionary<string, NVHUnit> dicSelectedEU = null;
        /// <summary>
        /// Holds the VDC-mode selected unit per quantity, read by GetVDCSelectedEU and
        /// GetVDCSelecteddBRef. At start it has entries only for acceleration, velocity,
        /// displacement and current, and each shares its unit instance with the normal-mode map.
        /// </summary>
        private static Dictionary<string, NVHUnit> dicVDCSelectedEU = null;
        /// <summary>
        /// Holds the VDC display format per quantity name. GetVDCSelectedDisplayFormat matches keys
        /// by prefix, and the setters strip "^2" and "²" before storing, so squared names share
        /// their base name's entry.
        /// </summary>
        private static Dictionary<string, DisplayFormat> dicVDCDisplayFormat = null;

        public static int[] SLMOrder = { 2, 3, 4, 5, 6, 7, 0, 1, 8, 11, 12, 19, 13, 18, 14, 22, 23, 24, 25 };
        public static int[] StaticOrder = { 2, 0, 1, 11, 12, 13, 14 };

        /// <summary>
        /// Runs once, before the first use of any member, and fills all six maps. If two
        /// CommonConstant names used with Add are equal, the dictionaries throw here, which fails
        /// the type's initialisation and every later access to the class.
        /// </summary>
        static SensitivityController()
        {
            // Exponents are set in the order length, mass, time, current, temperature, molar
            // amount, luminous intensity, angle. For example, acceleration is length 1 and time
            // −2, with every other exponent 0.
            dicWellknownPhyDim = new Dictionary<string, NVHPhysicalDimension>();

            NVHPhysicalDimension phyDim = new NVHPhysicalDimension();
            // Hz and Frequency (added further down) get equal exponents, time −1, but only
            // Frequency gets a unit list. A lookup that settles on Hz therefore finds no units,
            // and its default is an empty NVHUnit.
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = -1; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownHz, phyDim);            

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 1; phyDim.MassExp = 0; phyDim.TimeExp = -2; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownAcceleration, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 1; phyDim.MassExp = 0; phyDim.TimeExp = -1; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownVelocity, phyDim);                        

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 1; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownDisplacement, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 1; phyDim.MassExp = 1; phyDim.TimeExp = -2; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownForce, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = -1; phyDim.MassExp = 1; phyDim.TimeExp = -2; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownPressure, phyDim);

            phyDim = new NVHPhysicalDimension();
            // In SI base units voltage is kg·m²·s⁻³·A⁻¹, hence length 2, mass 1, time −3 and
            // current −1. Resistance further down adds one more −1 on current.
            phyDim.LengthExp = 2; phyDim.MassExp = 1; phyDim.TimeExp = -3; phyDim.CurrentExp = -1; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownVoltage, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = 1; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownTime, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = -1; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownFrequency, phyDim);

            phyDim = new NVHPhysicalDimension();
            // Angular quantities count angle as a dimension of its own. Angular velocity is angle
            // 1, time −1, and only the angle exponent separates it from Frequency, which is time
            // −1 alone.
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = -1; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 1;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownAngularvelocity, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = -2; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 1;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownAngularAcceleration, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 1; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownCurrent, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 1; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownMASS, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = -1; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 1;
            // The same instance is stored under Tacho and RotationSpeed, so a change made through
            // either key is seen through both. Their exponents also equal Angularvelocity's.
            dicWellknownPhyDim.Add(CommonConstant.WellKnownTacho, phyDim);
            dicWellknownPhyDim.Add(CommonConstant.WellKnownRotationSpeed, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = -1; phyDim.MassExp = 1; phyDim.TimeExp = -2; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            // Has the same exponents as Pressure. GetQuantityOfPhyDim returns whichever of the two
            // it meets first in enumeration, while GetSelectedEU(AoPhysicalDimension, out double)
            // keeps the last match.
            dicWellknownPhyDim.Add(CommonConstant.WellKnownSoundPressure, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 1; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownTemperature, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 1;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownAngle, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = -1;
            // Order is angle −1, the inverse of Angle. IsPhyMatch therefore sees Order against
            // Angle as a ratio of −1 and rejects the pair.
            dicWellknownPhyDim.Add(CommonConstant.WellKnownOrder, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 2; phyDim.MassExp = 1; phyDim.TimeExp = -2; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownMoment, phyDim);

            // Smart Chart Unit-less and dB are mixed up.
            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            // Level and Strain (next) have every exponent 0. IsPhyMatch finds no positive ratio
            // against an all-zero entry and returns −1, so the dimension-based GetSelectedEU
            // overloads never pick either one. That is why one overload handles Strain by name.
            dicWellknownPhyDim.Add(CommonConstant.WellKnownLevel, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 0; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownStrain, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 2; phyDim.MassExp = 1; phyDim.TimeExp = -3; phyDim.CurrentExp = -2; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            dicWellknownPhyDim.Add(CommonConstant.WellKnownResistance, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 10; phyDim.MassExp = 10; phyDim.TimeExp = 10; phyDim.CurrentExp = 10; phyDim.TemperatureExp = 10; phyDim.MolarAmountExp = 10; phyDim.LuminousIntensityExp = 10; phyDim.AngleExp = 10;
            // Humidity carries 10 in every exponent. Every other entry has a molar-amount exponent
            // of 0 where Humidity has 10, so IsPhyMatch matches no other listed quantity with it.
            dicWellknownPhyDim.Add(CommonConstant.WellKnownHumidity, phyDim);

            phyDim = new NVHPhysicalDimension();
            phyDim.LengthExp = 1; phyDim.MassExp = 0; phyDim.TimeExp = 0; phyDim.CurrentExp = 0; phyDim.TemperatureExp = 0; phyDim.MolarAmountExp = 0; phyDim.LuminousIntensityExp = 0; phyDim.AngleExp = 0;
            // Has the same exponents as Displacement, so a length dimension can resolve to either
            // quantity depending on the lookup used and the enumeration order.
            dicWellknownPhyDim.Add(CommonConstant.WellKnownAltitude, phyDim);

            // The unit, quantity and selection maps are filled block by block below. Each block
            // builds a unit list with a Factor 1, Offset 0 unit first, seeds the selection maps,
            // then registers the list and an NVHQuantity. Stress, Cycle and SoundIntensity get
            // units but no dimension entry above, so GetPhyDimensionByQuantity and
            // ParseQuantityAndUnit find no dimension for them.
            dicQuantities = new Dictionary<string, NVHQuantity>();
            dicSelectedEU = new Dictionary<string, ASAM.ODS.NVH.NVHUnit>();
            dicUnitOfQuantity = new Dictionary<string, List<ASAM.ODS.NVH.NVHUnit>>();
            dicVDCSelectedEU = new Dictionary<string, NVHUnit>();

            List<ASAM.ODS.NVH.NVHUnit> lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            ASAM.ODS.NVH.NVHUnit curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "m/s²";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            // The selection maps receive the same object that goes into the list, not a copy, so
            // both maps and the list share it.
            dicSelectedEU[CommonConstant.WellKnownAcceleration] = curUnit;
            dicVDCSelectedEU[CommonConstant.WellKnownAcceleration] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "cm/s²";
            curUnit.Factor = 0.01;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mm/s²";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "g";
            // Each Factor is the size of one unit in terms of the list's first unit. Here 1 g is
            // 9.80665 m/s², so 2 g is 19.6133 m/s².
            curUnit.Factor = 9.80665;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "ft/s²";
            curUnit.Factor = 0.3048;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "in/s²";
            curUnit.Factor = 0.0254;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mil/s²";
            // A mil is a thousandth of an inch: 0.0254 / 1000 = 0.0000254.
            curUnit.Factor = 0.0000254;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "gal";
            curUnit.Factor = 0.01;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            // Uses Add rather than the indexer, so a second block registering the same quantity
            // name throws during type initialisation instead of replacing the list.
            dicUnitOfQuantity.Add(CommonConstant.WellKnownAcceleration, lstUnits);

            NVHQuantity curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownAcceleration;
            dicQuantities[CommonConstant.WellKnownAcceleration] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "m/s";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownVelocity] = curUnit;
            dicVDCSelectedEU[CommonConstant.WellKnownVelocity] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "cm/s";
            curUnit.Factor = 0.01;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mm/s";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "μm/s";
            curUnit.Factor = 0.000001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);            
            
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "nm/s";
            curUnit.Factor = 0.000000001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "ft/s";
            curUnit.Factor = 0.3048;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "in/s";
            curUnit.Factor = 0.0254;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mil/s";
            curUnit.Factor = 0.0000254;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);            
            
            dicUnitOfQuantity.Add(CommonConstant.WellKnownVelocity, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownVelocity;
            dicQuantities[CommonConstant.WellKnownVelocity] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "m";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownDisplacement] = curUnit;
            dicVDCSelectedEU[CommonConstant.WellKnownDisplacement] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "cm";
            curUnit.Factor = 0.01;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mm";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "μm";
            curUnit.Factor = 0.000001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "nm";
            curUnit.Factor = 0.000000001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "ft";
            curUnit.Factor = 0.3048;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "in";
            curUnit.Factor = 0.0254;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mil";
            curUnit.Factor = 0.0000254;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownDisplacement, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownDisplacement;
            dicQuantities[CommonConstant.WellKnownDisplacement] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Newton";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            // Force and the later blocks, except Current, seed only the normal-mode map. The VDC
            // getters therefore fall back to index 0 for them.
            dicSelectedEU[CommonConstant.WellKnownForce] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Dyne";
            curUnit.Factor = 0.00001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "kN";
            curUnit.Factor = 1000.0f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "kgf";
            curUnit.Factor = 9.80665;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "kIPF";
            curUnit.Factor = 4448.2216;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "LBF";
            curUnit.Factor = 4.44822;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "OZF";
            curUnit.Factor = 0.278;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownForce, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownForce;
            dicQuantities[CommonConstant.WellKnownForce] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Pa";
            curUnit.Offset = 0.0f;
            curUnit.Factor = 1.0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownPressure] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "uPa";
            curUnit.Factor = 0.000001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Bar";
            curUnit.Factor = 100000.0f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "PSI";
            curUnit.Factor = 6894.757293178;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "KSI";
            // KSI is 1000 PSI: 6894.757293178 × 1000.
            curUnit.Factor = 6894757.2931783;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "MPa";
            curUnit.Factor = 1000000.0f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownPressure, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownPressure;
            dicQuantities[CommonConstant.WellKnownPressure] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            // Stress gets its own unit instances with the same names and factors as Pressure. A dB
            // reference set on one quantity's "Pa" therefore does not reach the other's, though
            // name-only scans still meet these names under both quantities.
            curUnit = new ASAM.ODS.NVH.NVHUnit { Name = "Pa", Offset = 0.0f, Factor = 1.0f };
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownStress] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit { Name = "uPa", Factor = 0.000001, Offset = 0f };
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit { Name = "Bar", Factor = 100000.0f, Offset = 0f };
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit { Name = "PSI", Factor = 6894.757293178, Offset = 0f };
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit { Name = "KSI", Factor = 6894757.2931783, Offset = 0f };
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit { Name = "MPa", Factor = 1000000.0f, Offset = 0f };
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownStress, lstUnits);

            curQuantity = new NVHQuantity { Name = CommonConstant.WellKnownStress };
            dicQuantities[CommonConstant.WellKnownStress] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Pa";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            // 0.00002 Pa (20 µPa) is the usual reference for sound pressure in dB.
            // GetSelecteddBRef returns it for sound pressure and for the SPL name, and
            // GetFormateddBRefString prints it as "(ref 2E-05)".
            curUnit.dBReferenceFactor = 0.00002f;
            lstUnits.Add(curUnit);
            dicUnitOfQuantity.Add(CommonConstant.WellKnownSoundPressure, lstUnits);
            dicSelectedEU[CommonConstant.WellKnownSoundPressure] = curUnit;

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownSoundPressure;
            dicQuantities[CommonConstant.WellKnownSoundPressure] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "V";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownVoltage] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mV";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownVoltage, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownVoltage;
            dicQuantities[CommonConstant.WellKnownVoltage] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "A";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownCurrent] = curUnit;
            dicVDCSelectedEU[CommonConstant.WellKnownCurrent] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mA";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownCurrent, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownCurrent;
            dicQuantities[CommonConstant.WellKnownCurrent] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // Time's base unit is named "Seconds", not "s". ParseUnit, ParseUnitEx and
            // IsUnitForQuantity rewrite "s" to "Seconds" before the lookup, and GetTimeFactor
            // returns the Factor of this list's selected unit.
            curUnit.Name = "Seconds";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownTime] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "ms";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Hours";
            curUnit.Factor = 3600f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Minutes";
            curUnit.Factor = 60f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownTime, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownTime;
            dicQuantities[CommonConstant.WellKnownTime] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Hz";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownFrequency] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "mHz";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "kHZ";
            curUnit.Factor = 1000.0f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "MHZ";
            curUnit.Factor = 1000000.0f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "CPM";
            // Converts CPM to Hz: 60 CPM × 0.0166667 ≈ 1 Hz.
            curUnit.Factor = 0.01666666753590107;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Rad/s";
            // One radian per second is 1/(2π) Hz.
            curUnit.Factor = 0.15915494309189535;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownFrequency, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownFrequency;
            dicQuantities[CommonConstant.WellKnownFrequency] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Rad/s";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            // Angular velocity's Rad/s has Factor 1, whereas the Frequency list holds a Rad/s with
            // Factor 1/(2π). Name-only scans return whichever list they meet first.
            dicSelectedEU[CommonConstant.WellKnownAngularvelocity] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Degree/s";
            // Converts degrees to radians: 180 × 0.017453293 ≈ 3.14159.
            curUnit.Factor = 0.017453293;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "RPM";
            // Converts RPM to rad/s: 60 RPM × 0.104719755 ≈ 6.2832 rad/s, one turn per second.
            // Tacho and RotationSpeed below instead use RPM as their Factor 1 unit.
            curUnit.Factor = 0.104719755;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownAngularvelocity, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownAngularvelocity;
            dicQuantities[CommonConstant.WellKnownAngularvelocity] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // This quantity has only one unit, whose name comes from CommonConstant.
            curUnit.Name = CommonConstant.AngularAccelerationUnit;
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownAngularAcceleration] = curUnit;

            dicUnitOfQuantity.Add(CommonConstant.WellKnownAngularAcceleration, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownAngularAcceleration;
            dicQuantities[CommonConstant.WellKnownAngularAcceleration] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Rad";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownAngle] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Degree";
            curUnit.Factor = 0.017453293;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownAngle, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownAngle;
            dicQuantities[CommonConstant.WellKnownAngle] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "RPM";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            // One RPM instance is the selection for both Tacho and RotationSpeed, and the same
            // list object is then registered under both keys.
            dicSelectedEU[CommonConstant.WellKnownTacho] = curUnit;
            dicSelectedEU[CommonConstant.WellKnownRotationSpeed] = curUnit;

            dicUnitOfQuantity.Add(CommonConstant.WellKnownTacho, lstUnits);
            dicUnitOfQuantity.Add(CommonConstant.WellKnownRotationSpeed, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownTacho;
            dicQuantities[CommonConstant.WellKnownTacho] = curQuantity;

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownRotationSpeed;
            dicQuantities[CommonConstant.WellKnownRotationSpeed] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // The Order quantity's single unit takes its name from the quantity constant, so the
            // unit name and the quantity key are the same text.
            curUnit.Name = CommonConstant.WellKnownOrder;
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownOrder] = curUnit;

            dicUnitOfQuantity.Add(CommonConstant.WellKnownOrder, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownOrder;
            dicQuantities[CommonConstant.WellKnownOrder] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "kg";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownMASS] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // Mass also lists "g", as acceleration does. GetPhyDimensionByUnitLabel accepts "g's"
            // only as acceleration, while the plain name-only scans take whichever quantity they
            // meet first.
            curUnit.Name = "g";
            curUnit.Factor = 0.001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "LBS";
            curUnit.Factor = 0.45359237;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Ounce";
            curUnit.Factor = 0.028349523;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownMASS, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownMASS;
            dicQuantities[CommonConstant.WellKnownMASS] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // Temperature seeds no selection, so GetSelectedEU returns K, the index-0 unit, until
            // SetSelectedEU stores another.
            curUnit.Name = "K";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "°C";
            curUnit.Factor = 1f;
            curUnit.Offset = 273.15;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "°F";
            curUnit.Factor = 5.0 / 9.0;
            // The offsets fit base = value × Factor + Offset: 0 °C gives 273.15 K, and 32 °F gives
            // 32 × 5/9 + 255.3722 ≈ 273.15 K. GetUnit maps the letters "C", "F" and "R" to the
            // second to fourth entries, so this order matters.
            curUnit.Offset = 255.3722222222222;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "°R";
            // Rankine has no offset: 491.67 °R × 5/9 = 273.15 K.
            curUnit.Factor = 5.0 / 9.0;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);


            dicUnitOfQuantity.Add(CommonConstant.WellKnownTemperature, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownTemperature;
            dicQuantities[CommonConstant.WellKnownTemperature] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // Moment seeds no selection either, so N*m at index 0 is returned until one is set.
            curUnit.Name = "N*m";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "kN*m";
            curUnit.Factor = 1000f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "dyne*cm";
            curUnit.Factor = 0.0000001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "kfg*m";
            curUnit.Factor = 9.80665;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "gf*m";
            curUnit.Factor = 0.00980665;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "lbf*ft";
            curUnit.Factor = 1.355817456;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "lbf*in";
            curUnit.Factor = 0.112984788;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "ozf*in";
            curUnit.Factor = 0.0070612;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownMoment, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownMoment;
            dicQuantities[CommonConstant.WellKnownMoment] = curQuantity;

            // Smart Chart Unit-less and dB are mixed up.
            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "dB";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "%";
            curUnit.Factor = 0.01;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            // curUnit holds "%" at this point, so Level's selection starts as "%" while its
            // index-0 default stays "dB". GetDefaultUnit and GetSelectedEU return different units
            // for Level until SetSelectedEU is called.
            dicSelectedEU[CommonConstant.WellKnownLevel] = curUnit;

            dicUnitOfQuantity.Add(CommonConstant.WellKnownLevel, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownLevel;
            dicQuantities[CommonConstant.WellKnownLevel] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // με is 0.000001 ε. GetUnit and GetNullableUnit map any unlisted strain name
            // containing "μ" to με, and every other unlisted name to ε.
            curUnit.Name = "ε";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownStrain] = curUnit;

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "με";
            curUnit.Factor = 0.000001;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownStrain, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownStrain;
            dicQuantities[CommonConstant.WellKnownStrain] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "Ohm";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownResistance] = curUnit;

            dicUnitOfQuantity.Add(CommonConstant.WellKnownResistance, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownResistance;
            dicQuantities[CommonConstant.WellKnownResistance] = curQuantity;

            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "% RH";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownHumidity] = curUnit;

            dicUnitOfQuantity.Add(CommonConstant.WellKnownHumidity, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownHumidity;
            dicQuantities[CommonConstant.WellKnownHumidity] = curQuantity;

            // Smart Chart Unit-less and dB are mixed up.
            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            // Cycle's only unit has an empty name, so GetUnitNames lists an empty entry for it.
            // ParseUnit and ParseUnitEx skip empty labels before comparing, so they never select
            // it.
            curUnit.Name = string.Empty;
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);
            dicSelectedEU[CommonConstant.WellKnownCycle] = curUnit;

            dicUnitOfQuantity.Add(CommonConstant.WellKnownCycle, lstUnits);

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownCycle;
            dicQuantities[CommonConstant.WellKnownCycle] = curQuantity;

            // Add sound intensity unit (w/m²).
            lstUnits = new List<NVHUnit>();
            curUnit = new NVHUnit();
            curUnit.Name = "w/m²";
            curUnit.Factor = 1.0f;
            curUnit.Offset = 0f;
            // 1e-12 W/m² is the dB reference for sound intensity. GetFormateddBRefString prints it
            // as "(ref 1E-12)".
            curUnit.dBReferenceFactor = 1e-12f;

            lstUnits.Add(curUnit);
            dicUnitOfQuantity.Add(CommonConstant.WellKnownSoundIntensity, lstUnits);
            dicSelectedEU[CommonConstant.WellKnownSoundIntensity] = curUnit;

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownSoundIntensity;
            dicQuantities[CommonConstant.WellKnownSoundIntensity] = curQuantity;

            // Add "Altitude" measurand type in the channel display mode properties.
            lstUnits = new List<ASAM.ODS.NVH.NVHUnit>();
            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "m";
            curUnit.Factor = 1f;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            curUnit = new ASAM.ODS.NVH.NVHUnit();
            curUnit.Name = "ft";
            curUnit.Factor = 0.3048;
            curUnit.Offset = 0f;
            lstUnits.Add(curUnit);

            dicUnitOfQuantity.Add(CommonConstant.WellKnownAltitude, lstUnits);
            // curUnit is "ft" here, so Altitude starts with ft selected while m stays its index-0
            // default.
            dicSelectedEU[CommonConstant.WellKnownAltitude] = curUnit;

            curQuantity = new NVHQuantity();
            curQuantity.Name = CommonConstant.WellKnownAltitude;
            dicQuantities[CommonConstant.WellKnownAltitude] = curQuantity;

            // Only these four quantities have a VDC display format at start. Any other name gets
            // Auto from GetVDCSelectedDisplayFormat until a setter stores a format.
            dicVDCDisplayFormat = new Dictionary<string, DisplayFormat>();
            dicVDCDisplayFormat.Add(CommonConstant.WellKnownAcceleration, DisplayFormat.Linear_Mag_EURMS);
            dicVDCDisplayFormat.Add(CommonConstant.WellKnownVelocity, DisplayFormat.Linear_Mag_EUPeak);
            dicVDCDisplayFormat.Add(CommonConstant.WellKnownDisplacement, DisplayFormat.Linear_Mag_EUPeak);
            dicVDCDisplayFormat.Add(CommonConstant.WellKnownCurrent, DisplayFormat.Linear_Mag_EURMS);

            LoadCustomQuantitiesAndUnits();
        }

        /// <summary>
        /// Returns the first quantity, in the unit table's enumeration order, whose list holds a
        /// unit with exactly this name, or an empty string if none does. The comparison is
        /// case-sensitive, and a name shared by several quantities returns only one of them.
        /// </summary>
        public static string GetQuantityNameByUnit(string unit)
        {
            string retQuantity = string.Empty;

            foreach (string quantityName in dicUnitOfQuantity.Keys)
            {
                List<NVHUnit> lstUnits = dicUnitOfQuantity[quantityName];
                // Find calls Name.Equals, so every stored unit name must be non-null, as every
                // name set in the constructor is.
                NVHUnit nvhUnit = lstUnits.Find(e => e.Name.Equals(unit));
                if (nvhUnit != null) { retQuantity = quantityName; break; }
            }

            return retQuantity;
        }

        public static void LoadCustomQuantitiesAndUnits()
        {
        }

        /// <summary>
        /// Reports the first dimension-table key whose exponents dim.PhyDimEquals accepts, and
        /// leaves quantity unchanged on false. Equal table entries, such as Pressure and
        /// SoundPressure, make the answer depend on enumeration order.
        /// </summary>
        public static bool GetQuantityOfPhyDim(AoPhysicalDimension dim, ref string quantity)
        {
            if (dicWellknownPhyDim != null)
                foreach (string key in dicWellknownPhyDim.Keys)
                    if (dim.PhyDimEquals(dicWellknownPhyDim[key]))
                    {
                        quantity = key;
                        return true;
                    }

            return false;
        }

        /// <summary>
        /// Stripping the square marks makes a squared quantity share the base quantity's entry:
        /// "X^2" and "X²" are both stored under "X".
        /// </summary>
        public static void SetVDCSelectedDisplayformat(string quantityName, DisplayFormat format) 
        {
            // Remove "^2" and "²".
            quantityName = quantityName.Replace("^2", string.Empty);
            quantityName = quantityName.Replace("²", string.Empty);

            dicVDCDisplayFormat[quantityName] = format;
        }

        /// <summary>
        /// Changes only the spectrum-scaling part of a quantity's VDC display format and keeps its
        /// X and Y parts. dispType 0, 1 and 2 map to power, amplitude and RMS spectrum for any
        /// quantity. Values 3 and 4 map to density scalings only for acceleration and velocity.
        /// Every other value keeps the PowerSpectrum set at the start.
        /// </summary>
        public static void SetVDCSelectedDisplayformat(string quantityName, int dispType) 
        {
            Common._SpectrumScalingType spcScaleType = Common._SpectrumScalingType.PowerSpectrum;
            if (dispType == 0) // RMS
            {
                spcScaleType = Common._SpectrumScalingType.PowerSpectrum;
            }                        
            else if (dispType == 1) // PK
            {                
                spcScaleType = Common._SpectrumScalingType.AmplitudeSpectrum;
            }            
            else if (dispType == 2) // Auto
            {
                spcScaleType = Common._SpectrumScalingType.RmsSpectrum;
            }
            else
            {
                // Uses exact equality, unlike the prefix match in GetVDCSelectedDisplayFormat. A
                // squared or suffixed name asking for 3 or 4 therefore keeps PowerSpectrum.
                if (CommonConstant.WellKnownAcceleration == quantityName)
                {
                    if (dispType == 3) // psd
                    {
                        spcScaleType = Common._SpectrumScalingType.PowerSpectralDensity;
                    }
                    else if (dispType == 4) // asd
                    {
                        spcScaleType = Common._SpectrumScalingType.RmsSpectralDensity;
                    }
                }
                else if (CommonConstant.WellKnownVelocity == quantityName)
                {
                    if (dispType == 3) // psd
                    {
                        spcScaleType = Common._SpectrumScalingType.PowerSpd;
                    }
                    else if (dispType == 4) // asd
                    {
                        spcScaleType = Common._SpectrumScalingType.AutoPower;
                    }                    
                }                
            }

            // The current format is read through the getter. A stored density scaling therefore
            // comes back with Y forced to dBMag, and that Y is what gets kept.
            DisplayFormat originalSelDisplayFormat = SensitivityController.GetVDCSelectedDisplayFormat(quantityName);
            DisplayFormatX originalDisplayFormatX;
            DisplayFormatY originalDisplayFormatY;
            Common._SpectrumScalingType originalSpcScaleType;
            CommonRecording.GetFormat(out originalDisplayFormatX, out originalDisplayFormatY, out originalSpcScaleType, originalSelDisplayFormat);

            // Adding the three integers rebuilds one format from its X part, Y part and scaling
            // part. The nested call then strips square marks from the name and stores the result.
            DisplayFormat displayFormat = (DisplayFormat)((int)originalDisplayFormatX + (int)originalDisplayFormatY + (int)spcScaleType);
            SetVDCSelectedDisplayformat(quantityName, displayFormat);
        }

        /// <summary>
        /// Resolves a quantity name to its dimension, either straight from the table or by raising
        /// a base quantity to a power written as "^2", "^3", "^4" or "X*X". Null, empty and
        /// unrecognised names return null.
        /// </summary>
        public static ASAM.ODS.BaseModel.AoPhysicalDimension GetPhyDimensionByQuantity(string quantityName)
        {
            NVHPhysicalDimension phyDim = null;
            if (string.IsNullOrEmpty(quantityName)) { return phyDim; }

            // NVHPhysicalDimension is a reference type, so a direct hit returns the table's own
            // instance. A caller that changes its exponents changes the table for every later
            // lookup.
            if (dicWellknownPhyDim.TryGetValue(quantityName, out phyDim))
            { return phyDim; }
            else
            {
                int pow = 1;
                string realquant = string.Empty;

                if (quantityName.EndsWith("^2"))
                {
                    pow = 2;
                    // Example: for a quantity X equal to acceleration, "(X)^2" loses its last two
                    // characters to become "(X)", the parentheses are trimmed, and the nested
                    // lookup's exponents are scaled by 2, giving length 2 and time −4.
                    realquant = quantityName.Substring(0, quantityName.Length - 2).Trim(new char[] { '(', ')' });
                }
                else if (quantityName.EndsWith("^3"))
                {
                    pow = 3;
                    realquant = quantityName.Substring(0, quantityName.Length - 2).Trim(new char[] { '(', ')' });
                }
                else if (quantityName.EndsWith("^4"))
                {
                    pow = 4;
                    realquant = quantityName.Substring(0, quantityName.Length - 2).Trim(new char[] { '(', ')' });
                }
                else if (quantityName.IndexOf("*") > -1)
                {
                    int indexStar = quantityName.IndexOf("*");
                    string leftPart = quantityName.Substring(0, indexStar);
                    string rightPart = quantityName.Substring(indexStar + 1);
                    // Only a product of two identical texts counts as a square. "A*B" with
                    // different sides leaves realquant empty, so the method returns null. The
                    // split is at the first '*', so "A*A*A" compares "A" with "A*A" and fails.
                    if (leftPart == rightPart)
                    {
                        realquant = leftPart.Trim(new char[] { '(', ')' });
                        pow = 2;
                    }
                }

                if (!string.IsNullOrEmpty(realquant))
                {
                    // Nested powers work because Trim removes every leading and trailing
                    // parenthesis. "((X)^2)^2" becomes "X)^2" after one step and "X" after the
                    // next, for a total power of 4.
                    AoPhysicalDimension realphydim = SensitivityController.GetPhyDimensionByQuantity(realquant);
                    // Scales the base dimension by pow through the type's multiplication operator.
                    // An unknown base name comes back from the nested call as null.
                    realphydim *= pow;
                    return realphydim;
                }
                else { return null; }
            }
        }     

        /// <summary>
        /// "Pa", "g's", "PSIG"
        /// </summary>
        /// <param name="unitLable"></param>
        /// <param name="quantityName"></param>
        /// <param name="factor"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static AoPhysicalDimension GetPhyDimensionByUnitLabel(string unitLable, out string quantityName, out double factor, out double offset)
        {
            // Resolves only powered unit labels. A label ending in "^2" or "²", "^3" or "³", "^4"
            // or "´", or written "u*u", has its base unit looked up ignoring case and its
            // dimension raised to that power. quantityName then becomes the quantity plus "^" and
            // the power. Any other label returns null with factor 1, offset 0 and an empty
            // quantityName, which is the case where ParseUnit moves on to splitting at '/'.
            NVHPhysicalDimension phyDim = null;
            factor = 1;
            offset = 0.0f;
            quantityName = "";

            if (string.IsNullOrEmpty(unitLable)) { return phyDim; }
            else
            {
                int pow = 1;
                string realUnit = string.Empty;

                if (unitLable.EndsWith("^2") || unitLable.EndsWith("²"))
                {
                    pow = 2;
                    // The superscript forms are one character long and the caret forms two, hence
                    // the conditional length. "mm²" and "mm^2" both become "mm".
                    realUnit = unitLable.Substring(0, unitLable.Length - (unitLable.EndsWith("²") ? 1 : 2)).Trim(new char[] { '(', ')' });
                }
                else if (unitLable.EndsWith("^3") || unitLable.EndsWith("³"))
                {
                    pow = 3;
                    realUnit = unitLable.Substring(0, unitLable.Length - (unitLable.EndsWith("³") ? 1 : 2)).Trim(new char[] { '(', ')' });
                }
                else if (unitLable.EndsWith("^4") || unitLable.EndsWith("´"))
                {
                    pow = 4;
                    realUnit = unitLable.Substring(0, unitLable.Length - (unitLable.EndsWith("´") ? 1 : 2)).Trim(new char[] { '(', ')' });
                }
                else if (unitLable.IndexOf("*") > -1)
                {
                    int indexStar = unitLable.IndexOf("*");
                    string leftPart = unitLable.Substring(0, indexStar);
                    string rightPart = unitLable.Substring(indexStar + 1);
                    if (leftPart == rightPart)
                    {
                        realUnit = leftPart.Trim(new char[] { '(', ')' });
                        pow = 2;
                    }
                }

                string realQuantity = "";
                NVHUnit realUnitObd = null;
                // realUnit is non-empty only when a power form matched. So pow is 2 to 4 below,
                // and quantityName always gets a suffix when a dimension is produced.
                if (!string.IsNullOrEmpty(realUnit))
                {
                    bool IsAccG = false;
                    // "g's" is remapped to "g" and then accepted only under acceleration, so it
                    // never resolves to the mass unit "g".
                    if (realUnit == "g's")
                    {
                        IsAccG = true;
                        realUnit = "g";
                    }

                    foreach (string key in dicUnitOfQuantity.Keys)
                    {
                        List<NVHUnit> units = dicUnitOfQuantity[key];
                        bool isFind = false;
                        foreach (NVHUnit u in units)
                        {
                            // Names compare ignoring case, and the outer scan stops at the first
                            // quantity holding the name. For shared names such as "Pa" or "m", the
                            // enumeration order decides the quantity.
                            if ((u.Name != null && u.Name.ToLower() == realUnit.ToLower()))
                            {
                                if (IsAccG && key != CommonConstant.WellKnownAcceleration)
                                    continue;

                                realQuantity = key;
                                realUnitObd = u;
                                offset = realUnitObd.Offset;
                                factor = realUnitObd.Factor;
                                isFind = true;
                                break;
                            }
                        }
                        if (isFind) break;
                    }

                    AoPhysicalDimension realphydim = null;

                    // If the found unit belongs to a quantity with no dimension entry (Stress,
                    // Cycle or SoundIntensity), this yields null and the method returns null, even
                    // though factor and offset were already set from the unit.
                    if (!string.IsNullOrEmpty(realQuantity))
                        realphydim = GetPhyDimensionByQuantity(realQuantity);
                    else
                    {
                        realphydim = new AoPhysicalDimension();
                        // Unknown base units fall through to this switch. "PSIG" becomes pressure
                        // with its own factor and offset, and anything else becomes a
                        // dimensionless "PI Quantity Type". Example: "Count^2" yields all-zero
                        // exponents and quantityName "PI Quantity Type^2".
                        switch (realUnit)
                        {
                            case "g's":
                                realQuantity = CommonConstant.WellKnownAcceleration;
                                realphydim.LengthExp = 1;
                                realphydim.MassExp = 0;
                                realphydim.TimeExp = -2;
                                realphydim.CurrentExp = 0;
                                realphydim.TemperatureExp = 0;
                                realphydim.MolarAmountExp = 0;
                                realphydim.LuminousIntensityExp = 0;
                                realphydim.AngleExp = 0;
                                factor = 9.80665;
                                offset = 0.0f;
                                // m/s^2
                                realUnit = "g";
                                break;
                            case "PSIG":
                                realQuantity = CommonConstant.WellKnownPressure;
                                realphydim.LengthExp = -1;
                                realphydim.MassExp = 1;
                                realphydim.TimeExp = -2;
                                realphydim.CurrentExp = 0;
                                realphydim.TemperatureExp = 0;
                                realphydim.MolarAmountExp = 0;
                                realphydim.LuminousIntensityExp = 0;
                                realphydim.AngleExp = 0;
                                factor = 0.000145038;

                                // PsiG = (Pa / 6894.75729) - 14.6959488
                                offset = -14.695948804;
                                break;
                            case "p.u.":
                            case "Amp^2":
                            default:	// Count
                                realQuantity = "PI Quantity Type";
                                realphydim.LengthExp = 0;
                                realphydim.MassExp = 0;
                                realphydim.TimeExp = 0;
                                realphydim.CurrentExp = 0;
                                realphydim.TemperatureExp = 0;
                                realphydim.MolarAmountExp = 0;
                                realphydim.LuminousIntensityExp = 0;
                                realphydim.AngleExp = 0;
                                break;
                        }
                    }

                    if (realphydim != null)
                    {
                        realphydim *= pow;
                        if (pow > 1)
                            quantityName = realQuantity + "^" + pow.ToString();
                    }

                    return realphydim;
                }
                else { return null; }
            }
        }       

        /// <summary>
        /// Normalises a free-text EU label. It finds the quantity whose list contains defaultUnit
        /// (ignoring case), then replaces euUnit with the first unit of that list whose name occurs
        /// inside euUnit, also ignoring case. Example: defaultUnit "mm/s" selects the velocity
        /// list, and euUnit "in/s pk" becomes "in/s". Entries are tested in list order, so when one
        /// name is contained in another, the earlier entry wins. euUnit is unchanged when either
        /// argument is empty or nothing matches.
        /// </summary>
        public static void VerificationUnitByDefaultUnit(ref string euUnit, string defaultUnit)
        {
            // Found out a mixed use case that user put "m/s" to *.prj <EU> tag => trigger exception
            if (string.IsNullOrEmpty(euUnit) || string.IsNullOrEmpty(defaultUnit)) { return; }

            List<NVHUnit> defaultQuantityUnits = null;
            foreach (string key in dicUnitOfQuantity.Keys)
            {
                List<NVHUnit> units = dicUnitOfQuantity[key];
                bool isFind = false;
                foreach (NVHUnit u in units)
                {
                    if ((u.Name != null && u.Name.ToLower() == defaultUnit.ToLower()))
                    {
                        defaultQuantityUnits = units;
                        isFind = true;
                        break;
                    }
                }
                if (isFind) break;
            }

            if (defaultQuantityUnits !=null)
            {
                foreach (NVHUnit u in defaultQuantityUnits)
                {
                    if (u.Name != null && euUnit.ToLower().Contains(u.Name.ToLower()))
                    {
                        euUnit = u.Name;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Splits a unit label into tokens around its outermost parenthesised groups. A leading or
        /// trailing '/' or '*' of each piece becomes a token of its own. Tokens equal to a quantity
        /// name are then dropped, and power tokens are glued onto the token before them. A label
        /// with no parentheses, or an empty one, comes back as a one-element list holding it
        /// unchanged.
        /// </summary>
        private static List<string> DecompositionUnit(string unit)
        {
            List<string> unitList = new List<string>();
            if (string.IsNullOrEmpty(unit) || (!unit.Contains("(") && !unit.Contains(")")))
            {
                unitList.Add(unit);
                return unitList;
            }

            char[] trimchars = new char[] { '/', '*' };

            List<int> leftList = new List<int>();
            Dictionary<int, int> dic = new Dictionary<int, int>();

            // Pairs each ')' with the latest unmatched '(' and records close index → open index,
            // so dic's insertion order is the order of the closing parentheses. Unmatched ')' are
            // ignored, and an unmatched '(' never forms a pair.
            for (int i = 0; i < unit.Length; i++)
            {
                if (unit[i] == '(')
                    leftList.Add(i);

                if (unit[i] == ')')
                {
                    if (leftList.Count > 0)
                    {
                        dic.Add(i, leftList[leftList.Count - 1]);
                        leftList.Remove(leftList[leftList.Count - 1]);
                    }
                }
            }

            if (dic.Count > 0)
            {
                int index = 0;
                int sindex = 0;
                int eIndex = 0;

                List<int> iList = new List<int>();
                // Finds the key added last, which is the pair whose ')' comes last in the label;
                // that pair is always an outermost one.
                foreach (int iii in dic.Keys)
                {
                    index++;
                    if (index >= dic.Count)
                    {
                        sindex = iii;
                        eIndex = dic[iii];
                        break;
                    }
                }

                // Keeps only the outermost pairs. A pair is dropped when another pair closes after
                // it but opens before it, which means it is nested. For "((a)/b)^2", pairs 3→1 and
                // 6→0 exist, and only 6→0 survives.
                foreach (int iii in dic.Keys)
                {
                    if (iii == sindex) { iList.Add(iii); break; }

                    bool isHaveOper = false;
                    foreach (int jjj in dic.Keys)
                    {
                        if (iii < jjj && dic[iii] > dic[jjj])
                        {
                            isHaveOper = true;
                            break;
                        }
                    }

                    if (!isHaveOper)
                        iList.Add(iii);
                }

                index = 0;
                for (; index < iList.Count; index++)
                {
                    int iIndex = iList[index];
                    int jIndex = dic[iIndex];
                    // iiNext is the '(' index of the next outermost group, or the label's length
                    // after the last group, so textAfterGroup covers the gap up to the next group.
                    int iiNext = (index + 1 < iList.Count) ? dic[iList[index + 1]] : unit.Length;

                    if (index == 0)
                    {
                        string textBeforeGroup = unit.Substring(0, jIndex);
                        if (!string.IsNullOrEmpty(textBeforeGroup.Trim()))
                        {
                            string startstr = "";
                            string endstr = "";
                            for (int i = 0; i < trimchars.Length; i++)
                            {
                                if (textBeforeGroup.StartsWith(trimchars[i].ToString()))
                                {
                                    startstr = trimchars[i].ToString();
                                }
                                if (textBeforeGroup.EndsWith(trimchars[i].ToString()))
                                {
                                    endstr = trimchars[i].ToString();
                                }
                            }
                            textBeforeGroup = textBeforeGroup.Trim(trimchars);
                            if (!string.IsNullOrEmpty(startstr))
                                unitList.Add(startstr);
                            unitList.Add(textBeforeGroup);
                            if (!string.IsNullOrEmpty(endstr))
                                unitList.Add(endstr);
                        }
                    }

                    string textInGroup = unit.Substring(jIndex + 1, iIndex - jIndex - 1);
                    // When ')' is the last character, the start index is clamped to the last
                    // position and the length works out to 0. That gives an empty textAfterGroup
                    // instead of an out-of-range Substring.
                    string textAfterGroup = unit.Substring((iIndex + 1) >= unit.Length ? unit.Length - 1 : (iIndex + 1), iiNext - iIndex - 1);
                    if (!string.IsNullOrEmpty(textInGroup.Trim()))
                    {
                        string startstr = "";
                        string endstr = "";
                        for (int i = 0; i < trimchars.Length; i++)
                        {
                            if (textInGroup.StartsWith(trimchars[i].ToString()))
                            {
                                startstr = trimchars[i].ToString();
                            }
                            if (textInGroup.EndsWith(trimchars[i].ToString()))
                            {
                                endstr = trimchars[i].ToString();
                            }
                        }
                        textInGroup = textInGroup.Trim(trimchars);
                        if (!string.IsNullOrEmpty(startstr))
                            unitList.Add(startstr);
                        unitList.Add(textInGroup);
                        if (!string.IsNullOrEmpty(endstr))
                            unitList.Add(endstr);
                    }

                    if (!string.IsNullOrEmpty(textAfterGroup.Trim()))
                    {
                        string startstr = "";
                        string endstr = "";
                        for (int i = 0; i < trimchars.Length; i++)
                        {
                            if (textAfterGroup.StartsWith(trimchars[i].ToString()))
                            {
                                startstr = trimchars[i].ToString();
                            }
                            if (textAfterGroup.EndsWith(trimchars[i].ToString()))
                            {
                                endstr = trimchars[i].ToString();
                            }
                        }
                        textAfterGroup = textAfterGroup.Trim(trimchars);
                        if (!string.IsNullOrEmpty(startstr))
                            unitList.Add(startstr);
                        unitList.Add(textAfterGroup);
                        if (!string.IsNullOrEmpty(endstr))
                            unitList.Add(endstr);
                    }
                }
            }

            // Quantity names are removed as whole tokens. A label written as a quantity key
            // followed by " (g)" splits into the key and "g", and reduces to the single token "g".
            string[] quantityNames = GetQuantityNames();
            string powers = "^2 ^3 ^4 ² ³ ´ ";
            for (int i = 0; i < unitList.Count; i++)
            {
                string val = unitList[i].Trim();
                bool isQuantity = false;
                foreach (string q in quantityNames)
                {
                    if (q == val) { isQuantity = true; }
                }

                if (isQuantity)
                {
                    unitList.RemoveAt(i);
                    i--;
                }

                // A power token such as "^2" or "²" is merged into the token before it. "(mm/s)^2"
                // splits into "mm/s" and "^2" and comes back as the single token "(mm/s)^2", which
                // ParseUnit then handles as one label.
                if ((i - 1) >= 0 && powers.Contains(val))
                {
                    unitList[i - 1] = "(" + unitList[i - 1] + ")" + unitList[i].Trim();
                    unitList.RemoveAt(i);
                    i--;
                }
            }

            return unitList;
        }

        /// <summary>
        /// Collapses any name containing one of the four VDC quantity keys to that key, testing
        /// acceleration, velocity, displacement and current in that order. Other names return
        /// unchanged.
        /// </summary>
        private static string VDCTrimQuantityName(string quantityName)
        {
            if (quantityName.Contains(CommonConstant.WellKnownAcceleration))
            {
                return CommonConstant.WellKnownAcceleration;
            }
            else if (quantityName.Contains(CommonConstant.WellKnownVelocity))
            {
                return CommonConstant.WellKnownVelocity;
            }
            else if (quantityName.Contains(CommonConstant.WellKnownDisplacement))
            {
                return CommonConstant.WellKnownDisplacement;
            }
            else if (quantityName.Contains(CommonConstant.WellKnownCurrent))
            {
                return CommonConstant.WellKnownCurrent;
            }

            return quantityName;
        }

        /// <summary>
        /// Picks the stored format of the first key that quantityName starts with, so "X^2" finds
        /// X's entry. With no match the result is DisplayFormat.Auto. quantityName must not be
        /// null.
        /// </summary>
        public static DisplayFormat GetVDCSelectedDisplayFormat(string quantityName)
        {
            DisplayFormat format = DisplayFormat.Auto;
            foreach (string key in dicVDCDisplayFormat.Keys)
            {
                if (quantityName.StartsWith(key))
                {
                    format = dicVDCDisplayFormat[key];
                    break;
                }
            }

            DisplayFormatController formatController = new DisplayFormatController(format);

            // We need specify these formats for acc and vel.
            if ((formatController.SpecScalType == Common._SpectrumScalingType.PowerSpectralDensity) 
                || (formatController.SpecScalType == Common._SpectrumScalingType.RmsSpectralDensity)
                || (formatController.SpecScalType == Common._SpectrumScalingType.PowerSpd)
                || (formatController.SpecScalType == Common._SpectrumScalingType.AutoPower))
            {
                // For the four density scalings, the Y part is replaced by dBMag while the X part
                // and the scaling are kept. Only the returned value changes; the stored one does
                // not.
                format = (DisplayFormat)((int)formatController.XFormat + (int)DisplayFormatY.dBMag + (int)formatController.SpecScalType);
            }

            return format;
        }

        /// <summary>
        /// Stores the selection under quantityName exactly as passed. GetUnit may resolve a
        /// suffixed name through a shorter key it contains, but the entry is still keyed by the
        /// suffixed name, so GetSelectedEU must be called with the same spelling to see it.
        /// </summary>
        public static void SetSelectedEU(string quantityName, string unitName)
        {
            NVHUnit unit = GetUnit(quantityName, unitName);
            // GetUnit never returns null: an unknown unit name selects its empty unit, which
            // ApplyEUSetting reads as the signal's default unit.
            if (unit != null)
            {
                dicSelectedEU[quantityName] = unit;
            }
        }        

        public static void SetSelecteddBRef(string quantityName, string unitName, double dbRef)
        {
            // The reference is written into the list's own unit object. It therefore also shows in
            // GetUnits and GetUnit, and in the VDC map wherever that map holds the same instance:
            // acceleration, velocity, displacement and current at start, plus the list shared by
            // Tacho and RotationSpeed. The double is narrowed to float.
            NVHUnit unit = GetUnit(quantityName, unitName);
            if (unit != null)
            {
                unit.dBReferenceFactor = (float)dbRef;                
                dicSelectedEU[quantityName] = unit;
            }
        }        

        public static void SetVDCSelecteddBRef(string quantityName, int unitIndex, double dbRef)
        {
            // Picks the unit by list index. An index outside the list gets a fresh empty unit from
            // GetUnit, which then receives the reference and becomes the VDC selection.
            NVHUnit unit = GetUnit(quantityName, unitIndex);
            if (unit != null)
            {
                unit.dBReferenceFactor = (float)dbRef;
                dicVDCSelectedEU[quantityName] = unit;
            }
        }

        public static void SetVDCSelectedEU(string quantityName, string unitName)
        {
            // Selects a VDC unit by name. GetUnit hands back a unit object even for an unknown
            // name, so the entry is written with that empty unit.
            NVHUnit unit = GetUnit(quantityName, unitName);            
            if (unit != null)
            {
                dicVDCSelectedEU[quantityName] = unit;
            }
        }

        public static void SetVDCSelectedEU(string quantityName, int index)
        {
            // Selects a VDC unit by position. An unknown quantity or an out-of-range index stores
            // a fresh empty unit.
            NVHUnit unit = GetUnit(quantityName, index);
            if (unit != null)
            {
                dicVDCSelectedEU[quantityName] = unit;
            }
        }

        public static NVHUnit GetSelectedEUByWorkingMode(string quantityName)
        {
            // A null name is turned into an empty string because Dictionary.TryGetValue in the
            // getters throws on a null key. An empty name finds no entry and gets an empty unit.
            if (quantityName == null) quantityName = "";
            
            if (RecordingManager.Manager.SoftwareMode.IsVDC())
            {
                return GetVDCSelectedEU(quantityName);
            }
            else
            {
                return GetSelectedEU(quantityName);
            }
        }

        /// <summary>
        /// Returns the normal-mode selection, else the quantity's index-0 unit, else a fresh empty
        /// unit for an unknown quantity. A null quantityName throws.
        /// </summary>
        public static NVHUnit GetSelectedEU(string quantityName)
        {
            NVHUnit selectedUnit = null;
            if (dicSelectedEU.TryGetValue(quantityName, out selectedUnit))
            {
                return selectedUnit;
            }
            else
            {
                selectedUnit = GetDefaultUnit(quantityName);
                return selectedUnit;
            }
        }

        /// <summary>
        /// Builds the dB-reference suffix for labels. It is empty when the reference is 1 (within
        /// 1e-6); otherwise it shows one significant digit in scientific form, so 0.00002 gives
        /// "(ref 2E-05)".
        /// </summary>
        public static string GetFormateddBRefString(string quantityName)
        {
            float dBref = GetSelecteddBRef(quantityName);
            if (Math.Abs(dBref - 1.0f) > 1e-6)
            {
                return string.Format("(ref {0:0E00})", dBref);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the dB reference of a quantity's normal-mode unit, or 1 for a null or empty
        /// name. "^2" is removed first, so squared quantities use their base quantity's reference.
        /// </summary>
        public static float GetSelecteddBRef(string quantityName)
        {
            if (string.IsNullOrEmpty(quantityName)) { return 1; }

            quantityName = quantityName.Replace("^2", string.Empty);

            // The SPL name, compared ignoring case, reads sound pressure's unit, whose seeded
            // reference is 0.00002.
            if (string.Compare(quantityName, CommonConstant.WellKnownSPL, true) == 0)
            {
                quantityName = CommonConstant.WellKnownSoundPressure;
            }

            NVHUnit selectedUnit = null;
            if (dicSelectedEU.TryGetValue(quantityName, out selectedUnit))
            {
                return selectedUnit.dBReferenceFactor;
            }
            else
            {
                // Falls back for quantities with no selection. An unknown name yields a fresh
                // NVHUnit, and its default dBReferenceFactor is returned.
                selectedUnit = GetDefaultUnit(quantityName);
                return selectedUnit.dBReferenceFactor;
            }
        }

        /// <summary>
        /// Works like GetSelecteddBRef but against the VDC map and without the SPL alias, so the
        /// SPL name is looked up exactly as given.
        /// </summary>
        public static float GetVDCSelecteddBRef(string quantityName)
        {
            if (string.IsNullOrEmpty(quantityName)) { return 1; }

            quantityName = quantityName.Replace("^2", string.Empty);

            NVHUnit selectedUnit = null;
            if (dicVDCSelectedEU.TryGetValue(quantityName, out selectedUnit))
            {
                return selectedUnit.dBReferenceFactor;
            }
            else
            {
                selectedUnit = GetDefaultUnit(quantityName);
                return selectedUnit.dBReferenceFactor;
            }
        }

        /// <summary>
        /// Uses the same fallbacks as GetSelectedEU: stored VDC selection, then the index-0 unit,
        /// then a fresh empty unit.
        /// </summary>
        public static NVHUnit GetVDCSelectedEU(string quantityName)
        {
            NVHUnit selectedUnit = null;
            if (dicVDCSelectedEU.TryGetValue(quantityName, out selectedUnit))
            {
                return selectedUnit;
            }
            else
            {
                selectedUnit = GetDefaultUnit(quantityName);
                return selectedUnit;
            }
        }

        /// <summary>
        /// Finds a quantity whose exponents are proportional to physicDim's, returns its
        /// normal-mode unit, and sets power to the ratio. The loop does not stop at a match, so
        /// among equal table entries the one enumerated last wins. Example: length 2, time −4
        /// against acceleration gives ratios 2 and 2, so acceleration's unit is returned with power
        /// 2. With no match, power stays 0 and a fresh empty unit is returned.
        /// </summary>
        public static NVHUnit GetSelectedEU(AoPhysicalDimension physicDim, out double power)
        {
            string matchQuantityKey = string.Empty;
            power = 0;
            foreach (string key in dicWellknownPhyDim.Keys)
            {
                NVHPhysicalDimension wellKnownPhyDim = dicWellknownPhyDim[key];
                double res = IsPhyMatch(physicDim, wellKnownPhyDim);
                if (res > 0)
                {
                    power = res;
                    matchQuantityKey = key;
                }
            }

            NVHUnit selectedUnit = null;
            if (!string.IsNullOrEmpty(matchQuantityKey))
            {
                if (dicSelectedEU.TryGetValue(matchQuantityKey, out selectedUnit)) return selectedUnit;
                selectedUnit = GetDefaultUnit(matchQuantityKey);
            }
            else
            {
                selectedUnit = new NVHUnit();
            }

            return selectedUnit;
        }

        // v/A
        public static NVHUnit GetSelectedEU(AoPhysicalDimension physicDim, string inputQuantity, out double power)
        {
            // This overload uses inputQuantity to choose among matching dimensions. The scan stops
            // at a key that inputQuantity starts with, or, for the SPL name, at the
            // velocity-shaped entry. A match is accepted only if inputQuantity contains the
            // matched key or SPL matched velocity. Otherwise a fresh empty unit is returned,
            // though power keeps the last ratio found.
            string matchQuantityKey = string.Empty;
            power = 0;
            foreach (string key in dicWellknownPhyDim.Keys)
            {
                NVHPhysicalDimension wellKnownPhyDim = dicWellknownPhyDim[key];
                double res = IsPhyMatch(physicDim, wellKnownPhyDim);
                if (res > 0)
                {
                    power = res;
                    matchQuantityKey = key;

                    // v/A
                    if (!string.IsNullOrEmpty(inputQuantity) && inputQuantity.IndexOf(key) == 0)
                    {
                        break;
                    }

                    // Velocity is the only table entry with time −1 and length 1, so for SPL input
                    // the scan stops on a velocity match.
                    if (inputQuantity == CommonConstant.WellKnownSPL && wellKnownPhyDim.TimeExp == -1 && wellKnownPhyDim.LengthExp == 1)
                    {
                        break;
                    }
                }
            }

            NVHUnit selectedUnit = null;
            // inputQuantity must be non-null whenever a match was found, because IndexOf is called
            // on it here.
            if ((!string.IsNullOrEmpty(matchQuantityKey) && inputQuantity.IndexOf(matchQuantityKey) > -1) || inputQuantity == CommonConstant.WellKnownSPL && matchQuantityKey == CommonConstant.WellKnownVelocity)
            {
                if (dicSelectedEU.TryGetValue(matchQuantityKey, out selectedUnit)) return selectedUnit;
                selectedUnit = GetDefaultUnit(matchQuantityKey);
            }
            else if (inputQuantity == CommonConstant.WellKnownStrain && string.IsNullOrEmpty(matchQuantityKey))
            {
                // Strain's all-zero exponents never pass IsPhyMatch, so Strain is resolved by name
                // here: its selected unit with power 1, or a fresh empty unit if it has no
                // selection entry.
                if (dicSelectedEU.TryGetValue(inputQuantity, out selectedUnit))
                {
                    power = 1;
                    return selectedUnit;
                }
                else
                {
                    selectedUnit = new NVHUnit();
                }
            }
            else
            {
                selectedUnit = new NVHUnit();
            }

            return selectedUnit;
        }

        /// <summary>
        /// This VDC overload stops at the first match whose key occurs anywhere in inputQuantity,
        /// but accepts whatever match it ends on without checking inputQuantity. It then reads the
        /// VDC map, falling back to the index-0 unit.
        /// </summary>
        public static NVHUnit GetVDCSelectedEU(AoPhysicalDimension physicDim, string inputQuantity, out double power)
        {
            string matchQuantityKey = string.Empty;
            power = 0;
            foreach (string key in dicWellknownPhyDim.Keys)
            {
                NVHPhysicalDimension wellKnownPhyDim = dicWellknownPhyDim[key];
                double res = IsPhyMatch(physicDim, wellKnownPhyDim);
                if (res > 0)
                {
                    power = res;
                    matchQuantityKey = key;
                    if (!string.IsNullOrEmpty(inputQuantity) && (inputQuantity.IndexOf(key) > -1))
                    {
                        break;
                    }
                }
            }

            NVHUnit selectedUnit = null;
            if (!string.IsNullOrEmpty(matchQuantityKey))
            {
                if (dicVDCSelectedEU.TryGetValue(matchQuantityKey, out selectedUnit)) return selectedUnit;
                selectedUnit = GetDefaultUnit(matchQuantityKey);
            }
            else
            {
                selectedUnit = new NVHUnit();
            }

            return selectedUnit;
        }

        /// <summary>
        /// Chooses a display default by position in the unit lists, for acceleration, displacement
        /// and velocity in that order. In VDC mode with a VDC unit type the indices are 0, 2 and 2;
        /// with a VDC unit type outside VDC mode they are 3, 2 and 2; with any other type they are
        /// 3, 6 and 6. Every other quantity uses index 0. The indices depend on the unit order
        /// built in the constructor.
        /// </summary>
        public static string GetDefaultUnitName(string quantityName, Common.EUType type) 
        {
            if (type == Common.EUType.VDC_UNIT)
            {
                if (RecordingManager.Manager.SoftwareMode.IsVDC())
                {
                    if (quantityName == CommonConstant.WellKnownAcceleration)
                    {
                        return GetUnit(quantityName, 0).Name; // m/s²
                    }
                    else if (quantityName == CommonConstant.WellKnownDisplacement)
                    {
                        return GetUnit(quantityName, 2).Name; // mm
                    }
                    else if (quantityName == CommonConstant.WellKnownVelocity)
                    {
                        return GetUnit(quantityName, 2).Name; // mm/s
                    }
                }
                else
                {
                    if (quantityName == CommonConstant.WellKnownAcceleration)
                    {
                        return GetUnit(quantityName, 3).Name; // g
                    }
                    else if (quantityName == CommonConstant.WellKnownDisplacement)
                    {
                        return GetUnit(quantityName, 2).Name; // mm
                    }
                    else if (quantityName == CommonConstant.WellKnownVelocity)
                    {
                        return GetUnit(quantityName, 2).Name; // mm/s
                    }
                }
            }
            else
            {
                if (quantityName == CommonConstant.WellKnownAcceleration)
                {
                    return GetUnit(quantityName, 3).Name; // g
                }
                else if (quantityName == CommonConstant.WellKnownDisplacement)
                {
                    return GetUnit(quantityName, 6).Name; // in
                }
                else if (quantityName == CommonConstant.WellKnownVelocity)
                {
                    return GetUnit(quantityName, 6).Name; // in/s
                }
            }

            // An unknown quantity gives a fresh NVHUnit here, so the returned name is whatever
            // that object holds.
            return GetUnit(quantityName, 0).Name;
        }

        /// <summary>
        /// p1 > p2
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        private static double IsPhyMatch(AoPhysicalDimension p1, AoPhysicalDimension p2)
        {
            // Returns the common positive ratio of p1's exponents to p2's, or −1 when they are not
            // proportional. Each exponent pair gives a ratio: 0 when both are zero, −1 when only
            // one is. A −1 in a checked dimension rejects the pair, and the positive ratios must
            // all be equal. Example: p1 = length 2, time −4 against p2 = length 1, time −2 gives 2
            // and 2, so the result is 2. Against time −1 it gives 2 and 4, which is rejected.
            float angleP1 = GetQuantityRatio(p1.AngleExp, p1.AngleExpDen, p2.AngleExp, p2.AngleExpDen);
            float currentP1 = GetQuantityRatio(p1.CurrentExp, p1.CurrentExpDen, p2.CurrentExp, p2.CurrentExpDen);
            float lengthP1 = GetQuantityRatio(p1.LengthExp, p1.LengthExpDen, p2.LengthExp, p2.LengthExpDen);
            float lumIntensityP1 = GetQuantityRatio(p1.LuminousIntensityExp, p1.LuminousIntensityExpDen, p2.LuminousIntensityExp, p2.LuminousIntensityExpDen);
            float massP1 = GetQuantityRatio(p1.MassExp, p1.MassExpDen, p2.MassExp, p2.MassExpDen);
            float molarAmountP1 = GetQuantityRatio(p1.MolarAmountExp, p1.MolarAmountExpDen, p2.MolarAmountExp, p2.MolarAmountExpDen);
            float temperatureP1 = GetQuantityRatio(p1.TemperatureExp, p1.TemperatureExpDen, p2.TemperatureExp, p2.TemperatureExpDen);
            float timeP1 = GetQuantityRatio(p1.TimeExp, p1.TimeExpDen, p2.TimeExp, p2.TimeExpDen);
            if (angleP1 == -1 || currentP1 == -1 || lengthP1 == -1 ||
                massP1 == -1 || molarAmountP1 == -1 || temperatureP1 == -1 || timeP1 == -1)
            {
                return -1;
            }

            float[] ratios = new float[8] { angleP1, currentP1, lengthP1, lumIntensityP1,
                                            massP1, molarAmountP1, temperatureP1, timeP1};
            List<float> diffList = new List<float>();
            // Zero ratios, from exponents that are both zero, are left out. If nothing positive
            // remains, as for two all-zero dimensions, the result is −1.
            foreach (float f in ratios) { if (f > 0) { diffList.Add(f); } }

            if (diffList.Count > 0)
            {
                if (diffList.Count == 1) { return diffList[0]; }
                else
                {
                    bool isSame = true;
                    for (int i = 0; i < diffList.Count - 1; i++)
                    {
                        if (diffList[i] != diffList[i + 1]) { isSame = false; break; }
                    }
                    if (isSame) { return diffList[0]; }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                return -1;
            }
        }
        
        /// <summary>
        /// Computes the plain exponent ratio: both non-zero gives q1/q2, both zero gives 0, and
        /// exactly one zero gives −1. Equal exponents of opposite sign, such as 3 and −3, also give
        /// −1, which IsPhyMatch treats as a mismatch.
        /// </summary>
        private static float GetQuantityRatio(float q1, float q2)
        {
            float q = 1.0f;
            if (q1 != 0 && q2 != 0) { q = q1 / q2; }
            else if (q1 == 0 && q2 == 0) { q = 0; }
            else if (q1 != q2) { q = -1; }
            return q;
        }

        /// <summary>
        /// Uses the exponent denominators only when all four values are non-zero, dividing the
        /// numerator ratio by the denominator ratio; otherwise it compares the numerators alone.
        /// Example: 1/2 against 1/1 gives (1/1)/(2/1) = 0.5.
        /// </summary>
        private static float GetQuantityRatio(float exp1, float den1, float exp2, float den2)
        {
            float q = 1.0f;
            if (exp1 != 0 && exp2 != 0 && den1 != 0 && den2 != 0) { q = (exp1 / exp2) / (den1 / den2); }
            else { q = GetQuantityRatio(exp1, exp2); }
            return q;
        }

        /// <summary>
        /// Lists the unit table's keys. Stress, Cycle and SoundIntensity are therefore included,
        /// and Hz, which has only a dimension entry, is not. DecompositionUnit uses this list to
        /// drop quantity-name tokens.
        /// </summary>
        public static string[] GetQuantityNames()
        {
            string[] names = new string[dicUnitOfQuantity.Count];
            int j = 0;
            foreach (string key in dicUnitOfQuantity.Keys) { names[j] = key; j++; }
            return names;
        }

        /// <summary>
        /// Returns the stored NVHQuantity. For any other name it returns a new AoQuantity that is
        /// not added to the table, so two calls with an unknown name give two distinct objects.
        /// </summary>
        public static AoQuantity GetQuantity(string quantityName) 
        { if (dicQuantities.ContainsKey(quantityName)) return dicQuantities[quantityName]; return new AoQuantity { Name = quantityName }; }
        /// <summary>
        /// Works like the overload above, but for an unknown name creates an NVHQuantity when
        /// isNVHQuantity is true.
        /// </summary>
        public static AoQuantity GetQuantity(string quantityName, bool isNVHQuantity) 
        {
            if (dicQuantities.ContainsKey(quantityName)) return dicQuantities[quantityName];
            AoQuantity quantity = null;
            if (isNVHQuantity) { quantity = new NVHQuantity(); }
            else { quantity = new AoQuantity(); }
            quantity.Name = quantityName;
            return quantity;
        }

        /// <summary>
        /// Returns the stored quantity, or null, since TryGetValue leaves the out value null when
        /// the key is absent.
        /// </summary>
        public static AoQuantity GetNullableQuantity(string quantityName) { NVHQuantity quantity; dicQuantities.TryGetValue(quantityName, out quantity); return quantity; }

        private static string GetDefaultUnitName(string quantityName)
        {
            // Returns the first unit name of the quantity, or an empty string when there is none.
            string[] units = GetUnitNames(quantityName); if (units.Length > 0) return units[0]; return string.Empty;
        }

        /// <summary>
        /// Copies unit names in list order, so index 0 is the default. Null, empty and unknown
        /// names give an empty array, not null.
        /// </summary>
        public static string[] GetUnitNames(string quantityName)
        {
            if (!string.IsNullOrEmpty(quantityName))
            {
                List<NVHUnit> units = null;
                if (dicUnitOfQuantity.TryGetValue(quantityName, out units))
                {
                    string[] results = new string[units.Count];
                    for (int i = 0; i < units.Count; i++)
                    {
                        results[i] = units[i].Name;
                    }
                    return results;
                }
            }
            return new string[0];
        }

        public static NVHUnit[] GetUnits(string quantityName)
        {
            if (!string.IsNullOrEmpty(quantityName))
            {
                List<NVHUnit> units = null;
                if (dicUnitOfQuantity.TryGetValue(quantityName, out units))
                {
                    // ToArray makes a new array, but its elements are the table's own NVHUnit
                    // objects, so changing one changes the tables.
                    return units.ToArray();
                }
            }

            return (new NVHUnit[0]);
        }

        private static NVHUnit GetDefaultUnit(string quantityName)
        {
            // Relies on the constructor placing each quantity's default unit at index 0. An
            // unknown quantity yields a fresh empty unit.
            return GetUnit(quantityName, 0);
        }

        /// <summary>
        /// Looks a unit up by exact, case-sensitive name within a quantity. If that fails, strain
        /// names fall back to με or ε, the temperature letters "C", "F" and "R" to °C, °F and °R,
        /// and anything else to a fresh empty unit. quantityName must not be null, since
        /// TryGetValue throws on a null key.
        /// </summary>
        public static NVHUnit GetUnit(string quantityName, string unitname)
        {
            List<ASAM.ODS.NVH.NVHUnit> units = null;
            if (dicUnitOfQuantity.TryGetValue(quantityName, out units))
            {
                foreach (ASAM.ODS.NVH.NVHUnit u in units)
                {
                    if (u.Name == unitname)
                    {
                        return u;
                    }
                }

                if (quantityName == CommonConstant.WellKnownStrain && units.Count >= 2) // µstrain
                {
                    if (unitname != null && unitname.Contains("μ")) return units[1]; // µstrain
                    else return units[0];      // strain
                }
                else if (quantityName == CommonConstant.WellKnownTemperature)
                {
                    if (unitname == "C" && units.Count >= 2)
                        return units[1];
                    else if (unitname == "F" && units.Count >= 3)
                        return units[2];
                    else if (unitname == "R" && units.Count >= 4)
                        return units[3];
                }

                return new ASAM.ODS.NVH.NVHUnit();
            }
            else
            {
                // When CommonSignal.IsTimeUnit accepts unitname, a quantity called "Unknown" is
                // treated as Time, so a time unit still resolves through the time list.
                if (CommonSignal.IsTimeUnit(unitname) && quantityName == "Unknown")
                {
                    quantityName = CommonConstant.WellKnownTime;
                }
                
                foreach (string key in dicUnitOfQuantity.Keys)
                {
                    // Matches the key as a substring, so a name that contains a key, such as that
                    // key with a "^2" suffix, resolves through the key's list. If the name
                    // contains several keys, enumeration order decides. The nested call ends
                    // because the key it passes is in the table.
                    if (quantityName.Contains(key))
                    {
                        return SensitivityController.GetUnit(key, unitname);
                    }
                }

                return new ASAM.ODS.NVH.NVHUnit();
            }
        }

        public static NVHUnit GetUnit(string quantityName, int index)
        {
            List<ASAM.ODS.NVH.NVHUnit> units = null;
            if (dicUnitOfQuantity.TryGetValue(quantityName, out units))
            {
                // Out-of-range indices and unknown quantities give a fresh empty unit rather than
                // an exception.
                if (units.Count > index && index >= 0)
                {
                    return units[index];
                }
                else
                {
                    return new ASAM.ODS.NVH.NVHUnit();
                }
            }
            else
            {
                return new ASAM.ODS.NVH.NVHUnit();
            }
        }

        /// <summary>
        /// Works like GetUnit by name but returns null when nothing matches. It has no
        /// temperature-letter fallback and no retry through a contained key; only the strain
        /// fallback remains.
        /// </summary>
        public static NVHUnit GetNullableUnit(string quantityName, string unitName)
        {
            List<NVHUnit> units = null;
            if (dicUnitOfQuantity.TryGetValue(quantityName, out units))
            {
                foreach (NVHUnit u in units)
                {
                    if (u.Name == unitName)
                    {
                        return u;
                    }
                }
                if (quantityName == CommonConstant.WellKnownStrain && units.Count >= 2) // µstrain
                {
                    if (unitName != null && unitName.Contains("μ")) return units[1]; // µstrain
                    else return units[0]; // strain
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Parses strictly against one known quantity. The quantity must have both a unit list and
        /// a dimension, and unitLabel must equal one of its unit names ignoring case. On success it
        /// returns factor, offset and the table's own dimension object; otherwise phyDim is null,
        /// factor is 1 and offset is 0.
        /// </summary>
        public static bool ParseQuantityAndUnit(string unitLabel, string quantityName, out AoPhysicalDimension phyDim, out double factor, out double offset)
        {
            factor = 1; offset = 0;
            phyDim = null;

            if (!string.IsNullOrWhiteSpace(quantityName) &&
                dicUnitOfQuantity.ContainsKey(quantityName) &&
                dicWellknownPhyDim.ContainsKey(quantityName))
            {
                List<NVHUnit> units = dicUnitOfQuantity[quantityName];
                ASAM.ODS.NVH.NVHUnit unit = units.Find(e => e.Name.ToLower().Equals(unitLabel.ToLower()));
                if (unit != null)
                {
                    factor = unit.Factor; offset = unit.Offset;
                    phyDim = dicWellknownPhyDim[quantityName];
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A variant of ParseUnit that tries the given quantity first, which settles names shared
        /// by several quantities. With quantityName set to mass, "g" yields mass's g with factor
        /// 0.001, not whatever the global scan would meet. If the label is not in that quantity's
        /// list, quantityName is cleared and a global scan runs instead.
        /// </summary>
        public static bool ParseUnitEx(ref string unitLabel, ref string quantityName, out AoPhysicalDimension phyDim, out double factor, out double offset)
        {
            bool ret = true;
            phyDim = null;
            factor = 1;
            offset = 0;

            // A label that reduces to one token replaces unitLabel, so a quantity key followed by
            // " (g)" becomes "g". Labels with several tokens keep their full text at this point.
            List<string> units = DecompositionUnit(unitLabel);
            if (units.Count == 1) { unitLabel = units[0]; }

            string strSecond = null;

            // Rewrites spelled-out and short aliases to the names stored in the lists. The time
            // letters map to "Seconds", "Minutes" and "Hours", so a bare "m" or "M" means minutes
            // here, not metres. strSecond keeps the short form so it can be put back into
            // unitLabel after the lookup.
            switch (unitLabel)
            {
                case "Mils": // case sensitive
                    unitLabel = "mil";
                    break;
                case "inches":
                    unitLabel = "in";
                    break;
                case "p.u.":
                    break; 
                case "Volts":
                    unitLabel = "V";
                    break;
                case "Amperes":
                    unitLabel = "A";
                    break;
                case "millisecond":
                    unitLabel = "ms";
                    break;
                case "S":
                case "s":
                    unitLabel = "s";
                    strSecond = unitLabel;
                    unitLabel = "Seconds";
                    break;
                case "M":
                case "m":
                    unitLabel = "m";
                    strSecond = unitLabel;
                    unitLabel = "Minutes";
                    break;
                case "H":
                case "h":
                    unitLabel = "h";
                    strSecond = unitLabel;
                    unitLabel = "Hours";
                    break;
                case "Amp^2":
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(unitLabel)) { unitLabel = unitLabel.Trim(); }

            bool isQuantity = false;
            // Searches only quantityName's list, ignoring case. On success quantityName is kept
            // exactly as passed.
            if (!string.IsNullOrEmpty(unitLabel) && !string.IsNullOrEmpty(quantityName) && dicUnitOfQuantity.ContainsKey(quantityName))
            {
                List<NVHUnit> quantityUnits = dicUnitOfQuantity[quantityName];
                string lowerUnitString = unitLabel.ToLower();
                NVHUnit quantityUnit = quantityUnits.Find(e => e.Name.ToLower().Equals(lowerUnitString));
                if (quantityUnit != null)
                {
                    isQuantity = true;
                    factor = quantityUnit.Factor; offset = quantityUnit.Offset;
                }
            }

            if (!isQuantity)
            {
                quantityName = string.Empty;
                bool isFindQuantity = false;
                foreach (string key in dicUnitOfQuantity.Keys)
                {
                    List<ASAM.ODS.NVH.NVHUnit> units1 = dicUnitOfQuantity[key];
                    foreach (ASAM.ODS.NVH.NVHUnit u in units1)
                    {
                        if (!string.IsNullOrEmpty(unitLabel) && u.Name.ToLower() == unitLabel.ToLower())
                        {
                            quantityName = key;
                            factor = u.Factor; offset = u.Offset;
                            isFindQuantity = true;
                            break;
                        }
                    }
                    if (isFindQuantity) break;
                }                
            }

            if (strSecond != null) { unitLabel = strSecond; }

            // Success needs a quantity that also has a dimension entry. Example: "Pa" with Stress
            // matches Stress's list, but Stress has no dimension. The code then reaches the
            // default case, and GetPhyDimensionByUnitLabel clears quantityName and finds no power
            // form. The method returns false with phyDim null.
            if (!string.IsNullOrEmpty(quantityName) && dicWellknownPhyDim.ContainsKey(quantityName)) { ret = true; }
            else { ret = false; }

            if (ret) phyDim = dicWellknownPhyDim[quantityName];

            // Handles the case where no dimension has been found yet. "g's" and "PSIG" get fixed
            // dimensions and conversion values. Every other label starts as a dimensionless "PI
            // Quantity Type" with ret true, to be refined below.
            if (phyDim == null)
            {
                phyDim = new NVHPhysicalDimension();
                switch (unitLabel)
                {
                    case "g's":
                        quantityName = CommonConstant.WellKnownAcceleration;
                        phyDim.LengthExp = 1;
                        phyDim.MassExp = 0;
                        phyDim.TimeExp = -2;
                        phyDim.CurrentExp = 0;
                        phyDim.TemperatureExp = 0;
                        phyDim.MolarAmountExp = 0;
                        phyDim.LuminousIntensityExp = 0;
                        phyDim.AngleExp = 0;
                        factor = 9.80665;
                        offset = 0.0f;
                        // m/s^2
                        ret = true;
                        break;
                    case "PSIG":
                        quantityName = CommonConstant.WellKnownPressure;
                        phyDim.LengthExp = -1;
                        phyDim.MassExp = 1;
                        phyDim.TimeExp = -2;
                        phyDim.CurrentExp = 0;
                        phyDim.TemperatureExp = 0;
                        phyDim.MolarAmountExp = 0;
                        phyDim.LuminousIntensityExp = 0;
                        phyDim.AngleExp = 0;
                        factor = 0.000145038;
                        // PsiG = (Pa / 6894.75729) - 14.6959488
                        offset = -14.695948804;
                        ret = true;
                        break;
                    case "p.u.":
                    case "Amp^2":
                    default:	// Count
                        quantityName = "PI Quantity Type";
                        phyDim.LengthExp = 0;
                        phyDim.MassExp = 0;
                        phyDim.TimeExp = 0;
                        phyDim.CurrentExp = 0;
                        phyDim.TemperatureExp = 0;
                        phyDim.MolarAmountExp = 0;
                        phyDim.LuminousIntensityExp = 0;
                        phyDim.AngleExp = 0;
                        ret = true;
                        break;
                }

                // Every label that landed in the dimensionless default, except "Amp^2", is retried
                // as a powered label and then as a quotient. "Amp^2" stays dimensionless with ret
                // true. "p.u." and unknown names without a power form or '/' end with phyDim null,
                // quantityName empty and false.
                if (quantityName == "PI Quantity Type" && unitLabel != "Amp^2")
                {
                    phyDim = GetPhyDimensionByUnitLabel(unitLabel, out quantityName, out factor, out offset);
                    if (phyDim != null)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                        if (unitLabel.IndexOf("/") > -1)
                        {
                            // The composed result keeps the empty quantityName and zero offset
                            // left by GetPhyDimensionByUnitLabel; only factor and phyDim are set
                            // from the parts.
                            units = DecompositionUnit(unitLabel);
                            if (units.Count == 1 && unitLabel.StartsWith("(") && unitLabel.EndsWith(")")) { units = DecompositionUnit(unitLabel); }


                            // A single token without parentheses is split on '/' directly, so
                            // "kN/mm" becomes "kN" and "mm".
                            if (units.Count == 1)
                            {
                                string[] subUnits = units[0].Split(new char[] { '/' });
                                units.RemoveAt(0);
                                for (int i = 0; i < subUnits.Length; i++)
                                {
                                    units.Add(subUnits[i]);
                                }
                            }

                            int newBaseL = 0;
                            int newBaseM = 0;
                            int newBaseT = 0;
                            int newBaseI = 0;
                            int newBaseK = 0;
                            int newBaseN = 0;
                            int newBaseJ = 0;
                            int newBaseA = 0;
                            double newBaseF = 1;
                            bool isFirst = true;
                            for (int index = 0; index < units.Count; index++)
                            {
                                // Operator tokens, including the "(/)" and "(*)" forms
                                // DecompositionUnit produces, carry no unit and are skipped.
                                if (units[index] == "/" || units[index] == "*" || units[index] == "(*)" || units[index] == "(/)")
                                {
                                    continue;
                                }

                                AoPhysicalDimension dimen = null;
                                string realQuantity;
                                double realFactor, realOffset;

                                string val = units[index];
                                // Each token is parsed with ParseUnit, so aliases, powered tokens
                                // and nested quotients work inside a quotient. Tokens that fail to
                                // parse are skipped.
                                if (ParseUnit(ref val, out realQuantity, out dimen, out realFactor, out realOffset))
                                {
                                    if (isFirst)
                                    {
                                        newBaseL = dimen.LengthExp;
                                        newBaseM = dimen.MassExp;
                                        newBaseT = dimen.TimeExp;
                                        newBaseI = dimen.CurrentExp;
                                        newBaseK = dimen.TemperatureExp;
                                        newBaseN = dimen.MolarAmountExp;
                                        newBaseJ = dimen.LuminousIntensityExp;
                                        newBaseA = dimen.AngleExp;

                                        newBaseF = realFactor;
                                        isFirst = false;
                                    }

                                    // Every successful token after the first divides the running
                                    // result: exponents are subtracted and the factor is divided.
                                    // For "kN/mm", 1000 / 0.001 gives factor 1,000,000, and the
                                    // exponents become length 1−1 = 0, mass 1, time −2.
                                    if (index > 0 && !isFirst)
                                    {
                                        newBaseL = newBaseL - dimen.LengthExp;
                                        newBaseM = newBaseM - dimen.MassExp;
                                        newBaseT = newBaseT - dimen.TimeExp;
                                        newBaseI = newBaseI - dimen.CurrentExp;
                                        newBaseK = newBaseK - dimen.TemperatureExp;
                                        newBaseN = newBaseN - dimen.MolarAmountExp;
                                        newBaseJ = newBaseJ - dimen.LuminousIntensityExp;
                                        newBaseA = newBaseA - dimen.AngleExp;
                                        newBaseF = newBaseF / realFactor;
                                    }
                                }
                            }

                            // If isFirst is still true, no token parsed, so ret stays false and
                            // phyDim stays null.
                            if (!isFirst)
                            {
                                factor = newBaseF;
                                phyDim = new NVHPhysicalDimension();
                                phyDim.LengthExp = newBaseL;
                                phyDim.MassExp = newBaseM;
                                phyDim.TimeExp = newBaseT;
                                phyDim.CurrentExp = newBaseI;
                                phyDim.TemperatureExp = newBaseK;
                                phyDim.MolarAmountExp = newBaseN;
                                phyDim.LuminousIntensityExp = newBaseJ;
                                phyDim.AngleExp = newBaseA;
                                ret = true;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Parses a unit label with no quantity hint. Aliases are normalised, and the first unit
        /// list in enumeration order holding the name (ignoring case) supplies quantity, factor,
        /// offset and dimension. Labels not found take the same fallbacks as ParseUnitEx: fixed
        /// "g's" and "PSIG", then powered labels, then quotients. unitLabel comes back normalised,
        /// so "Volts" returns as "V" and "S" as "s".
        /// </summary>
        public static bool ParseUnit(ref string unitLabel, out string quantityName, out AoPhysicalDimension phyDim, out double factor, out double offset)
        {
            bool ret = true;
            quantityName = string.Empty;
            phyDim = null;
            factor = 1; offset = 0;

            List<string> units = DecompositionUnit(unitLabel);
            if (units.Count == 1) { unitLabel = units[0]; }

            string strSecond = null;
            switch (unitLabel)
            {
                case "Mils": // case sensitive
                    unitLabel = "mil";
                    break;
                case "inches":
                    unitLabel = "in";
                    break;
                case "p.u.":
                    break;
                case "Volts":
                    unitLabel = "V";
                    break;
                case "Amperes":
                    unitLabel = "A";
                    break;
                case "millisecond":
                    unitLabel = "ms";
                    break;
                case "S":
                case "s":
                    unitLabel = "s";
                    strSecond = unitLabel;
                    unitLabel = "Seconds";
                    break;
                case "M":
                case "m":
                    unitLabel = "m";
                    strSecond = unitLabel;
                    unitLabel = "Minutes";
                    break;
                case "H":
                case "h":
                    unitLabel = "h";
                    strSecond = unitLabel;
                    unitLabel = "Hours";
                    break;
                case "Amp^2":
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(unitLabel)) { unitLabel = unitLabel.Trim(); }

            bool isQuantity = false;
            // Example: "mm" matches displacement, with factor 0.001 and length 1; "Seconds" (from
            // "s") matches time, with factor 1 and time 1.
            foreach (string key in dicUnitOfQuantity.Keys)
            {
                List<ASAM.ODS.NVH.NVHUnit> quantityUnits = dicUnitOfQuantity[key];
                foreach (ASAM.ODS.NVH.NVHUnit u in quantityUnits)
                {
                    if (!string.IsNullOrEmpty(unitLabel) && u.Name.ToLower() == unitLabel.ToLower())
                    {
                        quantityName = key;
                        factor = u.Factor; offset = u.Offset;
                        isQuantity = true;
                        break;
                    }
                }
                if (isQuantity) { break; }
            }

            // Restoring the short time letter keeps "Seconds" out of the fallback switch and out
            // of the caller's label. A label that arrived as "m" still returns Time with factor
            // 60, not a length.
            if (strSecond != null) { unitLabel = strSecond; }

            if (!string.IsNullOrEmpty(quantityName) && dicWellknownPhyDim.ContainsKey(quantityName)) { ret = true; }
            else { ret = false; }

            if (ret) phyDim = dicWellknownPhyDim[quantityName];

            if (phyDim == null)
            {
                phyDim = new NVHPhysicalDimension();
                switch (unitLabel)
                {
                    case "g's":
                        quantityName = CommonConstant.WellKnownAcceleration;
                        phyDim.LengthExp = 1;
                        phyDim.MassExp = 0;
                        phyDim.TimeExp = -2;
                        phyDim.CurrentExp = 0;
                        phyDim.TemperatureExp = 0;
                        phyDim.MolarAmountExp = 0;
                        phyDim.LuminousIntensityExp = 0;
                        phyDim.AngleExp = 0;
                        factor = 9.80665;
                        offset = 0.0f;
                        // m/s^2
                        ret = true;
                        break;
                    case "PSIG":
                        quantityName = CommonConstant.WellKnownPressure;
                        phyDim.LengthExp = -1;
                        phyDim.MassExp = 1;
                        phyDim.TimeExp = -2;
                        phyDim.CurrentExp = 0;
                        phyDim.TemperatureExp = 0;
                        phyDim.MolarAmountExp = 0;
                        phyDim.LuminousIntensityExp = 0;
                        phyDim.AngleExp = 0;
                        factor = 0.000145038;
                        // PsiG = (Pa / 6894.75729) - 14.6959488
                        offset = -14.695948804;
                        ret = true;
                        break;
                    case "p.u.":
                    case "Amp^2":
                    default:	// Count
                        quantityName = "PI Quantity Type";
                        phyDim.LengthExp = 0;
                        phyDim.MassExp = 0;
                        phyDim.TimeExp = 0;
                        phyDim.CurrentExp = 0;
                        phyDim.TemperatureExp = 0;
                        phyDim.MolarAmountExp = 0;
                        phyDim.LuminousIntensityExp = 0;
                        phyDim.AngleExp = 0;
                        ret = true;
                        break;
                }

                // Unknown single labels reach GetPhyDimensionByUnitLabel, which handles only
                // powered or "u*u" labels. "mm²" gives displacement squared (length 2), with
                // quantityName set to the displacement key plus "^2".
                if (quantityName == "PI Quantity Type" && unitLabel != "Amp^2")
                {
                    phyDim = GetPhyDimensionByUnitLabel(unitLabel, out quantityName, out factor, out offset);
                    if (phyDim != null)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                        // Only labels containing '/' get the quotient fallback; any other label
                        // ends with ret false and phyDim null.
                        if (unitLabel.IndexOf("/") > -1)
                        {
                            units = DecompositionUnit(unitLabel);
                            if (units.Count == 1 && unitLabel.StartsWith("(") && unitLabel.EndsWith(")")) { units = DecompositionUnit(unitLabel); }


                            if (units.Count == 1)
                            {
                                string[] subUnits = units[0].Split(new char[] { '/' });
                                units.RemoveAt(0);
                                for (int i = 0; i < subUnits.Length; i++)
                                {
                                    units.Add(subUnits[i]);
                                }
                            }

                            int newBaseL = 0;
                            int newBaseM = 0;
                            int newBaseT = 0;
                            int newBaseI = 0;
                            int newBaseK = 0;
                            int newBaseN = 0;
                            int newBaseJ = 0;
                            int newBaseA = 0;
                            double newBaseF = 1;
                            bool isFirst = true;
                            for (int index = 0; index < units.Count; index++)
                            {
                                // Worked example "(mm)/(s)": DecompositionUnit returns "mm",
                                // "(/)", "/", "s". The empty piece between the two slashes counts
                                // as a power token (String.Contains("") is true) and is glued onto
                                // the first slash. Both operator forms are skipped here, and "mm"
                                // is divided by "s", giving length 1, time −1 and factor 0.001.
                                if (units[index] == "/" || units[index] == "*"
                                    || units[index] == "(*)" || units[index] == "(/)")
                                {
                                    continue;
                                }
                                else
                                {
                                    AoPhysicalDimension dimen = null;
                                    string realQuantity;
                                    double realFactor, realOffset;

                                    string val = units[index];
                                    if (ParseUnit(ref val, out realQuantity, out dimen, out realFactor, out realOffset))
                                    {
                                        if (isFirst)
                                        {
                                            newBaseL = dimen.LengthExp;
                                            newBaseM = dimen.MassExp;
                                            newBaseT = dimen.TimeExp;
                                            newBaseI = dimen.CurrentExp;
                                            newBaseK = dimen.TemperatureExp;
                                            newBaseN = dimen.MolarAmountExp;
                                            newBaseJ = dimen.LuminousIntensityExp;
                                            newBaseA = dimen.AngleExp;

                                            newBaseF = realFactor;
                                            isFirst = false;
                                        }

                                        if (index > 0 && !isFirst)
                                        {
                                            newBaseL = newBaseL - dimen.LengthExp;
                                            newBaseM = newBaseM - dimen.MassExp;
                                            newBaseT = newBaseT - dimen.TimeExp;
                                            newBaseI = newBaseI - dimen.CurrentExp;
                                            newBaseK = newBaseK - dimen.TemperatureExp;
                                            newBaseN = newBaseN - dimen.MolarAmountExp;
                                            newBaseJ = newBaseJ - dimen.LuminousIntensityExp;
                                            newBaseA = newBaseA - dimen.AngleExp;
                                            newBaseF = newBaseF / realFactor;
                                        }
                                    }
                                }
                            }

                            if (!isFirst)
                            {
                                factor = newBaseF;
                                phyDim = new NVHPhysicalDimension();
                                phyDim.LengthExp = newBaseL;
                                phyDim.MassExp = newBaseM;
                                phyDim.TimeExp = newBaseT;
                                phyDim.CurrentExp = newBaseI;
                                phyDim.TemperatureExp = newBaseK;
                                phyDim.MolarAmountExp = newBaseN;
                                phyDim.LuminousIntensityExp = newBaseJ;
                                phyDim.AngleExp = newBaseA;
                                ret = true;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Checks, case-sensitively, whether unit is one of the quantity's unit names, after
        /// mapping "s" (any case) to "Seconds" and "millisecond" (any case) to "ms". Unknown
        /// quantities give false; for a known quantity, unit must not be null.
        /// </summary>
        public static bool IsUnitForQuantity(string unit, string quantityName)
        {
            List<ASAM.ODS.NVH.NVHUnit> units = null;
            if (dicUnitOfQuantity.TryGetValue(quantityName, out units))
            {
                if (unit.ToLower() == "s") { unit = "Seconds"; }
                if (unit.ToLower() == "millisecond") { unit = "ms"; }

                foreach (ASAM.ODS.NVH.NVHUnit u in units)
                {
                    if (u.Name == unit)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Returns the Factor of the normal-mode selected time unit, whatever the software mode: 1
        /// for Seconds, 0.001 for ms, 60 for Minutes, 3600 for Hours.
        /// </summary>
        public static double GetTimeFactor()
        {
            ASAM.ODS.NVH.NVHUnit unit = GetSelectedEU(CommonConstant.WellKnownTime);
            return unit.Factor;
        }

        public static double GetTimeFactorInTicks()
        {
            // Converts that factor to .NET ticks at 10,000,000 per second, so ms gives 0.001 ×
            // 10,000,000 = 10,000 ticks.
            double factor = GetTimeFactor() * 10000000;
            return factor;
        }

        /// <summary>
        /// Returns the Factor of the named unit through GetUnit and its fallbacks. For a name
        /// GetUnit cannot place, this is the Factor of a fresh NVHUnit.
        /// </summary>
        public static double GetUnitFactor(string quantityName, string unitname)
        {
            return GetUnit(quantityName, unitname).Factor;
        }
    }
}
