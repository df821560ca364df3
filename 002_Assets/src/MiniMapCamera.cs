/*
 * Keeps an orthographic minimap camera above the local player, facing straight down and turned to
 * the game camera's heading. Its size comes from a table indexed by m_currentZoomLevel, which the
 * zoom actions step through. Update first waits for the local player and its PlayerControl, then
 * moves, turns and zooms the camera. LateUpdate then shows or hides radar marker objects from
 * PlayerControl's minimap data according to line of sight.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniMapCamera : MonoBehaviour {
    public GameObject m_allyPrefab = null;
    public GameObject m_enemyPrefab = null;
    public GameObject m_GroupPrefab = null;
    public GameObject m_deathPrefab = null;
    [HideInInspector]
    public GameObject m_minimapOrientation = null;


    /// <summary>
    /// Both arrays are indexed by m_currentZoomLevel, which CheckZoom keeps between 0 and the last
    /// index of m_zoomLevel, so m_iconScaleLevel needs at least as many entries.
    /// </summary>
    public float[] m_zoomLevel = new float[5];
    public float[] m_iconScaleLevel = new float[5];
    public int m_currentZoomLevel = 3;

    public Vector3 GetIconScale() {
      return new Vector3(m_iconScaleLevel[m_currentZoomLevel], 1f, m_iconScaleLevel[m_currentZoomLevel]);
    }

    void Start() {
      camera.orthographicSize = m_zoomLevel[m_currentZoomLevel];
      IGameUI.UpdatedZoomLevel(m_currentZoomLevel);
    }




    private GameObject localPlayer = null;
    private PlayerControl playerControl;
    void Update() {
      // The local player and then its PlayerControl are looked up on separate frames, and nothing
      // else runs until both are found.
      if (!localPlayer) {
        localPlayer = PlayerControlClient.localPlayer;
        return;
      } else if (!playerControl) {
        playerControl = localPlayer.GetComponent<PlayerControl>();
        return;
      }

      Transform rel = localPlayer.transform;
      if (rel) {
        Vector3 tmpPos = rel.position;
        // The camera sits at a fixed height of 60 over the player's horizontal position.
        tmpPos.y = 60.0f;
        transform.position = tmpPos;

        Vector3 direction = rel.rotation.eulerAngles;

        // The heading comes from the game camera when one exists and from the player otherwise. x
        // is fixed at 90 so the camera looks straight down, and z is fixed at 90.
        Transform c = IGameUI.GetCameraTransform();
        if (c) {
          direction = c.rotation.eulerAngles;
        } else {
          direction = rel.rotation.eulerAngles;
        }

        direction.x = 90.0f;
        direction.z = 90.0f;
        transform.rotation = Quaternion.Euler(direction);
      }

      CheckZoom();

      if (camera.orthographicSize != m_zoomLevel[m_currentZoomLevel]) {
        camera.orthographicSize = m_zoomLevel[m_currentZoomLevel];
      }
    }

    void LateUpdate() {
      // Marker visibility is updated after all Update calls for the frame.
      CheckActive();
    }

    void CheckZoom() {
      // The level moves one step in each frame where an action reads as pressed. Zoom in raises
      // the index and is checked first, and the UI is told the new level.
      if (m_currentZoomLevel < (m_zoomLevel.Length - 1) && InputManager.IsActionPressed(InputToAction.ActionIndex.MinimapZoomIn, InputToAction.InputContext.InGame)) {
        ++m_currentZoomLevel;
        IGameUI.UpdatedZoomLevel(m_currentZoomLevel);
      } else if (m_currentZoomLevel > 0 && InputManager.IsActionPressed(InputToAction.ActionIndex.MinimapZoomOut, InputToAction.InputContext.InGame)) {
        --m_currentZoomLevel;
        IGameUI.UpdatedZoomLevel(m_currentZoomLevel);
      }
    }




    void CheckActive() {
      if (!playerControl) {
        return;
      } else if (playerControl.GetMiniMapData() == null) {
        return;
      }
      List<PlayerControl.MiniMapData> minimapData = playerControl.GetMiniMapData();
      foreach (PlayerControl.MiniMapData md in minimapData) {
        GameObject m_gameObject = md.m_GameObject;
        if (m_gameObject) {
          RadarMarker rm = m_gameObject.GetComponent<RadarMarker>();
          // Markers flagged to ignore line of sight are always shown, and the local player's own
          // marker is always switched on. Every other marker follows m_InLineOfSight, and
          // SetActive is called only when its state must change.
          if (rm && rm.m_createdobj && rm.ignoreLOSChecks) {
            rm.m_createdobj.SetActive(true);
            continue;
          }

          if (m_gameObject == localPlayer) {
            if (rm && rm.m_createdobj && !rm.m_createdobj.activeSelf) {
              rm.m_createdobj.SetActive(true);
            }
          } else {
            if (rm && rm.m_createdobj && rm.m_createdobj.activeSelf != md.m_InLineOfSight) {
              rm.m_createdobj.SetActive(md.m_InLineOfSight);
            }
          }
        }
      }
    }
}
