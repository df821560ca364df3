/// <summary>
/// Material distance fader.
/// Attach this to an object to make any attached renderer or light fade in and out depending on how far from the main camera (or player) it is.
/// Fade is based on material alpha, flare brightness, and light intensity.
/// Performance is improved by dynamically disabling renderers attached to the same object when they are faded out.
/// </summary>

using UnityEngine;

public class MaterialDistanceFader : MonoBehaviour
{
    /// <summary>
    /// Filled once by the first OnEnable and kept across later disable/enable cycles, so the set of
    /// faded objects is fixed at that moment.
    /// </summary>
    Renderer[] targetRenderers = null;
    Material[] targetMaterials = null;
    Material[] targetMaterialOriginals = null;
    /// <summary>
    /// Indexed [material, property name]; an entry is null when that material lacks that property,
    /// so it is skipped when fading.
    /// </summary>
    Color?[,] startColours = null;

    LensFlare[] targetFlares = null;
    float[] startFlareBrightness = null;

    Light[] targetLights = null;
    Color[] startLightColours = null;

    ParticleSystem[] targetParticleSystems = null;

    /// <summary>
    /// When set, a transition into the enabled state is still applied, but repeated frames that
    /// stay enabled do not re-enable the targets.
    /// </summary>
    public bool oneShotEnable = false;
    public bool oneShotDisable = false;

    /// <summary>
    /// Distances must satisfy innerMin &lt;= innerMax &lt;= outerMin &lt;= outerMax for the bands
    /// in CalculateNewAlpha to make sense.
    /// </summary>
    public float outerFadeDistanceMax = 100f;
    public float outerFadeDistanceMin = 50f;
    public float innerFadeDistanceMax = 10f;
    public float innerFadeDistanceMin = 1f;

    public string[] materialPropertyNames = { "_TintColor" };
    public bool fadeBasedOnStartValue = true;
    bool previouslyEnabled = true;
    float previousAlpha = 1f;
    float nextUpdateTime;

    public bool pauseSimulation = true;
    /// <summary>
    /// When true, distance is measured to a fixed two-unit segment along the local X axis in the XZ
    /// plane, captured once at first enable, so moving the object later does not move the segment.
    /// </summary>
    public bool useStaticXZLineDistance = true;

    Vector2 lineStart = Vector2.zero;
    Vector2 lineEnd = Vector2.zero;

    void OnEnable()
    {
        // A non-null array means setup already ran; repeating it would copy materials again and
        // record the already faded values as start values.
        if (targetRenderers != null)
        {
            return;
        }

        targetRenderers = new Renderer[0];
        targetMaterials = new Material[0];
        targetMaterialOriginals = new Material[0];
        startColours = new Color?[0, 0];

        targetFlares = new LensFlare[0];
        startFlareBrightness = new float[0];

        targetLights = new Light[0];
        startLightColours = new Color[0];

        targetParticleSystems = new ParticleSystem[0];

        FindThingsToFade();

        // The ends lie one unit either side of the object along its local X axis, after scale and
        // rotation.
        Vector3 posi = transform.TransformPoint(-1f, 0f, 0f);
        lineStart = new Vector2(posi.x, posi.z);
        Vector3 posi2 = transform.TransformPoint(1f, 0f, 0f);
        lineEnd = new Vector2(posi2.x, posi2.z);
    }

    void FindThingsToFade()
    {
        FindRenderers();
        FindMaterials();
        FindFlares();
        FindLights();

        if (pauseSimulation)
        {
            FindParticleSystems();
        }
    }

