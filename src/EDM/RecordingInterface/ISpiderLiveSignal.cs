using Common;
using Common.Spider;
using System;
using System.Drawing;

namespace EDM.RecordingInterface
{
    /// <summary>
    /// This interface does not derive from ILiveSignal, though both declare IsRequiredForDisplay. A
    /// class implementing both gets one property for both unless it implements one of them
    /// explicitly. DisplayName comes both directly and through ISignal.
    /// </summary>
    public interface ISpiderLiveSignal : ISignal, IDisplayName
    {
        /// <summary>
        /// SignalID is an int kept separate from the ulong ISignal.SignalIndex. With DeviceId and
        /// DeviceSN, it matches by type the deviceId, sn and signalID arguments of
        /// DelGetSpiderLiveSignal.
        /// </summary>
        int SignalID { get; }

        #region special signal types
        /// <summary>
        /// Gets whether the signal is a time block signal or not
        /// </summary>
        bool IsTimeBlock { get; }
        /// <summary>
        /// Gets whether the signal is a time signal or not
        /// </summary>
        bool IsTimeStream { get; }
        /// <summary>
        /// Get whether is shock block signal or not
        /// </summary>
        bool IsShockBlockSignal { get; }
        /// <summary>
        /// Gets whether is PRC F
        /// </summary>
        bool IsPreRandomControlFSignal { get; }
        /// <summary>
        /// Is Sine Or Shock Data
        /// </summary>
        bool IsSineOrShockSpecturm { get; }
        /// <summary>
        /// Gets whether the display with level
        /// </summary>
        bool IsDisplayedWithLevel { get; }
        /// <summary>
        /// Gets whether need to calculated by pc when measured with DSA
        /// </summary>
        bool IsCalculatedByPC { get; }
        /// <summary>
        /// Gets whether the signal is H test	
        /// </summary>
        bool IsSpiderHSignal { get; }
        /// <summary>
        /// Gets whether the signal can be record to local
        /// </summary>
        bool CanRecordLocal { get; }
        /// <summary>
        /// Gets whether the signal is signale specturm
        /// </summary>
        bool IsSineSpecturm { get; }

        /// <summary>
        /// Gets whether the signal is shock profile related block
        /// </summary>
        bool IsShockProfileRelatedBlock { get; }

        /// <summary>
        /// Is VCS random module signal of module frequency or limit signal
        /// </summary>
        bool IsVCSRandomModuleFrequencySignal { get; }

        /// <summary>
        /// A limit Signal
        /// </summary>
        bool IsLimitSignal { get; }

        /// <summary>
        /// Checks whether the Signal is Control Signal
        /// </summary>
        bool IsVCSControlSignal { get; }

        /// <summary>
        /// Get signal is tacho rpm signal or not
        /// </summary>
        bool IsTachoRPMSignal { get; }

        /// <summary>
        /// Is Time History of Kurtosis
        /// </summary>
        bool IsKurtosisHistorySignal { get; }

        /// <summary>
        /// Identfies the signal is of the time RMS
        /// </summary>
        bool IsTimeRMS { get; }

        /// <summary>
        /// Whether is PC PSD shock history or PC shock
        /// </summary>
        bool IsPCDSAStatisticsSignal { get; }

        /// <summary>
        /// Is there the block in PC mode sine
        /// </summary>
        bool IsPCSineHistorySignal { get; }

        /// <summary>
        /// Identies if current signal is of the time peak
        /// </summary>
        bool IsTimePeak { get; }
        #endregion

        #region methods 

        /// <summary>
        /// Gets whether need draw last data of profile
        /// </summary>
        bool IsRequiredForDisplay { get; set; }

        /// <summary>
        /// Gets whether the signal is a VCS profile related signal
        /// </summary>
        bool IsVCSProfileRelatedSignal { get; }

        /// <summary>
        /// Gets whether the signal is an OT ODR spectra signal
        /// </summary>
        bool IsOTODRSpectraSignal { get; }

        /// <summary>
        /// Gets whether the signal is a sine signal
        /// </summary>
        bool IsSineSignal { get; }

        /// <summary>
        /// Gets whether the signal is H or I test signal
        /// </summary>
        bool IsVCSHSignal { get; }

        /// <summary>
        /// Gets whether the signal is a dual phase signal
        /// </summary>
        bool IsDualPhaseSignal { get; }

        /// <summary>
        /// Gets whether the signal is a mix tone signal
        /// </summary>
        bool IsMixToneSignal { get; }
        /// <summary>
        /// Gets if the signal is a mil std 810f signal
        /// </summary>
        bool IsMILSTD810FSignal { get; }

        /// <summary>
        /// Gets whether the signal has deviation lines
        /// </summary>
        bool NeedDrawDeviationLines { get; }

        /// <summary>
        /// Indentifies if current signal if have rpm cursor
        /// </summary>
        bool IsHaveRPMCursorSignal { get; }
 
        /// <summary>
        /// Is Sine Filter Specturm
        /// </summary>
        bool IsSineFilterSpecturm { get; }

