/*
 * Radar marker whose size is set directly; SetSize stops the minimap icon scaling and sets the
 * marker's height scale to zero.
 */
using UnityEngine;
public class RadarPulseMarker : RadarMarker
{
    public void SetSize(float size)
    {
        m_allowScaleUpdates = false;
        if (this.m_createdobj)
        {
            this.m_createdobj.transform.localScale = new Vector3(size, 0, size);
        }
    }
}
