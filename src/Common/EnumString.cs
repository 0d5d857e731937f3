using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Two-way map between the values of an enum and their names: writers store Find(value) and
    /// readers get the value back with Find(name). Names match without regard to case. A name
    /// that is not in the table gives default(T); a value that is not in it gives its ToString().
    /// </summary>
    public class EnumString<T>
    {
        private int count;
        private T[] types;
        private string[] names;

        /// <summary>
        /// Other display names for some values. Find(name) also accepts these names.
        /// </summary>
        public Dictionary<T, string> NameAdapter;

        /// <summary>
        /// True: Find(value) gives the NameAdapter name of a value that has one, without checking
        /// the table. False: the table name comes first, and NameAdapter only names values the
        /// table lacks.
        /// </summary>
        public bool SkipCheckNameAdapterIfFound;

        /// <summary>
        /// Takes the first count entries of two parallel arrays: names[i] is the name of types[i].
        /// </summary>
        protected void init(int count, T[] types, string[] names)
        {
            this.count = count;
            this.types = types;
            this.names = names;
        }

        /// <summary>
        /// init for a name table indexed by the enum value: names[i] is the name of value i.
        /// </summary>
        protected void initByIndex(string[] names)
        {
            T[] values = new T[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                values[i] = (T)Enum.ToObject(typeof(T), i);
            }
            init(names.Length, values, names);
        }

        public T Find(string name)
        {
            if (name == null)
            {
                return default(T);
            }
            for (int i = 0; i < count; i++)
            {
                if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return types[i];
                }
            }
            if (NameAdapter != null)
            {
                foreach (KeyValuePair<T, string> pair in NameAdapter)
                {
                    if (string.Equals(pair.Value, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair.Key;
                    }
                }
            }
            return default(T);
        }

        public string Find(T value)
        {
            string adapted = null;
            if (NameAdapter != null && NameAdapter.TryGetValue(value, out adapted) && SkipCheckNameAdapterIfFound)
            {
                return adapted;
            }
            for (int i = 0; i < count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(types[i], value))
                {
                    return names[i];
                }
            }
            return adapted ?? value.ToString();
        }
    }

    public class NVHTypeList : EnumString<_NVHType>
    {
        public NVHTypeList()
        {
            base.initByIndex(ConstantEnumList.nvhName);
        }
    }

    public class AcqCalcMethodList : EnumString<_AcqCalcMethod>
    {
        public AcqCalcMethodList()
        {
            base.initByIndex(ConstantEnumList.acqCalcNames);
        }
    }

    public class AcousticWeightingList : EnumString<_AcousticWeighting>
    {
        public AcousticWeightingList()
        {
            base.initByIndex(ConstantEnumList.weightingNames);
        }
    }

    public class AmplitudeScalingList : EnumString<_AmplitudeScaling>
    {
        public AmplitudeScalingList()
        {
            base.initByIndex(ConstantEnumList.ampScalingNames);
        }
    }

    public class NVHFilterTypeList : EnumString<NVHFilterType>
    {
        public NVHFilterTypeList()
        {
            base.initByIndex(ConstantEnumList.nvhFilterTypeNames);
        }
    }

    /// <summary>
    /// Reads "averaging mode"; the spectrum and the stream/octave name tables share the numbers.
    /// </summary>
    public class SpectrumAverageModeList : EnumString<SpectrumAverageMode>
    {
        public SpectrumAverageModeList()
        {
            base.initByIndex(ConstantEnumList.specAvgTypeNames);
        }
    }

    public class WindowsTypeList : EnumString<_WindowType>
    {
        public WindowsTypeList()
        {
            base.initByIndex(ConstantEnumList.winTypeNames);
        }
    }

    public class WindowCorrectionModeList : EnumString<WindowCorrectionMode>
    {
        public WindowCorrectionModeList()
        {
            base.initByIndex(ConstantEnumList.winCorrectionModeNames);
        }
    }

    /// <summary>
    /// Names of the "spectrum format" parameter of ATFX files.
    /// </summary>
    public class ODSSpectrumFormatList : EnumString<_SpectrumFormat>
    {
        public ODSSpectrumFormatList()
        {
            base.initByIndex(ConstantEnumList.spectFmtODSNames);
        }
    }

    /// <summary>
    /// Display names of the spectrum formats, as in text exports.
    /// </summary>
    public class SpectrumFormatList : EnumString<_SpectrumFormat>
    {
        private static readonly string[] names = new string[] { "Linear", "Power", "PSD", "ESD" };

        public SpectrumFormatList()
        {
            base.initByIndex(names);
        }
    }

    public class SpectrumScalingTypeList : EnumString<_SpectrumScalingType>
    {
        public SpectrumScalingTypeList()
        {
            base.init(ConstantEnumList.spectrumScalingTypes.Length, ConstantEnumList.spectrumScalingTypes, ConstantEnumList.spectrumScalingTypeNames);
        }
    }

    /// <summary>
    /// Directions as sign and axis, e.g. "+X" or "-R"; indexed by the enum value (UFF code + 6).
    /// Value 6, no direction, is "NONE".
    /// </summary>
    public class ResponseReferenceDirectionList : EnumString<ResponseReferenceDirection>
    {
        private static readonly string[] names = new string[]
        {
            "-P", "-T", "-R", "-Z", "-Y", "-X", "NONE", "+X", "+Y", "+Z", "+R", "+T", "+P"
        };

        public ResponseReferenceDirectionList()
        {
            base.initByIndex(names);
        }
    }

    /// <summary>
    /// Display names of the channel input modes, in the order of SpiderSensorInputMode.
    /// </summary>
    public class ESM_SpiderSensorInputMode : EnumString<SpiderSensorInputMode>
    {
        private static readonly string[] names = new string[]
        {
            "IEPE AC-Single End", "IEPE DC-Single End", "AC-Single End", "DC-Single End",
            "IEPE AC-Differential", "Calibration", "Sensor Bias", "DC AC-Differential Power",
            "AC AC-Differential Power", "AC-Differential", "IEPE DC-Single End Local",
            "IEPE DC-Differential Local", "DC-Differential Shield", "DC-Single End TEDS",
            "DC-Differential TEDS", "IEPE AC-Differential TEDS", "IEPE AC-Single End Local"
        };

        public ESM_SpiderSensorInputMode()
        {
            base.initByIndex(names);
        }
    }
}
