/*
 * Drives one HUD locator marker. Enabling rebuilds per-direction lookup tables and, once its
 * streamed prefab assets are loaded, announces the marker with a LocatorHUDAddedEvent; disabling
 * sends the matching removal. Each LateUpdate projects the object into the main camera and bends
 * off-screen or behind-camera points toward an angle-based position. It then converts the result
 * to pixels, picks a LocatorDirection and clamps the point inside a margin. The getters expose the
 * position, the direction, its rotation and the tables to whatever draws the marker.
 */
using UnityEngine;
using EvtLocatorHUDAdd = LocatorHUDAddedEvent;
using EvtLocatorHUDRemove = LocatorHUDRemovedEvent;

[AddComponentMenu("Locator HUD/Locator HUD")]
public class LocatorHUDComponent : MonoBehaviour
{
	[PrefabAssetPath(PrefabAssetStreamer.StreamingPolicy.Always)]
	public GameObject locatorHUDInstancePrefab;
    public HealthComponent healthComponent;
    public FactionComponent factionComponent;
	public MiningSite miningSiteComponent;
    public bool healthBar;
    public bool shieldBar = false;
    public string neutralSprite;
    public string autobotSprite;
    public string decepticonSprite;
    public string offScreenSprite;
    public bool showOffScreenDistance;
    public Color neutralColor;
    public Color autobotColor;
    public Color decepticonColor;
    public float maxDistance = 0.0f;
    public float minDistance = 0.0f;
    public Vector3 safeScreenScale;
    public bool actualOffScreenCheck;
	public bool isVisible = true;
    /// <summary>
    /// Holds the last pixel position computed by LateUpdate, already clamped inside the spacing
    /// margins; z keeps the viewport depth.
    /// </summary>
    private Vector3 m_currentScreenPos = Vector3.zero;

	// Directional Filtering
	public enum LocatorDirection
	{
		Left,
		Right,
		Up,
		Down,
		Left_Up,
		Right_Up,
		Left_Down,
		Right_Down,
		On_Screen,
		NumDirections
	};
    private LocatorDirection m_currentDirection = LocatorDirection.On_Screen;
    /// <summary>
    /// These are pixel margins: the marker stays at least this far from each screen edge. Unless
    /// actualOffScreenCheck is set, entering the margin already counts as off screen.
    /// </summary>
    private int horizontalSpacing = 300;
    private int verticalSpacing = 250;

    // Directional Filtering LUT
    private bool[] directionEnabled = new bool[(int)LocatorDirection.NumDirections];
    /// <summary>
    /// All tables are indexed by (int)LocatorDirection and sized by NumDirections, so NumDirections
    /// must remain the last enum entry.
    /// </summary>
    private float[] directionRotation = new float[(int)LocatorDirection.NumDirections];
    /// <summary>
    /// OnEnable does not fill this table, so it holds default zero colours until SetColorToAll
    /// runs.
    /// </summary>
    private Color[] directionColor = new Color[(int)LocatorDirection.NumDirections];
    
    // Distance Scaling LUT
    private bool[] directionDistScalingEnabled = new bool[(int)LocatorDirection.NumDirections];
    private float[] directionDistScalingMinDistance = new float[(int)LocatorDirection.NumDirections];
    private float[] directionDistScalingMaxDistance = new float[(int)LocatorDirection.NumDirections];
    private float[] directionDistScalingNearScale = new float[(int)LocatorDirection.NumDirections];
    private float[] directionDistScalingFarScale = new float[(int)LocatorDirection.NumDirections];

    // Distance Alpha LUT
    private bool[] directionDistAlphaEnabled = new bool[(int)LocatorDirection.NumDirections];
    private float[] directionDistAlphaMinDistance = new float[(int)LocatorDirection.NumDirections];
    private float[] directionDistAlphaMaxDistance = new float[(int)LocatorDirection.NumDirections];
    private float[] directionDistAlphaNearValue = new float[(int)LocatorDirection.NumDirections];
    private float[] directionDistAlphaFarValue = new float[(int)LocatorDirection.NumDirections];

