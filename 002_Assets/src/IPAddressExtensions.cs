/// <summary>
/// Packs the first four address bytes into an int, the first byte into the top eight bits, so a
/// first byte of 128 or more gives a negative result.
/// </summary>
public static class IPAddressExtensions
{
    public static int ToInt(this System.Net.IPAddress address)
    {
        byte[] addressBytes = address.GetAddressBytes();
        return (addressBytes[0] & byte.MaxValue) << 24 |
            (addressBytes[1] & byte.MaxValue) << 16 |
            (addressBytes[2] & byte.MaxValue) << 8 |
            (addressBytes[3] & byte.MaxValue);
    } // method ToInt
} // class IPAddressExtensions
