/*
 * Awake registers the object and deactivates it. Once active, Update looks up the local player's
 * transform until one is found, LateUpdate moves the camera over it, and OnGUI can draw the
 * texture in the bottom-right corner.
 */
using UnityEngine;

/// <summary>
/// Top-down minimap camera placed over the local player each frame; registers itself through IGameUI and
/// starts inactive until something enables it.
/// </summary>
public class RadarCamera : MonoBehaviour {
  public Transform m_TargetTransform;
  public Texture aTexture;
  public Material aMaterial;
  public float m_Zoom = 80f;
  public int m_Size = 256;
  public int m_Gap = 3;
  public bool m_SelfRender = true;

  void Awake() {
    IGameUI.SetRadar(gameObject);
    gameObject.SetActive(false);
  }

  void Start() {
    camera.orthographicSize = m_Zoom;
  }

  void Update() {
    if (!m_TargetTransform) {
      m_TargetTransform = IGameUI.LocalPosition();
    }
  }

  void LateUpdate() {
    if (m_TargetTransform) {
      Vector3 position = m_TargetTransform.position;
      // Height is fixed at 60 units. Yaw follows the game camera, or the target when there is no
      // camera, and pitch is forced straight down.
      position.y = 60f;
      transform.position = position;

      Vector3 angles;
      Transform cameraTransform = IGameUI.GetCameraTransform();
      if (cameraTransform) {
        angles = cameraTransform.rotation.eulerAngles;
      }
      else {
        angles = m_TargetTransform.rotation.eulerAngles;
      }
      angles.x = 90f;
      angles.z = 0f;
      transform.rotation = Quaternion.Euler(angles);
      camera.orthographicSize = m_Zoom;
    }
  }

  void OnGUI() {
    if (!m_SelfRender) {
      return;
    }
    if (Event.current.type == EventType.Repaint) {
      // With m_Size 256 and m_Gap 3 on a 1920x1080 screen, the rect starts at (1661, 816).
      Graphics.DrawTexture(new Rect(Screen.width - m_Size - m_Gap, Screen.height - m_Size - m_Gap - 5, m_Size, m_Size), aTexture, aMaterial);
    }
  }
}
