/*
 * Tests line of sight from a start position to a target object by raycasting toward up to nine
 * points inside the target's bounds: the centre and the centres of its eight octants, each
 * jittered by a random offset. DoRayCastCheck picks a bounds source through GetValidBounds, walks
 * the points through CheckHit and records successes with UpdateHit. State is kept per target and
 * per caller source in m_TargetList. Each source therefore remembers which point last succeeded
 * and how many calls in a row have failed. Start must run before checks, since it fills the octant
 * table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logging;

public class MultiPointRaycast : MonoBehaviour {
    /// <summary>
    /// Index into m_CubeCentres; the order also sets the cycle NextPointSelection walks, from
    /// Centre through the eight octants and back.
    /// </summary>
    public enum PointSelection {
        Centre = 0,
        TopFrontLeftCube,
        TopFrontRightCube,
        TopBackLeftCube,
        TopBackRightCube,
        BottomFrontLeftCube,
        BottomFrontRightCube,
        BottomBackLeftCube,
        BottomBackRightCube,
        /// <summary>
        /// Count sentinel, not a point: it sizes m_CubeCentres and ends the point loops.
        /// </summary>
        NUM_POINTS
    };
    [Serializable]
    public class TargetInfo {
        [Serializable]
        public class TargetHitInfo {
            public PointSelection m_PointSelection;
            public Vector3 m_Offset;
            /// <summary>
            /// The aimed end position of the successful ray, not the surface point the ray struck.
            /// </summary>
            public Vector3 m_PointHit;
            /// <summary>
            /// Failed single-point calls since the last success; DoRayCastCheck wraps it back to 0
            /// when it reaches NUM_POINTS.
            /// </summary>
            public int m_NumPointsFailed;
            /// <summary>
            /// Single-point calls keep returning this while failures stay under NUM_POINTS, so a
            /// recent hit still answers true for a while.
            /// </summary>
            public bool m_CurrentHitStatus;

            public TargetHitInfo() {
                m_PointSelection = PointSelection.Centre;
                m_Offset = Vector3.zero;
                m_NumPointsFailed = 0;
                m_CurrentHitStatus = false;
            }
        }

        public enum RaycastSource  {
            Targeting = 0,
            Grouping,
            MiniMapClient,
            MiniMapProxy,
            Other,
            /// <summary>
            /// Count sentinel that sizes m_TargetHitInfo; each source value indexes its own slot,
            /// so sources never overwrite each other's state.
            /// </summary>
            NUM_RAYCAST_SOURCES
        }

        public TargetHitInfo[] m_TargetHitInfo;
        public GameObject m_Target;
        public CharacterController m_CharacterController;
        public BoxCollider m_BoxCollider;
        public Collider m_Collider;
        /// <summary>
        /// Set by GetValidBounds; while false, DoRayCastCheck retries the component lookups on
        /// every call.
        /// </summary>
        public bool m_BoundsValid;

        public TargetInfo(GameObject Target) {
            m_TargetHitInfo = new TargetHitInfo[(int)RaycastSource.NUM_RAYCAST_SOURCES];

            for (int ii = 0; ii < (int)RaycastSource.NUM_RAYCAST_SOURCES; ii++) {
                m_TargetHitInfo[ii] = new TargetHitInfo();
            }

            m_Target = Target;
            m_BoundsValid = false;
        }
    }

    public bool m_Debug = false;
    public bool m_DebugTestCubeCentres = false;

    /// <summary>
    /// One entry per target ever checked, found by linear search; nothing in this class removes
    /// entries.
    /// </summary>
    List<TargetInfo> m_TargetList = new List<TargetInfo>(64);

    /// <summary>
    /// Octant offsets as fractions of the bounds extents; all zero until Start runs, so earlier
    /// checks aim every point near the bounds centre.
    /// </summary>
    Vector3[] m_CubeCentres = new Vector3[(int)PointSelection.NUM_POINTS];

    /// <summary>
    /// Each ±0.5 is multiplied per axis by the bounds extents (half the size), which lands on the
    /// centre of an octant. Example: extents (2, 1, 4) give TopFrontLeftCube an offset of (-1, 0.5,
    /// 2).
    /// </summary>
    void Start() {
        m_CubeCentres[(int)PointSelection.Centre] = Vector3.zero;
        m_CubeCentres[(int)PointSelection.TopFrontLeftCube] = new Vector3(-0.5f, 0.5f, 0.5f);
        m_CubeCentres[(int)PointSelection.TopFrontRightCube] = new Vector3(0.5f, 0.5f, 0.5f);
        m_CubeCentres[(int)PointSelection.TopBackLeftCube] = new Vector3(-0.5f, 0.5f, -0.5f);
        m_CubeCentres[(int)PointSelection.TopBackRightCube] = new Vector3(0.5f, 0.5f, -0.5f);
        m_CubeCentres[(int)PointSelection.BottomFrontLeftCube] = new Vector3(-0.5f, -0.5f, 0.5f);
        m_CubeCentres[(int)PointSelection.BottomFrontRightCube] = new Vector3(0.5f, -0.5f, 0.5f);
        m_CubeCentres[(int)PointSelection.BottomBackLeftCube] = new Vector3(-0.5f, -0.5f, -0.5f);
        m_CubeCentres[(int)PointSelection.BottomBackRightCube] = new Vector3(0.5f, -0.5f, -0.5f);
    }

    void Update() {
    }
    public void SetDebug(bool debug) {
        m_Debug = debug;
    }

    /// <summary>
    /// Linear search by object equality; returns null when the target has never been passed to
    /// DoRayCastCheck.
    /// </summary>
    private TargetInfo FindTargetInHitList(GameObject target) {
        for (int ii = 0; ii < m_TargetList.Count; ii++) {
            if (m_TargetList[ii].m_Target == target) {
                if (m_Debug) {
                    Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast FindTargetInHitList found: " + target + " at: " + ii);
                }
                return m_TargetList[ii];
            }
        }

        if (m_Debug) {
            Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast FindTargetInHitList found: " + target + " not found");
        }
        return null;
    }

    /// <summary>
    /// Marks the source's slot as a success. The point and offset are stored so the next call tries
    /// them first, and the failure run is cleared.
    /// </summary>
    private void UpdateHit(TargetInfo targetInfo, PointSelection pointSelection, Vector3 offset, Vector3 pointHit, TargetInfo.RaycastSource source) {
        targetInfo.m_TargetHitInfo[(int)source].m_PointSelection = pointSelection;
        targetInfo.m_TargetHitInfo[(int)source].m_Offset = offset;
        targetInfo.m_TargetHitInfo[(int)source].m_PointHit = pointHit;
        targetInfo.m_TargetHitInfo[(int)source].m_NumPointsFailed = 0;
        targetInfo.m_TargetHitInfo[(int)source].m_CurrentHitStatus = true;
    }

    /// <summary>
    /// Casts one ray from startPosition to endPosition and walks the hits in array order. Hits
    /// whose HealthComponent owner is tagged Player or NPC are passed through. The first other hit
    /// decides the result, which is true only if it belongs to the target. On failure hitPoint
    /// holds the last hit examined.
    /// </summary>
    private bool CheckHit(TargetInfo targetInfo, Vector3 startPosition, Vector3 endPosition, Faction faction, float range, PointSelection pointSelection, out Vector3 hitPoint, Vector3 offset, TargetInfo.RaycastSource source) {
        GameObject target = targetInfo.m_Target;
        // Returned unchanged when the raycast reports nothing or the range check fails.
        hitPoint = endPosition;

        Vector3 direction = endPosition - startPosition;

        RaycastHit[] hits;

        Ray ray = new Ray(startPosition, direction.normalized);
        float distance = direction.magnitude;

        bool bHit = RaycastUtils.RaycastReturnAllIgnoreFaction(ray, distance, faction, out hits);

        if (bHit) {
            if (m_Debug) {
                Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck bHit: " + bHit);
            }

            // A range of 0 means no limit; otherwise the distance to the aimed point must be
            // strictly below range, so range 10 rejects a point exactly 10 away.
            if (range == 0f || distance < range) {
                if (m_Debug) {
                    Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck passed range check dist: " + (endPosition - startPosition).magnitude);
                }

                for (int ii = 0; ii < hits.Length; ii++) {
                    if (m_Debug) {
                        Logger.Info(GameLog.GAME_COMPONENTS, "i: " + ii + " collider gameObject: " + hits[ii].collider.gameObject);
                    }

                    hitPoint = hits[ii].point;

                    HealthComponent healthComponent = hits[ii].collider.gameObject.GetComponentInParents<HealthComponent>();

                    if (healthComponent) {
                        if (m_Debug) {
                            Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck health component found: " + healthComponent.gameObject + ":" + target);
                        }

                        // Counts as the target when the HealthComponent sits on the target itself
                        // or on the target's direct parent, so a child object can be passed as the
                        // target.
                        if (healthComponent.gameObject == target || (target.transform.parent && target.transform.parent.gameObject == healthComponent.gameObject)) {
                            if (m_Debug) {
                                Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck target is hit: " + endPosition);
                            }

                            UpdateHit(targetInfo, pointSelection, offset, endPosition, source);

                            return true;
                        } else if (healthComponent.gameObject.tag != "Player" && healthComponent.gameObject.tag != "NPC") {
                            return false;
                        }
                    } else {
                        // Any hit with no HealthComponent in its parents blocks the line.
                        return false;
                    }
                }
            }
        }

        // Reached when nothing was hit, the range check failed, or every hit was another Player or
        // NPC.
        return false;
    }
    //returns the volume of the collider
    public float ColliderVolume(Collider collider) {
        // Uses the world-space axis-aligned bounds, so a rotated or non-box collider reports the
        // volume of its enclosing box.
        float volume = collider.bounds.size.x * collider.bounds.size.y * collider.bounds.size.z;
        return volume;
    }

    /// <summary>
    /// Caches the components whose bounds stand in for the target, chosen by the tag on the target
    /// or its parent. Sets m_BoundsValid when the needed ones were found. Lookups run only for
    /// fields still null, so earlier finds are kept.
    /// </summary>
    private void GetValidBounds(GameObject target, ref TargetInfo targetInfo) {
        if (target.tag == "Player" || ( target.transform.parent != null && target.transform.parent.gameObject.tag == "Player")) {
            if (targetInfo.m_CharacterController == null) {
                targetInfo.m_CharacterController = target.GetComponentInParentsOrChildren<CharacterController>();
            }

            if (targetInfo.m_BoxCollider == null) {
                targetInfo.m_BoxCollider = target.GetComponentInParentsOrChildren<BoxCollider>(true);
            }

            // Players need both a CharacterController and a BoxCollider to count as valid; either
            // one alone is still cached and used by DoRayCastCheck.
            targetInfo.m_BoundsValid = (targetInfo.m_CharacterController != null && targetInfo.m_BoxCollider != null);
        } else if (target.tag == "NPC" || (target.transform.parent != null && target.transform.parent.gameObject.tag == "NPC")) {
            if (targetInfo.m_CharacterController == null) {
                targetInfo.m_CharacterController = target.GetComponentInParentsOrChildren<CharacterController>();
            }

            // NPCs need only the CharacterController.
            targetInfo.m_BoundsValid = (targetInfo.m_CharacterController != null);
        } else if (target.tag == "TargetBox" && target.transform.parent !=null ) {
            if (targetInfo.m_Collider == null) {
                //find the collider to use
                Collider[]  tcollider = target.transform.parent.GetComponentsInChildren<Collider>();
                for(int i=0;i<tcollider.Length;i++){
                    if (targetInfo.m_Collider == null) {
                        targetInfo.m_Collider = tcollider[i];
                    }else if(ColliderVolume(tcollider[i]) > ColliderVolume(targetInfo.m_Collider)){
                        targetInfo.m_Collider = tcollider[i];
                    }
                }
            }
            targetInfo.m_BoundsValid = (targetInfo.m_Collider != null);
        }else {
            // For any other tag, the largest collider under the target is chosen only when a child
            // named TargetBox exists; otherwise nothing is cached and m_BoundsValid stays false.
            GameObject targetBox = target.FindChildGameObjectByName("TargetBox");
            if (targetBox != null) {
                if (targetInfo.m_Collider == null) {
                    //find the collider to use
                    Collider[]  tcollider = target.GetComponentsInChildren<Collider>();
                    for(int i=0;i<tcollider.Length;i++){
                        if (targetInfo.m_Collider == null) {
                            targetInfo.m_Collider = tcollider[i];
                        }else if(ColliderVolume(tcollider[i]) > ColliderVolume(targetInfo.m_Collider)){
                            targetInfo.m_Collider = tcollider[i];
                        }
                    }
                }
                targetInfo.m_BoundsValid = (targetInfo.m_Collider != null);
            }
        }
    }

    /// <summary>
    /// Returns whether the target is visible from startPosition for the given source. With
    /// checkAllPoints false, one point is tested per call and a miss advances the stored point,
    /// spreading the work across calls. With it true, all nine points are tried in one call. On a
    /// ray hit, hitPoint is the contact point.
    /// </summary>
    public bool DoRayCastCheck(GameObject target, Vector3 startPosition, Faction faction, float range, out Vector3 hitPoint, TargetInfo.RaycastSource source, bool checkAllPoints) {
        if (m_Debug) {
            Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck target: " + target + " vStartPosition: " + startPosition + " faction: " + faction + " fRange: " + range);
        }

        // Shortcut: a start inside the target's own collider bounds counts as a hit without
        // touching the stored per-source state.
        if (target.collider) {
            if (target.collider.bounds.Contains(startPosition)) {
                hitPoint = startPosition;
                return true;
            }
        }

        TargetInfo targetInfo = FindTargetInHitList(target);

        // The first check of a target creates its entry, and later calls reuse it.
        if (targetInfo == null) {
            targetInfo = new TargetInfo(target);
            m_TargetList.Add(targetInfo);
        }

        // A reference to the stored slot, so changes made through hitInfo and through UpdateHit
        // land on the same object.
        TargetInfo.TargetHitInfo hitInfo = targetInfo.m_TargetHitInfo[(int)source];

        if (!targetInfo.m_BoundsValid) {
            GetValidBounds(target, ref targetInfo);
        }

        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);

        bool hasBounds = true;

        // Bounds sources in priority order: an enabled CharacterController, then an enabled
        // BoxCollider, then the cached largest collider (checked for presence only), then the
        // target's own collider. Cached components are used even when m_BoundsValid is false.
        if (targetInfo.m_CharacterController != null && targetInfo.m_CharacterController.enabled) {
            bounds = targetInfo.m_CharacterController.bounds;
        } else if (targetInfo.m_BoxCollider != null && targetInfo.m_BoxCollider.enabled) {
            bounds = targetInfo.m_BoxCollider.bounds;
        } else if (targetInfo.m_Collider != null) {
            bounds = targetInfo.m_Collider.bounds;
        }else if(targetInfo.m_Target.collider != null){
            bounds = targetInfo.m_Target.collider.bounds;
        }else {
            hasBounds = false;
        }

        PointSelection pointSelection = hitInfo.m_PointSelection;
        Vector3 offset = hitInfo.m_Offset;

        if (m_Debug) {
            Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck target:" + targetInfo.m_Target + " pointSelection: " + pointSelection + " vOffset: " + offset );
            Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck bounds center: " + bounds.center + " extents: " + bounds.extents );
        }

        if (!hasBounds) {
           if (m_Debug) {
               Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck no bounds so check position only");
           }

            // Without bounds, only the transform position is tested, with no offset; a hit there
            // stores the remembered point selection unchanged.
            return CheckHit(targetInfo, startPosition, target.transform.position, faction, range, pointSelection, out hitPoint, Vector3.zero, source);
        }

        // A start inside the bounds counts as a hit on Centre at the target's position, with no
        // raycast.
        if (bounds.Contains(startPosition)) {
            hitPoint = target.transform.position;

            UpdateHit(targetInfo, PointSelection.Centre, Vector3.zero, hitPoint, source);

            return true;
        }

        Vector3 extents = bounds.extents;
        // Random offsets range over ±halfExtents, a quarter of the bounds size per axis. Added to
        // an octant centre at ±0.5 × extents, the aimed point stays within the bounds. For
        // example, extents.x 2 puts a right-hand octant's x between 0 and 2 from the centre.
        Vector3 halfExtents = extents * 0.5f;
        Vector3 currentOffset = offset;

        // A stored non-zero offset from a past success is reused for the first point tried, so the
        // same aim repeats while it keeps working.
        bool hasOffset = (offset != Vector3.zero) ? true : false;

        PointSelection point = PointSelection.Centre;

        if (m_DebugTestCubeCentres) {
            for (int ii = 0; ii < 5; ii++) {
                for (point = PointSelection.Centre; point != PointSelection.NUM_POINTS; point++) {
                    Vector3 cubeCentre = new Vector3(m_CubeCentres[(int)point].x * extents.x, m_CubeCentres[(int)point].y * extents.y, m_CubeCentres[(int)point].z * extents.z);
                    Vector3 testPosition = bounds.center + cubeCentre;
                    if (!hasOffset) {
                        currentOffset = new Vector3(UnityEngine.Random.Range(-halfExtents.x, halfExtents.x), UnityEngine.Random.Range(-halfExtents.y, halfExtents.y), UnityEngine.Random.Range(-halfExtents.z, halfExtents.z));
                        hasOffset = true;
                    }
                    testPosition += currentOffset;
                    hasOffset = false;
                }
            }
        }

        // Start at the remembered point: the last success, or the one after the last miss.
        PointSelection current = pointSelection;

        for (point = PointSelection.Centre; point != PointSelection.NUM_POINTS; point++) {
            Vector3 cubeOffset = new Vector3(m_CubeCentres[(int)current].x * extents.x, m_CubeCentres[(int)current].y * extents.y, m_CubeCentres[(int)current].z * extents.z);
            Vector3 endPosition = bounds.center + cubeOffset;
            // The first point draws a random offset only when none is stored; later points always
            // draw one, because hasOffset is cleared at the end of each pass.
            if (!hasOffset) {
                currentOffset = new Vector3(UnityEngine.Random.Range(-halfExtents.x, halfExtents.x), UnityEngine.Random.Range(-halfExtents.y, halfExtents.y), UnityEngine.Random.Range(-halfExtents.z, halfExtents.z));
                hasOffset = true;
            }
            endPosition += currentOffset;

            if (m_Debug) {
                Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck current: " + current + " vEndPosition: " + endPosition + " vOffset: " + offset);
            }

            if (CheckHit(targetInfo, startPosition, endPosition, faction, range, current, out hitPoint, currentOffset, source)) {
                return true;
            }

            // Single-point mode: a miss advances the stored point and clears the offset, so the
            // next call tries a different, freshly jittered point.
            if (!checkAllPoints) {
                hitInfo.m_NumPointsFailed++;
                hitInfo.m_Offset = Vector3.zero;
                hitInfo.m_PointSelection = NextPointSelection(current);

                // A full cycle of misses ends the grace period. Example: after a hit, the next
                // eight missing calls still return true (counts 1 to 8), and the ninth resets the
                // count to 0 and returns false.
                if (hitInfo.m_NumPointsFailed >= (int)PointSelection.NUM_POINTS) {
                    hitInfo.m_NumPointsFailed = 0;
                    hitInfo.m_CurrentHitStatus = false;
                }
                // On these returns hitPoint is the target's position, not the last hit;
                // GetHitPoint still returns the last successful aim.
                hitPoint = target.transform.position;

                return hitInfo.m_CurrentHitStatus;
            }

            current = NextPointSelection(current);
            hasOffset = false;
        }

        if (m_Debug) {
            Logger.Info(GameLog.GAME_COMPONENTS, "MultiPointRaycast DoRayCastCheck returning, no hit for target: " + target);
        }

        // All nine points missed in one call, so the grace period ends at once; the failure count
        // and stored point are left as they were.
        hitInfo.m_CurrentHitStatus = false;
        hitPoint = target.transform.position;

        return false;
    }

    /// <summary>
    /// Steps to the next point, wrapping from BottomBackRightCube back to Centre.
    /// </summary>
    private PointSelection NextPointSelection(PointSelection selection) {
        selection++;

        if (selection == PointSelection.NUM_POINTS) {
            selection = PointSelection.Centre;
        }

        return selection;
    }

    /// <summary>
    /// Returns the aimed point of this source's last success on the target. Gives Vector3.zero if
    /// the target was never checked, and also if this source never hit, since the field was never
    /// set.
    /// </summary>
    public Vector3 GetHitPoint(GameObject target, TargetInfo.RaycastSource source) {
        TargetInfo targetInfo = FindTargetInHitList(target);

        if (targetInfo != null) {
            return targetInfo.m_TargetHitInfo[(int)source].m_PointHit;
        }

        return Vector3.zero;
    }
}
