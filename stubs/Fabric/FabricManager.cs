// Stand-in for the Fabric audio middleware: FabricManager, the root of the component tree. It updates the
// root components each frame and loads/unloads audio prefabs under a component. Nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public class FabricManager : MonoBehaviour
    {
        public static FabricManager Instance { get; private set; }

        public UnityEngine.AudioListener _audioListener;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            foreach (FabricComponent component in GetComponents())
            {
                component.UpdateInternal(this);
            }
        }

        /// <summary>The root components: those on the manager's direct children.</summary>
        public FabricComponent[] GetComponents()
        {
            List<FabricComponent> roots = new List<FabricComponent>();
            for (int i = 0; i < transform.childCount; i++)
            {
                FabricComponent component = transform.GetChild(i).GetComponent<FabricComponent>();
                if (component != null)
                {
                    roots.Add(component);
                }
            }
            return roots.ToArray();
        }

        /// <summary>Instantiates an audio prefab under parent and returns its component.</summary>
        public FabricComponent LoadAsset(GameObject prefab, FabricComponent parent)
        {
            GameObject copy = (GameObject)Object.Instantiate(prefab, parent.transform);
            FabricComponent component = copy.GetComponent<FabricComponent>();
            parent.RefreshChildComponents();
            if (component != null)
            {
                component.Initialise();
            }
            return component;
        }

        /// <summary>Stops the component and removes it (its object too when destroy is set).</summary>
        public void UnloadAsset(FabricComponent component, bool destroy)
        {
            component.Destroy();
            FabricComponent parent = component._parentComponent;
            component.transform.parent = null;
            if (parent != null)
            {
                parent.RefreshChildComponents();
            }
            if (destroy)
            {
                Object.Destroy(component.gameObject);
            }
        }
    }
}
