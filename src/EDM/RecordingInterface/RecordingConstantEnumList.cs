/*
 * Pairs enum values with display strings: each static class holds one array of enum members and
 * one string array, matched by position so that element i of the first is shown as element i of
 * the second. The display-format arrays have explicit lengths, while the unit classes size theirs
 * from their initializers. Nothing checks that a pair stays the same length, so adding, removing
 * or reordering a member in one array must be mirrored in the other.
 */
namespace EDM.RecordingInterface
{
    public static class RecordingConstantEnumList
    {
        /// <summary>
        /// X-axis formats. Position 1 pairs DisplayFormatX.Log with "Log", for which
        /// DisplayFormatXList also registers the alternative name "Logarithmic".
        /// </summary>
        public static DisplayFormatX[] xDisplayFormats = new DisplayFormatX[3]
        {
            DisplayFormatX.Linear, DisplayFormatX.Log, DisplayFormatX.Unknown
        };
        /// <summary>
        /// The declared size 3 must match xDisplayFormats, since DisplayFormatXList passes that
        /// array's length together with both arrays.
        /// </summary>
        public static string[] xDisplayFormatNames = new string[3]
        {
            "Linear", "Log", "Unknown"
        };

        /// <summary>
        /// Eighteen Y-axis formats in alphabetical order of member name. DisplayFormatYList passes
        /// this array's length with the names array, so both must keep 18 entries in the same
        /// order.
        /// </summary>
        public static DisplayFormatY[] yDisplayFormats = new DisplayFormatY[18]
        {
            DisplayFormatY.dB, DisplayFormatY.dBImaginary, DisplayFormatY.dBMag, DisplayFormatY.dBMagPhase, DisplayFormatY.dBReal,
            DisplayFormatY.Imaginary, DisplayFormatY.Linear, DisplayFormatY.LogMag, DisplayFormatY.LogMagPhase, DisplayFormatY.Mag,
            DisplayFormatY.MagPhase, DisplayFormatY.Phase, DisplayFormatY.Polar, DisplayFormatY.Real, DisplayFormatY.RealImaginary,
            DisplayFormatY.Unknown, DisplayFormatY.UnwrapPhase, DisplayFormatY.Vector
        };
        /// <summary>
        /// The label at index i is shown for yDisplayFormats[i]; for example, index 6 is "Linear"
        /// for DisplayFormatY.Linear.
        /// </summary>
        public static string[] yDisplayFormatNames = new string[18]
        {
            "dB",
            "dBImaginary",
            "dBMag",
            "dBMagPhase",
            "dBReal",
            "Imaginary",
            "Linear",
            "LogMag",
            "LogMagPhase",
            "Mag",
            "MagPhase",
            "Phase",
            "Polar",
            "Real",
            "RealImaginary",
            "Unknown",
            "UnwarpPhase",
            "Vector"
        };
    }

    /// <summary>
    /// Acceleration units, eight entries, so index 3 pairs AccelerationUnitType.g with "g".
    /// </summary>
    public static class AccelerationUnitEnumString
    {
        public static AccelerationUnitType[] AccelerationUnitTypes = new AccelerationUnitType[]
        {
            AccelerationUnitType.m_s_2,
            AccelerationUnitType.cm_s_2,
            AccelerationUnitType.mm_s_2,
            AccelerationUnitType.g,
            AccelerationUnitType.ft_s_2,
            AccelerationUnitType.in_s_2,
            AccelerationUnitType.mil_s_2,
            AccelerationUnitType.gal
        };

        /// <summary>
        /// Several labels use the superscript ² character, so they need a Unicode-capable font and
        /// source encoding.
        /// </summary>
        public static string[] ArrayString = new string[]
        {
            "m/s²",
            "cm/s²",
            "mm/s²",
            "g",
            "ft/s²",
            "in/s²",
            "mil/s²",
            "gal"
        };
    }

    /// <summary>
    /// Velocity units, eight entries; index 3 pairs microm_s with the label "μm/s".
    /// </summary>
    public static class VelocityUnitEnumString
    {
        public static VelocityUnitType[] VelocityUnitTypes = new VelocityUnitType[]
        {
            VelocityUnitType.m_s,
            VelocityUnitType.cm_s,
            VelocityUnitType.mm_s,
            VelocityUnitType.microm_s,
            VelocityUnitType.nm_s,
            VelocityUnitType.ft_s,
            VelocityUnitType.in_s,
            VelocityUnitType.mil_s,
        };

        /// <summary>
        /// The trailing comma after the last entry is allowed by C# and adds no element.
        /// </summary>
        public static string[] ArrayString = new string[]
        {
            "m/s",
            "cm/s",
            "mm/s",
            "μm/s",
            "nm/s",
            "ft/s",
            "in/s",
            "mil/s",
        };
    }