    private TUUILocatorHUDInstance LocatorHudInstance;

	/// <summary>
	/// Alpha is reset to zero on enable and on disable. LateUpdate skips its work only while the
	/// marker is hidden and this value is at or below zero.
	/// </summary>
	private float m_fCurrentAlpha = 0.0f;
	void OnEnable()
    {
		// Every enable rewrites all tables, so edits made through the returned arrays last only
		// until the next enable.
		m_fCurrentAlpha = 0.0f;

		directionRotation[(int)LocatorDirection.Left] = 270.0f;
        directionRotation[(int)LocatorDirection.Right] = 90.0f;
        directionRotation[(int)LocatorDirection.Up] = 180.0f;
        directionRotation[(int)LocatorDirection.Down] = 0.0f;
		
		directionRotation[(int)LocatorDirection.Left_Up] = 225.0f;
		directionRotation[(int)LocatorDirection.Right_Up] = 135.0f;
		directionRotation[(int)LocatorDirection.Left_Down] = 315.0f;
		directionRotation[(int)LocatorDirection.Right_Down] = 45.0f;

		directionRotation[(int)LocatorDirection.On_Screen] = 0.0f;


        directionDistScalingEnabled[(int)LocatorDirection.Left] = false;
        directionDistScalingEnabled[(int)LocatorDirection.Right] = false;
        directionDistScalingEnabled[(int)LocatorDirection.Up] = false;
        directionDistScalingEnabled[(int)LocatorDirection.Down] = false;
        directionDistScalingEnabled[(int)LocatorDirection.Left_Up] = false;
        directionDistScalingEnabled[(int)LocatorDirection.Right_Up] = false;
        directionDistScalingEnabled[(int)LocatorDirection.Left_Down] = false;
        directionDistScalingEnabled[(int)LocatorDirection.Right_Down] = false;
        directionDistScalingEnabled[(int)LocatorDirection.On_Screen] = true;

        for (int i = 0; i < (int)LocatorDirection.NumDirections; ++i)
        {
            directionEnabled[i] = true;

            directionDistScalingMinDistance[i] = 25.0f;
            directionDistScalingMaxDistance[i] = 100.0f;
            directionDistScalingNearScale[i] = 1.5f;
            directionDistScalingFarScale[i] = 0.75f;

            directionDistAlphaEnabled[i] = true;
            directionDistAlphaMinDistance[i] = 150.0f;
            directionDistAlphaMaxDistance[i] = 200.0f;
            directionDistAlphaNearValue[i] = 1.0f;
            directionDistAlphaFarValue[i] = 0.5f;
        }

        // The add event is sent here only when the streamed assets are already present; otherwise
        // OnPrefabAssetsStreamed sends it when that callback arrives.
        if (PrefabAssetStreamer.AssetsAreLoaded(this))
        {
        	AddMe();
		}
    }

	void OnPrefabAssetsStreamed()
	{
		AddMe();
	}

	void AddMe()
	{
		EvtLocatorHUDAdd evt = new EvtLocatorHUDAdd();
		evt.locatorHUDComponent = this;
		EventDispatcher.instance.DispatchEvent(evt);
	}

    void OnDisable()
    {
		m_fCurrentAlpha = 0.0f;

		// Uses the same asset check as OnEnable, so no removal is sent for a component whose
		// assets never loaded and that was therefore never added.
		if (PrefabAssetStreamer.AssetsAreLoaded(this))
		{
			EvtLocatorHUDRemove evt = new EvtLocatorHUDRemove();
			evt.locatorHUDComponent = this;
			EventDispatcher.instance.DispatchEvent(evt);
		}
    }

	public TUUILocatorHUDInstance ReturnLocatorInstance()
	{
		return LocatorHudInstance;
	}

	public void SetLocatorInstance(TUUILocatorHUDInstance newLocatorHudInstance)
	{
		LocatorHudInstance = newLocatorHudInstance;
	}

    public void Show()
    {
        isVisible = true;
    }

    public void Hide()
    {
        isVisible = false;
    }

