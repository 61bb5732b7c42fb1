namespace EV3Programs.Compiler.Translation
{
    /// <summary>
    /// Whether a sensor reading is compared with a threshold or watched for a change.
    /// </summary>
    public enum SensorUsageContext
    {
        Comparison,
        Change
    }
}
