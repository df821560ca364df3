/*
 * Loads an audio bundle by name while the component is enabled, and reports its progress. Setting
 * BundleName or enabling the component starts a loading coroutine, and this happens at most once
 * until OnDisable. Progress has two parts: the bundle's download fraction, and how many
 * placeholders have been referenced so far out of the list's length. Disabling stops coroutines,
 * releases those references, unloads the bundle lazily and resets state, so the next enable loads
 * again.
 */
using System;
using System.Collections.Generic;
using Fabric;
using UnityEngine;

[AddComponentMenu("Fabric/Loading/Audio Require")]
public partial class AudioRequire : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares one per-frame budget of 2 ms, together with the frame
    /// counter and stopwatch below.
    /// </summary>
    private static readonly TimeSpan MAX_TIME_TO_SPEND_INSTANTIATING_PER_FRAME = TimeSpan.FromSeconds(0.002);
    private static int currentFrameCount;
    private static System.Diagnostics.Stopwatch timeSpentInstantiatingThisFrame = new System.Diagnostics.Stopwatch();
    [SerializeField]
    private string bundleName;
    /// <summary>
    /// -1 means no constant priority is set, so Priority falls back to the evaluator or to camera
    /// distance.
    /// </summary>
    private int constantPriority = -1;
    private bool haveStartedLoading;
    private Bundle bundle;
    private List<AudioPlaceholder> referencedPlaceholders;
    /// <summary>
    /// OnDisable releases indices 0 up to this count, so the placeholders referenced so far must be
    /// the first ones in the list.
    /// </summary>
    private int numReferencedPlaceholdersReferencedSoFar;
    private Func<int> priorityEvaluator;

    public string BundleName
    {
        get
        {
            return this.bundleName;
        }
        set
        {
            // Only a null name can be replaced; once the name is non-null, a second assignment
            // throws.
            if (this.bundleName != null)
            {
                throw new Exception("Can't set this twice!");
            }
            this.bundleName = value;
            // If Unity already ran OnEnable while the name was null, loading never started, so it
            // is started here. Errors are logged rather than thrown, and the name stays set.
            if (base.enabled && base.gameObject.activeInHierarchy)
            {
                try
                {
                    this.OnEnable();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }
    }

    public bool HasLoaded
    {
        get
        {
            // An empty placeholder list counts as loaded; a null list means loading has not
            // produced a list yet.
            return ((this.referencedPlaceholders != null) && (this.numReferencedPlaceholdersReferencedSoFar == this.referencedPlaceholders.Count));
        }
    }

    public float DownloadProgress
    {
        get
        {
            return ((this.bundle != null) ? this.bundle.AllFilesCombinedProgress : 0f);
        }
    }

    public float InstantiateProgress
    {
        get
        {
            // A null list gives 0, an empty list gives 1, and otherwise the result is the
            // referenced fraction, e.g. 3 of 4 gives 0.75.
            return ((this.referencedPlaceholders == null) ? 0f : ((this.referencedPlaceholders.Count != 0) ? (((float) this.numReferencedPlaceholdersReferencedSoFar) / ((float) this.referencedPlaceholders.Count)) : 1f));
        }
    }

    public float CombinedProgress
    {
        get
        {
            // Unweighted mean: download 1.0 and instantiate 0.5 give 0.75.
            return ((this.DownloadProgress + this.InstantiateProgress) / 2f);
        }
    }

    public Func<int> PriorityEvaluator
    {
        get
        {
            return this.priorityEvaluator;
        }
        set
        {
            this.priorityEvaluator = value;
            // The evaluator and the constant exclude each other: assigning one clears the other.
            this.constantPriority = -1;
        }
    }

    public int Priority
    {
        get
        {
            // Precedence is the evaluator, then a constant of 0 or more, then distance from the
            // camera, so setting Priority to a negative value selects the distance rule.
            if (this.priorityEvaluator != null)
            {
                return this.priorityEvaluator();
            }
            if (this.constantPriority >= 0)
            {
                return this.constantPriority;
            }
            return LoadPriority.BasedOnDistanceFromCamera(base.gameObject);
        }
        set
        {
            this.constantPriority = value;
            this.priorityEvaluator = null;
        }
    }

    public Dictionary<string, FabricComponent> LoadedComponents
    {
        get
        {
            if (!this.HasLoaded)
            {
                throw new Exception("Please check HasLoaded first!");
            }
            Dictionary<string, FabricComponent> dictionary = new Dictionary<string, FabricComponent>();
            foreach (AudioPlaceholder placeholder in this.referencedPlaceholders)
            {
                // Placeholders without a loaded component are left out, and a repeated prefabName
                // keeps the later component.
                if (placeholder.loadedComponent != null)
                {
                    dictionary[placeholder.prefabName] = placeholder.loadedComponent;
                }
            }
            return dictionary;
        }
    }

    private void OnDisable()
    {
        // Stopping first keeps the coroutine from referencing more placeholders while they are
        // being released.
        base.StopAllCoroutines();
        if ((this.referencedPlaceholders != null) && (this.referencedPlaceholders.Count > 0))
        {
            for (int i = 0; i < this.numReferencedPlaceholdersReferencedSoFar; i++)
            {
                this.referencedPlaceholders[i].ReleaseReference();
            }
        }
        this.referencedPlaceholders = null;
        this.numReferencedPlaceholdersReferencedSoFar = 0;
        if (this.bundle != null)
        {
            this.bundle.UnloadLazy();
            this.bundle = null;
        }
        // Cleared so that a later OnEnable starts a fresh load.
        this.haveStartedLoading = false;
    }

    private void OnEnable()
    {
        // Does nothing until a name is set, and starts at most one load per enable.
        if ((this.bundleName != null) && !this.haveStartedLoading)
        {
            this.haveStartedLoading = true;
            base.StartCoroutine(this.OnEnableCoroutine());
        }
    }
}
