// SKELETON
public class VehicleFootprint
{
}
