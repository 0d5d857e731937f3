/*
 * Holds four strings (part, serial and user numbers plus a file name) as plain get/set properties
 * with no validation; each setter stores its value as given, including null.
 */
using System;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// [Serializable] lets runtime serializers copy the four private backing fields, which are this
    /// class's only state.
    /// </summary>
    [Serializable]
    public class BarCodeProperty
    {
        private string partNum;
        public string PartNum
        {
            get
            {
                return partNum;
            }
            set
            {
                partNum = value;
            }
        }

        private string serialNum;
        public string SerialNum
        {
            get
            {
                return serialNum;
            }
            set
            {
                serialNum = value;
            }
        }

        private string userNum;
        public string UserNum
        {
            get
            {
                return userNum;
            }
            set
            {
                userNum = value;
            }
        }


        private string fileName;
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }
    }
}
