/*
 * Two list types built on EnumString. Each constructor hands base.init the parallel value and name
 * arrays from RecordingConstantEnumList along with the value array's length, and the X list also
 * attaches a shared name adapter.
 */
using Common;

namespace EDM.RecordingInterface
{
    public class DisplayFormatYList : EnumString<DisplayFormatY>
    {
        public DisplayFormatYList()
        {
            base.init(RecordingConstantEnumList.yDisplayFormats.Length,
                      RecordingConstantEnumList.yDisplayFormats, RecordingConstantEnumList.yDisplayFormatNames);
        }
    }

    public class DisplayFormatXList : EnumString<DisplayFormatX>
    {
        static System.Collections.Generic.Dictionary<DisplayFormatX, string> nameAdapter;
        
        /// <summary>
        /// Runs once per process, and every DisplayFormatXList is given this same dictionary, which
        /// pairs Log with "Logarithmic".
        /// </summary>
        static DisplayFormatXList()
        {
            nameAdapter = new System.Collections.Generic.Dictionary<DisplayFormatX, string>();
            nameAdapter.Add(DisplayFormatX.Log, "Logarithmic");
        }

        public DisplayFormatXList()
        {
            base.init(RecordingConstantEnumList.xDisplayFormats.Length,
            RecordingConstantEnumList.xDisplayFormats, RecordingConstantEnumList.xDisplayFormatNames);

            this.NameAdapter = nameAdapter;

            this.SkipCheckNameAdapterIfFound = true;
        }
    }
}
