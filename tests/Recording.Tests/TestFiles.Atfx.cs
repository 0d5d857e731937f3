using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Recording.Tests
{
    /// <summary>
    /// Hand-made ATFX (ASAM ODS XML) files: the .atfx header and its component file of float32
    /// values, written the way the ODS readers look them up (documentation/exporter_version above
    /// 1.0.0.0 with the ODS namespace, files/component, instance_data with NVH* elements linked by
    /// Id).
    /// </summary>
    internal static partial class TestFiles
    {
        /// <summary>One dependent signal of a hand-made ATFX: its name, y quantity and unit, values.</summary>
        public class AtfxSignal
        {
            public string Name;
            public string Quantity;
            public string Unit;
            public int[] UnitExponents; // length, mass, time
            public float[] Values;
            public string NvhType; // written as the "nvh_type" parameter when set
        }

        /// <summary>
        /// Writes name.atfx and name.bin (float32, little-endian, the signals one after another)
        /// into dir. All signals share one submatrix with an implicit linear x column
        /// (GenerationParameters "start step"), x unit xUnit with time exponent 1 when isTime.
        /// The values of each signal are split into frameCount frames of equal size. Returns the
        /// path of the .atfx.
        /// </summary>
        public static string Atfx(string dir, string name, double xStart, double xStep, string xUnit, bool isTime, AtfxSignal[] signals, int frameCount = 1)
        {
            int rows = signals[0].Values.Length;
            string dataFile = name + ".bin";
            var inst = new StringBuilder();
            // ids: environment 1, test 2, measurement 3, unit group 4, quantity group 5, user 6,
            // user group 7, device 8, submatrix 10, x column 11, x quantity 12, x unit 13,
            // x dimension 14, x measurement quantity 15, x parameter set 16; signal i from 100 + 10 i
            // (column +1, quantity +2, unit +3, dimension +4, measurement quantity +5, parameter
            // set +6, nvh_type parameter +7, channel +8).
            var meaqIds = new List<string> { "15" };
            var colIds = new List<string> { "11" };
            var unitIds = new List<string> { "13" };
            var partIds = new List<string>();
            for (int i = 0; i < signals.Length; i++)
            {
                meaqIds.Add((100 + 10 * i + 5).ToString());
                colIds.Add((100 + 10 * i + 1).ToString());
                unitIds.Add((100 + 10 * i + 3).ToString());
                partIds.Add((100 + 10 * i + 8).ToString());
            }

            inst.Append(El("NVHEnvironment", El("Id", "1") + El("Name", "Hand made rig") + El("Tests", "2")));
            inst.Append(El("NVHTest", El("Id", "2") + El("Name", "hand made note") + El("Environment", "1") + El("Measurements", "3")));
            inst.Append(El("NVHMeasurement", El("Id", "3") + El("Name", "run 1") + El("StartTime", "20240305130709") + El("EndTime", "20240305130710")
                + El("SubTest", "2") + El("MeaQuantities", string.Join(" ", meaqIds)) + El("Submatrices", "10") + El("Device", "8") + El("Equipments", string.Join(" ", partIds))));
            inst.Append(El("NVHUnitGroup", El("Id", "4") + El("Name", "units") + El("Units", string.Join(" ", unitIds))));
            inst.Append(El("NVHQuantityGroup", El("Id", "5") + El("Name", "quantities")));
            inst.Append(El("NVHUser", El("Id", "6") + El("Name", "hand") + El("Password", "x") + El("Groups", "7")));
            inst.Append(El("NVHUserGroup", El("Id", "7") + El("Name", "users") + El("SuperuserFlag", "0") + El("Users", "6")));
            inst.Append(El("NVHTestEquipment", El("Id", "8") + El("Name", "rig") + El("Measurement", "3")));
            inst.Append(El("NVHSubmatrix", El("Id", "10") + El("Name", "block") + El("NumberOfRows", rows.ToString()) + El("FrameCount", frameCount.ToString())
                + El("Measurement", "3") + El("LocalColumns", string.Join(" ", colIds))));
            inst.Append(El("NVHLocalColumn", El("Id", "11") + El("Name", "x") + El("Independent", "1")
                + El("SequenceRepresentation", "implicit_linear") + El("GenerationParameters", F(xStart) + " " + F(xStep))
                + El("MeaQuantity", "15") + El("Submatrix", "10")));
            inst.Append(Quantity("12", isTime ? "Time" : "Frequency", "15"));
            inst.Append(Unit("13", xUnit, "14", "15"));
            inst.Append(Dimension("14", isTime ? new[] { 0, 0, 1 } : new[] { 0, 0, -1 }, "13"));
            inst.Append(Meaq("15", isTime ? "Time" : "Frequency", "12", "13", "16", "11"));
            inst.Append(El("NVHParameterSet", El("Id", "16") + El("Name", "x parameters") + El("MeaQuantity", "15")));

            long offset = 0;
            for (int i = 0; i < signals.Length; i++)
            {
                AtfxSignal s = signals[i];
                int b = 100 + 10 * i;
                string component = El("identifier", "data") + El("datatype", "ieeefloat4") + El("length", rows.ToString())
                    + El("inioffset", offset.ToString()) + El("blocksize", "4") + El("valperblock", "1") + El("valoffsets", "0");
                inst.Append(El("NVHLocalColumn", El("Id", (b + 1).ToString()) + El("Name", "y of " + s.Name) + El("Independent", "0")
                    + El("SequenceRepresentation", "explicit") + El("Values", El("component", component))
                    + El("MeaQuantity", (b + 5).ToString()) + El("Submatrix", "10")));
                inst.Append(Quantity((b + 2).ToString(), s.Quantity, (b + 5).ToString()));
                inst.Append(Unit((b + 3).ToString(), s.Unit, (b + 4).ToString(), (b + 5).ToString()));
                inst.Append(Dimension((b + 4).ToString(), s.UnitExponents, (b + 3).ToString()));
                inst.Append(Meaq((b + 5).ToString(), s.Name, (b + 2).ToString(), (b + 3).ToString(), (b + 6).ToString(), (b + 1).ToString()));
                inst.Append(El("NVHParameterSet", El("Id", (b + 6).ToString()) + El("Name", "parameters of " + s.Name) + El("MeaQuantity", (b + 5).ToString())
                    + (s.NvhType == null ? "" : El("Parameters", (b + 7).ToString()))));
                if (s.NvhType != null)
                {
                    inst.Append(El("NVHParameter", El("Id", (b + 7).ToString()) + El("Name", "nvh_type") + El("DataType", "DT_STRING")
                        + El("Value", s.NvhType) + El("ParameterSet", (b + 6).ToString())));
                }
                inst.Append(El("NVHTestEquipmentPart", El("Id", (b + 8).ToString()) + El("Name", "CH" + (i + 1)) + El("Measurement", "3")));
                offset += 4L * rows;
            }

            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                + "<atfx_file version=\"atfx_file: V1.1.0\" xmlns=\"http://www.asam.net/ODS/5.1/Schema\">\n"
                + El("documentation", El("exporter", "hand") + El("exporter_version", "1.2.0.2"))
                + El("base_model_version", "asam29")
                + El("files", El("component", El("identifier", "data") + El("filename", dataFile)))
                + El("instance_data", inst.ToString())
                + "</atfx_file>\n";
            string path = Path.Combine(dir, name + ".atfx");
            File.WriteAllText(path, xml, new UTF8Encoding(false));
            using (var w = new BinaryWriter(File.Create(Path.Combine(dir, dataFile))))
            {
                foreach (AtfxSignal s in signals)
                {
                    foreach (float v in s.Values)
                    {
                        w.Write(v);
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Rewrites an Atfx file of one frequency signal into the CoCo80 form that a plain
        /// ODSATFXMLRecording reads, typed as an order spectrum: a third column (id 150) holds the
        /// order axis (factor 2, start 1, all rows valid) and the value column gets generation
        /// parameters 6 and 7 (7 and 8).
        /// </summary>
        public static void AtfxToCoCo80OrderSpectrum(string path, int rows)
        {
            File.WriteAllText(path, File.ReadAllText(path).Replace("NVHParameterSet", "CoCo80ParameterSet").Replace("NVHParameter>", "CoCo80Parameter>")
                .Replace("NVHLocalColumn", "CoCo80LocalColumn").Replace("<Name>nvh_type</Name>", "<Name>NVHType</Name>")
                .Replace("<LocalColumns>11 101</LocalColumns>", "<LocalColumns>11 101 150</LocalColumns>")
                .Replace("explicit</SequenceRepresentation>", "explicit</SequenceRepresentation>" + El("GenerationParameters", "0 0 0 0 0 0 7 8"))
                .Replace("<MeaQuantity>15</MeaQuantity>\n</CoCo80ParameterSet>", "<MeaQuantity>15</MeaQuantity>\n<Parameters>17</Parameters></CoCo80ParameterSet>"
                    + El("CoCo80Parameter", El("Id", "17") + El("Name", "NVHType") + El("DataType", "DT_STRING") + El("Value", "ORDER_RPM_SPECTRUM") + El("ParameterSet", "16")))
                .Replace("</instance_data>", El("CoCo80LocalColumn", El("Id", "150") + El("Name", "orders") + El("Independent", "0") + El("SequenceRepresentation", "implicit_linear")
                    + El("GenerationParameters", "0 2 1 " + rows) + El("MeaQuantity", "105") + El("Submatrix", "10")) + "</instance_data>"));
        }

        private static string Quantity(string id, string name, string meaq)
        {
            return El("NVHQuantity", El("Id", id) + El("Name", name) + El("MeaQuantities", meaq) + El("QuantityGroups", "5"));
        }

        private static string Unit(string id, string name, string dim, string meaq)
        {
            return El("NVHUnit", El("Id", id) + El("Name", name) + El("Factor", "1") + El("Offset", "0") + El("PhysicalDimension", dim)
                + El("MeaQuantities", meaq) + El("UnitGroups", "4"));
        }

        private static string Dimension(string id, int[] lengthMassTime, string unit)
        {
            return El("NVHPhysicalDimension", El("Id", id) + El("Name", "dim" + id) + El("LengthExponent", lengthMassTime[0].ToString())
                + El("MassExponent", lengthMassTime[1].ToString()) + El("TimeExponent", lengthMassTime[2].ToString())
                + El("CurrentExponent", "0") + El("TemperatureExponent", "0") + El("MolarAmountExponent", "0")
                + El("LuminousIntensityExponent", "0") + El("AngleExponent", "0") + El("Units", unit));
        }

        private static string Meaq(string id, string name, string quantity, string unit, string paramSet, string column)
        {
            return El("NVHMeasurementQuantity", El("Id", id) + El("Name", name) + El("DataType", "DT_FLOAT") + El("Measurement", "3")
                + El("Quantity", quantity) + El("Unit", unit) + El("ParameterSet", paramSet) + El("LocalColumns", column));
        }

        private static string El(string name, string content)
        {
            return "<" + name + ">" + content + "</" + name + ">\n";
        }

        private static string F(double v)
        {
            return v.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
