/*
 * Each link pairs an input objective uid with an output objective uid, and a shared curve relates
 * them; the default curve runs from key (0,0) to key (10,10).
 */
using System.Collections.Generic;
using UnityEngine;

public class LogicValueModifier : MonoBehaviour
{
    [System.Serializable]
    public class Link
    {
        // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
        [talneria.ObjectiveId]
        public int inputXAxis;
        // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
        [talneria.ObjectiveId]
        public int outputYAxis;
    }

    public List<Link> links;
    public AnimationCurve curve = new AnimationCurve(new Keyframe[]{new Keyframe(0, 0), new Keyframe(10, 10)});
}
