using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cone = CollisionCone;
using Sphere = CollisionSphere;
using Debug = UnityEngine.Debug;

[Serializable]
public class TargetRangeInfo {
  public float m_Range;
  public Color m_AllyColour = Color.green;
  public Color m_EnemyColour = Color.red;
  public Color m_InteractColour = new Color(0, 23 / 255f, 255 / 255f);
  public Color m_InteractFailedColour = new Color(0, 217 / 255f, 248 / 255f);
  public Color m_GroupingColour = Color.white;
  
  public TargetRangeInfo(float range) {
    m_Range = range;
  }
}

[Serializable]
public class TargetingData {
  public enum TargetingType {
    Single,
    Cone,
    Melee,
  }

  public TargetingType m_Type = TargetingType.Single;
  [SerializeField, talneria.NumericField(1, 8)]
  public int m_RangeRating = 1;
  public float m_TargetingRange = 100.0f;
  public float m_BaseCriticalChance = 0.15f;
  public float m_MaxSoftCriticalChance = 0.25f;
  public float m_CriticalChanceGrowthTime = 1.5f;
  public float m_CriticalChanceLossTime = 1f;
  public float m_HardLockCriticalChanceBonus = 0.1f;
  public float m_ConeAngle;
  public float m_TimeBasedLockOnTime = 0.7f;

  public float m_MeleeCameraTargetingAngleOffset;
  public TargetingData() {
    CodeUtils.Unused(m_RangeRating);
  }
}

// Structure to hold the info for the spheres we are using for the cone check
public class ConeTargetSphere {
  /// <summary>
  /// The sphere position is filled in from the object's transform on each GetSphere call, so the
  /// value stored here starts at the origin.
  /// </summary>
  public ConeTargetSphere(GameObject obj, float radius) {
    m_Sphere = new Sphere(Vector3.zero, radius);
    m_GameObject = obj;
  }

  public Sphere GetSphere() {
    // Refreshed here so the cone tests always see the sphere's current world position.
    m_Sphere.m_Position = m_GameObject.transform.position;
    return m_Sphere;
  }
  public Sphere m_Sphere;
  public GameObject m_GameObject;
}

public class TargetHandler : MonoBehaviour { 
  [EnumDisplay(EnumDisplayMode.HideAndKeepOff)]
  public enum TargetFlags {
    Player = 0x01,
    CheckHealth = 0x02,
    InteractableObject = 0x04,
    CheckAngleTolerance = 0x08,
  }

