/*
 * Parses a space-separated GPS text file into a list of GPSInfo samples and turns them into seven
 * GPSSignal objects on the owning GPSRecording. Read first looks for a companion .atfx recording
 * to take the start time and device serial numbers from it. It then parses each line through
 * ReadData, whose coordinate fields go through ConvertToDeg, and finally calls CreateSignals. The
 * signals keep a reference to this header, and GPSRecordingReader builds its frames from
 * GPSInfoLst, so the list must be filled before any frame is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using EDM.RecordingInterface;
using Common;
using EDM.Recording;

namespace EDM.Recording
{
    public class GPSFileHeader
    {
        public GPSRecording Recording { get; set; }

        /// <summary>
        /// Samples in file order; ReadData appends one entry per accepted line, and
        /// GPSRecordingReader reads them by index.
        /// </summary>
        public List<GPSInfo> GPSInfoLst { get; set; } 

        /// <summary>
        /// Keeps its default value when no companion .atfx file exists or it cannot be opened, and
        /// is then passed as the generated time of every GPS signal.
        /// </summary>
        private DateTimeNano starttime_dt;
        public DateTimeNano StartTime_Dt
        {
            get 
            {
                return starttime_dt;
            }
        }

        public GPSFileHeader(GPSRecording recording)
        {
            this.Recording = recording;

            GPSInfoLst = new List<GPSInfo>();
        }

        public struct GPSInfo
        {
            public double Time;
            public double Velocity;
            public double Lng;
            public double Lat;
            public double Altitude;
            public int UsedSattelites;
            public double DriveDistance;
        }

        public void Read(string path)
        {
            // Replace changes every ".gps" in the path, so "track.gps" is paired with "track.atfx"
            // in the same folder.
            string strPath = path.Replace(".gps", ".atfx");
            if (File.Exists(strPath))
            {
                IRecording rec;
                if (RecordingManager.Manager.OpenRecording(strPath, out rec))
                {
                    // The first signal's generated time becomes the start time shared by all GPS
                    // signals created below.
                    starttime_dt = rec.Signals[0].Properties.GeneratedTime;
                    Recording.RecordingProperty.DeviceSNs = rec.RecordingProperty.DeviceSNs;
                    Recording.RecordingProperty.MasterSN = rec.RecordingProperty.MasterSN;
                }
            }

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();

                        // Splitting on single spaces gives an empty element for each extra space.
                        // Lines with fewer than nine elements, such as blank ones, are skipped.
                        string[] elements = line.Split(new char[] { ' ' });
                        if (elements != null && elements.Length >= 9)
                            ReadData(elements);
                    }
                }
            }
            // Signals are created only after the whole file is parsed, so they see the complete
            // list.
            CreateSignals();
        }

        private void ReadData(string[] elements)
        {
            GPSInfo info;

            info = new GPSInfo();

            // Field 0 is divided by 1000, so 12500 becomes a time of 12.5. A field that is not a
            // number makes Convert throw, which ends Read.
            info.Time = Convert.ToDouble(elements[0], CultureInfo.InvariantCulture) / 1000;
            info.Velocity = Convert.ToDouble(elements[1], CultureInfo.InvariantCulture);
            info.DriveDistance = Convert.ToDouble(elements[4], CultureInfo.InvariantCulture);
            info.Lng = ConvertToDeg(elements[5]);
            info.Lat = ConvertToDeg(elements[6]);
            info.Altitude = Convert.ToDouble(elements[7], CultureInfo.InvariantCulture);
            // Convert.ToInt32 without a culture uses the current culture, unlike the
            // InvariantCulture parses above.
            info.UsedSattelites = Convert.ToInt32(elements[8]);

            // A position of exactly 0,0 marks a sample without a fix. Every measured value except
            // Time and UsedSattelites becomes NaN, so the point keeps its time but has no value.
            if (info.Lat == 0 && info.Lng == 0)
            {
                info.DriveDistance = double.NaN;
                info.Velocity = double.NaN;
                info.Lat = double.NaN;
                info.Lng = double.NaN;
                info.Altitude = double.NaN;
            }


            GPSInfoLst.Add(info);
      
        }

        private void CreateSignals()
        {
            // Indices 0 to 6 follow the same order as the signalIndex cases in
            // GPSRecordingReader.GetDataFromHeader. Each signal gets this header and the start
            // time before InitilizeSignal is called.
            GPSSignal newSignal = new GPSSignal(this.Recording, 0);
            newSignal.Name = "GPS tracks";
            newSignal.Header = this;
            newSignal.Properties.generatedTime = StartTime_Dt;
            newSignal.InitilizeSignal();

            GPSSignal newSignal2 = new GPSSignal(this.Recording, 1);
            newSignal2.Name = "Longitude";
            newSignal2.Header = this;
            newSignal2.Properties.generatedTime = StartTime_Dt;
            newSignal2.InitilizeSignal();

            GPSSignal newSignal3 = new GPSSignal(this.Recording, 2);
            newSignal3.Name = "Latitude";
            newSignal3.Header = this;
            newSignal3.Properties.generatedTime = StartTime_Dt;
            newSignal3.InitilizeSignal();

            GPSSignal newSignal4 = new GPSSignal(this.Recording, 3);
            newSignal4.Name = "Velocity";
            newSignal4.Header = this;
            newSignal4.Properties.generatedTime = StartTime_Dt;
            newSignal4.InitilizeSignal();

            GPSSignal newSignal5 = new GPSSignal(this.Recording, 4);
            newSignal5.Name = "Satellites";
            newSignal5.Header = this;
            newSignal5.Properties.generatedTime = StartTime_Dt;
            newSignal5.InitilizeSignal();

            GPSSignal newSignal6 = new GPSSignal(this.Recording, 5);
            newSignal6.Name = "Altitude";
            newSignal6.Header = this;
            newSignal6.Properties.generatedTime = StartTime_Dt;
            newSignal6.InitilizeSignal();

            GPSSignal newSignal7 = new GPSSignal(this.Recording, 6);
            newSignal7.Name = "DriveDistance";
            newSignal7.Header = this;
            newSignal7.Properties.generatedTime = StartTime_Dt;
            newSignal7.InitilizeSignal();

            this.Recording.AddSignal(newSignal);//0 - GPS Tracks
            this.Recording.AddSignal(newSignal2);//1 - Longitude
            this.Recording.AddSignal(newSignal3);//2 - Latitude
            this.Recording.AddSignal(newSignal4);//3 - Velocity
            this.Recording.AddSignal(newSignal5);//4 - Satellites
            this.Recording.AddSignal(newSignal6);//5 - Altitude
            this.Recording.AddSignal(newSignal7);//6 - DriveDistance
        }

        //1°08′31.7038″W
        static readonly Regex regex = new Regex(@"(?<d>\d+)°(?<m>\d+)′(?<s>\d+\.?\d+)[″""](?<f>[A-Z]+)");

        private double ConvertToDeg(string text)
        {

            Match match = regex.Match(text);
            string d = match.Groups["d"].Value;
            string m = match.Groups["m"].Value;
            string s = match.Groups["s"].Value;
            string f = match.Groups["f"].Value;

            double deg = Convert.ToDouble(d);
            deg += Convert.ToDouble(m) / 60.0;
            deg += Convert.ToDouble(s, CultureInfo.InvariantCulture) / 3600.0;
            if (f == "W" || f == "S")
                return -deg;

            return deg;
        }
    }
}
