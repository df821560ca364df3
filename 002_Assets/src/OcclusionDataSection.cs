/*
 * Holds one section's occlusion grid and the renderable references it uses, split into references
 * it owns and references to objects elsewhere. In play mode, Awake turns the serialized internal
 * list into an instance-ID dictionary. Start then relies on every section's Awake having run, and
 * for each section in the scene it swaps unresolved external references for matching internal
 * ones, in both directions. GetRenderableReference assigns stable indices into the external list.
 * The camera queries map world X/Z positions onto grid cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class OcclusionDataSection : MonoBehaviour
{
	public GameObject sectionRootGameObject;
	
	public OcclusionDataGrid grid = new OcclusionDataGrid();
	
	public List<MeshRenderer> occludees;
	public List<MeshRenderer> occluders;

	public List<OcclusionRenderableReference> externalReferences;

	public List<OcclusionRenderableReference> internalReferencesList;
	
	// assigned if found in scene
	[System.NonSerialized]
	public Dictionary<int, OcclusionRenderableReference> internalReferences;

	public long lastFinishedTime;
	
	private OcclusionRenderHijacker[] hijackers;

	[System.NonSerialized]
	public int selectedCellIdx = -1;

	public int sectionIdx = -1;

	public void Awake()
	{
		// With no root assigned, the parent is taken as the section root, and the section's own
		// object is the last fallback.
		if (sectionRootGameObject == null)
			// assumes parent object contains all the section models, and it is not itself a model
			sectionRootGameObject = gameObject.transform.parent != null ? gameObject.transform.parent.gameObject : null;

		if (sectionRootGameObject == null)
			sectionRootGameObject = gameObject;

		if (Application.isPlaying)
		{
			// The capacity is twice the entry count. For duplicate instance IDs the first entry
			// wins and later ones only log a warning; the list is then set to null, so after Awake
			// only the dictionary is used.
			internalReferences = new Dictionary<int, OcclusionRenderableReference>(internalReferencesList.Count * 2);
			foreach (var br in internalReferencesList)
			{
				br.SetupReadyToUse();

				if (!internalReferences.ContainsKey(br.instanceID))
					internalReferences.Add(br.instanceID, br);
				else
					Debug.LogWarning("Internal Reference duplicated - " + br.instanceID + " " + br.name);
			}
			internalReferencesList = null;
		}
	}

	public void Start()
	{
		if (Application.isPlaying)
		{
			// Each found section, this one included, is patched against this one and this one
			// against it, so every pair resolves the other's external references.
			var data = FindObjectsOfType (typeof(OcclusionDataSection)) as OcclusionDataSection[];
			if (data != null)
			{
				foreach (var ds in data)
				{
					ds.PatchUpMissing(this);
					PatchUpMissing(ds);
				}
			}
		}
	}

	private void PatchUpMissing(OcclusionDataSection sectionToSearch)
	{
		if (sectionToSearch.externalReferences == null)
			return;

		// patch up missing references
		for (int idx = 0; idx < externalReferences.Count; ++idx)
		{
			var br = externalReferences[idx];
			// Entries already resolved are skipped, so repeated calls from other sections leave
			// them in place.
			if (br.patched)
				continue;
			
			OcclusionRenderableReference drExt;
			if (sectionToSearch.internalReferences.TryGetValue(br.instanceID, out drExt))
			{
				// The slot now holds the other section's own reference object, so lookups by this
				// index reach that instance.
				externalReferences[idx] = drExt;
				br.patched = true;
			}
		}
	}

	public static void PatchUpAllMissingFallback()
	{
	}

	public void SetModelHijackers(OcclusionRenderHijacker[] hijackersIn)
	{
		// NOTE: 0 hijacker is null by convention, only used to be able to erase the object effect in the grid
		hijackers = hijackersIn;
	}
	
	/// <summary>
	/// Index 0 means no hijacker; index n reads hijackers[n-1], so 3 reads element 2.
	/// </summary>
	public OcclusionRenderHijacker GetModelHijacker(int idx)
	{
		if (idx > 0)
			return hijackers[idx-1];
		return null;
	}

	/// <summary>
	/// Returns the external reference for a renderer and its list index through idx, or null with
	/// -1 for a null renderer. A renderer whose parent has an LODGroup maps to one entry for that
	/// group, so every LOD mesh under it gets the same index. Missing entries are appended, so a
	/// new entry's idx equals the previous list count.
	/// </summary>
	public OcclusionRenderableReference GetRenderableReference(MeshRenderer meshRenderer, out int idx)
	{
		if (meshRenderer == null)
		{
			idx = -1;
			return null;
		}

		if (externalReferences == null)
			externalReferences = new List<OcclusionRenderableReference>();

		// patch up ids with external objects
		idx = externalReferences.FindIndex(e => !e.lodGroup && e.external.renderer == meshRenderer);

		if (idx < 0)	// create ID for object if it doesn't already have one
		{
			LODGroup parentLodGroup = meshRenderer.transform.parent != null ? meshRenderer.transform.parent.GetComponent<LODGroup>() : null;
			if (parentLodGroup != null)
			{
				idx = externalReferences.FindIndex(e => e.lodGroup && e.external.GetComponent<LODGroup>() == parentLodGroup);
				if (idx < 0)
				{
					idx = externalReferences.Count;
					var br = OcclusionRenderableReference.Create();
					br.external = parentLodGroup.gameObject;
					br.instanceID = parentLodGroup.gameObject.GetInstanceID();
					br.lodGroup = true;
					br.name = parentLodGroup.gameObject.name;
					externalReferences.Add(br);
					return br;
				}
			}
			else
			{
				idx = externalReferences.Count;
				
				var br = OcclusionRenderableReference.Create();
				br.external = meshRenderer.gameObject;
				br.instanceID = meshRenderer.gameObject.GetInstanceID();
				br.lodGroup = false;
				br.name = meshRenderer.gameObject.name;
				externalReferences.Add(br);
				return br;
			}
		}

		return externalReferences[idx];
	}

	/// <summary>
	/// Draws grid lines at height maxY across the inclusive cell range and a diagonal in each valid
	/// cell. For example, cells 2..4 with cellSize 10 span x 20 to 50. The selected cell gets a
	/// green cube.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		float leftX = grid.cellStartX * grid.cellSize;
		float bottomZ = grid.cellStartZ * grid.cellSize;

		float leftY = grid.maxY;
		float rightX = (grid.cellEndX + 1) * grid.cellSize;
		float topZ = (grid.cellEndZ + 1) * grid.cellSize;

		float zInc = grid.cellSize;
		float xInc = grid.cellSize;
		
		if (grid.cellSize > 1)
		{
			if (grid.cells != null)	// draw grid
			{
				// debug draw cells with exotic geometry
				for (float z = bottomZ; z < topZ; z += zInc)
					Gizmos.DrawLine (new Vector3 (leftX, leftY, z), new Vector3 (rightX, leftY, z));
				for (float x = leftX; x < rightX; x += xInc)
					Gizmos.DrawLine (new Vector3 (x, leftY, bottomZ), new Vector3 (x, leftY, topZ));
				
				for (int row = grid.cellStartZ; row <= grid.cellEndZ; row++)
				{
					for (int col = grid.cellStartX; col <= grid.cellEndX; col++)
					{
						var cell = grid.GetCellWorld(col, row);
						if (cell != null && cell.valid)
						{
							// The diagonal runs from the cell corner at (col, row) times the cell
							// size to the corner one cell further along both X and Z.
							Gizmos.DrawLine (new Vector3 (zInc * col, leftY, xInc * row), new Vector3 (xInc + zInc * col, leftY, zInc + xInc * row));
						}
					}
				}

			}
		}

		if (selectedCellIdx != -1)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireCube(grid.GetCellWorldCenterPosition(selectedCellIdx), new Vector3(0.5f, 0.5f, 0.5f));
			Gizmos.DrawCube(grid.GetCellWorldCenterPosition(selectedCellIdx), new Vector3(0.5f, 0.5f, 0.5f));
		}
	}

	public int GetCameraCellIdx(Vector3 cameraPos)
	{
		// Flooring maps world X/Z to a column and row: x=25 with cellSize 10 gives column 2, and
		// x=-1 gives -1. Positions outside the inclusive start..end range return -1.
		int camGridX = Mathf.FloorToInt(cameraPos.x / grid.cellSize);
		int camGridZ = Mathf.FloorToInt(cameraPos.z / grid.cellSize);
		
		if (camGridX >= grid.cellStartX && camGridX <= grid.cellEndX && camGridZ >= grid.cellStartZ && camGridZ <= grid.cellEndZ)
			return grid.GetCellWorldIdx (camGridX, camGridZ);
		
		return -1;
	}

	/// <summary>
	/// Uses the same column and row mapping as GetCameraCellIdx, also passes the camera height to
	/// the grid lookup, and returns null outside the range.
	/// </summary>
	public OcclusionDataCell GetCameraCell(Vector3 cameraPos)
	{
		int camGridX = Mathf.FloorToInt(cameraPos.x / grid.cellSize);
		int camGridZ = Mathf.FloorToInt(cameraPos.z / grid.cellSize);
		
		if (camGridX >= grid.cellStartX && camGridX <= grid.cellEndX && camGridZ >= grid.cellStartZ && camGridZ <= grid.cellEndZ)
			return grid.GetCellWorld (camGridX, camGridZ, cameraPos.y);
		
		return null;
	}
}
