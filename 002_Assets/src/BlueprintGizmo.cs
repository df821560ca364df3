/*
 * Draws editor gizmo previews of one chosen building type at every BlueprintTrigger in the scene.
 * Each OnDrawGizmos call selects a mesh, material and uniform scale from blueprintObject, then
 * draws that mesh at each trigger's position and rotation. For the medbay it also draws a unit
 * mesh behind each trigger. DrawBuildable either queues the mesh with Graphics.DrawMesh or draws
 * it at once with DrawMeshNow.
 */
using UnityEngine;

public class BlueprintGizmo : MonoBehaviour
{
    public bool show = true;
    public BlueprintGizmoObject blueprintObject;

    private float scaleTurret = 0.75f;
    private float scaleMedbay = 1;
    private float scaleTower = 1;

    public bool useExpensiveRendering;

    public Mesh meshTurret;
    public Mesh meshMedbay;
    public Mesh meshTower;
    public Mesh meshMedbayUnit;

    private Mesh meshCurrent;
    private float scaleCurrent;

    public Material matTurret;
    public Material matMedbay;
    public Material matTower;

    private Material matCurrent;

    private BlueprintTrigger[] buildables = null;

    public enum BlueprintGizmoObject
    {
        TURRET = 0,
        TOWER,
        MEDBAY,
    }

	private void DrawBuildable(Mesh mesh, Material mat, Matrix4x4 matrix)
	{
		// DrawMeshNow takes no material, so the material's first pass has to be set active before
		// it is called.
		mat.SetPass(0);

		if (useExpensiveRendering)
		{
			Graphics.DrawMesh(mesh, matrix, mat, 0);
		}
		else
		{
			Graphics.DrawMeshNow(mesh, matrix);
		}
	}

	private void OnDrawGizmos()
	{
		if (!show)
		{
			return;
		}

		switch (blueprintObject)
		{
			case BlueprintGizmoObject.MEDBAY:
				{
					meshCurrent = meshMedbay;
					matCurrent = matMedbay;
					scaleCurrent = scaleMedbay;
				}
				break;
			case BlueprintGizmoObject.TURRET:
				{
					meshCurrent = meshTurret;
					matCurrent = matTurret;
					scaleCurrent = scaleTurret;
				}
				break;
			case BlueprintGizmoObject.TOWER:
				{
					meshCurrent = meshTower;
					matCurrent = matTower;
					scaleCurrent = scaleTower;
				}
				break;
		}

		// The whole scene is searched again on every gizmo repaint.
		buildables = Object.FindObjectsOfType(typeof(BlueprintTrigger)) as BlueprintTrigger[];

		foreach (BlueprintTrigger buildable in buildables)
		{
            Matrix4x4 matrix = buildable.transform.localToWorldMatrix;
            // SetTRS overwrites every element of the matrix. The result therefore depends only on
            // the trigger's position, its local rotation and the chosen scale, for example 0.75
            // for a turret.
            matrix.SetTRS(buildable.transform.position, buildable.transform.localRotation, new Vector3(scaleCurrent,scaleCurrent,scaleCurrent));
			DrawBuildable(meshCurrent, matCurrent, matrix);

			if (blueprintObject == BlueprintGizmoObject.MEDBAY)
			{
                Matrix4x4 matrix2 = buildable.transform.localToWorldMatrix;
                // Places the unit 8.0499 units behind the trigger, measured along its forward
                // axis.
                Vector3 v = buildable.transform.position + (buildable.transform.forward * -8.0499f);
                matrix2.SetTRS(v, buildable.transform.rotation, new Vector3(1, 1, 1));

				Gizmos.matrix = matrix2;
				DrawBuildable(meshMedbayUnit, matCurrent, Gizmos.matrix);
			}
		}
	}
}
