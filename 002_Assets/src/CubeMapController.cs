/*
 * Publishes the global "_Cube" shader texture in one of two ways: Automatic renders a cubemap from
 * this object's position into a hidden cube RenderTexture, and Manual applies an assigned Cubemap
 * asset. Several controllers can coexist. In play mode a controller renders on enable and in
 * Update only if no other enabled controller has a higher priority. When a controller is disabled,
 * the highest-priority enabled controller that remains republishes its texture. The render camera
 * and texture are created lazily, hidden from the scene, and destroyed in OnDisable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CubeMapController : MonoBehaviour
{
    public enum CubeMapControllerMode
    {
        Automatic = 0,
        Manual = 1,
    }

    public Cubemap manualCubemap;

    [SerializeField]
    private CubeMapControllerMode mode;

    public int cubemapSize = 128;

    public int priority;

    private Camera cam;

    private RenderTexture renderTex;

    /// <summary>
    /// Switching to Manual frees the render texture but does not publish manualCubemap. Switching
    /// to Automatic renders and publishes at once, then clears manualCubemap.
    /// </summary>
    public CubeMapControllerMode Mode
    {
        get
        {
            return mode;
        }
        set
        {
            mode = value;
            if (mode == CubeMapControllerMode.Manual)
            {
                if (renderTex != null)
                {
                    Object.DestroyImmediate(renderTex);
                }
                renderTex = null;
            }
            else
            {
                UpdateAutoCubemap();
                manualCubemap = null;
            }
        }
    }

    public CubeMapController()
    {
    }

    private void OnEnable()
    {
        if (!Application.isPlaying)
        {
            UpdateController();
        }
        else
        {
            // In play mode the object's own renderer is hidden, whether or not this controller
            // wins the priority check.
            if (renderer != null)
            {
                renderer.enabled = false;
            }
            if (!IsAnythingHigherPriority())
            {
                UpdateController();
            }
        }
    }

    private void OnDisable()
    {
        if (cam != null)
        {
            Object.DestroyImmediate(cam);
            cam = null;
        }
        if (renderTex != null)
        {
            Object.DestroyImmediate(renderTex);
            renderTex = null;
        }
        if (!Application.isPlaying)
        {
            return;
        }
        CubeMapController cubeMapController = null;
        // Starting at int.MinValue lets any enabled controller win, even one with a negative
        // priority. Because the comparison is strict, the first controller found wins a tie. If
        // none is found, "_Cube" keeps whatever was last published.
        int num = int.MinValue;
        foreach (CubeMapController cubeMapController2 in Object.FindObjectsOfType(typeof(CubeMapController)) as CubeMapController[])
        {
            if (!(cubeMapController2 == this) && cubeMapController2.enabled && cubeMapController2.priority > num)
            {
                num = cubeMapController2.priority;
                cubeMapController = cubeMapController2;
            }
        }
        if ((bool)cubeMapController)
        {
            cubeMapController.UpdateController();
        }
    }

    private void Update()
    {
        // The texture is re-rendered only when it is missing or no longer created, so an automatic
        // cubemap is rendered once rather than every frame.
        if (mode == CubeMapControllerMode.Automatic && (renderTex == null || !renderTex.IsCreated()) && !IsAnythingHigherPriority())
        {
            UpdateAutoCubemap();
        }
    }

    private bool IsAnythingHigherPriority()
    {
        bool result = false;
        foreach (CubeMapController cubeMapController in Object.FindObjectsOfType(typeof(CubeMapController)) as CubeMapController[])
        {
            // The comparison is strict, so controllers with equal priority do not block each other
            // and the last one to render sets "_Cube".
            if (!(cubeMapController == this) && cubeMapController.enabled && cubeMapController.priority > priority)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    private void UpdateController()
    {
        if (mode == CubeMapControllerMode.Automatic)
        {
            UpdateAutoCubemap();
        }
        else
        {
            ApplyManualCubemap();
        }
    }

    private void PrepareCamera()
    {
        if (!cam)
        {
            GameObject gameObject = new GameObject("CubemapCamera", typeof(Camera));
            gameObject.hideFlags = HideFlags.HideAndDontSave;
            gameObject.transform.rotation = Quaternion.identity;
            Camera main = Camera.main;
            // Without a main camera the hidden camera keeps its default culling mask; with one, it
            // copies the mask minus the two player layers.
            if ((bool)main)
            {
                gameObject.camera.cullingMask = main.cullingMask;
                gameObject.camera.cullingMask &= ~Layers.AutobotPlayersBit;
                gameObject.camera.cullingMask &= ~Layers.DecepticonPlayersBit;
            }
            cam = gameObject.camera;
            cam.enabled = false;
        }
        // Only the position follows this object; the camera's rotation stays identity.
        cam.transform.position = base.transform.position;
    }

    /// <summary>
    /// A faceMask of 63 has all six low bits set, selecting every cube face.
    /// </summary>
    private void UpdateAutoCubemap(int faceMask = 63, bool isOnlyCubemap = true)
    {
        PrepareCamera();
        // The texture is rebuilt only when cubemapSize changed and is a power of two. For example,
        // 128 to 256 rebuilds, while 128 to 200 keeps the 128 texture. After a rebuild faceMask is
        // forced to all faces because the new texture is empty.
        if (renderTex != null && renderTex.width != cubemapSize && Mathf.IsPowerOfTwo(cubemapSize))
        {
            Object.DestroyImmediate(renderTex);
            renderTex = null;
            faceMask = 63;
        }
        if (!renderTex)
        {
            renderTex = new RenderTexture(cubemapSize, cubemapSize, 16);
            renderTex.isCubemap = true;
            renderTex.hideFlags = HideFlags.HideAndDontSave;
        }
        // Every projector found is switched off for the render and then enabled again, so
        // projections are kept out of the cubemap.
        Projector[] array = (Object.FindObjectsOfType(typeof(Projector)) as Projector[]);
        Projector[] array2 = array;
        foreach (Projector projector in array2)
        {
            projector.enabled = false;
        }
        cam.RenderToCubemap(renderTex, faceMask);
        array2 = array;
        foreach (Projector projector2 in array2)
        {
            projector2.enabled = true;
        }
        // Passing false renders without publishing; the calls in this class all use the default of
        // true.
        if (isOnlyCubemap)
        {
            Shader.SetGlobalTexture("_Cube", renderTex);
        }
    }

    /// <summary>
    /// Renders all six faces from this position into the manualCubemap asset and then publishes it;
    /// manualCubemap must already be assigned.
    /// </summary>
    public void BakeIntoCubemap()
    {
        PrepareCamera();
        cam.RenderToCubemap(manualCubemap, 63);
        ApplyManualCubemap();
    }

    public void ApplyManualCubemap()
	{
		if (manualCubemap != null)
		{
			Shader.SetGlobalTexture("_Cube", manualCubemap);
		}
    }

    /// <summary>
    /// Writes the mode field directly rather than through Mode, so an existing render texture is
    /// not freed until OnDisable. Because the mode is now Manual, Update stops re-rendering.
    /// </summary>
    public void SetCubemap(Cubemap manualCubemap)
	{
        mode = CubeMapControllerMode.Manual;
        this.manualCubemap = manualCubemap;
        ApplyManualCubemap();
    }
}
