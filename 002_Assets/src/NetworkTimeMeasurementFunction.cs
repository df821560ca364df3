// SKELETON
public enum NetworkTimeMeasurementFunction
{
}