        /// <summary>
        /// Gets whether the curSignal is shockControlScroll or not?
        /// </summary>
        bool IsShockControlScrollSignal { get; }
 
        /// <summary>
        /// Is Shock noise signal of PC Mode
        /// </summary>
        bool IsShockNoiseSignal { get; }
        /// <summary>
        /// Is Shock Error signal of PC Mode
        /// </summary>
        bool IsShockErrorSignal { get; }

        /// <summary>
        /// Is it the shock control spectrum signal in PC mode
        /// </summary>
        bool IsShockControlSignal { get; }

        /// <summary>
        /// Whether is Shock profile in PC mode scrip
        /// </summary>
        bool IsShockProfileSignal { get; }

        /// <summary>
        /// Whether is PC Mode control history Signal
        /// </summary>
        bool IsControlHistorySignal { get; }

        /// <summary>
        /// Checks whether the signal is a RMSPKSignal or not
        /// </summary>
        bool IsRMSPKSignal { get; }

        /// <summary>
        /// Whether is PC Mode profile or RTM profile
        /// </summary>
        bool IsVCSProfileSignal { get; }

        bool IsSineUpDownSignal { get; }
		#endregion
        #region Properties

        bool IsSweepSignal { get; }

        bool IsVCSSineLimitSignal { get; }

        /// <summary>
        /// Is Sine THD Sigal or not
        /// </summary>
        bool IsSineTHD { get; }

        /// <summary>
        /// Is Multi Sweep Signal
        /// </summary>
        bool IsMultiSweepSignal { get; }

        /// <summary>
        /// Gets whether the signal is an abort or alarm signal
        /// </summary>
        bool IsAbortOrAlarmSignal { get; }

        /// <summary>
        /// Gets whether the ODS attribute is initialized or not.
        /// </summary>
        bool IsODSAttributeInitialized { get; }

        /// <summary>
        /// Gets whether the signal is cloned or not.
        /// </summary>
        bool IsCloned { get; }

        /// <summary>
        /// Whether is shockAbortSignal in pc calc mode
        /// </summary>
        bool IsShockAbortSignal { get; }

        /// <summary>
        /// Gets whether is a new 3d signal
        /// </summary>
        bool IsNew3DSignal { get; }

        /// <summary>
        /// Is Sine Noise Signal
        /// </summary>
        bool IsSineNoiseSignal { get; }

        /// <summary>
        /// Is input histogram signal
        /// </summary>
        bool IsInputHistogramSignal { get; }
        
        /// <summary>
        /// Mix tone mode
        /// </summary>
        bool IsMixToneCtrol { get; }
        /// <summary>
        /// These statistics are float while frame data is double, so they carry only about seven
        /// significant digits and may differ slightly from values computed on the frames.
        /// </summary>
        float CurRMS { get; }
        float CurPkPk { get; }
        float CurPeak { get; }
        float CurMean { get; }
        float CurPeakFrequency { get; }

        ModuleType RelatedModuleType { get; }
        MeasurementConfigType MeasureType { get; }

        double ProfileXMin { get; }
        double ProfileXMax { get; }
        double Cur3DZRPM { get; }
        uint DeviceId { get; }
        string DeviceSN { get; }

        /// <summary>
        /// Gets whether the signal is a OTSpectraSignal signal
        /// </summary>
        bool IsOTSpectraSignal { get; }

        /// <summary>
        /// Checks whether the signal has valid datas  ,like crosstalk cancellation filter signal e.g.
        /// </summary>
        bool HasValidDatas { get; }
        #endregion //Properties

        #region Methods

        /// <summary>
        /// The tuple items are unnamed, so implementers and callers must agree on the order Item1,
        /// Item2, Item3.
        /// </summary>
        Tuple<double, double, bool> GetXAxisMinMaxWhenAutoRange(DisplayRangeSetting setting);
        /// <summary>
        /// Both bounds are nullable, so callers must check HasValue before using either one.
        /// </summary>
        Tuple<double?,double?,bool> CheckCompositeXDisplayValue( DisplayRangeSetting setting);
        void SetColor(Color color);
        /// <summary>
        /// Color is a struct, so the returned value is a copy and changing it does not affect the
        /// signal.
        /// </summary>
        Color GetColor();
        double[][] GetRecordFileData(double xValue);
        /// <summary>
        /// SignalDataSetting is a struct passed by value, so changes the implementation makes to
        /// its fields do not reach the caller.
        /// </summary>
        double[][] GetFrameWithDisplayFormat(int frameIndex, SignalDataSetting signalDataSetting);
        double[][] GetFrameWithDisplayFormatForTimeTrace(SignalDataSetting signalDataSetting);
        double[][] Get3DFrameWithDisplayFormat(SignalDataSetting signalDataSetting);
        byte[] GetLastDisplayFrameBuffer(bool isOriginal);

        double GetTachoRPM(int index);
        double GetSampleRate();

        string GetTestNodes();

        /// <summary>
        /// Gets the frame count of block signals in history
        /// </summary>
        int FrameCountOf3D { get; }

        #endregion
    }
}
