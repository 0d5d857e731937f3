using ASAM.ODS.BaseModel;
using System;
using System.Collections.Generic;
using System.Xml;
using Common;

namespace EDM.RecordingInterface
{
	/// <summary>
	/// Deriving from IDisplayName gives every signal a settable display name kept apart from Name.
	/// </summary>
	public interface ISignal : global::EDM.RecordingInterface.IDisplayName
	{	 
		#region Total Properties

		/// <summary>
		/// Is rpm enabled
		/// </summary>
		bool IsRPMEnabled { get; }
		#endregion //Total properties

		#region Properties

        /// <summary>
        /// The count of frame in current signal
        /// </summary>
        ulong FrameCount { get; set; }

        /// <summary>
        /// The frame element count
        /// </summary>
        ulong FrameSize { get; set; }

        /// <summary>
        /// The name of current signal
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Dimension, FrameCount and FrameSize are ulong, while the frame indexes taken by GetFrame
        /// are int, so frames past int.MaxValue cannot be reached by index.
        /// </summary>
        ulong Dimension { get; }

        /// <summary>
        /// The index of owner recording
        /// </summary>
        ulong SignalIndex { get; }

        /// <summary>
        /// Is the data complex
        /// </summary>
        bool IsComplexData { get; }

        /// <summary>
        /// Current MR signal is export to CSV or not?
        /// </summary>
        bool IsMRSignalExportToCSV { get; set; }

		/// <summary>
		/// The tag
		/// </summary>
		object Tag { get; set; }

		/// <summary>
		/// Peripheral signals
		/// </summary>
		List<ISignal> PeripheralSignals { get; }

		#endregion //Properties
		#region SignalProperty
		SignalType Type { get; }

        /// <summary>
        /// Gets or sets the recording that this signal belongs to.
        /// </summary>
        IRecording Recording { get; set; }
	
		DisplayFormat DisplayFormat { get; set; }

        ZAxisQuantity ZAxisQuantity { get; set; }

        SignalProperties Properties { get; }

        #endregion //SignalProperty

        #region Signal interface method

        string GetUnit(int dimension);

        void SetUnit(int dimension, string unitName, double factor, double offset);

        // Description: Gets the physical dimension of the specified physical axix.
        AoPhysicalDimension GetPhysicDimension(int dimension);

        string GetQuantity(int dimension);

        string GetLabel(int dimension);

        List<string> GetYLabel();

        T GetParameter<T>(string parameterKey);

        string GetParameterType(string parameterKey);
        /// <summary>
        /// This is the original getframe method
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="frameIndex"></param>
        /// <param name="format"></param>
        /// <param name="zQtt"></param>
        /// <returns></returns>
        T[][] GetFrame<T>(int frameIndex, DisplayFormat format, ZAxisQuantity zQtt);
        T[][] GetFrame<T>(int startFrameIndex, int endFrameIndex, DisplayFormat format, ZAxisQuantity zQtt);
        
        T[][] GetFrame<T>(int frameIndex);
        T[][] GetFrame<T>(int startFrameIndex, int endFrameIndex);

        T[][] GetFrame<T>(int frameIndex, _SpectrumScalingType spectrum, string engiUnit = "");

        double[][] GetFrame(int frameIndex);
        double[][] GetFrame(int frameIndex, SignalDataSetting signalDataSetting);
        double[][] GetFrame(int frameIndex, _SpectrumScalingType spectrum, string enginUnit);
        /// <summary>
        /// GetFrame(5) matches both this overload and GetFrame(int). C# prefers the candidate that
        /// needs no default arguments, so that call never reaches this one. Passing isOrigion or a
        /// setting by name selects it.
        /// </summary>
        double[][] GetFrame(int frameIndex, bool isOrigion = false, SignalDataSetting? signalDataSetting = null);
        double[][] GetFrame(int startFrameIndex, int endFrameIndex);

        double[][] GetRawFrame(int frameIndex);
        double[][] GetRawFrame(int startFrameIndex, int endFrameIndex);

        T[][] GetGlobalViewData<T>(int reduceFactorCount, double startx, double endx);
        double[][] GetGlobalViewData(int reduceFactorCount, double startx, double endx);
        double[][] GetGlobalViewData(int reduceFactorCount, double startx, double endx, bool isOrignalRange);
        bool MinMaxExtract(int reduceFactorCount, int minReduceCount, bool bThread);

        /// <summary>
        /// Checks whether the signal can be exported to the given recording type or not.
        /// </summary>
        /// <param name="type">The recording type to export to.</param>
        /// <returns>Returns true if the signal can be exported to the given recording type, false otherwise.</returns>
        bool CanExport(RecordingType type);

        bool Export(RecordingType type, string savePath);
        bool Export(RecordingType type, string savePath, Action<ExportStatus> delStatus, ExportStatus status);

        void SaveSignalInfoToXML(XmlNode node);

        /// <summary>
        /// Old and new values are passed as object, so value types are boxed and receivers must
        /// cast them back.
        /// </summary>
        void FirePropertyChangedEvent(SignalPropertyMembers whoChanged,
			object oldValue, object newValue);

		List<ISignal> GetVCCurveSignals(bool autoGenerate);		
		
		event SignalRenameEventHandler signalNameChanged;

        event SignalPropertyChangedEventHandler signalPropertyChanged;

        void CopyProperties(SignalProperties property);

        /// <summary>
        /// These events return data, so attaching a second handler hides the first handler's result
        /// from the raiser.
        /// </summary>
        event FrameDataRequiredHandler FrameDataRequired;
        event FramesDataRequiredHandler FramesDataRequired;

        /// <summary>
        /// ISignal does not derive from IDisposable, so raising Disposed is left entirely to each
        /// implementation.
        /// </summary>
        event EventHandler Disposed;

		#endregion
	}
}
