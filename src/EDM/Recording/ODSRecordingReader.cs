/*
 * Base for ODS readers: attaches a local column to a measurement quantity found by name, and has
 * each reader supply ExportExternalLocalColumns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using EDM.RecordingInterface;
using ASAM.ODS.BaseModel;
using Common;

namespace EDM.Recording
{
    public abstract class ODSRecordingReader : CommonRecordingReader
    {
        internal static void AssignSpecialMQ(ASAM.ODS.NVH.NVHLocalColumn dataColumn,
            List<AoMeasurementQuantity> list, string mqName)
        {
            foreach (AoMeasurementQuantity mq in list)
            {
                // Only the lower-cased quantity name is compared, so mqName must already be
                // lowercase; the first match wins.
                if (mq.Name.ToLower() == mqName)
                {
                    mq.AddLocalColumns(dataColumn);
                    break;
                }
            }
            Debug.Assert(dataColumn.MeasurementQuantity != null);
        }

        internal abstract bool ExportExternalLocalColumns(ODSRecording odsRecording, bool saveToXML);
    }
}
