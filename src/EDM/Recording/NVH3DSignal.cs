/*
 * Represents a three-dimensional NVH signal stored as three consecutive ODS submatrices: x for the
 * axis within a frame, y for the values and z for one row per frame. InitSignalProperties looks up
 * the three submatrices from the signal index and then sets the z-axis quantity, the z unit and
 * quantity, and the SLM time step. Most accessors then index these fields without null checks, so
 * they rely on that setup having run. Name, parameter set, data type and start time come from the
 * first local column of y. The z axis is either time (z column 0) or RPM (z column 1 when
 * present), and time ranges go through engineering-unit scaling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using ASAM.ODS.BaseModel;
using ASAM.ODS.NVH;
using Common;
using EDM.RecordingInterface;

namespace EDM.Recording
{
    public class NVH3DSignal : NVHSignal
    {
        /// <summary>
        /// Frame-axis submatrix; its row count is the frame size, and its independent column
        /// supplies the SLM time step.
        /// </summary>
        internal AoSubmatrix submatrix_x;
        /// <summary>
        /// Value submatrix; its first local column supplies the name, the parameter set, the
        /// complex check, the start time and the target for saved annotations.
        /// </summary>
        internal AoSubmatrix submatrix_y;
        /// <summary>
        /// Frame submatrix with one row per frame; column 0 is time, and an optional column 1 holds
        /// RPM.
        /// </summary>
        internal AoSubmatrix submatrix_z;

        public NVH3DSignal()
        {
        }

        public NVH3DSignal(ISignal signal, bool bShallow) : base(signal, bShallow)
        {
        }

        public NVH3DSignal(IRecording recording) : base(recording)
        {
        }

        /// <summary>
        /// A signal created from a recording and index never keeps NotUsed on the z axis; it falls
        /// back to Time.
        /// </summary>
        public NVH3DSignal(IRecording recording, uint signalIndex) : base(recording, signalIndex)
        {
            if (zAxisQuantity == ZAxisQuantity.NotUsed)
            {
                zAxisQuantity = ZAxisQuantity.Time;
            }
        }

        /// <summary>
        /// Annotations are only read for ODS_ATF_XML recordings; any other type returns true
        /// without loading anything. Any exception while loading turns into false.
        /// </summary>
        public override bool LoadAnnotations()
        {
            try
            {
                if (this.Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML)
                {
                    InternalLoadAnnotationsEx(submatrix_x);
                    InternalLoadAnnotationsEx(submatrix_y);
                    InternalLoadAnnotationsEx(submatrix_z);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each local column contributes two sets of annotations: those on its measurement
        /// quantity, tagged "Signal", and those on the column itself, tagged "PointList". A null or
        /// empty submatrix adds nothing.
        /// </summary>
        private void InternalLoadAnnotationsEx(AoSubmatrix sub)
        {
            if (sub == null || sub.LocalColumns == null || sub.LocalColumns.Count == 0)
            {
                return;
            }
            foreach (AoLocalColumn localCol in sub.LocalColumns)
            {
                AoMeasurementQuantity mq = localCol.MeasurementQuantity;
                // 一维的属性是附加在测量量上的
                ODSSignal.LoadAnnotationFromODSObject(mq, this, "Signal");
                ODSSignal.LoadAnnotationFromODSObject(localCol, this, "PointList");
            }
        }

        // 保存注释
        public override bool SaveAnnotations()
        {
            try
            {
                // The null check on submatrix_y guards GetSpecialLocalColumn(1), which indexes y's
                // first local column.
                if (this.Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_XML && submatrix_y != null)
                {
                    AoMeasurementQuantity pMQ = GetSpecialLocalColumn(1).MeasurementQuantity;
                    // Whether references existed is recorded before Clear wipes them, so the save
                    // step still receives that fact.
                    bool bHasAnnotation = pMQ.ExternalReference.Count > 0;
                    pMQ.ExternalReference.Clear();
                    List<AsamBaseEntity> ents = new List<AsamBaseEntity>();
                    ents.Add(pMQ);
                    // Only items that have an AnnotationedItem and whose ToString is "Signal" are
                    // written; "Point" and any other kind are skipped. A chart item with settings
                    // also stores font, colours and raw text; without settings it stores only its
                    // position fields; a plain item stores description and location.
                    foreach (AnnotationItem item in this.Annotations)
                    {
                        if (item.AnnotationedItem == null)
                        {
                            continue;
                        }
                        switch (item.ToString())
                        {
                            case "Signal":
                                {
                                    ChartAnnotationItem pa = item as ChartAnnotationItem;
                                    if (pa != null)
                                    {
                                        AnnotationItemSettings s = pa.AnnotationSetting;
                                        if (s != null)
                                        {
                                            pMQ.AddExternalReference(pa.Description, pa.Location, pa.ViewType.ToString(), pa.FirstIndex, pa.LastIndex, pa.IsMarkerValid, pa.FrameIndex, s.FontColorArgb, s.Family, s.IsBold, s.IsItalic, s.IsUnderline, s.FontSize, s.BackColorArgb, pa.RawText);
                                        }
                                        else
                                        {
                                            pMQ.AddExternalReference(pa.Description, pa.Location, pa.ViewType.ToString(), pa.FirstIndex, pa.LastIndex, pa.IsMarkerValid, pa.FrameIndex);
                                        }
                                    }
                                    else
                                    {
                                        pMQ.AddExternalReference(item.Description, item.Location);
                                    }
                                    continue;
                                }
                            case "Point":
                                continue;

                            default:
                                continue;
                        }
                    }
                    ODSSignal.InternalSaveAnotations(ents, this.Recording, bHasAnnotation);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // 保存注释
        private void InternalSaveAnnotationsEx(AoSubmatrix sub)
        {
            if (sub == null || sub.LocalColumns == null || sub.LocalColumns.Count == 0)
            {
                return;
            }
            foreach (AoLocalColumn localCol in sub.LocalColumns)
            {
                AoMeasurementQuantity pMQ = localCol.MeasurementQuantity;
                bool bHasAnnotation = pMQ.ExternalReference.Count > 0;
                pMQ.ExternalReference.Clear();
                List<AsamBaseEntity> ents = new List<AsamBaseEntity>();
                ents.Add(pMQ);
                foreach (AnnotationItem item in this.Annotations)
                {
                    if (item.AnnotationedItem == null)
                    {
                        continue;
                    }
                    switch (item.ToString())
                    {
                        case "Signal":
                            pMQ.AddExternalReference(item.Description, item.Location);
                            break;
                        case "Point":
                            break;
                    }
                }
                ODSSignal.InternalSaveAnotations(ents, this.Recording, bHasAnnotation);
            }
        }

        // 应用工程单位设置
        private void ZApplyEUSetting(double min, double max, out double eumin, out double eumax)
        {
            NVHUnit pEU = null;
				if (Common.SoftwareModeExtension.IsPA(RecordingManager.Manager.SoftwareMode) || Common.SoftwareModeExtension.IsCoCoDSA(RecordingManager.Manager.SoftwareMode) || Common.SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode))
            {
                pEU = SensitivityController.GetSelectedEU(CommonConstant.WellKnownTime);
            }
            if (pEU == null)
            {
                eumax = max;
                eumin = min;
                // min,max都为0 表示没有缩放 
                // 处理这种特殊情况，min,max不在合理范围内
                if (Math.Abs(eumax) < 1E-06 && Math.Abs(eumin) < 1E-06)
                {
                    eumin = 0;
                    eumax = (double)FrameCount;
                }
            }
            else
            {
                eumax = max / pEU.Factor;
                eumin = min / pEU.Factor;
            }
        }

        /// <summary>
        /// RPM on a non-3D signal reads z column 1; Time, or any quantity on a 3D signal, reads
        /// column 0. Any other case returns NaN. The RPM step is generation parameter 1, defaulting
        /// to 25. The time step spreads the scaled range over FrameCount-1 gaps: 0..10 s over 11
        /// frames gives 1.0.
        /// </summary>
        public double GetStep(ZAxisQuantity zQtt)
        {
            if (zQtt == ZAxisQuantity.NotUsed) zQtt = ZAxisQuantity.Time;
            AoLocalColumn pLocal = null;
            if (zQtt == ZAxisQuantity.Rpm && !Properties.is3DSignal)
            {
                Debug.Assert(submatrix_z.LocalColumns.Count > 1);
                pLocal = submatrix_z.LocalColumns[1];
            }
            else if (zQtt == ZAxisQuantity.Time || Properties.is3DSignal)
            {
                Debug.Assert(submatrix_z.LocalColumns.Count > 0);
                pLocal = submatrix_z.LocalColumns[0];
            }
            if (pLocal != null)
            {
                double stepSize = 0;
                // 获取RPM步长
                if (zQtt == ZAxisQuantity.Rpm)
                {
                    stepSize = pLocal.GenerationParameters[1];
                    // 如果没有generation 参数，设置默认值
                    if (stepSize < 1E-06)
                    {
                        stepSize = 25;
                    }
                }
                else // 获取时间步长这里比较特殊
                {
                    double min, max;
                    ZApplyEUSetting(pLocal.Minimum, pLocal.Maximum, out min, out max);
                    // With one frame, cnt becomes 1, so the step is the whole range and no
                    // division by zero occurs.
                    ulong cnt = FrameCount - 1;
                    // cnt等于0表示这个信号只有1帧
                    if (cnt == 0)
                    {
                        cnt = 1;
                    }
                    stepSize = (max - min) / cnt;
                }
                return stepSize;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Reads the "_CI_delta rpm" parameter from the value column's parameter set. It returns
        /// 100 when the set or the parameter is absent, and double.Parse throws on a non-numeric
        /// value.
        /// </summary>
        public double GetDeltaRPM()
        {
            NVHParameterSet paramSet = InternalGetParameterSet() as NVHParameterSet;
            if (paramSet != null)
            {
                AoParameter deltaR = paramSet["_CI_delta rpm"];
                if (deltaR != null)
                {
                    return double.Parse(deltaR.Value);
                }
                else
                {
                    return 100;
                }
            }
            else
            {
                return 100;
            }
        }

        // 获得一条3D线的最大最小时域值
        public bool GetMinMaxZValue(out double min, out double max, ZAxisQuantity zQtt)
        {
            min = max = 0;
            if (submatrix_z == null)
            {
                return false;
            }
            AoLocalColumn timeCol = null;
            if (zQtt == ZAxisQuantity.Rpm && !Properties.is3DSignal)
            {
                Debug.Assert(submatrix_z.LocalColumns.Count > 1);
                timeCol = submatrix_z.LocalColumns[1];
            }
            else if (zQtt == ZAxisQuantity.Time || Properties.is3DSignal)
            {
                Debug.Assert(submatrix_z.LocalColumns.Count > 0);
                timeCol = submatrix_z.LocalColumns[0];
            }
            if (timeCol == null)
            {
                Debug.Assert(submatrix_z.LocalColumns.Count > 0);
                timeCol = submatrix_z.LocalColumns[0];
            }
            if (timeCol != null)
            {
                // 自动缩放获得的最大最小值是不带EU转化的
                if (zQtt == ZAxisQuantity.Time)
                {
                    ZApplyEUSetting(timeCol.Minimum, timeCol.Maximum, out min, out max);
                }
                else
                {
                    min = timeCol.Minimum;
                    max = timeCol.Maximum;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The recording's submatrices are laid out in triples x, y, z per signal, so signal index
        /// 2 uses submatrices 6, 7 and 8. The asserts check that each one links to the expected
        /// partner axes.
        /// </summary>
        protected void GetRelatedSubmatrices(out AoSubmatrix subx, out AoSubmatrix suby, out AoSubmatrix subz)
        {
            ODSRecording pRecording = this.Recording as ODSRecording;
            Debug.Assert(pRecording != null);
            int nXIndex = (int) signalIndex * 3;
            int nCount = pRecording.odsInstance.Submatrices.Count;
            Debug.Assert(nXIndex <= nCount - 3);
            subx = pRecording.odsInstance.Submatrices[nXIndex++];
            Debug.Assert((subx as NVHSubmatrix).YAxisForXAxis != null);
            suby = pRecording.odsInstance.Submatrices[nXIndex++];
            Debug.Assert((suby as NVHSubmatrix).XAXisForYAxis != null && (suby as NVHSubmatrix).ZAxisForYAxis != null);
            subz = pRecording.odsInstance.Submatrices[nXIndex++];
            Debug.Assert((subz as NVHSubmatrix).YAxisForZAxis != null);
        }

        // 初始化信号
        protected override bool InitSignalProperties()
        {
            // Remote binary recordings return before any submatrix is looked up, so the three
            // submatrix fields stay as they were.
            if (this.Recording.RecordingProperty.RecordingType == RecordingType.ODS_ATF_REMOTE_BIN)
            {
                return true;
            }
            GetRelatedSubmatrices(out submatrix_x, out submatrix_y, out submatrix_z);
            // 获得相关的通道数
            if (relatedColumn == null || relatedSubmatrix == null)
                GetRelatedSubmatrixAndLocalColumn(out relatedColumn, out relatedSubmatrix);
            // 智能初始化信号
            InitializeNVHProperty();

            // Z维度默认是时间
            if (submatrix_z != null && submatrix_z.LocalColumns.Count > 1)
            {
                ZAxisQuantity = ZAxisQuantity.Rpm; // 在2D测量量中，第一个是时间，第二个才是RPM
            }

            // For 3D signals the z quantity follows the name of z column 0: the well-known time
            // name gives Time, and the rotation-speed name or "RPM" gives Rpm. Because the setter
            // ignores NotUsed, an unmatched name keeps the earlier value.
            if (Properties.is3DSignal)
            {
                ZAxisQuantity =
                    submatrix_z.LocalColumns[0].MeasurementQuantity.Name == CommonConstant.WellKnownTime
                        ? ZAxisQuantity.Time
                        : ((submatrix_z.LocalColumns[0].MeasurementQuantity.Name == CommonConstant.WellKnownRotationSpeed ||
                            submatrix_z.LocalColumns[0].MeasurementQuantity.Name == @"RPM")
                            ? ZAxisQuantity.Rpm
                            : ZAxisQuantity.NotUsed);
            }
            // NVHSignal里面只能单位
            sigProperties.zUnit = GetUnit(2);
            // Dimension 2 is resolved through GetSpecialLocalColumn, so the z unit and quantity
            // follow the z column selected above.
            sigProperties.zQuantity = GetQuantity(2);
            // The SLM time step is taken as generation parameter 1 of x's independent column, and
            // only when at least two parameters exist.
            if (sigProperties.isSLMSignal)
            {
                AoLocalColumn indepLocal = submatrix_x.GetIndependentColumn();
                if (indepLocal != null && indepLocal.GenerationParameters.Length >= 2)
                {
                    sigProperties.slmDeltaT = indepLocal.GenerationParameters[1];
                }
            }
            return true;
        }

        // 获得特定维度坐标的局部列
        protected override AoLocalColumn GetSpecialLocalColumn(int dimension)
        {
            if (dimension == 0)
            {
                return submatrix_x.LocalColumns[0];
            }
            else if (dimension == 1)
            {
                return submatrix_y.LocalColumns[0];
            }
            else if (dimension == 2)
            {
                if (zAxisQuantity == ZAxisQuantity.Rpm && submatrix_z.LocalColumns.Count > 1) return submatrix_z.LocalColumns[1];
                else return submatrix_z.LocalColumns[0];
            }
            return null;
        }

        public override string GetUnit(int dimension)
        {
            AoUnit unit = GetODSUnit(dimension);
            // The unit must exist; the display name comes from GetDisplayUnit, which may convert
            // the stored name per dimension.
            Debug.Assert(unit != null);
            return GetDisplayUnit(unit.Name, dimension);
        }

        public override string GetLabel(int dimension)
        {
            return GetExportLabel(dimension);
        }

        public override string GetQuantityName(int dimension)
        {
            AoLocalColumn pLocalCol = GetSpecialLocalColumn(dimension);
            Debug.Assert(pLocalCol != null);
            AoMeasurementQuantity mq = pLocalCol.MeasurementQuantity;
            Debug.Assert(mq != null);
            AoQuantity quantity = mq.Quantity;
            Debug.Assert(quantity != null);
            return quantity.Name;
        }

        /// <summary>
        /// RPM is available exactly when z has a second local column to hold it.
        /// </summary>
        public override bool IsRPMEnabled
        {
            get
            {
                if (submatrix_z == null || submatrix_z.LocalColumns == null || submatrix_z.LocalColumns.Count < 2)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Data is complex if the value column's stored type is single- or double-precision
        /// complex.
        /// </summary>
        protected override bool InternalIsComplexData()
        {
            AoLocalColumn pLocal = submatrix_y.LocalColumns[0];
            return (pLocal.MeasurementQuantity.DataType == _DataType.DT_COMPLEX ||
                    pLocal.MeasurementQuantity.DataType == _DataType.DT_DCOMPLEX);
        }

        protected override ulong InternalGetFrameCount()
        {
            if (submatrix_z != null)
            {
                return (ulong) submatrix_z.NumberOfRows;
            }
            return 0;
        }

        // 获得FrameSize
        protected override ulong InternalGetFrameSize()
        {
            // Frame size is x's row count. Without x, it is y rows divided by z rows, e.g. 51200
            // values over 100 frames gives 512. It is 512 when neither source is available.
            if (submatrix_x != null)
                return (UInt32)submatrix_x.NumberOfRows;
            else if (submatrix_y != null && submatrix_z != null && submatrix_z.NumberOfRows>0)
            {
                return (UInt32)(submatrix_y.NumberOfRows / submatrix_z.NumberOfRows);
            }
            else return 512;//默认为512   
        }

        protected override string InternalGetSignalName()
        {
            return submatrix_y.LocalColumns[0].MeasurementQuantity.Name;
        }

        protected override ulong InternalGetDimension()
        {
            return 3;
        }

        protected override DateTimeNano InternalGetGeneratedTime()
        {
            AoMeasurement pMeasurement = submatrix_y.Measurement;
            return pMeasurement.MeasurementBegin;
        }

        protected override AoParameterSet InternalGetParameterSet()
        {
            AoMeasurementQuantity pMQ = submatrix_y.LocalColumns[0].MeasurementQuantity;
            return pMQ.ParameterSet;
        }
        /// <summary>
        /// A known signalType is returned directly. Otherwise the type is decided by x's unit:
        /// exponent 1 for time and zero for the other listed base dimensions means Time, anything
        /// else means Frequency. Matching properties are created if none exist. Only the exception
        /// path stores signalType, so the other paths re-evaluate on each call.
        /// </summary>
        protected override SignalType InternalGetSignalType()
        {
            if (signalType != SignalType.Unknown) return signalType;
            // 1.如果X轴单位是秒，则时间域
            try
            {
                AoPhysicalDimension pdimen = submatrix_x.LocalColumns[0].MeasurementQuantity.Unit.PhysDimention;
                if (pdimen.TimeExp == 1 &&
                                        pdimen.AngleExp == 0 &&
                                        pdimen.CurrentExp == 0 &&
                                        pdimen.LengthExp == 0 &&
                                        pdimen.LuminousIntensityExp == 0 &&
                                        pdimen.MassExp == 0 &&
                                        pdimen.MolarAmountExp == 0 &&
                                        pdimen.AngleExp == 0)
                {
                    if (sigProperties == null)
                    {
                        sigProperties = new SignalProperties();
                    }
                    return SignalType.Time;
                }
                else
                {
                    if (sigProperties == null)
                    {
                        sigProperties = new FrequencyDomainSignalProperties();
                    }
                    return SignalType.Frequency;
                }
            }
            catch
            {
                sigProperties = new FrequencyDomainSignalProperties();
                signalType = SignalType.Frequency;
            }
            return signalType;
        }

        /// <summary>
        /// The setter ignores NotUsed and unchanged values; SetZAxisQuantity below writes the field
        /// directly and can set NotUsed.
        /// </summary>
        [Browsable(false)]
        public override ZAxisQuantity ZAxisQuantity
        {
            get { return base.ZAxisQuantity; }
            set
            {
                if (value != ZAxisQuantity.NotUsed && value != zAxisQuantity)
                {
                    zAxisQuantity = value;
                }
            }
        }

        public void SetZAxisQuantity(ZAxisQuantity zAxisQuantity)
        {
            this.zAxisQuantity = zAxisQuantity;
        }

        /// <summary>
        /// An empty or null Name falls back to the base class text.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name)) return Name;
            return base.ToString();
        }
    }
}