  void Start() {
    //should be the player
    m_TargetCapsule = GetComponent<CapsuleCollider>();

    if (m_TargetCapsule == null) {
      Debug.LogError("Missing capsule collider on TargetHandler for " + gameObject + " at " + gameObject.transform.position + " - Adding a default one.");
      m_TargetCapsule = gameObject.AddComponent<CapsuleCollider>();
      m_TargetCapsule.center = new Vector3(0f, 0.5f, 0f);
      m_TargetCapsule.radius = 1f;
      m_TargetCapsule.height = 1f;
    }
    // Only the x scale is used, so nonuniform scaling of the owner is ignored.
    float objectScale = Mathf.Abs(transform.lossyScale.x);
    m_TargetCentre = m_TargetCapsule.center * objectScale;
    float targetHeight = m_TargetCapsule.height * objectScale;
    float targetRadius = m_TargetCapsule.radius * objectScale;
    // Unity treats a capsule shorter than its diameter as a sphere. For example, height 1 and
    // radius 1 give a total height of 2.
    float totalHeightOfCapsule = Mathf.Max(0, targetHeight - targetRadius*2) + targetRadius*2;

    m_TargetHeightToRadiusRatio = totalHeightOfCapsule / targetRadius;
    m_TargetRadius = targetRadius;

    // Sphere count is the height divided by the diameter. For example, height 5 and radius 1 gives
    // 2.5, floored to 2, and the remainder raises it to 3.
    int numTargetSpheres = Mathf.Max(1, (int)(totalHeightOfCapsule / (targetRadius * 2.0f)));
    // If there is a remainder, we add another sphere
    if (totalHeightOfCapsule / (targetRadius * 2.0f) - numTargetSpheres > 0.01f) {
      numTargetSpheres++;
    }

    if (numTargetSpheres == 1) {
      AddConeTargetSphere(Vector3.zero, targetRadius, objectScale, false);
    }
    else {
      // The two end spheres are placed explicitly, so only the remaining count is spaced evenly
      // between them.
      numTargetSpheres -= 2;
      float top = totalHeightOfCapsule * 0.5f - targetRadius;
      AddConeTargetSphere(Vector3.up * top, targetRadius, objectScale, false);
      float bottom = -totalHeightOfCapsule * 0.5f + targetRadius;
      AddConeTargetSphere(Vector3.up * bottom, targetRadius, objectScale, false);

      // Verify we have other spheres to add. If there is a remainder, we would add another sphere in the while loop below
      if (numTargetSpheres > 0) {
        // For height 5, radius 1 and one inner sphere, the step is 3/2 = 1.5, so the spheres sit
        // at 1.5, 0 and -1.5.
        float step = (totalHeightOfCapsule - (targetRadius*2.0f)) / (numTargetSpheres+1);
        float pos = top - step;
        while (numTargetSpheres > 0) {
          AddConeTargetSphere(Vector3.up * pos, targetRadius, objectScale, false);
          pos -= step;
          numTargetSpheres--;
        }
      }
    }
    // The capsule is disabled once the spheres are built, so that it serves only as a size source
    // here.
    m_TargetCapsule.enabled = false;

    m_Camera = null;
    if (Camera.main) {
      m_Camera = Camera.main.gameObject;
    }
    else {
      m_Camera = GameObject.FindGameObjectWithTag("MainCamera");
    }
    
    // Parked far off screen until IsInSights computes a real rect.
    m_TargetRect = new Rect(-1000.0f, -1000.0f, 1.0f, 1.0f);

    // aquire components in parents
    m_Highlight = gameObject.GetComponentInParents<HighlightableObject>(true);

    if(!m_Highlight){
      if (gameObject.transform.parent!=null) {
        m_Highlight = gameObject.transform.parent.gameObject.GetComponentInChildren<HighlightableObject>();
      }
      else {
        m_Highlight = gameObject.GetComponentInChildren<HighlightableObject>(); 
      }
    }

    CacheVehicleBoxCollider(objectScale);
  }
  bool Calc2DTargetRect(Vector3 pos, ref Rect out2DRect) {
    // Calculate the 2D rect that this player takes up
    Vector3 point = m_Camera.camera.WorldToScreenPoint(pos);
    // A point at or behind the camera plane has no usable projection, so there is no rect.
    if (point.z <= 0) {
      return false;
    }
    
    // A point in the target is our screen space position
    point.x /= Screen.width;
    point.y = 1 - (point.y / Screen.height);

    // Game has different FOVs depending on the player form. Since we are looking
    // at a human sized target get a "zoom" value based on how much we have zoomed
    // in/out compared to the 45 degree FOV that this calculation was done in.
    float fovZoom = 45.0f  / m_Camera.camera.fieldOfView;
    
    // When FOV is greater than 45, scale down the zoom level but don't let it go below 0.
    // If FOV is 90, zoom should go to 0.35.
    if(m_Camera.camera.fieldOfView > 45){
      float fovZoom2 = Mathf.Max((90 - m_Camera.camera.fieldOfView) / 45.0f, 0);
      // For example, a FOV of 90 gives fovZoom2 = 0, so zoom = 0.35, and a FOV of 60 gives about
      // 0.77.
      fovZoom = 1.0f - (1-fovZoom2)*0.65f;
    }

    // The screen half-width shrinks with distance; for example, radius 1 at depth 10 with zoom 1
    // gives 0.1.
    float rangeFactor = (m_TargetRadius / point.z) * fovZoom;

    float height = rangeFactor * m_TargetHeightToRadiusRatio;
    out2DRect.Set(point.x - rangeFactor, point.y - height * 0.5f, rangeFactor * 2.0f, height);
    return true;
  }
  public bool IsInSights(Rect sightsRect) {
    
    if (Calc2DTargetRect(transform.position + m_TargetCentre, ref m_ScreenRect)) {
      m_TargetRect = new Rect(m_ScreenRect);
      // Hit testing uses the unadjusted m_ScreenRect; only the copy is aspect corrected.
      MathExtensions.AdjustRectangleForAspectRatio(ref m_TargetRect, false); // target rect only used for display purposes
      bool hits = MathExtensions.RectangleIntersectsRectangle(sightsRect, m_ScreenRect);
      return hits;
    }

    return false;
  }
  public GameObject GetParentOrSelf() {
    return m_parentObject != null ? m_parentObject : gameObject;
  }
  public GameObject m_parentObject;
  public TargetFlags m_TargetFlags;
  public float m_InteractAngleTolerance = 45.0f;
  void AddConeTargetSphere(Vector3 position, float radius, float ownerScale, bool vehicle) {
    ConeTargetSphere sphere = new ConeTargetSphere(new GameObject("ConeTargetSphere"), radius);
    if (!vehicle) {
      // Capsule direction 0 is X and 2 is Z; the vertical offsets are rotated to lie along that
      // axis.
      if (m_TargetCapsule.direction != 1) {
        Quaternion rotate = (m_TargetCapsule.direction == 0
          ? Quaternion.Euler(new Vector3(0, 0, 90))
          : Quaternion.Euler(new Vector3(90, 0, 0)));
        position = rotate * position;
      }
      sphere.m_GameObject.transform.parent = transform;
      // Offsets were computed in world-scaled units, so they are divided back into local space.
      sphere.m_GameObject.transform.localPosition = position / ownerScale + m_TargetCapsule.center;
    }
    else {
      sphere.m_GameObject.transform.parent = transform;
      sphere.m_GameObject.transform.localPosition = position / ownerScale;
    }
    if (vehicle) {
      m_BoxConeTargetSpheres.Add(sphere);
    }
    else {
      m_CapsuleConeTargetSpheres.Add(sphere);
    }
  }
  // New function - assuming a few things.
  // 1. Collider is a box/cube
  // 2. Collider scale reaches from the front buffer of the AI to past the back edge where the mg sits.
  void FillBoxColliderWithSpheres(float objectScale) {
    UnityEngine.Vector3 size = m_VehicleBoxCollider.center * objectScale;
    UnityEngine.Vector3 bounds = m_VehicleBoxCollider.size * objectScale;
    // The smallest box dimension becomes the spacing. Spheres get half of it as radius, so
    // neighbours just touch.
    float radius = Mathf.Min(bounds.x, bounds.y);
    radius = Mathf.Min(radius, bounds.z);
    // Shrinks the span so the outer sphere centres stay half a spacing inside each face.
    bounds -= new Vector3(radius, radius, radius);

    int numSpheresX;
    int numSpheresY;
    int numSpheresZ;
    float stepX;
    float stepY;
    float stepZ;

    SetNumSpheresAndPosStep(bounds.x, radius, out numSpheresX, out stepX);
    SetNumSpheresAndPosStep(bounds.y, radius, out numSpheresY, out stepY);
    SetNumSpheresAndPosStep(bounds.z, radius, out numSpheresZ, out stepZ);

    Vector3 pos = size - bounds*0.5f;
    Vector3 originalTop = pos;
    for (int i = 0; i < numSpheresX; i++) {
      pos.y = originalTop.y;
      for (int k = 0; k < numSpheresY; k++) {
        pos.z = originalTop.z;
        for (int j = 0; j < numSpheresZ; j++) {
          AddConeTargetSphere(pos, radius / 2f, objectScale, true);
          pos.z += stepZ;
        }
        pos.y += stepY;
      }
      pos.x += stepX;
    }
  }

