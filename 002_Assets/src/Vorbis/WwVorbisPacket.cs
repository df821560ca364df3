// SKELETON
namespace Vorbis
{
    public class WwVorbisPacket
    {
    }
}
