// SKELETON
namespace Vorbis
{
    public class WwVorbisCodebook
    {
    }
}