  /// <summary>
  /// Count along one axis is the span divided by the spacing, rounded up, plus one for the starting
  /// end. For example, span 2.5 and radius 1 gives 4 spheres, 0.833 apart.
  /// </summary>
  void SetNumSpheresAndPosStep(float bounds, float radius, out int onBoundsDim, out float posStep) {
    float boundsOnDim = (bounds / radius);
    onBoundsDim = (int)boundsOnDim;
    if (boundsOnDim - onBoundsDim > 0.01f) {
      onBoundsDim = (int)boundsOnDim + 1;
    }
    onBoundsDim = onBoundsDim+1;
    if (onBoundsDim == 1) {
      posStep = 0;
    }
    else if (onBoundsDim == 2) {
      posStep = bounds;
    }
    else {
      // Equals bounds / (count - 1), so the first and last spheres sit exactly at both ends of the
      // span.
      posStep = bounds / (onBoundsDim - 2 + 1);
    }
  }

  void CacheVehicleBoxCollider(float objectScale) {
    if (IsPlayer()) {
      // We have to get the player and find the vehicle box collider. We can't get the module transform manager here because of script order of execution and because we are caching this info.
      if (gameObject.transform.parent.gameObject.tag == "Player") {
        m_PlayerControlProxy = gameObject.transform.parent.gameObject.GetComponent<PlayerControlProxy>();
        if (m_PlayerControlProxy) {
          m_VehicleBoxCollider = m_PlayerControlProxy.GetComponentInChildren<BoxCollider>(true);
        }
      }

      if (m_VehicleBoxCollider != null) {
        FillBoxColliderWithSpheres(objectScale);
      }
    }
  }
  // This should only be called if we have determined the capsule is not in the view frustum
  public bool ConeTargetSphereIntersection(Cone cone) {
    // The box spheres are used only while the vehicle collider is active, otherwise the capsule
    // spheres are used.
    if (m_VehicleBoxCollider != null && m_VehicleBoxCollider.gameObject.activeInHierarchy) {
      for (int i = 0; i < m_BoxConeTargetSpheres.Count; i++) {
        if (cone.IntersectsSphere(m_BoxConeTargetSpheres[i].GetSphere())) {
          return true;
        }
      }
    }
    else {
      for (int i = 0; i < m_CapsuleConeTargetSpheres.Count; i++) {
        if (cone.IntersectsSphere(m_CapsuleConeTargetSpheres[i].GetSphere())) {
          return true;
        }
      }
    }
    return false;
  }