    void LateUpdate()
    {
        // Don't do anything unless the game time has been reached or gone past.
        if (Time.time < nextUpdateTime)
        {
            return;
        }

        // Alpha 0 disables all targets; anything above 0 enables them.
        float newAlpha = CalculateNewAlpha();

        bool shouldEnable = (newAlpha > 0f);
        bool oneShotAlreadyDone = ((oneShotEnable && shouldEnable && previouslyEnabled) ||
            (oneShotDisable && !shouldEnable && !previouslyEnabled)
        );

        if (!oneShotAlreadyDone)
        {
            SetEnabledOnTargets(shouldEnable);
        }

        previouslyEnabled = shouldEnable;

        // With absolute fading the alpha is rebuilt from start values, so an unchanged alpha can
        // be skipped. Relative fading multiplies the current value and runs every enabled update.
        if (shouldEnable && (newAlpha != previousAlpha || !fadeBasedOnStartValue))
        {
            if (fadeBasedOnStartValue)
            {
                SetAlphaOnTargetsFromStartValue(newAlpha);
            }
            else
            {
                SetAlphaOnTargets(newAlpha);
            }

            previousAlpha = newAlpha;
        }
    }

    // Makes sure that next time the object comes into scope, it has the correct alpha set.
    public void OnDisable()
    {
        // Restores full start alpha. Flares and lights fade this way too, even when
        // fadeBasedOnStartValue is false.
        SetAlphaOnTargetsFromStartValue(1f);
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, outerFadeDistanceMax);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, outerFadeDistanceMin);

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, innerFadeDistanceMax);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, innerFadeDistanceMin);
    }

    /// <summary>
    /// Returns a squared distance, so callers compare it with squared radii.
    /// </summary>
    private float SqrDistanceToLineSegment(Vector2 a, Vector2 b, Vector2 c)
    {
        // Return minimum distance between line segment ab and point c
        float lengthSquared = (b - a).sqrMagnitude;  // i.e. |b-a|^2 -  avoid a sqrt
        if (lengthSquared == 0.0f)
            return (c - a).sqrMagnitude;   // a == b case
                                     // Consider the line extending the segment, parameterized as a + t (b - a).
                                     // We find projection of point c onto the line. 
                                     // It falls where t = [(c-a) . (b-a)] / |b-a|^2
        float t = Vector2.Dot(c - a, b - a) / lengthSquared;
        if (t < 0.0f)
            return (c - a).sqrMagnitude;       // Beyond the 'a' end of the segment
        else if (t > 1.0f)
            return (c - b).sqrMagnitude;  // Beyond the 'b' end of the segment
        Vector2 projection = a + t * (b - a);  // Projection falls on the segment
        return (c - projection).sqrMagnitude;
    }

    /// <summary>
    /// Returns 0 beyond outerMax, a ramp from 1 down to 0 between outerMin and outerMax, 1 between
    /// innerMax and outerMin, a ramp from 0 up to 1 between innerMin and innerMax, and 0 inside
    /// innerMin. For example, with outerMin 50 and outerMax 100, a distance of 75 gives 0.5.
    /// </summary>
    float CalculateNewAlpha()
    {
        Transform playerTransform = null;

        // The local player is preferred over the main camera as the reference point.
        GameObject playerObject = PlayerControlClient.localPlayer;
        if (playerObject != null)
        {
            playerTransform = playerObject.transform;
        }
        else
        {
            Camera cameraMain = Camera.main;
            if (cameraMain != null)
            {
                playerTransform = cameraMain.transform;
            }
            else
            {
                // early out if no player or main camera exists
                return 0f;
            }
        }

        float squareDistance;
        if (!useStaticXZLineDistance)
        {
            // Height is ignored, so only horizontal distance counts.
            Vector3 flattenedObjectPosition = new Vector3(transform.position.x, 0f, transform.position.z);
            Vector3 flattenedTargetPosition = new Vector3(playerTransform.position.x, 0f, playerTransform.position.z);
            squareDistance = Vector3.SqrMagnitude(flattenedObjectPosition - flattenedTargetPosition);
        }
        else
        {
            squareDistance = SqrDistanceToLineSegment(lineStart, lineEnd, new Vector2(playerTransform.position.x, playerTransform.position.z));
        }

        float fade = 0f;
        if (squareDistance > (outerFadeDistanceMax * outerFadeDistanceMax))
        {
            fade = 0f;

            if (fadeBasedOnStartValue)
            {
                // Only check the distance if might have gone past the point where it should fade-in again.
                // Assume the player never moves faster than 200 units per second.
                float distance = Mathf.Sqrt(squareDistance);
                float maxSpeedInUnitsPerSecond = 200f;
                // Skips checks until the object could first come back into range. For example, at
                // 300 units with outerMax 100, the next check is 1 second later.
                nextUpdateTime = Time.time + (distance - outerFadeDistanceMax) / maxSpeedInUnitsPerSecond;
            }
        }
        else if (squareDistance > (outerFadeDistanceMin * outerFadeDistanceMin))
        {
            float distance = Mathf.Sqrt(squareDistance);
            fade = 1f - (distance - outerFadeDistanceMin) / (outerFadeDistanceMax - outerFadeDistanceMin);
        }
        else if (squareDistance > (innerFadeDistanceMax * innerFadeDistanceMax))
        {
            fade = 1f;
        }
        else if (squareDistance > (innerFadeDistanceMin * innerFadeDistanceMin))
        {
            float distance = Mathf.Sqrt(squareDistance);
            fade = (distance - innerFadeDistanceMin) / (innerFadeDistanceMax - innerFadeDistanceMin);
        }

        return fade;
    }

    void SetEnabledOnTargets(bool enabled)
    {
        foreach (Renderer rendi in targetRenderers)
        {
            rendi.enabled = enabled;
        }

        foreach (LensFlare flari in targetFlares)
        {
            flari.enabled = enabled;
        }

        foreach (Light lighti in targetLights)
        {
            lighti.enabled = enabled;
        }

        if (enabled)
        {
            foreach (ParticleSystem prt in targetParticleSystems)
            {
                // The true argument also resumes child particle systems.
                prt.Play(true);
            }
        }
        else
        {
            foreach (ParticleSystem prt in targetParticleSystems)
            {
                prt.Pause(true);
            }
        }

    }

    /// <summary>
    /// Multiplies the current values, so the fade compounds each time this runs instead of
    /// returning to the start value.
    /// </summary>
    void SetAlphaOnTargets(float a)
    {
        for (int i = 0; i < targetMaterials.Length; i++)
        {
            Material mati = targetMaterials[i];
            for (int j = 0; j < materialPropertyNames.Length; j++)
            {
                Color? startColour = startColours[i, j];
                if (startColour.HasValue)
                {
                    Color col = mati.GetColor(materialPropertyNames[j]);
                    mati.SetColor(materialPropertyNames[j], new Color(col.r, col.g, col.b, col.a * a));
                }
            }
        }

        for (int i = 0; i < targetFlares.Length; i++)
        {
            targetFlares[i].brightness = targetFlares[i].brightness * a;
        }

        for (int i = 0; i < targetLights.Length; i++)
        {
            targetLights[i].color = targetLights[i].color * a;
        }
    }

    void SetAlphaOnTargetsFromStartValue(float a)
    {
        if (startColours != null)
        {
            for (int i = 0; i < targetMaterials.Length; i++)
            {
                Material mati = targetMaterials[i];
                for (int j = 0; j < materialPropertyNames.Length; j++)
                {
                    Color? startColour = startColours[i, j];
                    if (startColour.HasValue)
                    {
                        Color startCol = startColour.Value;
                        mati.SetColor(materialPropertyNames[j], new Color(startCol.r, startCol.g, startCol.b, startCol.a * a));
                    }
                }
            }
        }

        for (int i = 0; i < targetFlares.Length; i++)
        {
            targetFlares[i].brightness = startFlareBrightness[i] * a;
        }

        for (int i = 0; i < targetLights.Length; i++)
        {
            targetLights[i].color = startLightColours[i] * a;
        }
    }

    void FindRenderers()
    {
        // Need to turn off renderers which are in the object with the collider
        // in order to prevent material flicker when viewing inside a collider with a slow frame rate.
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
        var renderers = new System.Collections.Generic.List<Renderer>();

        foreach (Renderer rend in allRenderers)
        {
            if (rend.enabled)
            {
                // Only renderers enabled at setup time are faded; disabled ones are left alone.
                renderers.Add(rend);
            }
        }

        targetRenderers = renderers.ToArray();
    }

    void FindMaterials()
    {
        var materialList = new System.Collections.Generic.List<Material>();
        var originalMaterialList = new System.Collections.Generic.List<Material>();

        // Create a fresh list of materials so we aren't accidentally changing the shared materials and
        // affecting other objects.
        foreach (Renderer rend in targetRenderers)
        {
            // sharedMaterials is read before materials, so the start colours come from the shared
            // assets rather than from the per-renderer copies.
            Material[] originalMaterials = rend.sharedMaterials;
            Material[] materials = rend.materials;

            // Remove any materials which don't have the property we're supposed to fade, to improve performance.
            for (int i = 0; i < materials.Length; i++)
            {
                Material mat = materials[i];
                bool hasProperty = false;
                foreach (string name in materialPropertyNames)
                {
                    if (mat.HasProperty(name))
                    {
                        hasProperty = true;
                        break;
                    }
                }

                if (!hasProperty)
                {
                    DestroyImmediate(mat);
                    materials[i] = originalMaterials[i];
                }
                else
                {
                    materialList.Add(mat);
                    originalMaterialList.Add(originalMaterials[i]);
                }
            }

            rend.sharedMaterials = materials;
        }

        targetMaterials = materialList.ToArray();
        targetMaterialOriginals = originalMaterialList.ToArray();

        // Initialise the memory for the starting colours.
        // Leave them as null for any materials which don't have colours.
        startColours = new Color?[targetMaterialOriginals.Length, materialPropertyNames.Length];

        for (int i = 0; i < targetMaterialOriginals.Length; i++)
        {
            for (int j = 0; j < materialPropertyNames.Length; j++)
            {
                if (targetMaterialOriginals[i].HasProperty(materialPropertyNames[j]))
                {
                    startColours[i, j] = targetMaterialOriginals[i].GetColor(materialPropertyNames[j]);
                }
                else
                {
                    startColours[i, j] = null;
                }
            }
        }
    }

    void FindFlares()
    {
        LensFlare[] allFlares = GetComponentsInChildren<LensFlare>();
        var flares = new System.Collections.Generic.List<LensFlare>();

        foreach (LensFlare flare in allFlares)
        {
            if (flare.enabled)
            {
                flares.Add(flare);
            }
        }

        targetFlares = flares.ToArray();

        startFlareBrightness = new float[targetFlares.Length];
        for (int i = 0; i < targetFlares.Length; i++)
        {
            startFlareBrightness[i] = targetFlares[i].brightness;
        }
    }

    void FindLights()
    {
        Light[] allLights = GetComponentsInChildren<Light>();
        var lights = new System.Collections.Generic.List<Light>();

        foreach (Light light in allLights)
        {
            if (light.enabled)
            {
                lights.Add(light);
            }
        }

        targetLights = lights.ToArray();

        startLightColours = new Color[targetLights.Length];
        for (int i = 0; i < targetLights.Length; i++)
        {
            startLightColours[i] = targetLights[i].color;
        }
    }

    void FindParticleSystems()
    {
        ParticleSystem[] allParticleSystems = GetComponentsInChildren<ParticleSystem>();
        var systems = new System.Collections.Generic.List<ParticleSystem>();

        foreach (ParticleSystem prt in allParticleSystems)
        {
            // Only systems playing at setup time are paused and resumed.
            if (prt.isPlaying)
            {
                systems.Add(prt);
            }
        }

        targetParticleSystems = systems.ToArray();
    }
}
