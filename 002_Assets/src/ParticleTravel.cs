/*
 * Moves a fixed set of particles along a path from this object to a target transform, or to an
 * anchor when no target is set, and overwrites their positions, sizes and colours every frame.
 * Start emits the particles once and stops the system so no more are born. LateUpdate then reads
 * them back, places each one by its own looping progress value and writes them back.
 */
using UnityEngine;

public class ParticleTravel : VFXTargetBase
{
    public Transform target;
    public PlayerParticleAnchor anchor;
    public ParticleSystem _particles;
    public int divisions = 50;

    private ParticleSystem.Particle[] myParticles;
    private Vector3[] posDisplace;
    private float[] speedDisplace;

    public AnimationCurve offset = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, 1), new Keyframe(1, 0));
    public AnimationCurve scaleTaper = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, 1), new Keyframe(1, 0));

    public float rAmplitude = 1.0F;
    public float rSpeed = 2.0F;
    public float rFrequency = 2.0F;

    public float pSpeed = 1.0F;
    public float pOffset = 1.0F;

    public float speed = 1.0F;
    

    public Color[] colors;

    public override Transform Target
    {
        set { target = value; }
    }

    void Start()
    {
        myParticles = new ParticleSystem.Particle[divisions];
        _particles.Clear();
        // Exactly divisions particles are emitted, and the per-particle offset and speed arrays
        // share that size, so index i in LateUpdate always has an entry.
        _particles.Emit(divisions);
        posDisplace = new Vector3[divisions];
        speedDisplace = new float[divisions];

        for(int j=0; j<divisions; j++)
        {
            posDisplace[j] = new Vector3(Random.Range(-pOffset, pOffset), Random.Range(-pOffset, pOffset), Random.Range(-pOffset, pOffset));
            speedDisplace[j] = Random.Range(0.5f, 1.5f);
        }

        _particles.Stop();
    }

    void LateUpdate()
    {
        int numParticlesAlive = _particles.GetParticles(myParticles);
        float DivDivInv = 1.0F / (float)divisions;

        for (int i = 0; i < numParticlesAlive; i++)
        {
            Vector3 target_pos;
            if(target)
                target_pos = target.position;
            else
                target_pos = anchor.GetPosition();

            // Progress wraps into 0..1: with 50 divisions and time 0, particle 10 sits at 0.2, and
            // the speed factor of 0.5 to 1.5 makes particles drift apart over time.
            float progress = Mathf.Repeat(DivDivInv * (i + Time.time * pSpeed * speedDisplace[i]), 1.0f);
            Vector3 pos2 = Vector3.Lerp(transform.position, target_pos, progress);
            float x = offset.Evaluate(progress) * Mathf.Sin((progress + Time.time * rSpeed) * rFrequency * 0.9f) * rAmplitude;
            float y = offset.Evaluate(progress) * Mathf.Cos((progress + Time.time * rSpeed) * rFrequency * 1.1f) * rAmplitude;
            // Unlike the beams, this wave offset is applied on the world X and Y axes, not across
            // the travel direction.
            Vector3 pos = new Vector3(x, y, 0);
            myParticles[i].position = pos2 + pos + posDisplace[i] * offset.Evaluate(progress);
            myParticles[i].size = scaleTaper.Evaluate(progress);

            if(colors != null && colors.Length > 0)
            {
                // Colours are spread evenly along the path: with three colours and progress 0.75,
                // index is 1.5, so the colour is halfway between colors[1] and colors[2].
                float index = progress * (colors.Length - 1);
                float index1 = Mathf.Floor(index);
                // Clamped to at least 1 so the lerp always has a second colour; with one colour
                // both indices stay at 0.
                float index2 = Mathf.Clamp(Mathf.Ceil(index), Mathf.Min(1, colors.Length-1), (colors.Length-1));
                float progress2 = Mathf.InverseLerp(index1, index2, index);
                myParticles[i].color = Color.Lerp(colors[(int)index1], colors[(int)index2], progress2);
            }
        }
        _particles.SetParticles(myParticles, numParticlesAlive);
        if(!_particles.isPlaying)
            _particles.Play();
    }

    public void SetTarget(Transform value)
    {
        target = value;
    }

    public void SetAnchor(PlayerParticleAnchor value)
    {
        anchor = value;
    }
}
