/*
 * Grows a scan effect linearly to a given size over a given time, then destroys its object. Each
 * Update adds speed times frame time to the size. SetSize pushes the size to every child
 * projector, to the pulse marker at double the value and to the object's scale.
 */
using UnityEngine;


public class ScannerEffect : MonoBehaviour
{
    Projector[] projectors;
    float speed;
    float size;
    float endTime;
    bool scanStarted;
    RadarPulseMarker radarMarker;

    void Start()
    {
        projectors = this.transform.GetComponentsInChildren<Projector>();
        radarMarker = this.GetComponent<RadarPulseMarker>();
        SetSize(0.01f);
    }

    public void Scan(float size, float time)
    {
        // Scanning to 20 over 2 seconds gives a speed of 10 per second, added on top of the
        // starting size of 0.01.
        speed = size / time;
        endTime = Time.time + time;
        scanStarted = true;
    }

    void Update()
    {
        if (scanStarted)
        {
            if (Time.time >= endTime)
            {
                GameObject.Destroy(gameObject);
                return;
            }
            SetSize(size + speed * Time.deltaTime);
        }
    }

    void SetSize(float number)
    {
        size = number;
        for (int i = 0; i < projectors.Length; i++)
        {
            projectors[i].orthographicSize = size;
        }
        this.radarMarker.SetSize(size * 2);
        this.transform.localScale = new Vector3(size, size, size);
    }
}
