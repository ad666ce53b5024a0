namespace Garlebex.VaCommon
{
    /// <summary>
    /// Face-gender thresholds MetadataConverter applies to each object: a female probability
    /// above ThresholdFemale gives Female, else a male probability above ThresholdMale gives Male.
    /// </summary>
    public class ConvertData
    {
        public double ThresholdMale { get; }
        public double ThresholdFemale { get; }

        public ConvertData(double thresholdMale, double thresholdFemale)
        {
            ThresholdMale = thresholdMale;
            ThresholdFemale = thresholdFemale;
        }
    }
}
