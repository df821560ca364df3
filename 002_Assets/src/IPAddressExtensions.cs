public static class IPAddressExtensions
{
    public static int ToInt(this System.Net.IPAddress address)
    {
        byte[] addressBytes = address.GetAddressBytes();
        return (int) (addressBytes[0] & byte.MaxValue) << 24 |
            (int) (addressBytes[1] & byte.MaxValue) << 16 |
            (int) (addressBytes[2] & byte.MaxValue) << 8 |
            (addressBytes[3] & byte.MaxValue);
    } // method ToInt
} // class IPAddressExtensions