  public Vector3 TargetPoint() {
    if (m_VehicleBoxCollider != null && m_PlayerControlProxy != null && m_PlayerControlProxy.IsPhysicsVehicle()) {
      // Adds the collider centre unrotated and unscaled, so this is exact only for an unrotated
      // parent.
      Vector3 position = gameObject.transform.parent.position;
      position += m_VehicleBoxCollider.center;

      return position;
    }
    else {
      Vector3 position = transform.position + m_TargetCentre;
      return position;
    }
  }

  public bool IsPlayer() {
    return (m_TargetFlags & TargetFlags.Player) != 0;
  }
  public bool RequiresHealthCheck() {
    return (m_TargetFlags & TargetFlags.CheckHealth) != 0;
  }
  public bool IsInteractableObject() {
    return (m_TargetFlags & TargetFlags.InteractableObject) != 0;
  }
  public bool CheckAngleTolerance() {
    return (m_TargetFlags & TargetFlags.CheckAngleTolerance) != 0;
  }
  public TargetRangeInfo GetTargetRangeInfo(float distanceToCamera) {
    // Distances up to m_MinRange count as close range and get its colours; anything farther uses
    // m_MaxRange.
    if (distanceToCamera <= m_MinRange.m_Range) {
      return m_MinRange;
    }
    else {
      return m_MaxRange;
    }
  }
  public bool CanInteract(float distanceToCamera) {
    return distanceToCamera <= m_MinRange.m_Range;
  }

  public bool IsOutOfRange(float distanceToCamera) {
    return distanceToCamera > m_MaxRange.m_Range;
  }
    
  public HighlightableObject GetHighlight() {
    return m_Highlight;
  }

  public Rect TargetRect() {
    return m_TargetRect;
  }
  
  public Rect ScreenRect() {
    return m_ScreenRect;
  }

  private GameObject m_Camera;
  private Rect m_ScreenRect;
  private Rect m_TargetRect;
  
  public TargetRangeInfo m_MinRange = new TargetRangeInfo(10.0f);
  public TargetRangeInfo m_MaxRange = new TargetRangeInfo(50.0f);
  
  // This can all stay nice and unoptimal since we are bailing as soon as we detect a collision. Also,
  // if we can get a KDTree working with these sphere points for an object that could tighten up
  // the capsule collider even further I think it will be worth it.
  List<ConeTargetSphere> m_CapsuleConeTargetSpheres = new List<ConeTargetSphere>(16);
  List<ConeTargetSphere> m_BoxConeTargetSpheres = new List<ConeTargetSphere>(16);

  HighlightableObject m_Highlight;

  PlayerControlProxy m_PlayerControlProxy;
  CapsuleCollider m_TargetCapsule;
  BoxCollider m_VehicleBoxCollider;
  Vector3 m_TargetCentre;
  float m_TargetRadius;
  float m_TargetHeightToRadiusRatio;
}