    public void SetColorToAll(Color newColor)
    {
        for (int i = 0; i < (int)LocatorDirection.NumDirections; ++i)
        {
            directionColor[i] = newColor;
        }
    }

    public LocatorDirection GetDirection()
    {
        return m_currentDirection;
    }

    public Vector3 GetCurrentScreenPos()
    {
        return m_currentScreenPos;
    }

    public float GetCurrentRotation()
    {
        LocatorDirection direction = GetDirection();
        int index = (int)direction;
        return directionRotation[index];
    }

    /// <summary>
    /// These getters return the live arrays, not copies, so a caller's writes change this
    /// component's tables.
    /// </summary>
    public bool[] GetDistScalingEnabled()
    {
        return directionDistScalingEnabled;
    }

    public float[] GetDistScalingMinDistance()
    {
        return directionDistScalingMinDistance;
    }

    public float[] GetDistScalingMaxDistance()
    {
        return directionDistScalingMaxDistance;
    }

    public float[] GetDistScalingNearScale()
    {
        return directionDistScalingNearScale;
    }

    public float[] GetDistScalingFarScale()
    {
        return directionDistScalingFarScale;
    }

    public bool[] GetDistAlphaEnabled()
    {
        return directionDistAlphaEnabled;
    }

    public float[] GetDistAlphaMinDistance()
    {
        return directionDistAlphaMinDistance;
    }

    public float[] GetDistAlphaMaxDistance()
    {
        return directionDistAlphaMaxDistance;
    }

    public float[] GetDistAlphaNearValue()
    {
        return directionDistAlphaNearValue;
    }

    public float[] GetDistAlphaFarValue()
    {
        return directionDistAlphaFarValue;
    }

	public bool GetVisible()
    {
        return isVisible;
    }

    // If we're closer than minimum, return near value
    // If we're further away than max, return far value
    // Otherwise, subtract min distance from distance and divide by (max - min) to get a 0.0f - 1.0f value
    protected static float MapDistanceToScale(float distance, float minDistance, float maxDistance, float nearValue, float farValue)
    {
        float scale = 0.0f;
        // For example, distance 50 with the range 25–100 gives scale 25/75 ≈ 0.33, and near 1.5
        // and far 0.75 then lerp to 1.25. When min equals max every distance takes one of the
        // first two branches, so the division never sees zero.
        if (distance <= minDistance)
        {
            scale = 0.0f;
        }
        else if (distance >= maxDistance)
        {
            scale = 1.0f;
        }
        else
        {
            scale = (distance - minDistance) / (maxDistance - minDistance);
        }
        return Mathf.Lerp(nearValue, farValue, scale);
    }

    protected Vector3 GetViewportPosBasic()
    {
        // Viewport x and y run from 0 to 1 across the screen; z is the depth in world units and is
        // negative behind the camera.
        return Camera.main.WorldToViewportPoint(transform.position);
    }

