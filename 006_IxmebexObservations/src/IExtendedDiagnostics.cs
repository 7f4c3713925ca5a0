namespace Ixmebex.Observations
{
    /// <summary>
	/// Extended Diagnostics
	/// </summary>
	public interface IExtendedDiagnostics : IDiagnostics
	{
        /// <summary>
        /// Ask for Cross Correlation value
        /// </summary>
        bool CorrelationScore { get; set; }

        /// <summary>
        /// SNR
        /// </summary>
        bool SignalToNoiseLevel { get; set; }

        /// <summary>
        /// Signal Level/Gain
        /// </summary>
        bool SignalRelativeToFullScale { get; set; }

        /// <summary>
        /// Doppler estimates
        /// </summary>
        bool DopplerEstimate { get; set; }

        /// <summary>
        /// Channel plot (detection channel)
        /// </summary>
        bool ChannelPlotDetectionEstimate { get; set; }

        /// <summary>
        /// Bits Received
        /// </summary>
        bool TelemetryReceived { get; set; }

        /// <summary>
        /// CRC errors
        /// </summary>
        bool TelemetryErrors { get; set; }
		
        /// <summary>
        /// Chirp detection diagnostics e.g. cross-correlation or matched filter response
        /// </summary>
        bool ChirpDetectionDiagnostics { get; set; }
        
        /// <summary>
        /// Detection element plot value
        /// </summary>
        bool DetectionElement { get; set; }
        
        /// <summary>
        /// Spatial cross-correlation results
        /// </summary>
        bool SpatialCorrelationResults { get; set; }

        /// <summary>
        /// Multi-channel diagnostics
        /// </summary>
        bool MultiChannelDiagnostics { get; set; }
		
        /// <summary>
        /// Whether or not the ICD will provide interference level. 
        /// 
        /// 0 to 50 represents a value in dB
        /// </summary>
        bool InterferenceLevel { get; set; }
		
		/// <summary>
        /// Whether or not the ICD will provide interference level.
        /// 
        /// -10 to 50 represents a value in dB
        /// </summary>
        bool SignalInBandNoise { get; set; }
		
		/// <summary>
        /// Whether or not the ICD will provide interference level. 
        /// 
        /// -10 to 50 represents a value in dB update
        /// </summary>
        bool SignalLevel { get; set; }
		
		/// <summary>
		/// Detection Element plot value
		/// </summary>
		int DetectionElementValue { get; set; }
		
		
		/// <summary>
        /// GetForward error
		/// Corrected value 
		/// </summary>
		int ForwardErrorCorrectionValue { get; set; }
    }
}
