using System;
using System.IO;
using Common;
using Xunit;

namespace Recording.Tests
{
    public class CommonTypesTests
    {
        [Fact]
        public void DateTimeNano_CarriesAcrossSecondBoundary()
        {
            var start = new DateTimeNano(new DateTime(2024, 3, 5, 13, 7, 9), 999999500);
            DateTimeNano later = start.AddNanoSeconds(1000);

            Assert.Equal(10, later.Second);
            Assert.Equal(500u, later.ms_us_ns);
            Assert.True(start < later);
            Assert.Equal(1e-6, DateTimeNano.SubTimeNano(start, later), 12);
            DateTimeNano back = later.AddNanoSeconds(-1000);
            Assert.Equal(9, back.Second);
            Assert.Equal(999999500u, back.ms_us_ns);
        }

        [Fact]
        public void TimeString_BuildsAndParsesOdsDates()
        {
            var time = new DateTime(2024, 3, 5, 13, 7, 9);
            Assert.Equal("20240305130709", TimeString.BuildODSDateString(time));
            Assert.Equal(time, TimeString.ParseODSDataString("20240305130709"));
            Assert.Equal(new DateTime(2024, 3, 5), TimeString.ParseODSDataString("20240305"));
        }

        [Fact]
        public void EnumString_FindsNamesBothWaysAndDefaultsUnknownName()
        {
            var list = new WindowsTypeList();
            string name = list.Find(_WindowType.FlatTop);
            Assert.Equal(_WindowType.FlatTop, list.Find(name));
            Assert.Equal(default(_WindowType), list.Find("no such window"));
        }

        [Fact]
        public void AoLocalColumnDSP_ReadFromBytes()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(new byte[3]);
            w.Write(1); w.Write(0); w.Write(-2.5); w.Write(7.5);
            w.Write(2); w.Write(3); w.Write(4); w.Write(5);
            for (int i = 0; i < 8; i++) w.Write(i * 0.5);
            byte[] bytes = ms.ToArray();

            int offset = 3;
            var column = new AoLocalColumnDSP();
            column.ImportFormDSPFormat(ref offset, bytes);

            Assert.Equal(3 + 104, offset);
            Assert.Equal(1, column.independent);
            Assert.Equal(-2.5, column.minimum);
            Assert.Equal(7.5, column.maximum);
            Assert.Equal((seq_rep_enum)2, column.sequenceType);
            Assert.Equal(_DataType.DT_FLOAT, column.raw_datatype);
            Assert.Equal(4, column.measurement_quantity);
            Assert.Equal(5, column.submatrix);
            Assert.Equal(3.5, column.GenerationParameters[7]);
        }
    }
}
