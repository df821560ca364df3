/*
 * Adds a CollisionWireframeRender component to the object of each MeshCollider and BoxCollider
 * that FindObjectsOfType returns, or destroys every such component it finds. The
 * show_collision_mesh debug command switches between the two. The command is registered while this
 * component is enabled and removed when it is disabled, and its handler reaches the manager
 * through the singleton instance.
 */
using UnityEngine;

public class CollisionWireframeManager : RegistrySingleton<CollisionWireframeManager>
{
	public float drawDistance = 100.0f;

	public void EnableCollisionMeshRendering(bool b)
	{
		if (b)
		{
			MeshCollider[] meshColliders = (MeshCollider[])MonoBehaviour.FindObjectsOfType(typeof(MeshCollider));
			if (meshColliders != null)
			{
				foreach (MeshCollider meshCollider in meshColliders)
				{
					// Checking first stops repeated 'on' commands from stacking a second renderer
					// on the same object.
					if (meshCollider.GetComponent<CollisionWireframeRender>() == null)
						meshCollider.gameObject.AddComponent<CollisionWireframeRender>();
				}
			}
			BoxCollider[] boxColliders = (BoxCollider[])MonoBehaviour.FindObjectsOfType(typeof(BoxCollider));
			if (boxColliders != null)
			{
				foreach (BoxCollider boxCollider in boxColliders)
				{
					if (boxCollider.GetComponent<CollisionWireframeRender>() == null)
						boxCollider.gameObject.AddComponent<CollisionWireframeRender>();
				}
			}
		}
		else
		{
			// Removal finds components by type, so it also destroys renderers that this method did
			// not add.
			CollisionWireframeRender[] wireframeRenderers = (CollisionWireframeRender[])MonoBehaviour.FindObjectsOfType(typeof(CollisionWireframeRender));
			if (wireframeRenderers != null)
			{
				foreach (CollisionWireframeRender wireframeRenderer in wireframeRenderers)
				{
					GameObject.Destroy(wireframeRenderer);
				}
			}
		}
	}

	void OnEnable()
	{
		RegisterDebugCommands();
	}

	void OnDisable()
	{
		UnregisterDebugCommands();
	}

	private static void RegisterDebugCommands()
	{
		DebugCommands.Register(
			DbgCmd.show_collision_mesh,
			false,
			"Usage: 'show_collision_mesh on/off'",
			(string stringValue, uLink.NetworkPlayer sender) =>
			{
				bool show = DebugCommands.IsOn(stringValue);
				CollisionWireframeManager.instance.EnableCollisionMeshRendering(show);
				// The reply reports the state parsed from the argument, not whether any collider
				// was found.
				return show ? "Enabled wireframe collision drawing" : "Disabled wireframe collision drawing";
			});
	}

	private static void UnregisterDebugCommands()
	{
		DebugCommands.Unregister(DbgCmd.show_collision_mesh);
	}
}
