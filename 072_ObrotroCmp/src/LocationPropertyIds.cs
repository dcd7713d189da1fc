namespace Obrotro.Cmp
{
    /// <summary>
    /// Property ids, within the location sensor data format of PROPERTYKEY, of the values that GeoLocation reads from a
    /// report beyond latitude, longitude and altitude: the speed in knots (SENSOR_DATA_TYPE_SPEED_KNOTS) and the true
    /// heading in degrees (SENSOR_DATA_TYPE_TRUE_HEADING_DEGREES) of sensors.h.
    /// </summary>
    internal enum LOCATION
    {
        PERSIST_MOBILE_SPEED = 6,
        PERSIST_MOBILE_HEADING = 7,
    }
}
