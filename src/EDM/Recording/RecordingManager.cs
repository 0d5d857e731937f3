/*
 * Keeps one shared manager that opens, caches, closes, renames and exports measurement recordings,
 * and that picks the display and export formats for spectrum signals. Opened recordings live in
 * two static dictionaries keyed by path, one holding the recording and one its last open or access
 * time. OpenRecording fills both, while CloseRecording, RenameRecording and UpdateRecordingPath
 * keep them in step, and the oldest entries are closed once the count passes a limit. Spectrum
 * formats come from user settings stored per _NVHType and parsed from strings, with hard-coded
 * per-type defaults filling any element left Unknown. Around this sit helpers that map file
 * extensions to recording types, read single values from ATFX XML, delete associated files, and
 * turn bracketed channel suffixes into modal analysis parameters.
 */
#pragma warning disable SA1402 // File may only contain a single type,
namespace EDM.Recording
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Xml;
  using ALMELIX.Reader;
  using Common;
  using EDM.RecordingInterface;
  using Spider = Common.Spider;
  using Utility = EDM.Utils.Utility;

  #region RecordingManager
  /// <summary>
  /// EDM recording manager class
  /// </summary>
  public sealed class RecordingManager : Component
  {
    /// <summary>
    /// Values of SignalProperties.nSignalType: 101 is data kept as magnitude and phase.
    /// </summary>
    internal enum SignalType { MagnitudePhase = 101 }

    #region private member declaration
    /// <summary>
    /// Export targets per source recording type, filled lazily by GetExportableTypes. Only
    /// non-empty lists are stored, and the same list instance is handed to every later caller.
    /// </summary>
    private static System.Collections.Generic.Dictionary<EDM.RecordingInterface.RecordingType, List<EDM.RecordingInterface.RecordingType>> exportableCache = new System.Collections.Generic.Dictionary<EDM.RecordingInterface.RecordingType, List<EDM.RecordingInterface.RecordingType>>();

    /// <summary>
    /// The one shared instance, created when the type is first initialized and returned by Manager.
    /// All caches below are static, so any other instance would share them too.
    /// </summary>
    private static RecordingManager manager = new RecordingManager();
    /// <summary>
    /// Open recordings keyed by the path string used to open them. The dictionary uses the default
    /// ordinal, case-sensitive key comparison, so the same file opened with different casing
    /// becomes a separate entry.
    /// </summary>
    private static ConcurrentDictionary<string, EDM.RecordingInterface.IRecording> recordingCache = new ConcurrentDictionary<string, EDM.RecordingInterface.IRecording>();

    /// <summary>
    /// Last open or access time for each path in recordingCache. OpenRecording orders by it to
    /// choose which recordings to close when the cache grows past recCountLimit, so both
    /// dictionaries must gain and lose keys together.
    /// </summary>
    private static ConcurrentDictionary<string, DateTime> recordingOpenTimeStampCache = new ConcurrentDictionary<string, DateTime>();
    /// <summary>
    /// Single export template handed out through SignalExportTemplate.
    /// </summary>
    private static SigExportTemplate sigExportTemplate = new SigExportTemplate();
    /// <summary>
    /// User-chosen display formats per _NVHType, written by UpdateSpectrumUnitDefaultSetting and
    /// read by GetDisplayFormatDefaultSettings. An element stored as Unknown falls back to a
    /// computed default.
    /// </summary>
    private static System.Collections.Generic.Dictionary<_NVHType, DisplayFormatController> defaultSpectrumUnitSettings = new System.Collections.Generic.Dictionary<_NVHType, DisplayFormatController>();
    /// <summary>
    /// Export counterpart of the display settings, written by
    /// UpdateSpectrumUnitDefaultExportSetting and read by GetSpectrumFormatExportSetting.
    /// </summary>
    private static System.Collections.Generic.Dictionary<_NVHType, DisplayFormatController> spectrumFormatExportSettings = new System.Collections.Generic.Dictionary<_NVHType, DisplayFormatController>();

    /// <summary>
    /// IntPtr.Size is 4 in a 32-bit process, so the cache holds up to 32 recordings there and up to
    /// 512 in a 64-bit process before trimming.
    /// </summary>
    private static readonly int recCountLimit = IntPtr.Size == 4 ? 32 : 512;
    /// <summary>
    /// Number of the oldest recordings closed in one trim. For example, in a 32-bit process the
    /// 33rd open recording makes the count 33, which is more than 32, so the 4 oldest are closed
    /// and 29 remain.
    /// </summary>
    private static readonly int recCountTrimSize = IntPtr.Size == 4 ? 4 : 16;

    /// <summary>
    /// Key for the RecordingFileOpened handlers in the Component's Events list.
    /// </summary>
    private static readonly object keyRecordingFileOpened = new object();
    /// <summary>
    /// Serializes OpenRecording. The lock belongs to the instance while the caches are static, so
    /// opens through two different instances are not serialized against each other.
    /// </summary>
    private readonly object openSyncObj = new object();

    #endregion

    /// <summary>
    /// big frame to read and exprt
    /// </summary>
    internal int MaxFrameToExport { get; set; } = 1600;

    #region internal properties
    /// <summary>
    /// Fixed at CoCoReader, so every SoftwareModeExtension check in this class is evaluated for
    /// that mode.
    /// </summary>
    internal Common.SoftwareMode SoftwareMode { get { return Common.SoftwareMode.CoCoReader; } }

    /// <summary>
    /// Gets or sets a value indicating whether invoke required
    /// </summary>
    internal bool InvokeRequired { get; set; }

    /// <summary>
    /// Gets or sets invoke target
    /// </summary>
    internal object InvokeTarget { get; set; }

    /// <summary>
    /// Gets or sets before invoke callback
    /// </summary>
    internal System.Action<object> BeforeInvoke { get; set; }

    /// <summary>
    /// Gets or sets after invoke callback
    /// </summary>
    internal System.Action<object> AfterInvoke { get; set; }
    #endregion

    #region public member
    /// <summary>
    /// Gets current user
    /// </summary>
    internal string CurrentUser { get; set; }

    /// <summary>
    /// Gets signal export template
    /// </summary>
    internal SigExportTemplate SignalExportTemplate
    {
      get
      {
        return sigExportTemplate;
      }
    }

    /// <summary>
    /// Gets default spectrum unit settings
    /// Key: _NVHType, Value: DisplayFormatController
    /// </summary>
    internal System.Collections.Generic.Dictionary<_NVHType, DisplayFormatController> DefaultSpectrumUnitSettings
    {
      // Returns the static dictionary itself, so changes made through it are seen by every reader
      // of the settings.
      get { return defaultSpectrumUnitSettings; }
    }

    /// <summary>
    /// Gets or sets spider measure type
    /// </summary>
    internal Common.Spider.MeasurementConfigType SpiderMeasureType { get; set; }

    /// <summary>
    /// Gets spectrum format export setting
    /// Key: _NVHType, Value: DisplayFormatController
    /// </summary>
    internal System.Collections.Generic.Dictionary<_NVHType, DisplayFormatController> SpectrumFormatExportSettings
    {
      get { return spectrumFormatExportSettings; }
    }
    #endregion

    /// <summary>
    /// Update spectrum unit default setting with changed element
    /// </summary>
    /// <param name="nvhType">_NVHType</param>
    /// <param name="newFormat">DisplayFormatX, DisplayFormatY or _SpectrumScalingType</param>
    internal void UpdateSpectrumUnitDefaultSetting(_NVHType nvhType, object newFormat)
    {
      // A new controller starts as Linear X with Unknown Y and scaling. Only the element passed in
      // newFormat becomes set, and the Unknown ones keep using the computed defaults later.
      if (!defaultSpectrumUnitSettings.ContainsKey(nvhType))
      {
        DisplayFormatController dfc = new DisplayFormatController(DisplayFormatX.Linear, DisplayFormatY.Unknown, _SpectrumScalingType.Unknown);
        dfc.ReplaceElement(newFormat);
        defaultSpectrumUnitSettings[nvhType] = dfc;
      }
      else
      {
        // Writing the controller back after ReplaceElement keeps the stored entry current whether
        // DisplayFormatController is a reference or a value type. The Remove before it does not
        // change the outcome.
        DisplayFormatController dfc = defaultSpectrumUnitSettings[nvhType];
        dfc.ReplaceElement(newFormat);
        defaultSpectrumUnitSettings.Remove(nvhType);
        defaultSpectrumUnitSettings[nvhType] = dfc;
      }
    }

    /// <summary>
    /// Update spectrum unit default export setting with changed element
    /// </summary>
    /// <param name="nvhType">_NVHType</param>
    /// <param name="newFormat">DisplayFormatX, DisplayFormatY or _SpectrumScalingType</param>
    internal void UpdateSpectrumUnitDefaultExportSetting(_NVHType nvhType, object newFormat)
    {
      // Same update as UpdateSpectrumUnitDefaultSetting, but into the export dictionary. The
      // indexer at the end either adds the entry or overwrites it.
      DisplayFormatController dfc = null;
      if (!spectrumFormatExportSettings.ContainsKey(nvhType))
      {
        dfc = new DisplayFormatController(DisplayFormatX.Linear, DisplayFormatY.Unknown, _SpectrumScalingType.Unknown);
      }
      else
      {
        dfc = spectrumFormatExportSettings[nvhType];
      }

      dfc.ReplaceElement(newFormat);
      spectrumFormatExportSettings[nvhType] = dfc;
    }

    #region parse & serilize spectrum unit
    /// <summary>
    /// Parse a setting of spectrum unit from string value
    /// </summary>
    /// <param name="nvhIndex">_NVHType value as int</param>
    /// <param name="settingItemIndex">
    /// 0: DisplayFormatX
    /// 1: DisplayFormatY
    /// 2: _SpectrumScalingType
    /// </param>
    /// <param name="settingValue">string value of DisplayFormatX/DisplayFormatY/_SpectrumScalingType</param>
    internal void ParseSpectrumUnitDisplaySetting(int nvhIndex, int settingItemIndex, string settingValue)
    {
      // settingItemIndex chooses which element settingValue names. Any index other than 0, 1 or 2
      // returns without touching the settings. The parsed enum is boxed into newFormat so
      // ReplaceElement can accept any of the three enum types.
      object newFormat = null;
      if (settingItemIndex == 0)
      {
        DisplayFormatXList dfxList = new DisplayFormatXList();
        DisplayFormatX fmtX = dfxList.Find(settingValue);

        newFormat = fmtX;
      }
      else if (settingItemIndex == 1)
      {
        DisplayFormatYList dfyList = new DisplayFormatYList();
        DisplayFormatY fmtY = dfyList.Find(settingValue);

        newFormat = fmtY;
      }
      else if (settingItemIndex == 2)
      {
        SpectrumScalingTypeList sstList = new SpectrumScalingTypeList();
        // The cast makes the call resolve to EnumString<_SpectrumScalingType>.Find.
        _SpectrumScalingType fmtSpecU = ((EnumString<_SpectrumScalingType>)sstList).Find(settingValue);

        newFormat = fmtSpecU;
      }
      else
      {
        return;
      }

      if (newFormat != null)
      {
        // nvhIndex is cast to _NVHType without a range check, so an integer with no named member
        // still becomes a dictionary key.
        UpdateSpectrumUnitDefaultSetting((_NVHType)nvhIndex, newFormat);
      }
    }

    /// <summary>
    /// Parse a setting of spectrum unit export from string value
    /// </summary>
    /// <param name="nvhIndex">_NVHType value as int</param>
    /// <param name="settingItemIndex">
    /// 0: DisplayFormatX
    /// 1: DisplayFormatY
    /// 2: _SpectrumScalingType
    /// </param>
    /// <param name="settingValue">string value of DisplayFormatX/DisplayFormatY/_SpectrumScalingType</param>
    internal void ParseSpectrumUnitExportSetting(int nvhIndex, int settingItemIndex, string settingValue)
    {
      // Mirror of ParseSpectrumUnitDisplaySetting that stores the parsed element into the export
      // settings instead.
      object newFormat = null;
      if (settingItemIndex == 0)
      {
        DisplayFormatXList dfxList = new DisplayFormatXList();
        DisplayFormatX fmtX = dfxList.Find(settingValue);

        newFormat = fmtX;
      }
      else if (settingItemIndex == 1)
      {
        DisplayFormatYList dfyList = new DisplayFormatYList();
        DisplayFormatY fmtY = dfyList.Find(settingValue);

        newFormat = fmtY;
      }
      else if (settingItemIndex == 2)
      {
        SpectrumScalingTypeList sstList = new SpectrumScalingTypeList();
        _SpectrumScalingType fmtSpecU = ((EnumString<_SpectrumScalingType>)sstList).Find(settingValue);

        newFormat = fmtSpecU;
      }
      else
      {
        return;
      }

      if (newFormat != null)
      {
        UpdateSpectrumUnitDefaultExportSetting((_NVHType)nvhIndex, newFormat);
      }
    }
    #endregion

    #region get spectrum unit setting

    #region spectrum unit related
    /// <summary>
    /// Get default spectrum type
    /// </summary>
    /// <param name="nvhType">_NVHType to specify</param>
    /// <returns>a _SpectrumScalingType</returns>
    private _SpectrumScalingType GetDefaultSpectrumType(_NVHType nvhType)
    {
      // Only Frequency, FrequencyFunction, Overall, Tachometer, Ovl_Linear, TimeFunction,
      // SlmSpectrum and SlmTimeFunction get a scaling type. Every other value keeps Unknown.
      // GetDisplayFormatDefaultSettings calls this for the branches that do not choose the scaling
      // themselves.
      _SpectrumScalingType scalingType = _SpectrumScalingType.Unknown;
      switch (nvhType)
      {
          #region well-known switch case items
        case _NVHType.None:
          break;

        case _NVHType.Time:
          break;

        case _NVHType.Frequency:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;

        case _NVHType.FrequencyFunction:
          scalingType = _SpectrumScalingType.IEEE2i2;
          break;

        case _NVHType.Overall:
          scalingType = _SpectrumScalingType.IEEE2i2;
          break;

        case _NVHType.Tachometer:
          scalingType = _SpectrumScalingType.IS2i2;
          break;

        case _NVHType.Ovl_Linear:
          scalingType = _SpectrumScalingType.IS2i2;
          break;

        case _NVHType.TimeFunction:
          scalingType = _SpectrumScalingType.IEEE2i2;
          break;

        case _NVHType.Other:
          break;

        case _NVHType.FormattedMulti:
          break;

        case _NVHType.Multi:
          break;

        case _NVHType.Ovl_1bk:
          break;

        case _NVHType.Ovl_13bk:
          break;

        case _NVHType.Histogram:
          break;

        case _NVHType.RealTimeSpec:
          break;

        case _NVHType.Ovl_Log:
          break;

        case _NVHType.Polar:
          break;

        case _NVHType.SlmTimeTrace:
          break;

        case _NVHType.SlmSpectrum:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;

        case _NVHType.SlmTimeFunction:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;

        case _NVHType.SpiderFunction:
          break;

        case _NVHType.LevelStatistics:
          break;

        case _NVHType.SlmReverbration:
          break;
          #endregion
      }

      return scalingType;
    }

    /// <summary>
    /// Get default display format Y for exporting
    /// </summary>
    /// <param name="nvhType">_NVHType to specify</param>
    /// <returns>default DisplayFormatY for exporting</returns>
    private DisplayFormatY GetDefaultExportFormatY(_NVHType nvhType)
    {
      // Listed types without an assignment, and any value not listed, return Unknown.
      // GetSpectrumFormatExportSetting uses this both when no setting is stored and when the
      // stored Y is Unknown, so an Unknown Y can still reach the combined DisplayFormat.
      DisplayFormatY fmtY = DisplayFormatY.Unknown;
      switch (nvhType)
      {
          #region all _NVHType
        case _NVHType.None:
          break;

        case _NVHType.Time:
          break;

        case _NVHType.Frequency:
          fmtY = DisplayFormatY.RealImaginary;
          break;

        case _NVHType.FrequencyFunction:
          fmtY = DisplayFormatY.Mag;
          break;

        case _NVHType.Overall:
          fmtY = DisplayFormatY.RealImaginary;
          break;

        case _NVHType.Tachometer:
          fmtY = DisplayFormatY.MagPhase;
          break;

        case _NVHType.Ovl_Linear:
          fmtY = DisplayFormatY.Mag;
          break;

        case _NVHType.TimeFunction:
          break;

        case _NVHType.Other:
          break;

        case _NVHType.FormattedMulti:
          break;

        case _NVHType.Multi:
          fmtY = DisplayFormatY.RealImaginary;
          break;

        case _NVHType.Ovl_1bk:
          break;

        case _NVHType.Ovl_13bk:
          break;

        case _NVHType.Histogram:
          break;

        case _NVHType.RealTimeSpec:
          break;

        case _NVHType.Ovl_Log:
          fmtY = DisplayFormatY.Mag;
          break;

        case _NVHType.Polar:
          break;

        case _NVHType.SlmTimeTrace:
          break;

        case _NVHType.SlmSpectrum:
          fmtY = DisplayFormatY.Mag;
          break;

        case _NVHType.SlmTimeFunction:
          fmtY = DisplayFormatY.Mag;
          break;

        case _NVHType.SpiderFunction:
          fmtY = DisplayFormatY.Mag;
          break;

        case _NVHType.LevelStatistics:
          fmtY = DisplayFormatY.Mag;
          break;

        case _NVHType.SlmReverbration:
          fmtY = DisplayFormatY.Mag;
          break;
          #endregion
      }

      return fmtY;
    }

    /// <summary>
    /// Get default spectrum scaling type for exporting
    /// </summary>
    /// <param name="nvhType">_NVHType to specify</param>
    /// <returns>default _SpectrumScalingType for exporting</returns>
    private _SpectrumScalingType GetDefaultExportSpectrumFormat(_NVHType nvhType)
    {
      // Export scaling differs from the display default for several types. Frequency exports as
      // IS2i2 rather than IS2i2_Hz, Tachometer and Ovl_Linear as IEEE2i2, TimeFunction as Unknown,
      // and SpiderFunction, LevelStatistics and SlmReverbration as IS2i2_Hz.
      _SpectrumScalingType scalingType = _SpectrumScalingType.Unknown;
      switch (nvhType)
      {
          #region all _NVHType
        case _NVHType.None:
          break;

        case _NVHType.Time:
          break;

        case _NVHType.Frequency:
          scalingType = _SpectrumScalingType.IS2i2;
          break;

        case _NVHType.FrequencyFunction:
          scalingType = _SpectrumScalingType.IEEE2i2;
          break;

        case _NVHType.Overall:
          scalingType = _SpectrumScalingType.IEEE2i2;
          break;

        case _NVHType.Tachometer:
          scalingType = _SpectrumScalingType.IEEE2i2;
          break;

        case _NVHType.Ovl_Linear:
          scalingType = _SpectrumScalingType.IEEE2i2;
          break;

        case _NVHType.TimeFunction:
          break;

        case _NVHType.Other:
          break;

        case _NVHType.FormattedMulti:
          break;

        case _NVHType.Multi:
          break;

        case _NVHType.Ovl_1bk:
          break;

        case _NVHType.Ovl_13bk:
          break;

        case _NVHType.Histogram:
          break;

        case _NVHType.RealTimeSpec:
          break;

        case _NVHType.Ovl_Log:
          break;

        case _NVHType.Polar:
          break;

        case _NVHType.SlmTimeTrace:
          break;

        case _NVHType.SlmSpectrum:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;

        case _NVHType.SlmTimeFunction:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;

        case _NVHType.SpiderFunction:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;

        case _NVHType.LevelStatistics:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;

        case _NVHType.SlmReverbration:
          scalingType = _SpectrumScalingType.IS2i2_Hz;
          break;
          #endregion
      }

      return scalingType;
    }

    /// <summary>
    /// Get spectrum unit setting from file then assignment, no file then do nothing
    /// </summary>
    /// <param name="nvhType">specified _NVHType</param>
    /// <param name="isHistogram">is signal a histogram</param>
    /// <param name="octaveFlag">value will > 0 if signal is octave signal</param>
    /// <param name="dispFmt">output DisplayFormat</param>
    /// <param name="xFmt">output DisplayFormatX</param>
    /// <param name="yFmt">output DisplayFormatY</param>
    /// <param name="specType">output _SpectrumScalingType</param>
    /// <param name="origSig">original signal</param>
    internal void GetDisplayFormatDefaultSettings(_NVHType nvhType, bool isHistogram, int octaveFlag, out DisplayFormat dispFmt, out DisplayFormatX xFmt, out DisplayFormatY yFmt, out _SpectrumScalingType specType, ISignal origSig = null)
    {
      // Any positive octaveFlag makes the signal use the SlmSpectrum settings, whatever nvhType
      // was passed.
      if (octaveFlag > 0)
      {
        nvhType = _NVHType.SlmSpectrum;
      }

      // Computes the fallback X, Y and scaling for a type. It runs only when no setting is stored
      // for the type or a stored element is Unknown. In the second case, only the Unknown elements
      // are taken from it.
      Func<_NVHType, Tuple<DisplayFormatX, DisplayFormatY, _SpectrumScalingType>> unknownDisplayFormat = (type) =>
      {
        DisplayFormatX defaultFmtX;
        DisplayFormatY defaultFmtY;
        _SpectrumScalingType defaultSpecType;
        if (type == _NVHType.FrequencyFunction)
        {
          // Spider modes pick the X axis from the measurement type: sine-style measurements get
          // Linear and all others get Log.
          if (SoftwareModeExtension.IsSpider(Manager.SoftwareMode))
          {
            // for Spider Sine
            if (this.SpiderMeasureType == Spider.MeasurementConfigType.Sine ||
              this.SpiderMeasureType == Spider.MeasurementConfigType.SingleSine ||
              this.SpiderMeasureType == Spider.MeasurementConfigType.WindowBasedSine ||
              this.SpiderMeasureType == Spider.MeasurementConfigType.StepSine ||
              this.SpiderMeasureType == Spider.MeasurementConfigType.TDESine ||
              this.SpiderMeasureType == Spider.MeasurementConfigType.WideBandSine)
            {
              defaultFmtX = DisplayFormatX.Linear;
            }
            else
            {
              defaultFmtX = DisplayFormatX.Log;
            }

            defaultFmtY = DisplayFormatY.LogMag;
            defaultSpecType = _SpectrumScalingType.SpiderIS2i2_Octave_Hz;
          }
          else if (SoftwareModeExtension.IsPA(Manager.SoftwareMode))
          {
            // for VCS Transfer
            defaultFmtX = DisplayFormatX.Log;
            defaultFmtY = DisplayFormatY.LogMag;
            defaultSpecType = _SpectrumScalingType.IS2i2;
          }
          else
          {
            // for CoCo
            defaultFmtX = DisplayFormatX.Log;

            defaultFmtY = DisplayFormatY.LogMag;
            defaultSpecType = _SpectrumScalingType.IS2i2;
          }

          //// modal data
          if (origSig != null && (origSig.Properties.isVCSSineSignal || origSig.Properties.isPASineSignal))
          {
            defaultSpecType = _SpectrumScalingType.IS2i2;
          }
        }
        else if (type == _NVHType.RealTimeSpec)
        {
          defaultFmtX = DisplayFormatX.Log;
          defaultFmtY = DisplayFormatY.LogMag;
          defaultSpecType = GetDefaultSpectrumType(type);
        }
        else if (type == _NVHType.SlmSpectrum)
        {
          defaultFmtX = DisplayFormatX.Log;
          defaultFmtY = DisplayFormatY.Mag;
          defaultSpecType = GetDefaultSpectrumType(type);
        }
        else if (type == _NVHType.Multi)
        {
          defaultFmtX = DisplayFormatX.Log;
          defaultFmtY = DisplayFormatY.LogMag;
          defaultSpecType = GetDefaultSpectrumType(type);
        }
        else if (type == _NVHType.Ovl_Log)
        {
          defaultFmtX = DisplayFormatX.Log;
          defaultFmtY = DisplayFormatY.Mag;
          defaultSpecType = GetDefaultSpectrumType(type);
        }
        else if (type == _NVHType.Ovl_Linear || type == _NVHType.Tachometer)
        {
          defaultFmtX = DisplayFormatX.Linear;
          defaultFmtY = DisplayFormatY.Mag;
          // Ovl_Linear and Tachometer take their scaling from GetDefaultSpectrumType, which is
          // IS2i2 for both. A rotation-speed quantity on an Ovl_Linear signal then switches it to
          // IS2i2_Hz, and the same rule is applied again below for stored settings.
          defaultSpecType = GetDefaultSpectrumType(type);

          // overall and Speed use Linear * 2
          if (type == _NVHType.Ovl_Linear && origSig != null && origSig.GetQuantity(0) == CommonConstant.WellKnownRotationSpeed)
            defaultSpecType = _SpectrumScalingType.IS2i2_Hz;
        }
        else if (origSig != null && (origSig.Properties.isOctaveTrace
          || origSig.Properties.isSLMTimeTrace ||
          origSig.Properties.isSLMSignal))
        {
          // Octave traces, SLM time traces and SLM signals not caught by an earlier type branch
          // get Linear, dBMag and IS2i2_Hz, regardless of GetDefaultSpectrumType.
          defaultFmtX = DisplayFormatX.Linear;
          defaultFmtY = DisplayFormatY.dBMag;
          defaultSpecType = _SpectrumScalingType.IS2i2_Hz; // Octave trace always use linear * 2 always
        }
        else
        {
          // Remaining types get Linear X, dBMag Y and the per-type scaling. For example, a
          // Frequency signal with no stored setting, no origSig and no histogram flag ends here
          // with Linear, dBMag and IS2i2_Hz.
          defaultFmtX = DisplayFormatX.Linear;
          defaultFmtY = DisplayFormatY.dBMag;
          defaultSpecType = GetDefaultSpectrumType(type);
        }

        if (isHistogram)
        {
          // Within the fallback, the histogram flag overrides Y after every branch. A stored Y
          // that is not Unknown is not overridden.
          defaultFmtY = DisplayFormatY.HistNormalized;
        }

        return new Tuple<DisplayFormatX, DisplayFormatY, _SpectrumScalingType>(defaultFmtX, defaultFmtY, defaultSpecType);
      };

      // With no stored setting, all three elements come from the fallback. The corrections further
      // down are skipped because they sit in the stored-setting branch.
      if (!DefaultSpectrumUnitSettings.ContainsKey(nvhType))
      {
        var defaultSettings = unknownDisplayFormat(nvhType);
        xFmt = defaultSettings.Item1; yFmt = defaultSettings.Item2; specType = defaultSettings.Item3;
      }
      else
      {
        DisplayFormatController dfc = DefaultSpectrumUnitSettings[nvhType];
        // Each Unknown element is filled from the fallback and each set element is kept. For
        // example, a stored Log, Unknown, IS2i2 for a Multi signal gives Log, LogMag (the fallback
        // Y for Multi) and IS2i2.
        if (dfc.XFormat == DisplayFormatX.Unknown || dfc.YFormat == DisplayFormatY.Unknown ||
          dfc.SpecScalType == _SpectrumScalingType.Unknown)
        {
          var defaultSettings = unknownDisplayFormat(nvhType);
          if (dfc.XFormat == DisplayFormatX.Unknown)
          {
            xFmt = defaultSettings.Item1;
          }
          else
          {
            xFmt = dfc.XFormat;
          }

          if (dfc.YFormat == DisplayFormatY.Unknown)
          {
            yFmt = defaultSettings.Item2;
          }
          else
          {
            yFmt = dfc.YFormat;
          }

          if (dfc.SpecScalType == _SpectrumScalingType.Unknown)
          {
            specType = defaultSettings.Item3;
          }
          else
          {
            specType = dfc.SpecScalType;
          }
        }
        else
        {
          xFmt = dfc.XFormat;
          yFmt = dfc.YFormat;
          specType = dfc.SpecScalType;
        }

        // For VCS sine FRFs, a stored scaling other than IS2i2, SpiderIS2i2 or IS2i2_Hz is
        // replaced by IS2i2.
        if (nvhType == _NVHType.FrequencyFunction && origSig != null && origSig.Properties.isVCSSineSignal)
        {
          if (specType != _SpectrumScalingType.IS2i2 &&
            specType != _SpectrumScalingType.SpiderIS2i2 &&
            specType != _SpectrumScalingType.IS2i2_Hz)
          {
            specType = _SpectrumScalingType.IS2i2;
          }
        }

        // SLM spectra use a log X axis even when the stored setting names another X format.
        if (nvhType == _NVHType.SlmSpectrum)
        {
          xFmt = DisplayFormatX.Log;
        }

        // for PA8, CoCo
        if (nvhType == _NVHType.Multi
          && origSig != null
          && !origSig.IsComplexData)
        {
          // Phase and imaginary-based Y formats need complex data, so for Multi signals with real
          // data they fall back to LogMag.
          if (yFmt == DisplayFormatY.dBImaginary
            || yFmt == DisplayFormatY.dBMagPhase
            || yFmt == DisplayFormatY.Imaginary
            || yFmt == DisplayFormatY.Phase
            || yFmt == DisplayFormatY.UnwrapPhase)
            yFmt = DisplayFormatY.LogMag;
        }

        // if the monitor speed use (FMT+IS2i2), change the speed spectrum-type to (FMT+2i2)
        if (nvhType == _NVHType.Ovl_Linear && origSig != null && origSig.GetQuantity(0) == CommonConstant.WellKnownRotationSpeed)
        {
          specType = _SpectrumScalingType.IS2i2_Hz;
        }
      }

      // The three enum values are added into one DisplayFormat value. The result depends on each
      // enum's numeric values, so changing those values changes every combined format.
      dispFmt = (DisplayFormat)((int)xFmt + (int)yFmt + (int)specType);
    }

    /// <summary>
    /// Get spectrum unit setting from file then assignment, no file then do nothing
    /// </summary>
    /// <param name="nvhType">specified _NVHType</param>
    /// <param name="isHistogram">is signal a histogram</param>
    /// <param name="octaveFlag">value will > 0 if signal is octave signal</param>
    /// <param name="dispFmt">output DisplayFormat</param>
    /// <param name="yFmt">output DisplayFormatY</param>
    /// <param name="specType">output _SpectrumScalingType</param>
    internal void GetSpectrumFormatExportSetting(_NVHType nvhType, bool isHistogram, int octaveFlag, out DisplayFormat dispFmt, out DisplayFormatY yFmt, out _SpectrumScalingType specType)
    {
      // X has no per-type export default: it is Linear unless a stored, non-Unknown X exists.
      DisplayFormatX xFmt = DisplayFormatX.Linear;
      if (octaveFlag > 0)
      {
        nvhType = _NVHType.SlmSpectrum;
      }

      // With no stored export setting, Y and scaling come from the per-type defaults. For example,
      // a Tachometer signal that is not a histogram gives Linear, MagPhase and IEEE2i2.
      if (!SpectrumFormatExportSettings.ContainsKey(nvhType))
      {
        yFmt = GetDefaultExportFormatY(nvhType);
        specType = GetDefaultExportSpectrumFormat(nvhType);

        // Unlike the display path, the histogram override applies only here and not when an export
        // setting is stored.
        if (isHistogram)
        {
          yFmt = DisplayFormatY.HistNormalized;
        }

        dispFmt = (DisplayFormat)((int)xFmt + (int)yFmt + (int)specType);
      }
      else
      {
        // Each Unknown element of the stored setting is replaced on its own: X by Linear, and Y
        // and scaling by the per-type export defaults.
        DisplayFormatController dfc = SpectrumFormatExportSettings[nvhType];
        xFmt = dfc.XFormat;
        if (xFmt == DisplayFormatX.Unknown)
        {
          xFmt = DisplayFormatX.Linear;
        }

        yFmt = dfc.YFormat;
        if (yFmt == DisplayFormatY.Unknown)
        {
          yFmt = GetDefaultExportFormatY(nvhType);
        }

        specType = dfc.SpecScalType;
        if (specType == _SpectrumScalingType.Unknown)
        {
          specType = GetDefaultExportSpectrumFormat(nvhType);
        }

        dispFmt = (DisplayFormat)((int)xFmt + (int)yFmt + (int)specType);
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Delete a atfx file's all associated files
    /// </summary>
    /// <param name="atfxFileName">atfx file full name</param>
    internal void DeleteAtfxRelatedFiles(string atfxFileName)
    {
      // The data file list is read from the ATFX before anything is deleted. The ATFX file itself
      // is not deleted here.
      List<string> dataFileList = GetAtfxDataFiles(atfxFileName);
      string dataPath = Path.GetDirectoryName(atfxFileName);

      // Only data files that resolve inside the ATFX's own folder are deleted. A listed name that
      // is absolute, or that climbs out with '..', points elsewhere and is skipped.
      dataFileList.Where(di => IsPathInFolder(di, dataPath)).ToList().ForEach(di => Utility.DeleteFileEx(di, 0u));

      List<string> bmpList = GetAtfxBmpFiles(atfxFileName);
      // Bitmaps are deleted when they lie either beside the ATFX or under the application's Report
      // folder.
      string reportPath = Path.Combine(Utility.AppDataPath, "Report");
      bmpList.Where(di => IsPathInFolder(di, dataPath) || IsPathInFolder(di, reportPath)).ToList().ForEach(di => Utility.DeleteFileEx(di, 0u));
    }

    /// <summary>
    /// Check whether a path lies within the given folder
    /// </summary>
    /// <param name="path">path to check</param>
    /// <param name="folder">base folder, empty means current folder</param>
    /// <returns>true if the path is inside the folder</returns>
    private static bool IsPathInFolder(string path, string folder)
    {
      try
      {
        // An empty folder means the current directory. A trailing separator is added so a sibling
        // folder sharing the prefix does not match. For example, with folder C:\data the path
        // C:\data2\a.dat is rejected and C:\data\a.dat is accepted.
        string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          baseDir += Path.DirectorySeparatorChar;
        }

        // Both sides pass through GetFullPath, which resolves '.' and '..' segments before the
        // case-insensitive prefix test.
        return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception)
      {
        // A path that GetFullPath cannot handle counts as outside the folder, so the file is kept.
        return false;
      }
    }

    /// <summary>
    /// Read related emf files paths from atfx file by parsing xml
    /// </summary>
    /// <param name="fileName">atfx full name</param>
    /// <returns>A list of emf file names</returns>
    internal List<string> GetAtfxBmpFiles(string fileName)
    {
      // Scans elements in document order and stops at the first bitmap list element or the first
      // files element, whichever comes first. A bitmap list placed after a files element is not
      // found.
      string ai = CommonConstant.file_extra_bitmaps;
      string node = CommonConstant.files;

      List<string> retListValue = new List<string>();
      string bmpFiles = string.Empty;
      using (XmlTextReader xr = new XmlTextReader(fileName))
      {
        // With no resolver, external resources referenced by the document are not fetched while
        // reading.
        xr.XmlResolver = null;
        xr.WhitespaceHandling = WhitespaceHandling.None;
        while (xr.Read())
        {
          if (xr.NodeType == XmlNodeType.Element)
          {
            if (xr.Name == ai)
            {
              // Moves onto the element's text node so that Value returns its content.
              xr.Read();
              bmpFiles = xr.Value;
              break;
            }
            else if (xr.Name == node)
            {
              break;
            }
          }
        }
      }

      if (!string.IsNullOrEmpty(bmpFiles))
      {
        // The bitmap text is a run of names, each ending in .emf. Splitting on that suffix and
        // adding it back rebuilds each name. For example, 'a.emf b.emf' splits into 'a' and ' b',
        // which become a.emf and b.emf after trimming.
        var bitmapCollection = bmpFiles.Split(new[] { ".emf" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (!Utility.IsCollectionNullOrEmpty(bitmapCollection))
        {
          foreach (var file in bitmapCollection)
          {
            var emfFile = string.Format("{0}{1}", file.Trim(), ".emf");
            // Only files that exist are returned. Relative names are checked against the process's
            // current directory.
            if (File.Exists(emfFile))
            {
              retListValue.Add(emfFile);
            }
          }
        }
      }

      return retListValue;
    }

    /// <summary>
    /// Read related data files paths from atfx file by parsing xml
    /// </summary>
    /// <param name="fileName">atfx full name</param>
    /// <returns>A list of data file name</returns>
    internal List<string> GetAtfxDataFiles(string fileName)
    {
      // Every filename element met before the application_model element adds one path, in document
      // order.
      string an = CommonConstant.filename;
      string node = CommonConstant.application_model;

      List<string> listValue = new List<string>();
      string dataPath = Path.GetDirectoryName(fileName);
      using (XmlTextReader xr = new XmlTextReader(fileName))
      {
        xr.XmlResolver = null;
        xr.WhitespaceHandling = WhitespaceHandling.None;
        while (xr.Read())
        {
          if (xr.NodeType == XmlNodeType.Element)
          {
            if (xr.Name == an)
            {
              xr.Read();
              // Path.Combine returns the second argument unchanged when it is rooted, so absolute
              // names in the file are kept as written.
              listValue.Add(Path.Combine(dataPath, xr.Value));
            }
            else if (xr.Name == node)
            {
              break;
            }
          }
        }
      }

      return listValue;
    }

    #region public methods
    /// <summary>
    /// Gets single instance for recording manager
    /// </summary>
    public static RecordingManager Manager
    {
      get
      {
        return manager;
      }
    }

    /// <summary>
    /// Check the path can read or not.
    /// </summary>
    internal bool CanRead(string recordingPath)
    {
      // Only ATFX, UFF ASCII and UFF binary count as readable. Every other type, including
      // UNKNOWN, gives false.
      var type = GetRecordingTypeByFileName(recordingPath);
      switch (type)
      {
        case RecordingInterface.RecordingType.ODS_ATF_XML:
        case RecordingInterface.RecordingType.UFF_ASCII:
        case RecordingInterface.RecordingType.UFF_BINARAY:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Get the creatable recording file ext.
    /// </summary>
    internal string GetRecordingExtByRecordingType(RecordingInterface.RecordingType type)
    {
      // Types without a case return an empty string.
      string ext = string.Empty;
      switch (type)
      {
        case RecordingInterface.RecordingType.ODS_ATF_XML:
          ext = ".atfx";
          break;
        case RecordingInterface.RecordingType.ODS_ATF_CLA:
          ext = ".atf";
          break;
        case RecordingInterface.RecordingType.ODS_ATF_BIN:
          ext = ".rec";
          break;
        case RecordingInterface.RecordingType.UFF_ASCII:
          ext = ".uff";
          break;
        case RecordingInterface.RecordingType.UFF_BINARAY:
          ext = ".buff";
          break;
        case RecordingInterface.RecordingType.MATLAB:
          ext = ".mat";
          break;
        case RecordingInterface.RecordingType.ASCII:
          ext = ".txt";
          break;
        case RecordingInterface.RecordingType.CSV:
          ext = ".csv";
          break;
        case RecordingInterface.RecordingType.WAV:
          ext = ".wav";
          break;
      }

      return ext;
    }

    /// <summary>
    /// Open a specified recording.
    /// </summary>
    public bool OpenRecording(string recordingPath, out EDM.RecordingInterface.IRecording recording)
    {
      // These local flags steer the steps below. forceReopen closes a cached copy first,
      // openRelatedChannel enables caching and the trim pass, and isOpenMinMax enables min/max
      // extraction of non-frequency signals.
      var forceReopen = false;
      var openRelatedChannel = true;
      var isOpenMinMax = true;

      // Cache reads, creation and trimming all happen under openSyncObj, so two opens through this
      // instance cannot create the same recording twice.
      lock (openSyncObj)
      {
        // recording is cleared first, so early returns hand back null. After creation it may hold
        // a recording even when false is returned.
        recording = null;

        try
        {
          if (!File.Exists(recordingPath))
          {
            return false;
          }

          if (forceReopen)
          {
            foreach (var rec in recordingCache)
            {
              // Keys are compared case-insensitively here, unlike the dictionary lookup further
              // down.
              if (rec.Key.ToLower() == recordingPath.ToLower())
              {
                this.CloseRecording(rec.Value.RecordingProperty.RecordingPath);
                break;
              }
            }
          }

          //// NAS needs authentication
          var type = Manager.GetRecordingTypeByFileName(recordingPath);
          // NAS (.ods) files go through NASRecordingOpening first. Any handler can set Cancel to
          // stop the open, and with no handler attached the open continues.
          if (type == RecordingInterface.RecordingType.NAS)
          {
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
            NASRecordingOpening?.Invoke(this, e);
            if (e.Cancel)
            {
              return false;
            }
          }

          // A cache hit needs the exact path key and a recording whose Signals is not null.
          // Otherwise a new recording is created and replaces any entry under that key.
          if (!recordingCache.TryGetValue(recordingPath, out recording) || (recording != null && recording.Signals == null))
          {
            recording = CommonRecording.CreateRecording(recordingPath);

            // A recording with no signals is neither cached nor announced, and the call returns
            // false.
            if (recording != null && recording.SignalCount > 0)
            {
              if (openRelatedChannel)
              {
                if (type == RecordingInterface.RecordingType.NAS)
                {
                  // A NAS recording is cached under the path its own properties report. A later
                  // call with the original .ods path finds it only when the two strings are equal.
                  recordingCache[recording.RecordingProperty.RecordingPath] = recording;
                  recordingOpenTimeStampCache[recording.RecordingProperty.RecordingPath] = DateTime.Now;
                }
                else
                {
                  recordingCache[recordingPath] = recording;
                  recordingOpenTimeStampCache[recordingPath] = DateTime.Now;
                }

                // keep cache info are always new recording
                if (recordingOpenTimeStampCache.Count > recCountLimit)
                {
                  var paths = recordingOpenTimeStampCache.OrderBy(kp => kp.Value).Take(recCountTrimSize).Select(kp => kp.Key).ToList();
                  if (paths != null && paths.Count > 0)
                  {
                    foreach (var path in paths)
                    {
                      CloseRecording(path);
                    }
                  }
                }
              }

              // RecordingFileOpened is raised only in these modes, and before the signal names
              // below are changed.
              if (SoftwareModeExtension.IsCoCoDSA(Manager.SoftwareMode) ||
                SoftwareModeExtension.IsPA(Manager.SoftwareMode) ||
                SoftwareModeExtension.IsWFE(Manager.SoftwareMode))
                OnRecordingFileOpened(recording);

              foreach (RecordingInterface.ISignal sig in recording.Signals)
              {
                // AQCG-291 Not use Channel Description as Sig Name for PA20 & PA10P & PC20 & WFE20 while opening rec, reset sig.Name accordingly.
                if ((SoftwareModeExtension.IsCoCoDSA(Manager.SoftwareMode) ||
                    SoftwareModeExtension.IsPA(Manager.SoftwareMode)) && !sig.Properties.IsVCSSignal && ((CommonSignal)sig).ChnSensitivity != null)
                {
                  // A name that splits on 'ch' into three or more pieces is treated as a group.
                  // For example, GPS(ch1,ch2,ch3) splits into 'GPS(', '1,', '2,' and '3)', and
                  // each member is then matched against the sensitivities.
                  if (sig.Name.Split(new[] { "ch" }, System.StringSplitOptions.RemoveEmptyEntries).Length >= 3)
                  {
                    string[] sgNameArr = GetSignalNames(sig.Name);
                    foreach (var sgName in sgNameArr)
                    {
                      // The cast expects an ODSRecording. Any other type throws, and the outer
                      // handler then returns false.
                      List<RecordingInterface.ChannelSensitivity> lst = ((ODSRecording)recording).ChnSensitivities;
                      foreach (RecordingInterface.ChannelSensitivity chnSensitivity in lst)
                      {
                        // The member name is upper-cased before it is compared with
                        // EquipmentPart.Name, so it matches only an upper-case equipment name. For
                        // example, ch1 with the label Front becomes ch1:Front inside the signal
                        // name.
                        if (sgName.ToUpper().Equals(chnSensitivity.EquipmentPart.Name) && !sgName.Equals(chnSensitivity.EquipmentPart.LabelTitle)
                                && !string.IsNullOrWhiteSpace(chnSensitivity.EquipmentPart.LabelTitle))
                        {
                          sig.Name = sig.Name.Replace(sgName, sgName + ":" + chnSensitivity.EquipmentPart.LabelTitle);
                          break;
                        }
                      }
                    }
                  }
                  else
                  {
                    // For a single channel, a non-blank label that differs from the name is
                    // appended in parentheses. For example, ch1 with the label Front becomes
                    // ch1(Front).
                    string title = ((CommonSignal)sig).ChnSensitivity.EquipmentPart.LabelTitle;
                    if (title != null && title.Trim() != string.Empty && !sig.Name.Equals(title.Trim()))
                    {
                      sig.Name = string.Format("{0}({1})", sig.Name, title);
                    }
                  }
                }

                // if init sig is frq signal, should not sort xvalues and zoom into spectrum mode in csv file.
                if (sig.Type == RecordingInterface.SignalType.Frequency)
                {
                  // Multi-resolution frequency signals opened from CSV or text files are flagged
                  // for CSV export. No other change is made to frequency signals.
                  if ((type == RecordingInterface.RecordingType.CSV || type == RecordingInterface.RecordingType.ASCII) && sig.Properties.isMultiResolutionSignal)
                    sig.IsMRSignalExportToCSV = true;
                }
                else if (isOpenMinMax)
                {
                  // Non-frequency signals get min/max extraction as soon as they are opened.
                  sig.MinMaxExtract(512, 512, false);
                }
              }

              return true;
            }

            return false;
          }

          if (openRelatedChannel) //// only when openreleated channel, need to refresh cache
          {
            // On a cache hit only the timestamp is refreshed, which moves the recording to the
            // back of the trim order.
            recordingOpenTimeStampCache[recordingPath] = DateTime.Now;
          }

          return true;
        }
        catch (NotSupportedException ex)
        {
          // These two exception types reach the caller. Every other exception becomes a false
          // result.
          throw ex;
        }
        catch (FileNotFoundException exception)
        {
          throw exception;
        }
        catch (Exception)
        {
          return false;
        }
      }
    }

    /// <summary>
    /// get GPS signal names by parsing,the format like xxx(chn1,chn2,chn3)
    /// </summary>
    /// <param name="sigName"></param>
    /// <returns></returns>
    private string[] GetSignalNames(string sigName)
    {
      // Takes the text between the first '(' and the first ')'. For GPS(ch1,ch2,ch3), '(' is at
      // index 3 and ')' at 15 of 16 characters. The first Substring keeps 15 characters, and the
      // second starts at 4 and keeps 11. That gives ch1,ch2,ch3, which splits on commas into three
      // names.
      int position = sigName.IndexOf("(") + 1;
      int count = sigName.Length - sigName.IndexOf(")");
      int indexInner = sigName.IndexOf("(");
      sigName = sigName.Substring(0, sigName.Length - count);
      sigName = sigName.Substring(indexInner + 1, sigName.Length - position);
      var signalNames = sigName.Split(new char[] { ',' });
      return signalNames;
    }

    /// <summary>
    /// Close a already-opened recording.
    /// </summary>
    public bool CloseRecording(string recordingPath)
    {
      var closeRelatedChannel = true;
      // Lookup uses the exact path key. Only a CommonRecording is closed and removed; an entry of
      // another type stays in both dictionaries and the call returns false.
      if (recordingCache.ContainsKey(recordingPath))
      {
        var reObj = recordingCache[recordingPath] as CommonRecording;
        if (reObj != null)
        {
          reObj.Close(closeRelatedChannel);

          IRecording obj;
          recordingCache.TryRemove(recordingPath, out obj);
          DateTime dt;
          recordingOpenTimeStampCache.TryRemove(recordingPath, out dt);

          return true;
        }

        return false;
      }
      else
        return false;
    }

    /// <summary>
    /// Rename a recording with new name. Only support "rename".
    /// </summary>
    internal bool RenameRecording(RecordingInterface.IRecording recording, string newRecordingPath)
    {
      // The new path must be non-empty and must not exist yet, so File.Move below never meets an
      // existing target.
      if (recording == null || string.IsNullOrEmpty(newRecordingPath) || File.Exists(newRecordingPath))
      {
        return false;
      }

      var recordingPath = recording.RecordingProperty.RecordingPath;

      // Both paths must share a directory by a case-sensitive, culture-based comparison. A move to
      // another folder, or to the same folder spelled with different casing, is refused.
      if (String.Compare(Path.GetDirectoryName(recordingPath), Path.GetDirectoryName(newRecordingPath)) != 0)
      {
        return false;
      }

      try
      {
        // The file is moved before any state changes, so a failed move leaves the recording and
        // the caches as they were. Only the file at the recording path is moved; associated files
        // keep their names.
        File.Move(recordingPath, newRecordingPath);
        recording.RecordingProperty.RecordingPath = newRecordingPath;
        recording.RecordingProperty.RecordingName = Path.GetFileNameWithoutExtension(newRecordingPath);

        RecordingInterface.IRecording obj;
        // The cache entry is moved to the new key, and its timestamp is reset to now.
        recordingCache.TryRemove(recordingPath, out obj);
        recordingCache[newRecordingPath] = recording;

        DateTime dt;
        recordingOpenTimeStampCache.TryRemove(recordingPath, out dt);
        recordingOpenTimeStampCache[newRecordingPath] = DateTime.Now;
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Update recording path if recording is moved or copyed by other process.
    /// </summary>
    internal bool UpdateRecordingPath(RecordingInterface.IRecording recording, string newRecordingPath)
    {
      if (recording == null || string.IsNullOrEmpty(newRecordingPath))
      {
        return false;
      }

      try
      {
        // Nothing on disk changes here. Only the recording's properties, its external file names
        // and the cache keys follow the new path.
        var recordingPath = recording.RecordingProperty.RecordingPath;

        recording.RecordingProperty.RecordingPath = newRecordingPath;
        recording.RecordingProperty.RecordingName = Path.GetFileNameWithoutExtension(newRecordingPath);

        // ODSRecording ext files update path
        var ods = recording as ODSRecording;
        if (ods != null)
        {
          var extFiles = ods.ExternalFiles;
          if (extFiles != null && extFiles.FileComponents != null && extFiles.FileComponents.Count > 0)
          {
            foreach (var extComp in extFiles.FileComponents)
            {
              // Each external data file of an ODS recording keeps its file name and takes the
              // directory of the new recording path.
              extComp.FileName = Path.Combine(Path.GetDirectoryName(newRecordingPath), Path.GetFileName(extComp.FileName));
            }
          }
        }

        RecordingInterface.IRecording obj;
        recordingCache.TryRemove(recordingPath, out obj);
        DateTime dt;
        recordingOpenTimeStampCache.TryRemove(recordingPath, out dt);
        recordingCache[newRecordingPath] = recording;
        recordingOpenTimeStampCache[newRecordingPath] = DateTime.Now;
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Close the recording handle in outer cache.
    /// </summary>
    /// <param name="recordingPath">the recording which time data source</param>
    /// <returns>recording file name</returns>
    internal RecordingInterface.IRecording CloseRecordingReader(string recordingPath)
    {
      RecordingInterface.IRecording recording;
      // Closes only the reader. The recording stays in the cache and is returned so the caller can
      // keep using it, and an uncached path gives null.
      if (recordingCache.TryGetValue(recordingPath, out recording))
      {
        var reObj = recording as CommonRecording;
        if (reObj != null)
        {
          reObj.CloseReader();
        }

        return recording;
      }

      return null;
    }

    /// <summary>
    /// Get frame count in the measurement contained file.
    /// </summary>
    internal ulong GetFrameNumFromRecording(string recordingPath)
    {
      // Only existing files whose extension matches the ATFX extension, compared
      // case-insensitively, are read. Anything else gives 0.
      if (!File.Exists(recordingPath) ||
        string.Compare(Path.GetExtension(recordingPath), CommonConstant.atfxFileExt, true) != 0)
      {
        return 0;
      }

      try
      {
        using (XmlTextReader xr = new XmlTextReader(recordingPath))
        {
          xr.XmlResolver = null;

          // ODS ATF/XML data segement.
          if (xr.ReadToDescendant(CommonConstant.instance_data)
            && xr.ReadToDescendant("NVHSubmatrix")
            && xr.ReadToDescendant(CommonConstant.FrameCount))
          {
            return Convert.ToUInt64(xr.ReadElementString());
          }
        }
      }
      catch (Exception)
      {
      }

      return 0;
    }

    /// <summary>
    /// True only when the exact path key is cached. A recording whose reader was closed by
    /// CloseRecordingReader still counts as open.
    /// </summary>
    internal bool IsRecordingOpening(string recordingPath)
    {
      if (recordingCache == null)
      {
        return false;
      }

      if (recordingCache.ContainsKey(recordingPath))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Exports a recording that is already open. The target format comes from the extension of
    /// saveFileName.
    /// </summary>
    internal RecordingInterface.ExportRecordingResult ExportRecordingFile(
      RecordingInterface.IRecording origRecording,
      string saveFileName,
      RecordingInterface.RecordingExportedEventHandler handler)
    {
      RecordingInterface.RecordingType recordingType = GetRecordingTypeByFileName(saveFileName);
      try
      {
        if (origRecording == null)
        {
          return RecordingInterface.ExportRecordingResult.OrignalRecordingError;
        }

        // The handler is attached only for this call and detached in finally, even after an early
        // return, so it does not stay on a recording that lives on in the cache.
        origRecording.RecordingExported += handler;
        if (origRecording.CanExport(recordingType))
        {
          try
          {
            if (origRecording.Export(recordingType, saveFileName))
            {
              return RecordingInterface.ExportRecordingResult.Successfully;
            }

            // In this overload, a false result from Export is reported as UserAborted.
            return RecordingInterface.ExportRecordingResult.UserAborted;
          }
          catch (Exception)
          {
            return RecordingInterface.ExportRecordingResult.Failed;
          }
        }

        // Reached when CanExport refuses the target type, which includes an unrecognized
        // extension.
        return RecordingInterface.ExportRecordingResult.UnsupportFormat;
      }
      catch
      {
        return RecordingInterface.ExportRecordingResult.Failed;
      }
      finally
      {
        if (origRecording != null)
        {
          origRecording.RecordingExported -= handler;
        }
      }
    }

    /// <summary>
    /// Opens a separate copy of fileName, exports it and closes it in finally, so the recording
    /// handed back through origRecording is already closed. Here a false result from Export is
    /// reported as Failed rather than UserAborted.
    /// </summary>
    internal RecordingInterface.ExportRecordingResult ExportRecordingFile(
      string fileName,
      string saveFileName,
      RecordingInterface.RecordingExportedEventHandler handler,
      out RecordingInterface.IRecording origRecording)
    {
      RecordingInterface.RecordingType recordingType = GetRecordingTypeByFileName(saveFileName);
      origRecording = CommonRecording.CreateRecording(fileName);
      try
      {
        if (origRecording == null)
        {
          return RecordingInterface.ExportRecordingResult.OrignalRecordingError;
        }

        origRecording.RecordingExported += handler;
        if (origRecording.CanExport(recordingType))
        {
          try
          {
            if (origRecording.Export(recordingType, saveFileName))
            {
              return RecordingInterface.ExportRecordingResult.Successfully;
            }

            return RecordingInterface.ExportRecordingResult.Failed;
          }
          catch (Exception)
          {
            return RecordingInterface.ExportRecordingResult.Failed;
          }
        }

        return RecordingInterface.ExportRecordingResult.UnsupportFormat;
      }
      catch
      {
        return RecordingInterface.ExportRecordingResult.Failed;
      }
      finally
      {
        if (origRecording != null)
        {
          origRecording.RecordingExported -= handler;
          (origRecording as CommonRecording)?.Close(true);
        }
      }
    }

    /// <summary>
    /// Same as the overload above without progress reporting. The recording created here is closed
    /// in finally whatever the outcome.
    /// </summary>
    internal RecordingInterface.ExportRecordingResult ExportRecordingFile(string fileName, string saveFileName)
    {
      RecordingInterface.RecordingType recordingType = GetRecordingTypeByFileName(saveFileName);
      RecordingInterface.IRecording origRecording = CommonRecording.CreateRecording(fileName);
      try
      {
        if (origRecording == null)
        {
          return RecordingInterface.ExportRecordingResult.OrignalRecordingError;
        }

        if (origRecording.CanExport(recordingType))
        {
          try
          {
            if (origRecording.Export(recordingType, saveFileName))
            {
              return RecordingInterface.ExportRecordingResult.Successfully;
            }

            return RecordingInterface.ExportRecordingResult.Failed;
          }
          catch (Exception)
          {
            return RecordingInterface.ExportRecordingResult.Failed;
          }
        }

        return RecordingInterface.ExportRecordingResult.UnsupportFormat;
      }
      catch
      {
        return RecordingInterface.ExportRecordingResult.Failed;
      }
      finally
      {
        // only close the recording created here; a recording the user has open is another object and stays open.
        (origRecording as CommonRecording)?.Close(true);
      }
    }

    /// <summary>
    /// Write the signals in list to the destination file.
    /// </summary>
    public RecordingInterface.ExportSignalResult ExportSignals(List<RecordingInterface.ISignal> signals, string destName)
    {
      // A null or empty list fails before the target type is checked.
      if (signals == null || signals.Count < 1)
        return RecordingInterface.ExportSignalResult.SourceSignalError;

      try
      {
        // UFF format such as .uff
        var t = GetRecordingTypeByFileName(destName);
        // ODS, image and unknown targets fall through with UnsupportedFormat, so this method
        // writes only UFF, text and CSV files.
        var r = RecordingInterface.ExportSignalResult.UnsupportedFormat;
        switch (t)
        {
          case RecordingInterface.RecordingType.ODS_ATF_XML:
          case RecordingInterface.RecordingType.ODS_ATF_CLA:
          case RecordingInterface.RecordingType.ODS_ATF_BIN:
          case RecordingInterface.RecordingType.ODS_ATF_REMOTE_BIN:
            break;

          case RecordingInterface.RecordingType.UFF_ASCII:
          case RecordingInterface.RecordingType.UFF_BINARAY:
            {
              // A UFF target receives all signals in one file. A false Write stops the loop before
              // the next signal, and the file is closed either way.
              UFFRecording uffRecording = new UFFRecording(destName);
              var isCancel = false;
              foreach (var sig in signals)
              {
                if (isCancel)
                {
                  break;
                }

                isCancel = !uffRecording.Write(sig);
              }

              uffRecording.Close();
              if (!isCancel)
                r = RecordingInterface.ExportSignalResult.Successfully;
              else
              {
                r = RecordingInterface.ExportSignalResult.UserAborted;
              }
            }

            break;

          case RecordingInterface.RecordingType.ASCII:
            {
              var isCancel = false;
              var fileName = destName;
              foreach (var sig in signals)
              {
                if (isCancel)
                {
                  break;
                }

                // Text and CSV targets get one file per signal. The signal name is inserted before
                // the last dot unless the file name already contains it, so run.txt with signal
                // ch1 becomes run_ch1.txt.
                fileName = destName;
                if (!Path.GetFileNameWithoutExtension(fileName).Contains(sig.Name))
                {
                  fileName = destName.Insert(destName.LastIndexOf('.'), string.Format("_{0}", sig.Name));
                }

                var ascRec = new ASCIIRecording(fileName, false);
                isCancel = !ascRec.Write(sig);

                ascRec.Close();
              }

              if (!isCancel)
                r = RecordingInterface.ExportSignalResult.Successfully;
              else
              {
                r = RecordingInterface.ExportSignalResult.UserAborted;
                // On abort, only the file for the signal whose Write failed is deleted. Files
                // written for earlier signals remain.
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                  File.Delete(fileName);
                }
              }
            }

            break;

          case RecordingInterface.RecordingType.CSV:
            {
              var isCancel = false;
              var fileName = destName;
              foreach (var sig in signals)
              {
                if (isCancel)
                {
                  break;
                }

                fileName = destName;
                if (!Path.GetFileNameWithoutExtension(fileName).Contains(sig.Name))
                {
                  fileName = destName.Insert(destName.LastIndexOf('.'), string.Format("_{0}", sig.Name));
                }

                // The true second argument is what makes this branch produce CSV rather than plain
                // text.
                var ascRec = new ASCIIRecording(fileName, true);
                isCancel = !ascRec.Write(sig);

                ascRec.Close();
              }

              if (!isCancel)
                r = RecordingInterface.ExportSignalResult.Successfully;
              else
              {
                r = RecordingInterface.ExportSignalResult.UserAborted;
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                  File.Delete(fileName);
                }
              }
            }

            break;

          case RecordingInterface.RecordingType.Image:
            break;
          case RecordingInterface.RecordingType.UNKNOWN:
            break;
        }

        return r;
      }
      catch
      {
        // Any exception gives Failed, including the one raised when the target name has no dot and
        // the insert position is -1.
        return RecordingInterface.ExportSignalResult.Failed;
      }
      finally
      {
      }
    }
    #endregion

    /// <summary>
    /// Get the file type by file name extension.
    /// </summary>
    /// <param name="fileName">recording file name</param>
    /// <returns>recording type</returns>
    internal RecordingInterface.RecordingType GetRecordingTypeByFileName(string fileName)
    {
      // Maps the extension, case-insensitively, to a recording type. Several extensions can share
      // one type, such as .uff and .unv.
      if (string.IsNullOrEmpty(fileName))
      {
        return RecordingInterface.RecordingType.UNKNOWN;
      }

      string fileExt = Path.GetExtension(fileName);
      // Everything from '#' onward in the extension is dropped, so run.atfx#2 is treated as .atfx.
      var hashIndex = fileExt.IndexOf('#');
      if (hashIndex != -1)
      {
        fileExt = fileExt.Substring(0, hashIndex);
      }

      #region switch fileExt
      switch (fileExt.ToLower())
      {
        case ".atfx":
          return RecordingInterface.RecordingType.ODS_ATF_XML;
        case ".atf":
          return RecordingInterface.RecordingType.ODS_ATF_CLA;
        case ".rec":
          return RecordingInterface.RecordingType.ODS_ATF_BIN;

        case ".uff":
        case ".unv":
          return RecordingInterface.RecordingType.UFF_ASCII;

        case ".blksig":
          return RecordingInterface.RecordingType.IPad_BlackBox;

        case ".txt":
          return RecordingInterface.RecordingType.ASCII;
        case ".tdm":
          return RecordingInterface.RecordingType.TDM;
        case ".tdms":
          return RecordingInterface.RecordingType.TDMS;

        case ".csv":
          return RecordingInterface.RecordingType.CSV;
        case ".mat":
          return RecordingInterface.RecordingType.MATLAB;

        case ".buff":
        case ".bunv":
          return RecordingInterface.RecordingType.UFF_BINARAY;

        case ".ts":
          return RecordingInterface.RecordingType.TimeStamp;

        case ".raw":
          return RecordingInterface.RecordingType.PACIFIC_RAW;

        case ".dsp":
          return RecordingInterface.RecordingType.SAN_ESU;

        case ".rsp":
        case ".tim":
          return RecordingInterface.RecordingType.RPC_SHORT_BIN_TIME;

        case ".hvm2":
          return RecordingInterface.RecordingType.HVM2;

        case ".ods":
          return RecordingInterface.RecordingType.NAS;

        case ".spf":
          return RecordingInterface.RecordingType.SAVEPOINT;

        case ".wav":
          return RecordingInterface.RecordingType.WAV;

        case ".audio":
          return RecordingInterface.RecordingType.AUDIO;

        case ".sig":
          return RecordingInterface.RecordingType.RT_PRO;

        case ".dbc":
          return RecordingInterface.RecordingType.CANBUS;

        case ".canbus":
          return RecordingInterface.RecordingType.CANBUSEx;

        case ".tsdat":
          return RecordingInterface.RecordingType.TimeStampData;
        case ".gps":
          return RecordingInterface.RecordingType.GPS;

        case ".sdf":
          return RecordingInterface.RecordingType.STANDARD_DATA;
      }

      // Unlisted extensions get one more check for the extended text formats before falling back
      // to UNKNOWN.
      if (Utility.CheckASCIIExtendExtension(fileExt))
      {
        return RecordingInterface.RecordingType.ASCII_Expand;
      }

      #endregion

      return RecordingInterface.RecordingType.UNKNOWN;
    }

    /// <summary>
    /// Get the open time of time recording, according to file attribute,
    /// not file creation time, notes: GetCreationTime is not open time but US time zone time at ATX producer's PC time zone.
    /// </summary>
    /// <param name="recordingPath">recording path</param>
    /// <returns>recording time read from atfx or now</returns>
    internal DateTime GetRecordingTime(string recordingPath)
    {
      // Gives the current time when the file is missing, is not ATFX, has no start time element,
      // or cannot be parsed.
      if (!File.Exists(recordingPath) ||
        string.Compare(Path.GetExtension(recordingPath), CommonConstant.atfxFileExt, true) != 0)
      {
        return DateTime.Now;
      }

      try
      {
        using (XmlTextReader xr = new XmlTextReader(recordingPath))
        {
          xr.XmlResolver = null;
          // ReadToDescendant takes the first matching element anywhere below the root.
          if (xr.ReadToDescendant(CommonConstant.StartTime))
          {
            var startTime = xr.ReadElementString();
            return TimeString.ParseODSDataString(startTime);
          }
        }
      }
      catch (Exception)
      {
      }

      return DateTime.Now;
    }

    internal RecordingInterface.IRecording GetRecordingBySignalFile(string recordingFile)
    {
      // Lookup only: a recording that is not in the cache is not opened here, and null is
      // returned.
      if (string.IsNullOrEmpty(recordingFile))
      {
        return null;
      }

      if (recordingCache.ContainsKey(recordingFile))
      {
        return recordingCache[recordingFile];
      }

      return null;
    }

    /// <summary>
    /// Gets the exportable  Reorging file types by specify file name.
    /// </summary>
    /// <param name="recordingPath">recording full path</param>
    /// <returns></returns>
    internal List<RecordingInterface.RecordingType> GetExportableTypes(string recordingPath)
    {
      // Computed once per source type. Later calls return the cached list object itself, so a
      // caller that edits it changes the answer for every later call.
      if (exportableCache == null)
      {
        exportableCache = new Dictionary<RecordingInterface.RecordingType, List<RecordingInterface.RecordingType>>();
      }

      RecordingInterface.RecordingType recordingType = GetRecordingTypeByFileName(recordingPath);
      if (exportableCache.ContainsKey(recordingType))
      {
        return exportableCache[recordingType];
      }

      List<RecordingInterface.RecordingType> list = new List<RecordingInterface.RecordingType>();
      switch (recordingType)
      {
        case RecordingInterface.RecordingType.ASCII:
          list.Add(RecordingInterface.RecordingType.ASCII);
          break;

        case RecordingInterface.RecordingType.CSV:
          list.Add(RecordingInterface.RecordingType.CSV);
          break;

        // ATFX has the widest set of targets. The other sources either keep their own format, swap
        // between UFF text and binary, or convert to ATFX.
        case RecordingInterface.RecordingType.ODS_ATF_XML:
          list.Add(RecordingInterface.RecordingType.UFF_ASCII);
          list.Add(RecordingInterface.RecordingType.UFF_BINARAY);
          list.Add(RecordingInterface.RecordingType.MATLAB);
          list.Add(RecordingInterface.RecordingType.TDMS);
          list.Add(RecordingInterface.RecordingType.ASCII);
          list.Add(RecordingInterface.RecordingType.CSV);
          list.Add(RecordingInterface.RecordingType.WAV);
          list.Add(RecordingInterface.RecordingType.RPC_SHORT_BIN_TIME);
          break;

        case RecordingInterface.RecordingType.UFF_ASCII:
          list.Add(RecordingInterface.RecordingType.UFF_BINARAY);
          break;

        case RecordingInterface.RecordingType.UFF_BINARAY:
          list.Add(RecordingInterface.RecordingType.UFF_ASCII);
          break;

        case RecordingInterface.RecordingType.ODS_ATF_BIN:
          list.Add(RecordingInterface.RecordingType.ODS_ATF_XML);
          break;

        case RecordingInterface.RecordingType.PACIFIC_RAW:
          list.Add(RecordingInterface.RecordingType.ODS_ATF_XML);
          break;

        case RecordingInterface.RecordingType.NAS:
          list.Add(RecordingInterface.RecordingType.ODS_ATF_XML);
          break;
      }

      // Types with no targets are not cached and get a fresh empty list on each call.
      if (list.Count > 0)
      {
        exportableCache[recordingType] = list;
      }

      return list;
    }

    /// <summary>
    /// Get the export filter by recording type
    /// </summary>
    /// <param name="type">recording file type</param>
    /// <returns></returns>
    internal string GetRecordingExportFilter(RecordingInterface.RecordingType type)
    {
      // Each string alternates a description and a wildcard pattern separated by '|', the form
      // file dialog filters take. Unlisted types give an empty string.
      switch (type)
      {
        case RecordingInterface.RecordingType.ODS_ATF_XML:
          return "ODS ATF/XML Format(*.atfx)|*.atfx";

        case RecordingInterface.RecordingType.UFF_ASCII:
          return "UFF ASCII Format(*.uff)|*.uff|UFF ASCII Format(*.unv)|*.unv";

        case RecordingInterface.RecordingType.UFF_BINARAY:
          return "UFF Binary Format(*.buff)|*.buff|UFF Binary Format(*.bunv)|*.bunv";

        case RecordingInterface.RecordingType.ASCII:
          return "User defined ASCII Format(*.txt)|*.txt";

        case RecordingInterface.RecordingType.CSV:
          return "User defined CSV Format(*.csv)|*.csv";

        case RecordingInterface.RecordingType.MATLAB:
          return "MATLAB Mat-File Format(*.mat)|*.mat";

        case RecordingInterface.RecordingType.TDM:
          return "NI-TDM File Format(*.tdm)|*.tdm";

        case RecordingInterface.RecordingType.TDMS:
          return "NI-TDMS File Format(*.tdms)|*.tdms";

        case RecordingInterface.RecordingType.RT_PRO:
          return "RT Pro Format(*.tdms)|*.sig";

        case RecordingInterface.RecordingType.RPC_SHORT_BIN_TIME:
          return "RPC Time File Format(*.tim)|*.tim|RPC Time File Format(*.rsp)|*.rsp";

        case RecordingInterface.RecordingType.WAV:
          return "Wave File Format(*.wav)|*.wav";

        case RecordingInterface.RecordingType.AUDIO:
          return "Audio File Format(*.audio)|*.audio";
      }

      return string.Empty;
    }

    /// <summary>
    /// Judge a specified filename is supported or not
    /// </summary>
    /// <param name="fileName">the specified filename</param>
    /// <returns>true, is supported; false, not supported</returns>
    internal bool IsSupportedRecording(string fileName)
    {
      // Accepts the same three types as CanRead.
      var type = this.GetRecordingTypeByFileName(fileName);
      switch (type)
      {
        case RecordingInterface.RecordingType.ODS_ATF_XML:
        case RecordingInterface.RecordingType.UFF_ASCII:
        case RecordingInterface.RecordingType.UFF_BINARAY:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Clear file cache on export failure
    /// </summary>
    /// <param name="filePath">the path of file to clear</param>
    internal void ClearNewFilesOnExportFailure(string filePath)
    {
      // Deletes the export target and, when one exists on disk, its companion file found by
      // FindAssociatedFilePath.
      if (string.IsNullOrEmpty(filePath)) return;

      if (File.Exists(filePath))
      {
        File.Delete(filePath);
      }

      var anotherPath = FindAssociatedFilePath(filePath);
      if (anotherPath != null)
      {
        File.Delete(anotherPath);
      }
    }

    /// <summary>
    /// Find another associated file on export failure
    /// </summary>
    /// <param name="thisPath">the path already known</param>
    /// <returns>the path another associated file, return null if not find</returns>
    internal string FindAssociatedFilePath(string thisPath)
    {
      string anotherFileName = null;
      var fileExt = Path.GetExtension(thisPath);
      // The extension comparison is case-sensitive, so RUN.ATFX finds no companion. For example,
      // C:\out\run.atfx leads to a check for C:\out\run plus the ATFX data extension.
      if (CommonConstant.atfxFileExt == fileExt)
      {
        // source file is ".atfx", another file is ".data".
        anotherFileName = CommonConstant.atfxFileDataExt;
      }
      else if (CommonConstant.atfxFileDataExt == fileExt)
      {
        // source file is ".data", another file is ".atfx".
        anotherFileName = CommonConstant.atfxFileExt;
      }
      else if (".tdm" == fileExt)
      {
        anotherFileName = ".tdx";
      }
      else if (".tdx" == fileExt)
      {
        anotherFileName = ".tdm";
      }
      else
      {
        return null;
      }

      var anotherName = Path.GetFileNameWithoutExtension(thisPath) + anotherFileName;
      // withExtension is true because the new name already carries the companion's extension.
      var anotherPath = this.ReplaceFileName(thisPath, anotherName, true);

      if (File.Exists(anotherPath))
      {
        return anotherPath;
      }

      return null;
    }

    /// <summary>
    /// Replace file name with destion file name on export failure
    /// </summary>
    /// <param name="oldPath">the old path name</param>
    /// <param name="newName">the new file name</param>
    /// <param name="withExtension">last DOT means extention?</param>
    /// <returns>new path name</returns>
    internal string ReplaceFileName(string oldPath, string newName, bool withExtension)
    {
      string retFilePath = null;

      // Joins directory and name with a backslash. For example, oldPath C:\a\run.atfx with newName
      // x gives C:\a\x.atfx when withExtension is false, and C:\a\x when it is true.
      var dir = Path.GetDirectoryName(oldPath);
      if (withExtension)
      {
        retFilePath = dir + "\\" + newName;
      }
      else
      {
        var fileExt = Path.GetExtension(oldPath);
        retFilePath = dir + "\\" + newName + fileExt;
      }

      return retFilePath;
    }

    /// <summary>
    /// Re-applies the engineering unit setting to every cached recording; recordings outside the
    /// cache are not touched.
    /// </summary>
    internal void ApplyEUSetting()
    {
      foreach (RecordingInterface.IRecording rec in recordingCache.Values)
      {
        CommonRecording.ApplyEUSetting(rec);
      }
    }

    #region event

    #region private member
    /// <summary>
    /// Handlers are kept in the Component's Events list under keyRecordingFileOpened rather than in
    /// a field of this class.
    /// </summary>
    internal event EventHandler RecordingFileOpened
    {
      add
      {
        Events.AddHandler(keyRecordingFileOpened, value);
      }

      remove
      {
        Events.RemoveHandler(keyRecordingFileOpened, value);
      }
    }
    #endregion

    #region OnRecordingFileOpened
    private void OnRecordingFileOpened(RecordingInterface.IRecording rec)
    {
      // The recording, not the manager, is passed as the sender.
      if (Events[keyRecordingFileOpened] is EventHandler eh)
      {
        eh(rec, EventArgs.Empty);
      }
    }
    #endregion

    #region NASRecordingOpening
    /// <summary>
    /// Raised by OpenRecording before a NAS recording is created; a handler sets Cancel to abort
    /// the open.
    /// </summary>
    public event System.ComponentModel.CancelEventHandler NASRecordingOpening;
    #endregion

    #region ODSPropertiesRequired
    /// <summary>
    /// ODS Properties Required event.
    /// </summary>
    internal EDM.RecordingInterface.ODSPropertiesRequiredHandler SignalODSPropertiesRequired;
    #endregion

    #region RecordingPropertiesRequired
    /// <summary>
    /// Invoke ODS properties required event
    /// </summary>
    /// <param name="sas">SignalAdapterStructure</param>
    /// <param name="sigIndex">index of signal</param>
    /// <param name="sigProperties">SignalProperties</param>
    /// <param name="bApplyToRemaining"> client ask to apply the un-configured channel with the first found cluster which has the same file extend and related atx file name</param>
    /// <returns>bool</returns>
    internal bool OnSignalODSPropertiesRequired(EDM.RecordingInterface.SignalAdapterStructure sas, int sigIndex, out EDM.RecordingInterface.SignalProperties sigProperties, out bool bApplyToRemaining)
    {
      // Both out values are reset first, so with no handler attached the caller sees null, false
      // and a false result.
      sigProperties = null;
      bApplyToRemaining = false;
      if (this.SignalODSPropertiesRequired != null)
      {
        return SignalODSPropertiesRequired(sas, sigIndex, out sigProperties, out bApplyToRemaining);
      }

      return false;
    }

    /// <summary>
    /// Recording properties required event.
    /// </summary>
    internal EDM.RecordingInterface.PropertiesRequiredHandler RecordingPropertiesRequired;

    /// <summary>
    /// Invoke recording properties required event
    /// </summary>
    /// <param name="signalcount">signal count</param>
    internal void OnRecordingPropertiesRequired(int signalcount)
    {
      // Does nothing when no handler is attached.
      if (this.RecordingPropertiesRequired != null)
      {
        RecordingPropertiesRequired(signalcount);
      }
    }
    #endregion

    /// <summary>
    /// Export all signal to csv file
    /// </summary>
    /// <param name="recordingPath">the recording path of measurement data</param>
    /// <returns>true, export success</returns>
    internal bool ExportAllSignalToCSV(string recordingPath, string destDir)
    {
      // Opens the recording through the cache and writes one CSV per signal, skipping signals
      // whose nvhType is None. The recording stays open and cached afterwards.
      try
      {
        RecordingInterface.IRecording recording;
        bool succeeded = false;
        if (Manager.OpenRecording(recordingPath, out recording))
        {
          succeeded = true;
          // A null destDir means the recording's own folder.
          var csvFolder = destDir ?? Path.GetDirectoryName(recordingPath);
          var fileName = Path.GetFileNameWithoutExtension(recordingPath);

          foreach (RecordingInterface.ISignal sig in recording.Signals)
          {
            if (sig.Properties.nvhType == _NVHType.None)
            {
              continue;
            }

            List<RecordingInterface.ISignal> signalList = new List<RecordingInterface.ISignal>(1);
            signalList.Add(sig);

            // For example, run.atfx with signal ch1 gives run_ch1.csv. That name already contains
            // ch1, so ExportSignals writes to it without adding another suffix.
            var csvFile = Path.Combine(csvFolder, fileName + "_" + sig.Name + ".csv");
            if (File.Exists(csvFile))
            {
              // An existing file is deleted first, and a failure to delete it is ignored.
              try
              {
                File.Delete(csvFile);
              }
              catch { }
            }

            // A failing signal marks the overall result false, but the loop goes on with the
            // remaining signals.
            if (Manager.ExportSignals(signalList, csvFile) != RecordingInterface.ExportSignalResult.Successfully)
            {
              succeeded = false;
            }
          }
        }

        // Also false when the recording could not be opened.
        return succeeded;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Export all signal to uff file
    /// </summary>
    /// <param name="recordingPath">the recording path of measurement data</param>      
    /// <param name="onlyFRF">true then only export frf</param>      
    /// <returns>true, export success</returns>
    internal bool ExportAllSignalToUFF(string recordingPath, bool onlyFRF, bool isUNVFormat = false)
    {
      try
      {
        RecordingInterface.IRecording recording;
        bool succeeded = false;
        if (Manager.OpenRecording(recordingPath, out recording))
        {
          succeeded = true;
          var csvFolder = Path.GetDirectoryName(recordingPath);
          var fileName = Path.GetFileNameWithoutExtension(recordingPath);

          foreach (RecordingInterface.ISignal sig in recording.Signals)
          {
            if (sig.Properties.nvhType == _NVHType.None)
            {
              continue;
            }

            // With onlyFRF, only Multi signals whose nSignalType is not 3 and Tachometer signals
            // are written.
            bool isFrequencyFunc = (sig.Properties.nvhType == _NVHType.Multi && sig.Properties.nSignalType != 3) || sig.Properties.nvhType == _NVHType.Tachometer;

            if (onlyFRF && !isFrequencyFunc)
            {
              continue;
            }

            List<RecordingInterface.ISignal> signalList = new List<RecordingInterface.ISignal>(1);
            signalList.Add(sig);

            // Both .unv and .uff map to UFF ASCII, so isUNVFormat changes only the file extension.
            var csvFile = Path.Combine(csvFolder, fileName + "_" + sig.Name + (isUNVFormat ? ".unv" : ".uff"));
            if (File.Exists(csvFile))
            {
              try
              {
                File.Delete(csvFile);
              }
              catch { }
            }

            if (Manager.ExportSignals(signalList, csvFile) != RecordingInterface.ExportSignalResult.Successfully)
            {
              succeeded = false;
            }
          }
        }

        return succeeded;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Opening adds the recording to the cache as a side effect. The result is true as soon as one
    /// time signal that is an NVH3DSignal is found.
    /// </summary>
    internal bool Has3DBlockSignal(string recordingFile)
    {
      RecordingInterface.IRecording recording;
      if (!Manager.OpenRecording(recordingFile, out recording))
      {
        return false;
      }

      foreach (RecordingInterface.ISignal sig in recording.Signals)
      {
        if (sig.Type == RecordingInterface.SignalType.Time
            && sig.Properties.NvhType == _NVHType.Time
            && sig is NVH3DSignal)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Gets min max extract Info
    /// </summary>
    /// <param name="fileName">file full name</param>
    /// <param name="minMaxBeginOffset">output, begin offset</param>
    /// <param name="minMaxIndex">output, min max part points</param>
    /// <param name="minMaxStreamCount">output, min max channels count</param>
    /// <param name="rfc">output, rfc</param>
    /// <param name="length">output, length</param>
    /// <returns>have min max extract signal or not</returns>
    internal bool GetMinMaxExtractInfo(string fileName, ref long minMaxBeginOffset, ref int minMaxIndex, ref int minMaxStreamCount, ref int rfc, ref int length)
    {
      // Reads a footer at the end of the file. Its last 1040 bytes hold 128 Int64 offsets (1024
      // bytes) plus 16 more bytes. The 16 bytes before those hold a flag and the offset where the
      // min/max block starts, so the file must be longer than 1056 bytes.
      if (!File.Exists(fileName))
      {
        return false;
      }

      using (System.IO.FileStream fs = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        using (System.IO.BinaryReader br = new System.IO.BinaryReader(fs))
        {
          int OneMinMaxRecordSize = 16;
          int LengthUntilNow = 1040;
          int LengthWithEarlyData = OneMinMaxRecordSize + LengthUntilNow;

          if (fs.Length <= LengthWithEarlyData)
          {
            //// only one cycle, not have min max extract.
            return false;
          }

          // Seeks 1056 bytes back from the end. Once the flag and the offset are read, the
          // position is 1040 bytes from the end, where the 128 offsets begin.
          fs.Seek(-LengthWithEarlyData, SeekOrigin.End);
          var tempLong = br.ReadInt64();
          // Without the expected flag the file has no min/max block, and all ref values are left
          // unchanged.
          if (tempLong == CommonConstant.MinMaxFlag)
          {
            //// get position of the last data when write last data, and min max part is begin at the time.
            minMaxBeginOffset = br.ReadInt64();

            //// Part 1, get the begin offset of the last record signal.
            List<long> beginOffset = new List<long>();
            fs.Seek(-LengthUntilNow, SeekOrigin.End);
            for (int i = 0; i < 128; i++)
            {
              long tempValue = br.ReadInt64();
              beginOffset.Add(tempValue);
            }

            //// Part 2. begin at (beginOffset + 8 bytes)
            fs.Seek(minMaxBeginOffset, SeekOrigin.Begin);
            // The min/max block begins with four Int32 values, read in this order.
            minMaxIndex = br.ReadInt32();
            minMaxStreamCount = br.ReadInt32();

            rfc = br.ReadInt32();
            length = br.ReadInt32();
            return true;
          }
        }
      }

      return false;
    }

    internal void AddExtraParameterforModalData(string submatrixName, ASAM.ODS.BaseModel.AoMeasurementQuantity measQuantity)
    {
      // Parses the bracketed suffix of a submatrix name into modal pairs and adds them as
      // parameters of the measurement quantity.
      if (measQuantity != null && !string.IsNullOrEmpty(submatrixName))
      {
        string originalName = submatrixName;
        var indexRightSquareBracket = originalName.LastIndexOf(']');
        ////''[3-R]'' means 3(which channel),R(response),[-R] means direction response.
        if (indexRightSquareBracket == originalName.Length - 1 && indexRightSquareBracket > 0)
        {
          //// get index of '['
          int indexLeftSquareBracket = -1;
          for (int i = indexRightSquareBracket - 1; i >= 0; i--)
          {
            if (originalName[i] == '[')
            {
              indexLeftSquareBracket = i;
              break;
            }
          }

          if (indexRightSquareBracket > 0 && indexLeftSquareBracket > 0 && indexRightSquareBracket > indexLeftSquareBracket)
          {
            string rrString = originalName.Substring(indexLeftSquareBracket + 1, indexRightSquareBracket - indexLeftSquareBracket - 1);
            if (rrString.Length >= 3)
            {
              List<char> nums = new List<char>(10);
              nums.AddRange(new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });

              List<char> directionSymbols = new List<char>(12);
              directionSymbols.AddRange(new[] { 'x', 'y', 'z', 'X', 'Y', 'Z', 'r', 't', 'p', 'R', 'T', 'P', 'S' });

              var splitedArray = new List<ModalPair>();
              // Each pass takes the characters up to and including the next direction symbol; the
              // part before the symbol must parse as a signed integer. For example, 3X-1Z gives 3X
              // (ID 3, direction +X) and then -1Z (ID 1, direction -Z). An unparsable number, or
              // text with no symbol left, ends the loop and keeps the pairs found so far.
              while (!string.IsNullOrEmpty(rrString))
              {
                string tempString = string.Empty;
                int startIndex = -1;
                char? firstDirectionSymbol = null;
                for (int i = 0; i < rrString.Length; i++)
                {
                  if (directionSymbols.Contains(rrString[i]))
                  {
                    tempString = rrString.Substring(0, i + 1);
                    rrString = rrString.Substring(i + 1);
                    startIndex = i;
                    firstDirectionSymbol = tempString[i];
                    break;
                  }
                }

                if (firstDirectionSymbol == null)
                {
                  break;
                }

                ModalPair mp = new ModalPair();
                int directionID;
                if (!int.TryParse(tempString.Substring(0, tempString.Length - 1), out directionID))
                {
                  break;
                }

                mp.ID = Math.Abs(directionID).ToString();
                // Zero is written with '-', since only a positive number gets '+'. Lower-case
                // symbols are upper-cased.
                mp.Direction = string.Format("{0}{1}", directionID > 0 ? '+' : '-', firstDirectionSymbol.Value.ToString().ToUpper());
                splitedArray.Add(mp);
              }

              // One pair is stored as a reference, and two pairs as a response followed by a
              // reference. Any other count adds nothing.
              if (splitedArray.Count == 1)
              {
                ModalPair mp = splitedArray[0];
                this.AddModalPair(measQuantity.ParameterSet, mp);
              }
              else if (splitedArray.Count == 2)
              {
                ModalPair mp = splitedArray[0];
                mp.IsResponse = true;
                this.AddModalPair(measQuantity.ParameterSet, mp);

                mp = splitedArray[1];
                this.AddModalPair(measQuantity.ParameterSet, mp);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// One parsed pair: the channel number as text, a signed upper-case direction such as +X, and
    /// whether it is the response side.
    /// </summary>
    private class ModalPair
    {
      internal bool IsResponse = false;
      internal string Direction = string.Empty;
      internal string ID = string.Empty;

      internal ModalPair()
      { }

      internal ModalPair(ModalPair mp)
      {
        this.IsResponse = mp.IsResponse;
        this.Direction = mp.Direction;
        this.ID = mp.ID;
      }
    }

    /// <summary>
    /// Writes the pair as two NVH parameters, ID and direction, under the response names or the
    /// reference names according to IsResponse.
    /// </summary>
    private void AddModalPair(ASAM.ODS.BaseModel.AoParameterSet ps, ModalPair mp)
    {
      if (mp.IsResponse)
      {
        ASAM.ODS.BaseModel.AoParameter apID = new ASAM.ODS.NVH.NVHParameter("_CI_ModalAnalysis_ResponseID", mp.ID);
        ASAM.ODS.BaseModel.AoParameter apDirection = new ASAM.ODS.NVH.NVHParameter("_CI_ModalAnalysis_ResponseDirection", mp.Direction);

        ps.AddParameter(apID);
        ps.AddParameter(apDirection);
      }
      else
      {
        ASAM.ODS.BaseModel.AoParameter apID = new ASAM.ODS.NVH.NVHParameter("_CI_ModalAnalysis_ReferenceID", mp.ID);
        ASAM.ODS.BaseModel.AoParameter apDirection = new ASAM.ODS.NVH.NVHParameter("_CI_ModalAnalysis_ReferenceDirection", mp.Direction);

        ps.AddParameter(apID);
        ps.AddParameter(apDirection);
      }
    }

    /// <summary>
    /// Get resource strings by key
    /// </summary>
    /// <param name="key">the key of resouce string</param>
    /// <returns>a group of string values</returns>
    public string GetResourceString(string key)
    {
      // Resolved through the decoupling adapter. A null or empty result falls back to the key
      // itself.
      string resStr = Common.DecoupleAdapter.Execute<string>(Common.DecoupleAdapterKey.GetResourceString, key);

      return resStr.IsNullOrEmpty() ? key : resStr;
    }

    /// <summary>
    /// Gets resourceString with infomation of message
    /// </summary>
    /// <param name="key">name of resourceString</param>
    /// <param name="vals">message of resourceString</param>
    /// <returns>new resourceString</returns>
    public string FormatWithResourceString(string key, params object[] vals)
    {
      // Without a resource, the key is returned unformatted and vals are ignored. Without vals,
      // the resource is returned as is, so its placeholders stay literal. string.Format throws
      // when the resource refers to more arguments than were given.
      string resStr = Common.DecoupleAdapter.Execute<string>(Common.DecoupleAdapterKey.GetResourceString, key);

      //// Whether resStr is nullorEmpty or not.
      if (resStr.IsNullOrEmpty())
      {
        return key;
      }
      else if (Utility.IsCollectionNullOrEmpty(vals))
      {
        return resStr;
      }

      return string.Format(resStr, vals);
    }
    #endregion
  }
  #endregion
}
#pragma warning restore SA1402 // File may only contain a single type,
