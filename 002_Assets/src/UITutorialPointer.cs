/*
 * Shows a bouncing pointer sprite next to a UI element that is looked up by name. Show(Config)
 * must run first: it assigns the child sprite and the target, places the pointer on the target's
 * bounds, and picks a pivot from the flip flags. Update then recomputes the target position each
 * frame, hides the sprite outside a fixed coordinate window, and moves it back and forth between
 * the target and an offset point. Hide clears the target, which stops Update.
 */
using UnityEngine;
using WelreLia;
using Logging;

public class UITutorialPointer : MonoBehaviour
{
    [System.Serializable]
    public class Config
    {
        // Prefab used to display the pointer
        public GameObject pointerPrefab;

        // Whether to flip the X axis of the pointer
        public bool flipX = false;
        // Whether to flip the Y axis of the pointer
        public bool flipY = false;
        // The name of the target UI element, takes the form of a string, which is passed to Unity's find function
        public string targetUIElement;
        // Offset from UI element to position the pointer
        public float relativeHorizontalOffset;
        public float relativeVerticalOffset;


    }

    /// <summary>
    /// Each leg of the bounce covers 0.05 units on each axis in 0.2 seconds, so one full in-and-out
    /// cycle takes 0.4 seconds.
    /// </summary>
    private const float bounceDistance = 0.05f;
    private const float bounceTime = 0.2f;
    private UISprite sprite;
    private BounceDirection bounceDir = BounceDirection.In;
    public Vector3 targetPos;
    public Vector3 bounceToPos;
    private float bounceTimeElapsed;

    private GameObject m_target;
    private Config m_currentConfig;

    private void Update()
    {
        if (m_target)
        {
            targetPos = GetTargetPos(m_currentConfig, m_target);
            if (IsOnScreen(targetPos))
            {
                sprite.enabled = true;
                CalculateBouncePos();

                // In moves the sprite from the target toward the offset point, and Out moves it
                // back.
                Vector3 bounceFrom = bounceDir == BounceDirection.In ? targetPos : bounceToPos;
                Vector3 bounceTo = bounceDir == BounceDirection.In ? bounceToPos : targetPos;

                bounceTimeElapsed += Time.deltaTime;

                // On the last frame of a leg this ratio can pass 1. Vector3.Lerp clamps it, so the
                // sprite stops at bounceTo before the direction flips.
                float currentAnim = bounceTimeElapsed / bounceTime;
                sprite.transform.position = Vector3.Lerp(bounceFrom, bounceTo, currentAnim);
                if (bounceTimeElapsed >= bounceTime)
                {
                    bounceTimeElapsed = 0;
                    bounceDir = bounceDir == BounceDirection.In ? BounceDirection.Out : BounceDirection.In;
                }
            }
            else
            {
                sprite.enabled = false;
            }
        }
    }

    public void Show(Config a)
    {
        sprite = GetComponentInChildren<UISprite>();
        sprite.enabled = false;

        m_currentConfig = a;
        bounceDir = BounceDirection.In;
        bounceTimeElapsed = 0f;

        // Returns before the lookup, leaving the sprite disabled.
        if (StringUtils.IsNullOrWhiteSpace(a.targetUIElement))
        {
            Logger.Error(GameLog.TUTORIAL, "Pointer target UI element is null. Please fix or remove the pointer");
            return;
        }

        m_target = GameObject.Find(a.targetUIElement);

        if (!m_target)
        {
            Logger.Warning(GameLog.TUTORIAL, string.Format("Cannot find UI element called {0}", a.targetUIElement), this);
            return;
        }

        UIPanel uiPanel = m_target.GetComponent<UIPanel>();
        UIWidget uiWidget = m_target.GetComponent<UIWidget>();
        UIButton uiButton = m_target.GetComponent<UIButton>();

        // The target only needs one of these three components. Without any of them, the method
        // returns before positioning.
        if (!uiPanel && !uiWidget && !uiButton)
        {
            Logger.Error(GameLog.TUTORIAL, string.Format("UI element called {0} does not have a UIPanel, UIButton or UIWidget", a.targetUIElement), this);
            return;
        }

        targetPos = GetTargetPos(a, m_target);

        transform.position = targetPos;
        transform.localPosition = new Vector3(sprite.transform.localPosition.x, sprite.transform.localPosition.y, 0);

        // From here on, targetPos holds the sprite's world position rather than the bounds point.
        targetPos = sprite.transform.position;

        // Sets the pivot on the side facing the bounce. For example, with no flips the pivot is
        // BottomRight and CalculateBouncePos moves the sprite toward +x and -y.
        if (a.flipX)
        {
            if (a.flipY)
            {
                sprite.pivot = UIWidget.Pivot.TopLeft;
            }
            else
            {
                sprite.pivot = UIWidget.Pivot.TopRight;
            }
        }
        else
        {
            if (a.flipY)
            {
                sprite.pivot = UIWidget.Pivot.BottomLeft;
            }
            else
            {
                sprite.pivot = UIWidget.Pivot.BottomRight;
            }
        }

        Show();
    }

    public void Show()
    {
        AudioManager.PostEvent("GUI/Tutorial/Arrow");
        sprite.enabled = true;
    }

    public void Hide()
    {
        sprite.enabled = false;
        m_target = null;
    }

    private Vector3 GetTargetPos(Config a, GameObject b)
    {
        Bounds calcWidgetBounds = NGUIMath.CalculateAbsoluteWidgetBounds(b.transform);
        Vector3 targetPos = calcWidgetBounds.center;
        // Extents are half the bounds size, so an offset of 1 lands on the right edge and -1 on
        // the left edge; the vertical offset works the same way.
        targetPos.x += a.relativeHorizontalOffset * calcWidgetBounds.extents.x;
        targetPos.y += a.relativeVerticalOffset * calcWidgetBounds.extents.y;
        // Also writes the targetPos field, so callers see the new value even without using the
        // return value.
        this.targetPos = new Vector3(targetPos.x, targetPos.y, targetPos.z);
        return this.targetPos;
    }

    private void CalculateBouncePos()
    {
        Vector3 calcScale = new Vector3(1f, 1f, 1f);
        // A negative x scale mirrors the sprite, and the bounce point moves to the left instead of
        // the right.
        if (m_currentConfig.flipX)
        {
            calcScale.x = -calcScale.x;
            bounceToPos.x = targetPos.x - bounceDistance;
        }
        else
        {
            bounceToPos.x = targetPos.x + bounceDistance;
        }
        if (m_currentConfig.flipY)
        {
            calcScale.y = -calcScale.y;
            bounceToPos.y = targetPos.y + bounceDistance;
        }
        else
        {
            bounceToPos.y = targetPos.y - bounceDistance;
        }

        bounceToPos.z = targetPos.z;
        sprite.transform.localScale = calcScale;
    }

    private bool IsOnScreen(Vector3 a)
    {
        // Compares the world position with a fixed range, x from -1.8 to 1.8 and y from -1 to 1,
        // without consulting any camera.
        return a.x >= -1.8f && a.x <= 1.8f && a.y >= -1f && a.y <= 1f;
    }

    private enum BounceDirection
    {
        In,
        Out
    }
}