	/// <summary>
	/// Builds a screen position from angles instead of projection. The yaw and pitch between the
	/// camera's facing and the direction to the object map linearly across the view. lerpAmount
	/// blends from viewportPos (at 0) to that result (at 1), and viewportPos.z is kept.
	/// </summary>
	protected Vector3 GetViewportPosAdvanced(float lerpAmount, Vector3 viewportPos)
	{
		// Get Scaled Position
		// Convert to World Direction
		Vector3 objToCam = transform.position - Camera.main.transform.position;
		Vector3 objDir = objToCam.normalized;

		// Rotate to a cartesian direction system
		Quaternion lookDirection = Quaternion.LookRotation(objDir);

		// Get the screen positon
		float yawAmount = Mathf.DeltaAngle(Camera.main.transform.eulerAngles.y, lookDirection.eulerAngles.y);
		// Pitch is negated because Unity's x rotation grows when looking down, so an object below
		// the camera ends up with a lower y.
		float pitchAmount = -Mathf.DeltaAngle(Camera.main.transform.eulerAngles.x, lookDirection.eulerAngles.x);

        // The horizontal span is taken as fieldOfView times aspect. For example, 60 and 1.5 give
        // 90 degrees, so a yaw of 20 maps to (20 + 45) / 90 ≈ 0.72, and any yaw beyond ±45 pins to
        // 0 or 1.
        float hAngle = Camera.main.fieldOfView * Camera.main.aspect;
        float newPositionX = 0.0f;
		if (yawAmount < -(hAngle * 0.5f))
		{
			newPositionX = 0.0f;
		}
		else if (yawAmount > (hAngle * 0.5f))
		{
			newPositionX = 1.0f;
		}
		else
		{
			newPositionX = (yawAmount + (hAngle * 0.5f)) / hAngle;
		}

		// The vertical span is fieldOfView itself, so with 60 a pitch of -30 or less maps to 0 and
		// +30 or more maps to 1.
		float vAngle = Camera.main.fieldOfView;
		float newPositionY = 0.0f;
		if (pitchAmount < -(vAngle * 0.5f))
		{
			newPositionY = 0.0f;
		}
		else if (pitchAmount > (vAngle * 0.5f))
		{
			newPositionY = 1.0f;
		}
		else
		{
			newPositionY = (pitchAmount + (vAngle * 0.5f)) / vAngle;
		}

		return Vector3.Lerp(viewportPos, new Vector3(newPositionX, newPositionY, viewportPos.z), lerpAmount);

	}

