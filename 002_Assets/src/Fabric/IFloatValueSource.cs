/*
 * Exposes one float value read through Get.
 */
using Fabric.TimelineComponent;

namespace Fabric
{
    public interface IFloatValueSource
    {
        float Get();
    }
}
