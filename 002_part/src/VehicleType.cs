/// <summary>
/// Lists the six kinds of vehicle, from car to plane.
/// </summary>
public enum VehicleType
{
    Car,
    Train,
    Ship,
    Helicopter,
    LightPlane,
    Plane
}
