namespace EDM.RecordingInterface
{
    /// <summary>
    /// DisplayName arrives both directly and through ISignal, and one implementation satisfies
    /// both. This interface and ISpiderLiveSignal are unrelated, so a cast between them fails
    /// unless the class implements both.
    /// </summary>
    public interface ILiveSignal : ISignal, IDisplayName
    {
        /// <summary>
        /// Gets the data of the last display frame
        /// </summary>
        /// <param name="isOriginalData"></param>
        /// <returns></returns>
        double[][] GetLastDisplayFrameData(bool isOriginalData);

        bool IsRequiredForDisplay { get; set; }
        bool IsRefreshing { get; }

        /// <summary>
        /// Get the available data count
        /// </summary>
        int AvailableFrameCount { get; }
        /// <summary>
        /// Get the length of display data
        /// </summary>
        double DataLength { get; }

        /// <summary>
        /// Get if the signal is a condition signal or not
        /// </summary>
        bool IsDataConditioningSignal { get; }

        /// <summary>
        /// Get if the signal is a tacho rpm signal
        /// </summary>
        bool IsTachoRPMTrace { get; }

        /// <summary>
        /// Is octave time signal or not
        /// </summary>
        bool IsOctaveTimeTrace { get; }
    }
}