    protected void LateUpdate()
    {
        if (Camera.main != null)
        {
        	// Hidden markers stop updating only once alpha has reached zero, and they keep their
        	// last position and direction.
        	if (isVisible == false && m_fCurrentAlpha <= 0.0f)
        	{
        	 	return;
        	}

            Vector3 position = GetViewportPosBasic();

			// Behind the camera so we need to use an unscaled offset
			if (position.z < 0.0f)
			{
				// Projection mirrors points that are behind the camera, so the angle-based
				// position replaces the projected one entirely.
				position = GetViewportPosAdvanced(1.0f, position);
			}
			// We've scaled the view frustum, so we need to do a couple of remaps
			// If we're 50% off (in cam space) by  and our scale is such that 50% of our total screen is the non-guard region, 
			// then we're fully off screen, so pass 1.0f. Otherwise, 50% off would have been a valid position
			// Divide by x viewPortMinMax to get the equivalent valid scale
			else if (position.x < -0.0f) // Offscreen to the left
			{
				// The blend weight equals how far past the edge the point is. For example, x =
				// -0.25 gives a weight of 0.25, and one full viewport width or more gives 1.
				if (position.x <= -1.0f)
				{
					position = GetViewportPosAdvanced(1.0f, position);
				}
				else
				{
					position = GetViewportPosAdvanced(1.0f - ((1.0f - Mathf.Abs(position.x)) / 1.0f), position);
				}
			}
			else if (position.x > 1.0f) // Offscreen to the right
			{
				// The right side uses the same rule measured from 1, so x = 1.4 blends 0.4 toward
				// the angle position.
				if (position.x >= 2.0f)
				{
					position = GetViewportPosAdvanced(1.0f, position);
				}
				else
				{
					position = GetViewportPosAdvanced(1.0f - ((1.0f - (position.x - 1.0f)) / 1.0f), position);
				}
			}
			else if (position.y < -0.0f) // Offscreen to the bottom
			{
				// Only the first off-screen axis found sets the blend, checked in the order left,
				// right, bottom, top. A point that is off both left and below is weighted by x
				// alone.
				if (position.y <= -1.0f)
				{
					position = GetViewportPosAdvanced(1.0f, position);
				}
				else
				{
					position = GetViewportPosAdvanced(1.0f - ((1.0f - Mathf.Abs(position.y)) / 1.0f), position);
				}
			}
			else if (position.y > 1.0f) // Offscreen to the top
			{
				if (position.y >= 2.0f)
				{
					position = GetViewportPosAdvanced(1.0f, position);
				}
				else
				{
					position = GetViewportPosAdvanced(1.0f - ((1.0f - (position.y - 1.0f)) / 1.0f), position);
				}
			}

            // The 0–1 viewport values are scaled to pixels, so x 0.5 on a camera 1920 pixels wide
            // becomes 960. z is kept, so behind-camera depth stays in GetCurrentScreenPos.
            Vector3 screenPos = new Vector3(
            Mathf.Lerp(0.0f, Camera.main.pixelWidth, position.x), 
            Mathf.Lerp(0.0f, Camera.main.pixelHeight, position.y), 
            position.z);
                       
            LocatorDirection directionX = LocatorDirection.On_Screen;
            LocatorDirection directionY = LocatorDirection.On_Screen;
            LocatorDirection directionFinal = LocatorDirection.On_Screen;
            // With actualOffScreenCheck set, only points at or beyond the screen edge count as off
            // screen. Otherwise the 300-pixel margin counts too, so x 250 is Left.
            if (screenPos.x <= (actualOffScreenCheck ? 0 : horizontalSpacing))
            {
                // directionFinal is still On_Screen here. The same check matters in the y tests,
                // where a horizontal direction that is already chosen takes priority.
                if (directionFinal == LocatorDirection.On_Screen)
                {
                    directionFinal = LocatorDirection.Left;
                }
                directionX = LocatorDirection.Left;
                screenPos.x = 0.0f;
            }
            else if (screenPos.x >= (actualOffScreenCheck ? Camera.main.pixelWidth : Camera.main.pixelWidth - horizontalSpacing))
            {
                if (directionFinal == LocatorDirection.On_Screen)
                {
                    directionFinal = LocatorDirection.Right;
                }
                directionX = LocatorDirection.Right;
                screenPos.x = Camera.main.pixelWidth;
            }

            if (screenPos.y <= (actualOffScreenCheck ? 0 : verticalSpacing))
            {
                if (directionFinal == LocatorDirection.On_Screen)
                {
                    directionFinal = LocatorDirection.Down;
                }
                directionY = LocatorDirection.Down;
                screenPos.y = 0.0f;
            }
            // This test is not chained to the one above. On a camera shorter than twice the margin
            // both can match; directionY then becomes Up and y is set to the top, while
            // directionFinal keeps Down.
            if (screenPos.y >= (actualOffScreenCheck ? Camera.main.pixelHeight : Camera.main.pixelHeight - verticalSpacing))
            {
                if (directionFinal == LocatorDirection.On_Screen)
                {
                    directionFinal = LocatorDirection.Up;
                }
                directionY = LocatorDirection.Up;
                screenPos.y = Camera.main.pixelHeight;
            }

            // Clamping keeps the marker inside the margins, so the earlier snaps to 0 or to the
            // screen edge end at these limits. For example, on 1920×1080 x ends in 300–1620 and y
            // in 250–830.
            screenPos.x = Mathf.Clamp(screenPos.x, horizontalSpacing, Camera.main.pixelWidth - horizontalSpacing);
            screenPos.y = Mathf.Clamp(screenPos.y, verticalSpacing, Camera.main.pixelHeight - verticalSpacing);

            m_currentScreenPos = screenPos;

            // When both axes are off screen and the diagonal is enabled (all are after OnEnable),
            // the diagonal replaces the single-axis direction.
            if (directionX == LocatorDirection.Left && directionY == LocatorDirection.Up && directionEnabled[(int)LocatorDirection.Left_Up])
            {
                directionFinal = LocatorDirection.Left_Up;
            }
            else if (directionX == LocatorDirection.Right && directionY == LocatorDirection.Up && directionEnabled[(int)LocatorDirection.Right_Up])
            {
                directionFinal = LocatorDirection.Right_Up;
            }
            else if (directionX == LocatorDirection.Left && directionY == LocatorDirection.Down && directionEnabled[(int)LocatorDirection.Left_Down])
            {
                directionFinal = LocatorDirection.Left_Down;
            }
            else if (directionX == LocatorDirection.Right && directionY == LocatorDirection.Down && directionEnabled[(int)LocatorDirection.Right_Down])
            {
                directionFinal = LocatorDirection.Right_Down;
            }

            m_currentDirection = directionFinal;
        }
    }
}
