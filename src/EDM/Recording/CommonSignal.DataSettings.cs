/*
 * Turns a signal's stored frame data into display values. Raw frames come from a subclass hook, or
 * from the owning recording when the hook returns null. ApplyDataSettings then changes the arrays
 * in place through a fixed chain: weighting, sensitivity transfer, H inverse, integration, strain
 * conversion, engineering-unit scaling, RMS, shaker shock velocity, display format, reference
 * axis, octave dB and block window. Arrays are indexed 0 for the X axis, 1 for Y and, where
 * present, 2 for Z. The rest of the code parses unit strings of H signals for acceleration,
 * velocity or displacement terms and resamples log-X complex spectra onto a linear X grid.
 */
using System;
using System.Linq;
using EDM.RecordingInterface;
using Common;
using ASAM.ODS.NVH;
using ASAM.ODS.BaseModel;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace EDM.Recording
{
    public abstract partial class CommonSignal:ISignal,IDisplayName,IAnnotatable
    {
        #region public

        /// <summary>
        ///  获取原始数据，不作滤波，积分等运算的原始单帧数据
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        public virtual double[][] GetRawFrame(int frameIndex)
        {
            //由子类每次获取某一帧时，给实现一下
            double[][] dRawFrame = OnFrameDataRequired(frameIndex);

            // The subclass hook wins; only a null from it makes the frame load from the owning
            // recording.
            if (dRawFrame == null)
            {
                dRawFrame = Recording.GetSignalFrame( this, frameIndex);
            }
            return dRawFrame;

        }

        /// <summary>
        /// 获取原始数据，不作滤波，积分等运算的原始单帧数据 
        /// </summary>
        /// <param name="frameIndex"></param>
        /// <returns></returns>
        public virtual double[][] GetRawFrame(int startFrameIndex, int endFrameIndex)
        {
            // Unlike the single-frame overload, hook data here goes through UnApplyEUSetting,
            // while data from the recording is returned unchanged.
            double[][] dRawFrame = OnFramesDataRequired(startFrameIndex, endFrameIndex);

            if (null == dRawFrame)
            {
                dRawFrame = Recording.GetSignalFrame(this, startFrameIndex, endFrameIndex);
            }
            else
            {
                //如果是通过事件获取到的数据，需要进行放缩和偏置的逆运算
                UnApplyEUSetting(dRawFrame);
            }
            return dRawFrame;

        }

        /// <summary>
        /// Reads a block by sample offset and size through CommonRecording. Unlike GetRawFrame, the
        /// result has already been through ApplyDataSettings with the signal's current settings. A
        /// null block is returned as is.
        /// </summary>
        public virtual double[][] GetArbitaryFrame(long startOffset, long blockszie)
        {
            var arbitaryFrame = (Recording as CommonRecording).GetArbitaryFrame(this, startOffset, blockszie);

            if (null != arbitaryFrame)
            {
                ApplyDataSettings(arbitaryFrame);
            }

            return arbitaryFrame;
        }

        /// <summary>
        /// 进行系列化后数据处理。将分多次应用数据设置
        /// </summary>
        /// <param name="values"></param>
        /// <param name="signalDataSetting"></param>
        public virtual void ApplyDataSettings(double[][] values, SignalDataSetting signalDataSetting)
        {
            // Each step works in place on the output of the one before, so engineering-unit
            // scaling sees data that has already been integrated and strain-converted. An
            // exception stops the remaining steps and does not reach the caller, so values stay as
            // processed up to that point.
            try
            {
                ApplyAPSWeightingType(values, signalDataSetting.WeightingType);

                //transfer转换
                //to 标定值
                ApplySensitivityTransfer(values);

                ApplyHInverse(values);

                ApplyIntegration(values, signalDataSetting.IntegrationMode);

                ApplyStrainConversion(values);

                ApplyEUSetting(values, signalDataSetting);
                
                // Multi-resolution signals go through virtual hooks whose base versions just call
                // the plain methods, so subclasses can swap in their own handling.
                if (Properties.isMultiResolutionSignal)
                    CalculateMultiResolutionCurveRMS(values, signalDataSetting);
                else
                    CalculateCurveRMS(values, signalDataSetting);

                CalculateShakerShockVel(values);
                // Frequency signals get display-format and reference-axis handling. Tacho RPM
                // streams that are not frequency signals get only the RPM display format.
                if (Type == SignalType.Frequency)
                {
                    // The multi-resolution display path is skipped during UFF export or when the
                    // setting asks to skip multi-resolution data changes.
                    if (Properties.isMultiResolutionSignal && !IsExportingUFF && !signalDataSetting.IsSkipMRDataChanges)
                    {
                        ApplyMultiResolutionSignalDisplayFormatSettings(values, signalDataSetting);
                    }
                    else
                    {
                        ApplyDisplayformatSetting(values, signalDataSetting);
                    }

                    // The X axis is converted only in Spider mode, when a Z axis quantity is
                    // chosen, and for signals that are neither 3D nor input histograms.
                    if((signalDataSetting.ZAxisQuantity != ZAxisQuantity.None)  && (!Properties.is3DSignal) && SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode) && !Properties.isInputHistogramSignal)
                    {
                        ApplyReferenceAxis(values, signalDataSetting.ZAxisQuantity);
                    }
                }
                else if(Properties.isTachoRPMStream)
                {
                    ApplyRPMDisplayformatSetting(values, signalDataSetting.DisplayFormat);
                }
                // Called for every signal type; the method itself returns early unless the signal
                // is an octave or SLM kind.
                ApplydBForOctaveTrace(values, signalDataSetting.DisplayFormat);


                // The block window comes last, after any dB conversion of Y.
                if (IsTimeBlockWithWindowApplied)
                    BlockSignalApplyWindow(values, WindowType);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The base version is the same as CalculateCurveRMS.
        /// </summary>
        protected virtual void CalculateMultiResolutionCurveRMS(double[][] values, SignalDataSetting signalDataSetting)
        {
            CalculateCurveRMS(values, signalDataSetting);
        }
        protected virtual void ApplyMultiResolutionSignalDisplayFormatSettings(double[][] values, SignalDataSetting signalDataSetting)
        {
            ApplyDisplayformatSetting(values, signalDataSetting);
        }
        /// <summary>
        /// 应用转换关系。包括积分，变量转换等。
        /// </summary>
        /// <param name="?"></param>
        public virtual void ApplyDataSettings(double[][] values)
        {
            // Builds a SignalDataSetting from the signal's own properties and hands it to the
            // two-argument overload.
            DisplayFormat dfType = DisplayFormat;
            if (this.IsExportingUFF)
            {
                DisplayFormatX dfTypeX;
                DisplayFormatY dfTypeY;
                _SpectrumScalingType scaling;
                
                CommonRecording.GetFormat(out dfTypeX, out dfTypeY, out scaling, dfType);

                // For UFF export the format is rebuilt from the X format, plus 500 for User NVH
                // signals, otherwise 600 for complex data or 120, plus the scaling value. Example:
                // a non-User complex signal adds 600.
                dfType = (DisplayFormat)((int)dfTypeX + (Properties.nvhType == _NVHType.User ? 500 : (isComplexData) ? 600 : 120) + (int)scaling) ;
            }
            SignalDataSetting signalDataSetting = new SignalDataSetting()
            {
                DisplayFormat = dfType,
                IntegrationMode = Properties.integrationMode,
                StrainConversionMode = Properties.strainConversionMode,
                ZAxisQuantity = this.ZAxisQuantity,
                WeightingType=this.Properties.weightingType,
            };

            ApplyDataSettings(values, signalDataSetting);
        }

        /// <summary>
        /// 应用转换关系。包括积分，变量转换等。
        /// </summary>
        /// <param name="quantity">0 orders, 1 freq, 2 rpm</param>
        protected virtual void ApplyReferenceAxis(double[][] values, ZAxisQuantity quantity)
        {
            // X is first scaled by the unit factor of dimension 0, skipped when that factor is
            // within 1e-6 of 1.
            double unitFactor = GetUnitFactor(0);

            if (Math.Abs(unitFactor - 1.0) > 1e-6)
            {
                for (int i = 0; i < values[0].Length; i++)
                {
                    values[0][i] *= unitFactor;
                }
            }

            // Example: a 25 Hz point becomes 1500 under Rpm. Under Order with rpm 3000 it becomes
            // 25*60/3000 = 0.5. If rpm is 0 or less, Order leaves X unchanged; Frequency and
            // unlisted values leave it unchanged too.
            switch (quantity)
            {
                case ZAxisQuantity.Rpm:
                    //频率转rpm
                    for (int i = 0; i < values[0].Length; i++)
                    {
                        values[0][i] *= 60.0;
                    }
                    break;
                case ZAxisQuantity.Order:
                    //频率转阶次。阶次*rpm=频率*60 =》 阶次=频率*60/rpm
                    double rpm = this.Properties.rpm;

                    if (rpm > 0)
                    {
                        for (int i = 0; i < values[0].Length; i++)
                        {
                            values[0][i] = values[0][i] * 60.0 / rpm;
                        }
                    }
                    break;
                case ZAxisQuantity.Frequency:
                    //none
                    break;
            }
        }

        /// <summary>
        /// //调整倍频程或者SLM Spectrum,Histogram数据为dB相关的数据
        /// </summary>
        /// <param name="values"></param>
        /// <param name="dfType"></param>
        protected virtual void ApplydBForOctaveTrace(double[][] values, DisplayFormat dfType)
        {
            // Changes only Y (values[1]) of octave traces, SLM time traces and SLM signals.
            if(null == values)
            {
                return;
            }
            
            if(!(Properties.isOctaveTrace || Properties.isSLMTimeTrace || Properties.isSLMSignal))
            {
                return;
            }

            DisplayFormatX dfTypeX;
            DisplayFormatY dfTypeY;
            _SpectrumScalingType scaling;

            CommonRecording.GetFormat(out dfTypeX, out dfTypeY, out scaling, dfType);

            // Without a dB Y format, only Mag or LogMag with squared scaling is touched: each Y
            // becomes its square root, e.g. 4 becomes 2. Every other case returns unchanged.
            if(!(dfTypeY == DisplayFormatY.dB || dfTypeY == DisplayFormatY.dBMag || (Properties.isSLMSignal && dfTypeY == DisplayFormatY.Unknown)))
            {
                //如果在初始化的时候是Mag则由于初始化时DisplayFormat=Unknonw,隔倍频程和SLM Spectrum,无法处理成dB
                //导致绘图不对
                if(dfTypeY == DisplayFormatY.Mag || dfTypeY == DisplayFormatY.LogMag)
                {
                    if (scaling == _SpectrumScalingType.eSquared)
                    {
                        for (int i = 0; i < values[1].Length; i++)
                        {
                            values[1][i] = Math.Sqrt(values[1][i]);
                        }
                    }
                }
                return;
            }

            double offset = 0;

            // The reference offset is -20*log10(ref). Example: a reference of 1e-6 gives an offset
            // of 120.
            float value = SensitivityController.GetSelecteddBRef(GetQuantity(1));
            offset = -20 * Math.Log10(value);
            // Ratio is 10 by default and 20 for weighted octave traces. Example: octave Y 100 with
            // ratio 10 gives 20 plus the offset.
            double ratio = 10.0;

            if (this.Properties.isOctWeightedTraceSignal)
            {
                ratio = 20;
            }

            // Octave traces are converted with the logarithm. SLM signals and SLM time traces only
            // get the reference offset added.
            if (Properties.isOctaveTrace)
            {
                //倍频程频谱的特殊处理
                for (int i = 0; i < values[1].Length; i++)
                    values[1][i] = ratio * Math.Log10(values[1][i]) + offset;
            }
            else if (Properties.isSLMSignal)
            {
                // The listed indices keep their values without the offset.
                for (int i = 0; i < values[1].Length; i++)
                {
                    switch (i)
                    {
                        case 9:
                        case 10:
                        case 15:
                        case 16:
                        case 17:
                        case 20:
                        case 21:
                        case 22:
                            continue;
                    }

                    values[1][i] += offset;
                }
            }
            else
            {
                for (int i = 0; i < values[1].Length; i++)
                    values[1][i] = values[1][i] + offset;
            }
        }

        /// <summary>
        /// Runs FFTWork.ComputeBlockSignal into a new array of the same length and replaces
        /// values[1] with it. If that throws, values[1] is left as it was and false is returned.
        /// ApplyDataSettings ignores the result.
        /// </summary>
        protected virtual bool BlockSignalApplyWindow(double[][] values, _WindowType windowType)
        {
            try
            {
                int length = values[1].Length;
                double[] dFrame = new double[length];

                FFTWork.ComputeBlockSignal(dFrame, values[1], windowType, length);
                values[1] = dFrame;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// //灵敏度传递:从读取到的加载值到当前设置的标定值,对应EOL_WWIFileIO.cpp 中的ApplyCalibrationValue
        /// </summary>
        /// <param name="values"></param>
        protected virtual void ApplySensitivityTransfer(double[][] values)
        {
           
            // Before any scaling, device serial numbers are copied from an ODS NVH measurement
            // onto the recording properties. The null test is on Recording, but the cast is of
            // parentRecording, and errors in the copy are ignored.
            if (this.Recording != null)
            {
                ODSRecording tempParentRecording = parentRecording as ODSRecording;
                if (tempParentRecording != null)
                {
                    try
                    {
                        var nvhMeasure = tempParentRecording.ODSInstance?.Measurement as NVHMeasurement;

                        if (nvhMeasure != null)
                        {
                            this.Recording.RecordingProperty.DeviceSNs = nvhMeasure.Device?.DeviceSNs; 
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // Scaling happens only for time signals of TTL3 recordings that have both axis arrays
            // and a channel sensitivity.
            if (null == Recording || Recording.RecordingProperty.RecordingType != RecordingType.TTL3 || null == values || null == values[0] || null == values[1]
                || Type != SignalType.Time || null == ChnSensitivity)
            {//目前只有Type B或HAMS格式的波形数据需要进行灵敏度传递
                return;
            }

            double StdOrgVal = ChnSensitivity.GetStandardOrigValue();
            double StdVal = ChnSensitivity.GetStandardValue();

            // Skipped when the two standard values match within 1e-7 or either is zero, which
            // keeps the division defined. Example: original 100 and current 50 give a factor of 2,
            // so each Y doubles.
            if (Math.Abs(StdOrgVal - StdVal) <= 0.0000001 || StdOrgVal == 0 || StdVal == 0)
            {
                return;
            }

            double ffactor = StdOrgVal / StdVal;

            for (int i = 0; i < values[1].Length; i++)
            {
                values[1][i] *= ffactor;
            }
        }

        /// <summary>
        /// H倒数的实现
        /// </summary>
        /// <param name="values"></param>
        protected virtual void ApplyHInverse(double[][] values)
        {
            // For inverse H User signals, Y holds interleaved real and imaginary pairs. Each pair
            // becomes 1/(a+bi) = (a-bi)/(a²+b²). Example: (0, 2) becomes (0, -0.5).
            if (Properties.NvhType == _NVHType.User && Properties.IsInverseHSignal)
            {
                for (int i = 0; i < values[1].Length; i+=2)
                {
                    double fReal = values[1][i];
                    double fImag = values[1][i + 1];
                    double denominator = fReal * fReal + fImag * fImag;
                    values[1][i] = fReal / denominator;
                    values[1][i + 1] = -fImag / denominator;
                }
            }
        }

        /// <summary>
        /// 应用放缩因子和偏置
        /// </summary>
        /// <param name="values"></param>
        public virtual void ApplyEUSetting(double[][] values, SignalDataSetting sds = default(SignalDataSetting))
        {
            // Flexible order and tacho types, SLM histograms and VCS error spectra keep their
            // values with no unit scaling.
            if (Properties.nvhType == _NVHType.FlexRegOrder || Properties.nvhType == _NVHType.FlexRegTacho ||
                Properties.nvhType == _NVHType.FlexIrregOrder || Properties.nvhType == _NVHType.FlexIrregTacho||
                Properties.isSLMHistogram || Properties.isVCSErrorSpectra)
            {
                //不对旋转分析的顶端数据进行EU处理
                return;
            }
            // The condition is true when Recording is null or its type is TTL3, RPC_SHORT_BIN_TIME
            // or TDMS; recordings of any other type pass through unscaled.
            if (!(this.Recording != null && this.Recording.RecordingProperty.RecordingType != RecordingType.TTL3 && this.Recording.RecordingProperty.RecordingType != RecordingType.RPC_SHORT_BIN_TIME) || this.Recording.RecordingProperty.RecordingType == RecordingType.TDMS)//对于RPC2002日志文件，x轴的长度是y轴的两倍，所以需要特殊处理
            {
                ApplyEUSetting(values, 0, Properties.defaultFactorX, Properties.defaultOffsetX, sds);

                // Spider H signals with a temperature Y get factor 1 and offset 0 instead of the
                // stored defaults.
                if (sigProperties.isSpiderHSignal && Properties.yQuantity == CommonConstant.WellKnownTemperature)//温度场景下，不应用单位转化，因为单位目前不存在于标准继承表里面
                    ApplyEUSetting(values, 1, 1, 0, sds);
                else
                    ApplyEUSetting(values, 1, Properties.defaultFactorY, Properties.defaultOffsetY, sds);
                // Z is scaled when the dimension field is above 2 and there are more than two
                // arrays, or for live signals that carry more than two arrays.
                if ((dimension > 2 && values.Length > 2) || (values.Length > 2 && this is ILiveSignal))//ILiveSignal表示ILiveSpiderSignalReader类型读取到的值为三个通道，但是count值是2
                {
                    ApplyEUSetting(values, 2, Properties.defaultFactorZ, Properties.defaultOffsetZ, sds);
                }
            }
        }
        /// <summary>
        /// Chooses a factor and an offset for one dimension in one of four branches: AVD
        /// conversion, strain/stress, limit moment or the general unit exponent. It then applies
        /// them through ApplyFactorAndOffset only when they differ from identity by more than
        /// 1e-12.
        /// </summary>
        protected virtual void ApplyEUSetting(double[][] values, int dimension, double defaultFactor, double defaultOffset, SignalDataSetting sds = default(SignalDataSetting))
        {
            // Y of averaged-division signals and OT statistic phase signals is never scaled.
            if (dimension == 1 && Properties.isDivAvgSignal) return;
            if (dimension == 1 && Properties.isOTStatisticPhase) return;

            // A factor below 1e-12 in magnitude is treated as 1, so a bad stored unit cannot zero
            // the data.
            if (System.Math.Abs(defaultFactor) < 1e-12) defaultFactor = 1;//为了防止配置文件中单位读取出错
            int? minformula = null;

            // minformula is a floor on the exponent u used in the general branch. The scaling is
            // taken from DisplayFormat by integer-dividing by 10000 and multiplying back, e.g.
            // 30012 becomes 30000.
            if (SoftwareModeExtension.IsSpider(RecordingManager.Manager.SoftwareMode) && dimension == 1 && this.Type == SignalType.Frequency && Properties.nvhType != _NVHType.User)
            {
                _SpectrumScalingType ss = (_SpectrumScalingType)(((int)this.DisplayFormat / 10000 )* 10000);
                switch (ss)
                {
                    case _SpectrumScalingType.eAmplitude:
                    case _SpectrumScalingType.eMS:
                    case _SpectrumScalingType.ePhysicalAmplitude:
                        minformula = 2;
                        break;
                    default:
                        //do nothing
                        break;
                }
            }
            // Strain Y of time-domain signals also gets an exponent of at least 2.
            if (dimension == 1 && GetQuantity(dimension) == CommonConstant.WellKnownStrain && Properties.NvhType == _NVHType.TimeDomain)
            {
                minformula = 2;
            }

            double factor;
            // The physical dimension comes from the signal, or else from its quantity name. If
            // neither gives one, no scaling is done.
            AoPhysicalDimension phyDimension = GetPhysicDimension(dimension);
            if (phyDimension == null)
            {
                phyDimension = SensitivityController.GetPhyDimensionByQuantity(GetQuantity(dimension));
                if (phyDimension == null)
                    return;
            }
            string unitName = string.Empty;
            if (dimension == 1)
            {
                unitName = GetQuantity(1);
            }
            if (RequireAVDConversion(dimension, sds))
            {
                ///积分相当于x1/2,微分相当于*2
                IntegrationMode eInt = (sds.DisplayFormat == DisplayFormat.Unknown) ? Properties.integrationMode : sds.IntegrationMode;

                //需要将定义的灵敏度组中的特定单位转化成标定值--------用户在软件显示的灵敏度和自定义状态栏对应的单位：加速度（蓝色）、速度（红色）、位移（绿色）
                NVHUnit eu;

                // The selected unit is acceleration, velocity or, for any other mode,
                // displacement. VDC/VDS modes read the VDC unit set.
                if (eInt == IntegrationMode.Acceleration)
                {
                    if (!Common.SoftwareModeExtension.IsVDCOrVDS(RecordingManager.Manager.SoftwareMode))
                    {
                        eu = SensitivityController.GetSelectedEU(CommonConstant.WellKnownAcceleration);
                    }
                    else
                    {
                        eu = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownAcceleration);
                    }
                }
                else if (eInt == IntegrationMode.Velocity)
                {
                    if (!Common.SoftwareModeExtension.IsVDCOrVDS(RecordingManager.Manager.SoftwareMode))
                    {
                        eu = SensitivityController.GetSelectedEU(CommonConstant.WellKnownVelocity);
                    }
                    else
                    {
                        eu = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownVelocity);
                    }

                }
                else
                {
                    if (!Common.SoftwareModeExtension.IsVDCOrVDS(RecordingManager.Manager.SoftwareMode))
                    {
                        eu = SensitivityController.GetSelectedEU(CommonConstant.WellKnownDisplacement);
                    }
                    else
                    {
                        eu = SensitivityController.GetVDCSelectedEU(CommonConstant.WellKnownDisplacement);
                    }
                }

                // For these time and histogram types, except PA live signals, the ratio is
                // squared. Example: default 2 and unit factor 4 give 0.5, squared to 0.25.
                if ((Properties.nvhType == _NVHType.TimeDomain || Properties.nvhType == _NVHType.HistogramLive ||
                    Properties.nvhType == _NVHType.TimeDomainGated || Properties.nvhType == _NVHType.TimeDomainDutyAveraged ||
                    Properties.nvhType == _NVHType.HistogramTimeGated
                    ) && !(Properties.liveSignalType == LiveSignalType.PA))
                //需要将文件里记录的灵敏度信息转化成标定值
                {
                    factor = defaultFactor / eu.Factor;
                    factor *= factor;
                }
                else if (Properties.nvhType == _NVHType.TimeDomain)
                {
                    factor = defaultFactor / (eu.Factor * eu.Factor);
                }
                else if (Properties.nvhType == _NVHType.User)
                {
                    int integratIndex;
                    bool isAvdAsDenominator;
                    //需要将定义的灵敏度组中的特定单位转化成标定值
                    //converting of the H signal which has a squared unit.So it can't be integrated directly
                    if (IsHSignalSupportAVDConversion(out integratIndex, out isAvdAsDenominator))
                    {
                        string unitNameH = GetQuantityNameByIntegrationIndex(integratIndex);
                        NVHUnit euH;
                        if (!Common.SoftwareModeExtension.IsVDCOrVDS(RecordingManager.Manager.SoftwareMode))
                        {
                            euH = SensitivityController.GetSelectedEU(unitNameH);
                        }
                        else
                        {
                            euH= SensitivityController.GetVDCSelectedEU(unitNameH);
                        }
                        double toStandard = GetUnitFactor(dimension);
                        if (isAvdAsDenominator)
                            factor = (eu.Factor / euH.Factor) * defaultFactor / toStandard;
                        else
                            factor = (euH.Factor / eu.Factor) * defaultFactor / toStandard;

                        if (this.Properties.IsInverseHSignal)
                            factor = 1/factor;
                    }
                    else
                    {
                        factor = defaultFactor / eu.Factor;
                    }
                }
                else
                {
                    factor = defaultFactor / eu.Factor;
                }

                // The offset adds the selected unit's offset to the stored default offset.
                double offset = defaultOffset + eu.Offset;

                if (Math.Abs(factor - 1.0) > 1e-12 || Math.Abs(offset) > 1e-12)
                {
                    ApplyFactorAndOffset(values[dimension], factor, offset);
                }
            }
            else if (RequireStrainStressConversion(dimension))//应变和应力标定关系的传递
            {
                NVHUnit eu;
                // Same pattern as the AVD branch, using the selected strain or stress unit
                // according to the conversion mode.
                if (Properties.strainConversionMode == StrainConversionMode.Strain)
                {
                    eu = SensitivityController.GetSelectedEU(CommonConstant.WellKnownStrain);
                }
                else
                {
                    eu = SensitivityController.GetSelectedEU(CommonConstant.WellKnownStress);
                }
                double defaultOff;
                if ((Properties.nvhType == _NVHType.TimeDomain || Properties.nvhType == _NVHType.HistogramLive
                    ) && !(Properties.liveSignalType == LiveSignalType.PA))
                {
                    factor = defaultFactor / eu.Factor;
                    factor *= factor;
                }
                else if (Properties.nvhType == _NVHType.TimeDomain)
                {
                    factor = defaultFactor / (eu.Factor * eu.Factor);
                }
                else
                {
                    factor = defaultFactor / eu.Factor;

                }

                defaultOff = defaultOffset + eu.Offset;

                if (Math.Abs(factor - 1.0) > 1e-12 || Math.Abs(defaultOff) > 1e-12)
                {
                    ApplyFactorAndOffset(values[dimension], factor, defaultOff);
                }
            }
            else if (dimension == 1 && Properties.IsAdvLimitMomentSignal && (this is ISpiderLiveSignal || Properties.isLimitSignal))
            {//仅针对limit signal以及Spider在线信号，当其signalType等于LimitFillBand或者LimitMoment,对其支持N*mm以及inch*lbf类型单位切换
            //需要将定义的灵敏度组中的特定单位转化成标定值
                NVHUnit eu = SensitivityController.GetSelectedEU(GetQuantity(1));
                // Limit moment signals divide by the product of the selected Y unit factor and the
                // displacement unit factor. The result is squared for time-domain signals.
                NVHUnit distanceEU = SensitivityController.GetSelectedEU(CommonConstant.WellKnownDisplacement);
                double toStandard = eu.Factor * distanceEU.Factor;

                factor = defaultFactor / toStandard;

                if (Properties.nvhType == _NVHType.TimeDomain)
                {
                    factor *= factor;
                }
                double defaultOff = defaultOffset + eu.Offset;

                if (Math.Abs(factor - 1.0) > 1e-12 || Math.Abs(defaultOff) > 1e-12)
                {
                    ApplyFactorAndOffset(values[dimension], factor, defaultOff);
                }
            }
            else
            {
                //需要将定义的灵敏度组中的特定单位转化成标定值
                double u;
                // u is the exponent reported for the selected unit of this quantity, raised to
                // minformula when it is lower.
                SensitivityController.GetSelectedEU(phyDimension, GetQuantity(dimension), out u);
                if (minformula.HasValue && u < minformula.Value)
                    u = minformula.Value;
                //acc:m/s²
                //curValue:g
                //acc = curValue * 9.8(unitfactor)
                //curValue = acc / 9.8
                double toStandard = GetUnitFactor(dimension);
                double fa;
                // Outside PA, u of 0 counts as 1. Octave Y forces 2, and the listed types with u
                // of 1 on Y also use 2. Then fa = (default/toStandard)^u. Example: 1 and 2 with u
                // 2 give 0.25.
                if (!(sigProperties.liveSignalType == LiveSignalType.PA))
                {
                    u = (u == 0) ? 1 : u;
                    if (this.Properties.isOctaveTrace && dimension == 1)
                        u = 2;
                    if ((Properties.nvhType == _NVHType.TimeDomain || Properties.nvhType == _NVHType.HistogramLive ||
                        Properties.nvhType == _NVHType.TimeDomainGated || Properties.nvhType == _NVHType.History
                        || Properties.nvhType == _NVHType.TimeDomainDutyAveraged || Properties.nvhType == _NVHType.HistogramTimeGated
                        || Properties.nvhType == _NVHType.FlexIrregOrder || Properties.nvhType == _NVHType.TransientRecordingRaw) && (u == 1) && dimension == 1)
                    {
                        u = 2;
                    }
                    fa = Math.Pow(defaultFactor / toStandard, u);
                }
                else
                {
                    // For PA histogram-live or octave signals the whole ratio is raised to u. For
                    // other PA signals only toStandard is: e.g. default 3, toStandard 2, u 2 give
                    // 0.75.
                    if (Properties.nvhType == _NVHType.HistogramLive || this.Properties.isOctaveTrace)
                    {
                        if (this.Properties.isOctaveTrace)
                            u = 2;
                        fa = Math.Pow(defaultFactor / toStandard, u);
                    }
                    else
                    {
                        u = (u == 0) ? 1 : u;
                        fa = defaultFactor / Math.Pow(toStandard, u);
                    }
                }

                // VCS swept THD time signals always get a Y factor of 100, replacing anything
                // computed above.
                if (dimension == 1 && (this.Properties.isVCSSweptTHDSignal && this.Properties.NvhType == _NVHType.TimeDomain))
                {
                    fa = 100;
                }
                
                // Inverse H User signals take the reciprocal factor.
                if (Properties.IsInverseHSignal && Properties.nvhType == _NVHType.User) fa = 1 / fa;

                double toStandardOffset = GetUnitOffset(dimension);
                // Example: default offset 10, unit offset 4 and toStandard 2 give an offset of 3.
                double Ofs =( defaultOffset - toStandardOffset) / toStandard;

                // This branch is the only one that checks values for null before applying.
                if ((Math.Abs(fa - 1.0) > 1e-12 || Math.Abs(Ofs) > 1e-12) && values != null)
                {
                    ApplyFactorAndOffset(values[dimension], fa, Ofs);
                }
            }
        }
        /// <summary>
        /// 根据积分的值返回对应的量纲
        /// </summary>
        /// <param name="integrationIndex"></param>
        /// <returns></returns>
        protected internal static string GetQuantityNameByIntegrationIndex(int integrationIndex)
        {
            // Maps 1, 2 and 3 to acceleration, velocity and displacement, the same numbering that
            // IsHSignalWithAVDQuantity returns. Any other index gives an empty string.
            if (integrationIndex == 1)
                return CommonConstant.WellKnownAcceleration;
            else if (integrationIndex == 2)
                return CommonConstant.WellKnownVelocity;
            else if (integrationIndex == 3)
                return CommonConstant.WellKnownDisplacement;
            return string.Empty;
        }

        /// <summary>
        /// 将应力和应变进行相互转换
        /// </summary>
        /// <param name="?"></param>
        protected virtual void ApplyStrainConversion(double[][] values)
        {
            // A quantity containing strain in Stress mode is multiplied by youngsFactor*1e9. A
            // quantity containing pressure in Strain mode is divided by it. Example: youngsFactor
            // 200 multiplies by 2e11. Matching is by substring.
            StrainConversionMode mode = sigProperties.strainConversionMode;//当StrainConversionMode为Strain或者Stress的时候,应变才先进行关系的转换

            if (mode == StrainConversionMode.Default)
                return;

            string quantity = GetQuantity(1);//得到信号的属性
            bool toStress;
            if (quantity.Contains(CommonConstant.WellKnownStrain))
            {
                if (mode != StrainConversionMode.Stress)
                    return;
                toStress = true;
            }
            else if (quantity.Contains(CommonConstant.WellKnownPressure))//压力和应变一比例转换
            {
                if (mode != StrainConversionMode.Strain)
                    return;
                toStress = false;
            }
            else
            {
                return;
            }

            //根据两个YoungFactor先算出有个系数,再对Y值进行相应的设置
            //应力/应变
            if (toStress)
            {
                for (int i = 0; i < values[1].Length; i++)
                    values[1][i] *= Properties.youngsFactor * 1e9;
            }
            else
            {
                for (int i = 0; i < values[1].Length; i++)
                    values[1][i] /= Properties.youngsFactor * 1e9;
            }
        }
        /// <summary>
        /// The base version does nothing; subclasses provide the integration.
        /// </summary>
        protected virtual void ApplyIntegration(double[][] values, IntegrationMode mode)
        { }

        //for older use
        protected virtual void ApplyIntegration(double[][] values)
        {
            // This overload uses the signal's own integration mode.
            ApplyIntegration(values, sigProperties.integrationMode);
        }

        /// <summary>
        /// Rewrites repeated factors such as "m*m" as "m²" and then replaces "^2" with "²". Trace:
        /// for "m*m", l stops at 0, the left "m" equals the right "m", and the result is "m²".
        /// "N*m" stops with no match and stays "N*m".
        /// </summary>
        protected string CombineSquareUnit(string unit)
        {
            if (string.IsNullOrEmpty(unit))
            {
                return unit;
            }
            int index = unit.IndexOf("*");
            if (index == -1)
            {
                return unit;
            }

            try
            {
                while (index > -1)
                {
                    string quanti = string.Empty;
                    int r = index + 1;
                    int l = index - 1;
                    if (r < unit.Length)
                    {
                        // Scans left for a character equal to the first character after '*' whose
                        // own left neighbour differs; that position is taken as the start of the
                        // left operand.
                        while (l >= 0)
                        {
                            if (unit[l] == unit[r] && (l - 1 < 0 || unit[l - 1] != unit[r]))
                                break;
                            l--;
                        }
                        if (l >= 0)
                        {
                            quanti = unit.Substring(l, index - l);
                            string temp = unit.Substring(r, index - l);
                            // If the right side does not repeat the left operand, the search moves
                            // on to the next '*'. Substring overruns end in the catch, so the unit
                            // is returned with only "^2" replaced.
                            if (quanti != temp)
                            {
                                index = unit.IndexOf("*", index + 1);
                                continue;
                            }
                        }
                        else
                            break;
                    }
                    else
                        break;

                    if (string.IsNullOrEmpty(quanti))
                        break;

                    // After a merge the string is shorter, so the search starts again from the
                    // first '*'.
                    unit = unit.Substring(0, l) + quanti + "²" + unit.Substring(index + quanti.Length + 1);
                    index = unit.IndexOf("*");
                }
            }
            catch
            { }
            return unit.Replace("^2", "²");
        }
        /// <summary>
        /// Returns 1, 2 or 3 when the lower-cased, bracket-free, square-merged Y unit contains an
        /// acceleration, velocity or displacement unit name, checked in that order. Otherwise, and
        /// for types other than User and FlexRegTacho, it returns 0.
        /// </summary>
        public int IsHSignalWithAVDQuantity()
        {
            if (Properties.NvhType == _NVHType.User || Properties.nvhType == _NVHType.FlexRegTacho)
            {
                string temp = Properties.yUnit;
                temp = temp.Replace("(", "").Replace(")", "").ToLower();
                temp = CombineSquareUnit(temp);
                if (string.IsNullOrEmpty(temp))
                {
                    return 0;
                }

                string[] accAll = SensitivityController.GetUnitNames(CommonConstant.WellKnownAcceleration);
                foreach (string unit in accAll)
                {
                    if (temp.Contains(unit.ToLower()))
                    {
                        return 1;
                    }
                }

                string[] velAll = SensitivityController.GetUnitNames(CommonConstant.WellKnownVelocity);
                foreach (string unit in velAll)
                {
                    if (temp.Contains(unit.ToLower()))
                    {
                        return 2;
                    }
                }


                string[] dispAll = SensitivityController.GetUnitNames(CommonConstant.WellKnownDisplacement);
                foreach (string unit in dispAll)
                {
                    if (temp.Contains(unit.ToLower()))
                    {
                        return 3;
                    }
                }
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// Parses defaultUnitY shaped like "(a)/(b)". The first bracket goes to denominator and the
        /// second to numerator, and each is matched exactly against acceleration, velocity and
        /// displacement unit names. When both sides match, or neither does, the result is false
        /// with index 0.
        /// </summary>
        public bool IsHSignalSupportAVDConversion(out int HSignalIntegratIndex, out bool isAvdAsDenominator)
        {
            HSignalIntegratIndex = 0;
            int integrateStandard = 0;
            isAvdAsDenominator = false;

            if (Properties.NvhType == _NVHType.User || Properties.nvhType == _NVHType.FlexRegTacho)
            {
                string temp = Properties.defaultUnitY;
                temp = CombineSquareUnit(temp);
                if (string.IsNullOrEmpty(temp)) { return false; }
                // Both groups are greedy, so nested brackets stay inside the captured text and are
                // trimmed only at the ends.
                Regex r = new Regex("\\((.*)\\)\\s*/\\s*\\((.*)\\)");
                Match m = r.Match(temp);
                if (!(m.Success && m.Groups.Count == 3)) { return false; }
                string denominator = m.Groups[1].Value.ToLower().Trim(new char[] { ' ', '(', ')' });
                string numerator = m.Groups[2].Value.ToLower().Trim(new char[] { ' ', '(', ')' });
                string[] accAll = SensitivityController.GetUnitNames(CommonConstant.WellKnownAcceleration);
                // When a name appears in more than one list, a later list overwrites the index set
                // by an earlier one.
                foreach (string unit in accAll)
                {
                    if (string.Equals(denominator, unit.ToLower()))
                    {
                        HSignalIntegratIndex = 1;
                    }
                    if (string.Equals(numerator, unit.ToLower()))
                    {
                        integrateStandard = 1;
                    }
                }
                string[] velAll = SensitivityController.GetUnitNames(CommonConstant.WellKnownVelocity);
                foreach (string unit in velAll)
                {
                    if (string.Equals(denominator, unit.ToLower()))
                    {
                        HSignalIntegratIndex = 2;
                    }
                    if (string.Equals(numerator, unit.ToLower()))
                    {
                        integrateStandard = 2;
                    }
                }
                string[] dispAll = SensitivityController.GetUnitNames(CommonConstant.WellKnownDisplacement);
                foreach (string unit in dispAll)
                {
                    if (string.Equals(denominator, unit.ToLower()))
                    {
                        HSignalIntegratIndex = 3;
                    }
                    if (string.Equals(numerator, unit.ToLower()))
                    {
                        integrateStandard = 3;
                    }
                }

                if (HSignalIntegratIndex > 0 && integrateStandard > 0)//分子分母都满足积分和微分的条件，则不进行积分微分的处理,返回false
                {
                    HSignalIntegratIndex = 0;
                    return false;
                }
                // A match only in the first bracket returns that index with isAvdAsDenominator
                // false. A match only in the second bracket returns its index with the flag true.
                if (HSignalIntegratIndex > 0)
                {
                    return true;
                }
                else if (integrateStandard > 0)
                {
                    HSignalIntegratIndex = integrateStandard;
                    isAvdAsDenominator = true;
                    return true;
                }
                return false;
            }
            return false;
        }

        //对数X轴的复数频谱按线性步长插值
        internal virtual double[][] LinearInterpolation(double[][] values, double preXValue, double preRYValue, double preIYValue, double startX)
        {
            // values[1] holds interleaved real and imaginary parts. Input that fails these checks,
            // or does not need resampling, is returned as the same array.
            if (values == null || values.Length < 2 || values[0] == null || values[1] == null)
                return values;

            if (!NeedLinearInterpolation())
                return values;

            // The new step spreads the span from xStart to the last geometric point over frameSize
            // steps. Example: xStart 1, xStep 2, frameSize 4 give (8-1)/4 = 1.75.
            long newXFrameSize = (long)frameSize;
            double newStepX = (Properties.xStart * Math.Pow(Properties.xStep, frameSize - 1) - Properties.xStart) / newXFrameSize;

            double[] newXFrame = new double[newXFrameSize];
            double[] newYFrame = new double[newXFrameSize * 2];
            double[][] result = new double[2][] { newXFrame, newYFrame };
            double w = 1;
            try
            {
                long newXIndex = 0;

                for (int i = 0; i < values[0].Length; i++)
                {
                    // A source point equal to preXValue is copied as is and becomes the new startX
                    // for the grid.
                    if (preXValue == values[0][i])
                    {
                        newXFrame[newXIndex] = values[0][i];
                        newYFrame[newXIndex * 2] = values[1][i * 2];
                        newYFrame[newXIndex * 2 + 1] = values[1][i * 2 + 1];
                        startX = values[0][i];
                        ++newXIndex;
                        continue;
                    }

                    //每个新X之间的Y值差值
                    int xStepIndex = (int)((values[0][i] - startX) / newStepX);
                    double xStepSize = values[0][i] - preXValue;

                    for (int j = 1; j <= xStepIndex; j++)
                    {
                        startX += newStepX;
                        w = (startX - preXValue) / xStepSize;
                        double tempYR = preRYValue + w * (values[1][i * 2] - preRYValue);
                        double tempYI = preIYValue + w * (values[1][i * 2 + 1] - preIYValue);

                        // Points past the end of the output arrays are not written, only traced,
                        // while the index still advances.
                        if (newXIndex < newXFrame.Length && (newXIndex * 2 + 1) < newYFrame.Length)
                        {
                            newXFrame[newXIndex] = startX;
                            newYFrame[newXIndex * 2] = tempYR;
                            newYFrame[newXIndex * 2 + 1] = tempYI;
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("Length:{0}, Offset:{1}", newXFrame.Length, newXIndex));
                        }

                        ++newXIndex;
                    }

                    preXValue = values[0][i];
                    preRYValue = values[1][i * 2];
                    preIYValue = values[1][i * 2 + 1];
                }
            }
            catch(Exception e)
            {
                Trace.WriteLine(e.Message);
            }
            return result;
        }

        //是否需要线性插值【针对复变光谱】
        internal bool NeedLinearInterpolation()
        {
            // Resampling applies only to complex frequency signals with a log X axis and a nonzero
            // xStart, and only when the export setting asks for MagPhase.
            if (!IsComplexData || !Properties.xAxisLogFormat || Properties.xStart == 0 || Properties.SignalType != SignalType.Frequency)
                return false;
           
            var sp = Properties as FrequencyDomainSignalProperties;
            DisplayFormat displayFormat;
            DisplayFormatY dfTypeY;
            _SpectrumScalingType scaling;

            RecordingManager.Manager.GetSpectrumFormatExportSetting(sp.NvhType, sp.isHistogram || sp.isSLMHistogram, sp.octaveType, out displayFormat, out dfTypeY, out scaling);

            if (dfTypeY == DisplayFormatY.MagPhase)
            {
                return true;
            }
            return false;
        }

        //根据已知变量算出线性插值后的X值得步长
        internal double GetXStepAfterLinearInter()
        {
            if (NeedLinearInterpolation())
            {
                // Same step formula as LinearInterpolation, with a frameSize of 0 treated as 1.
                // Without resampling, the stored xStep is returned.
                return (Properties.xStart * Math.Pow(Properties.xStep, frameSize - 1) - Properties.xStart) / (frameSize == 0 ? 1 : frameSize);
            }
            else
            {
                return Properties.xStep;
            }
        }

        #endregion
    }
}
