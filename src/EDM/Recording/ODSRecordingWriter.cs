/*
 * Writers that save an ODS recording to disk, all under one abstract base derived from the common
 * recording writer. The ATFX XML writer starts from a fixed empty root and appends the
 * documentation, base model version, external files, application model and instance data sections
 * in that order, each serialised by the recording's own objects. It then adds the schema
 * namespaces, saves to the given path and stamps the file's creation time from the recording
 * header. Every attempt by that writer ends by closing the writer, whether it succeeded or failed.
 */
using System;
using Common;
using System.IO;
using EDM.RecordingInterface;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using EDM.Utils;

namespace EDM.Recording
{
    public abstract class ODSRecordingWriter : CommonRecordingWriter
    {
        /// <summary>
        /// Protected, so only the derived format writers can construct it.
        /// </summary>
        protected ODSRecordingWriter() { }
    }

    /// <summary>
    /// Write ODS recorded data into an ODS EDM Binary type recording file
    /// </summary>
    public class ODSEDMBinRecordingWriter : ODSRecordingWriter
    {
        /// <summary>
        /// Released and set to null in CloseWriter.
        /// </summary>
        private BinaryWriter binaryWriter;

        public override bool Write(IRecording recording)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(string recordingPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(IRecording recording, string recordingPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void CloseWriter()
        {
            // Closes the base resources first. Setting the field to null afterwards makes a
            // repeated call skip the second close.
            base.CloseWriter();
                if (binaryWriter != null)
                {
                    binaryWriter.Close();
                    binaryWriter = null;
                }
        }
    }

    public class ODSATFXMLRecordingWriter : ODSRecordingWriter
    {
        /// <summary>
        /// Template root with only a version attribute. The namespace attributes are added after
        /// the sections are filled.
        /// </summary>
        static readonly string blankATFXml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\" ?><atfx_file version=\"atfx_file: V1.1.0\"></atfx_file>";

        public override bool Write(IRecording recording)
        {
            return true;
        }

        private void UpdateRootElement(XmlNode rootNode)
        {
            // Applied to the root element just before saving, so the saved document carries the
            // ODS default namespace and the xsi prefix.
            Utility.AddAttribute(rootNode, "xmlns", "http://www.asam.net/ODS/5.1/Schema");
            Utility.AddAttribute(rootNode, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
        }

        public override bool Write(string recordingPath)
        {
            // Precondition: the recording member inherited from the base writer must already hold
            // an ODSATFXMLRecording. In release builds the assertion is gone, and a null recording
            // would fail on the first member access and be caught below.
            Debug.Assert(recording != null && recording is ODSATFXMLRecording);

            try
            {
                XmlDocument xmlDocOut = new XmlDocument();
                xmlDocOut.LoadXml(blankATFXml);
                ODSATFXMLRecording curRecording = recording as ODSATFXMLRecording;
                curRecording.NeedRead = false;

                //Write Documentation
                XmlNode curNode = Utility.AddAndReturnChild(xmlDocOut.DocumentElement, CommonConstant.documentation, "");
                curRecording.Documentation.SaveToXML(curNode);

                //Write Base Model Version
                curNode = Utility.AddAndReturnChild(xmlDocOut.DocumentElement, CommonConstant.base_model_version, "");
                curRecording.BaseModelVersion.SaveToXML(curNode);

                //Write Files
                curNode = Utility.AddAndReturnChild(xmlDocOut.DocumentElement, CommonConstant.files, "");
                curRecording.ExternalFiles.SaveToXML(curNode);

                //Application Model
                curNode = Utility.AddAndReturnChild(xmlDocOut.DocumentElement, CommonConstant.application_model, "");
                curRecording.AppModel.SaveToXML(curNode);

                //Instance Data
                curNode = Utility.AddAndReturnChild(xmlDocOut.DocumentElement, CommonConstant.instance_data, "");
                // The flag is raised only while the instance data is serialised. If SaveToATFXML
                // throws, the reset below is skipped and the flag stays true.
                curRecording.onReading = true;
                curRecording.ODSInstance.SaveToATFXML(curNode);
                curRecording.onReading = false;

                // Update Xml Version
                UpdateRootElement(xmlDocOut.DocumentElement);

                xmlDocOut.Save(recordingPath);

                FileInfo fileInfo = new FileInfo(recordingPath);
                // Set after the save, because the save creates the file with the current time and
                // this replaces it with the header's creation time.
                fileInfo.CreationTime = curRecording.odsInstance.ODSHeader.tmCreateTime._SystemTime;

                return true;
            }
            catch (Exception e)
            {
                // Failures are not rethrown. The caller sees only false, and the message and stack
                // trace go to debug output.
                Debug.Print(e.Message);
                Debug.Print(e.StackTrace);
                return false;
            }
            finally
            {
                // Runs on both the success and the failure path.
                CloseWriter();
            }
        }

        public override bool Write(Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(IRecording recording, string recordingPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    /// <summary>
    /// Inherits the ATFX XML writing path unchanged.
    /// </summary>
    public class ODSNVHATFXMLRecordingWriter : ODSATFXMLRecordingWriter
    {
        public ODSNVHATFXMLRecordingWriter() { }
    }

    public class ODSATFCLARecordingWriter : ODSRecordingWriter
    {
        public override bool Write(IRecording recording)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(string recordingPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(Stream recordingStream)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool Write(IRecording recording, string recordingPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
