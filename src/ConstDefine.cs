/// <summary>
/// Numbers three storefronts and three device families from zero, in declaration order.
/// </summary>
public enum MarketPlace
{
    Market_Google = 0,
    Market_Amazon,
    Market_Apple,
}

public enum DeviceType
{
    Device_Android = 0,
    Device_IPhone,
    Device_IPad,
}
