/*
 * Lets an object list its runtime properties and take float updates for them.
 */
using System.Collections.Generic;

namespace Fabric
{
    public interface IFabricRuntimeParameter
    {
        List<RTPProperty> CollectProperties();
        void UpdateProperty( RTPPropertyAction action, RTPProperty property, float value );
    };
}