    /// <summary>
    /// Displacement units. The label list mirrors the velocity order without the "/s", and the
    /// member inch is shown as "in".
    /// </summary>
    public static class DisplacementUnitEnumString
    {
        public static DisplacementUnitType[] DisplacementUnitTypes = new DisplacementUnitType[]
        {
            DisplacementUnitType.m,
            DisplacementUnitType.cm,
            DisplacementUnitType.mm,
            DisplacementUnitType.microm,
            DisplacementUnitType.nm,
            DisplacementUnitType.ft,
            DisplacementUnitType.inch,
            DisplacementUnitType.mil
        };

        public static string[] ArrayString = new string[]
        {
            "m",
            "cm",
            "mm",
            "μm",
            "nm",
            "ft",
            "in",
            "mil"
        };
    }

    /// <summary>
    /// Force units, seven entries. The labels repeat the member names; for example, index 2 is kN,
    /// shown as "kN".
    /// </summary>
    public static class ForceUnitEnumString
    {
        public static ForceUnitType[] ForceUnitTypes = new ForceUnitType[]
        {
            ForceUnitType.Newton,
            ForceUnitType.Dyne,
            ForceUnitType.kN,
            ForceUnitType.kgf,
            ForceUnitType.kIPF,
            ForceUnitType.LBF,
            ForceUnitType.OZF
        };

        public static string[] ArrayString = new string[]
        {
            "Newton",
            "Dyne",
            "kN",
            "kgf",
            "kIPF",
            "LBF",
            "OZF"
         };
    }

    /// <summary>
    /// Pressure units, six entries, with index 5 pairing MPa with "MPa".
    /// </summary>
    public static class PressureUnitEnumString
    {
        public static PressureUnitType[] PressureUnitTypes = new PressureUnitType[]
        {
            PressureUnitType.Pa,
            PressureUnitType.uPa,
            PressureUnitType.Bar,
            PressureUnitType.PSI,
            PressureUnitType.KSI,
            PressureUnitType.MPa
        };

        public static string[] ArrayString = new string[]
        {
            "Pa",
            "uPa",
            "Bar",
            "PSI",
            "KSI",
            "MPa"
        };
    }

    /// <summary>
    /// Single-entry pair: index 0 is the only valid position, with SoundPressureUnitType.Pa shown
    /// as "Pa".
    /// </summary>
    public static class SoundPressureUnitEnumString
    {
        public static SoundPressureUnitType[] SoundPressureUnitTypes = new SoundPressureUnitType[]
        {
            SoundPressureUnitType.Pa
        };

        public static string[] ArrayString = new string[]
        {
            "Pa",
        };
    }

    /// <summary>
    /// Voltage: V at 0, mV at 1.
    /// </summary>
    public static class VoltageUnitEnumString
    {
        public static VoltageUnitType[] VoltageUnitTypes =  new VoltageUnitType[]
        {
            VoltageUnitType.V,
            VoltageUnitType.mV
        };

        public static string[] ArrayString = new string[]
        {
            "V",
            "mV"
        };
    }

    /// <summary>
    /// Current: A at 0, mA at 1.
    /// </summary>
    public static class CurrentUnitEnumString
    {
        public static CurrentUnitType[] CurrentUnitTypes = new CurrentUnitType[]
        {
            CurrentUnitType.A,
            CurrentUnitType.mA
        };

        public static string[] ArrayString = new string[]
        {
            "A",
            "mA"
        };
    }

    /// <summary>
    /// Time units. The full word "Seconds" is the label for index 0, while index 1 keeps the short
    /// "ms".
    /// </summary>
    public static class TimeUnitEnumString
    {
        public static TimeUnitType[] TimeUnitTypes = new TimeUnitType[]
        {
            TimeUnitType.Seconds,
            TimeUnitType.ms
        };

        public static string[] ArrayString = new string[]
        {
            "Seconds",
            "ms"
        };
    }

    /// <summary>
    /// Frequency units, six entries. Rad_s at index 4 is shown as "Rad/s", the same label
    /// AngularVelocityUnitEnumString uses for its own Rad_s.
    /// </summary>
    public static class FrequencyUnitEnumString
    {
        public static FrequencyUnitType[] FrequencyUnitTypes = new FrequencyUnitType[]
        {
            FrequencyUnitType.mHz,
            FrequencyUnitType.Hz,
            FrequencyUnitType.kHZ,
            FrequencyUnitType.MHZ,
            FrequencyUnitType.Rad_s,
            FrequencyUnitType.CPM
        };

        public static string[] ArrayString = new string[]
        {
            "mHz",
            "Hz",
            "kHZ",
            "MHZ",
            "Rad/s",
            "CPM"
        };
    }

    /// <summary>
    /// Angular velocity: three entries, with RPM last at index 2; TachoUnitEnumString reuses the
    /// label "RPM" for a different enum.
    /// </summary>
    public static class AngularVelocityUnitEnumString
    {
        public static AngularVelocityUnitType[] AngularVelocityUnitTypes = new AngularVelocityUnitType[]
        {
            AngularVelocityUnitType.Rad_s,
            AngularVelocityUnitType.Degree_s,
            AngularVelocityUnitType.RPM
        };

        public static string[] ArrayString = new string[]
        {
            "Rad/s",
            "Degree/s",
            "RPM"
        };
    }

    /// <summary>
    /// One entry: rad_s_2, shown as "rad/s²".
    /// </summary>
    public static class AngularAccelerationUnitEnumString
    {
        public static AngularAccelerationUnitType[] AngularAccelerationUnitTypes = new AngularAccelerationUnitType[]
        {
            AngularAccelerationUnitType.rad_s_2
        };

        public static string[] ArrayString = new string[]
        {
            "rad/s²"
        };
    }

    /// <summary>
    /// Angles: Rad at 0 and Degree at 1, with labels matching the member names.
    /// </summary>
    public static class AngleUnitEnumString
    {
        public static AngleUnitType[] AngleUnitTypes = new AngleUnitType[]
        {
            AngleUnitType.Rad,
            AngleUnitType.Degree
        };

        public static string[] ArrayString = new string[]
        {
            "Rad",
            "Degree"
        };
    }

    /// <summary>
    /// Tacho and order units each hold a single entry whose label equals its member name.
    /// </summary>
    public static class TachoUnitEnumString
    {
        public static TachoUnitType[] TachoUnitTypes = new TachoUnitType[]
        {
            TachoUnitType.RPM
        };

        public static string[] ArrayString = new string[]
        {
            "RPM"
        };
    }

    public static class OrderUnitEnumString
    {
        public static OrderUnitType[] OrderUnitTypes = new OrderUnitType[]
        {
            OrderUnitType.Order
        };

        public static string[] ArrayString = new string[]
        {
            "Order"
        };
    }

    /// <summary>
    /// Mass units in the order kg, g, LBS, Ounce. Index 1 pairs MASSUnitType.g with "g", which
    /// belongs to a different enum from AccelerationUnitType.g.
    /// </summary>
    public static class MASSUnitEnumString
    {
        public static MASSUnitType[] MASSUnitTypes = new MASSUnitType[]
        {
            MASSUnitType.kg,
            MASSUnitType.g,
            MASSUnitType.LBS,
            MASSUnitType.Ounce
        };

        public static string[] ArrayString = new string[] 
        {
            "kg",
            "g",
            "LBS",
            "Ounce"
        };
    }

    /// <summary>
    /// Temperature: C, F, K and R at indexes 0 to 3, labelled with the same single letters.
    /// </summary>
    public static class TemperatureUnitEnumString
    {
        public static TemperatureUnitType[] TemperatureUnitTypes = new TemperatureUnitType[]
        {
            TemperatureUnitType.C,
TemperatureUnitType.F,
TemperatureUnitType.K,
TemperatureUnitType.R
        };

        public static string[] ArrayString = new string[]
        {
            "C",
            "F",
            "K",
            "R"
        };
    }

    /// <summary>
    /// Moment units, seven entries. Each underscore in a member name becomes "*" in its label and
    /// inch is shortened to "in"; for example, lbf_inch at index 5 is "lbf*in".
    /// </summary>
    public static class MomentUnitEnumString
    {
        public static MomentUnitType[] MomentUnitTypes = new MomentUnitType[]
        {
            MomentUnitType.N_m,
            MomentUnitType.dyne_cm,
            MomentUnitType.kfg_m,
            MomentUnitType.gf_m,
            MomentUnitType.lbf_ft,
            MomentUnitType.lbf_inch,
            MomentUnitType.ozf_inch
        };

        public static string[] ArrayString = new string[]
        {
            "N*m",
            "dyne*cm",
            "kfg*m",
            "gf*m",
            "lbf*ft",
            "lbf*in",
            "ozf*in"
        };
    }

    /// <summary>
    /// Strain labels are the Greek symbols "ε" for Strain and "με" for MicroStrain.
    /// </summary>
    public static class StrainUnitEnumString
    {
        public static StrainUnitType[] StrainUnitTypes = new StrainUnitType[]
        {
            StrainUnitType.Strain,
            StrainUnitType.MicroStrain
        };

        public static string[] ArrayString = new string[]
        {
            "ε",
            "με"
        };
    }

    /// <summary>
    /// A single Ohm entry, labelled "Ohm".
    /// </summary>
    public static class ResistanceUnitEnumString
    {
        public static ResistanceUnitType[] ResistanceUnitTypes = new ResistanceUnitType[]
        {
            ResistanceUnitType.Ohm
        };

        public static string[] ArrayString = new string[]
        {
            "Ohm"
        };
    }

    /// <summary>
    /// Single entry: percentRH is shown as "% RH", with a space.
    /// </summary>
    public static class HumidityUnitEnumString
    {
        public static HumidityUnitType[] HumidityUnitTypes = new HumidityUnitType[]
        {
            HumidityUnitType.percentRH
        };

        public static string[] ArrayString = new string[]
        {
            "% RH"
        };
    }

    /// <summary>
    /// Single entry: percentage is shown as "%".
    /// </summary>
    public static class SweptTHDUnitEnumString
    {
        public static SweptTHDUnitType[] SweptTHDUnitTypes = new SweptTHDUnitType[]
        {
            SweptTHDUnitType.percentage
        };

        public static string[] ArrayString = new string[]
        {
            "%"
        };
    }
}
