/*
 * Wraps a Unity AnimationCurve with a name, colour, enabled flag and owner, and attaches a list of
 * trigger volumes, each an interval from left to right on the curve's time axis. A caller passes
 * the current and previous time to EvaluateTriggers, which asks every volume which of its two
 * edges were crossed and in which direction. It returns one result per volume, holding a bit mask
 * of the four crossing kinds. Each result's ResolveTriggers then instantiates the prefab stored
 * for every fired crossing. Named runtime values are kept alongside the curve in a lazily created
 * dictionary, and Clone builds a copy with its own keyframes and cloned volumes that point at the
 * new curve.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Custom Curve
/// 
/// Purpose: Exposes custom curves for easy evaluation.
/// </summary>

/// <summary>
/// Holds a Unity animation curve together with its trigger volumes
/// </summary>
[System.Serializable]
public class CustomCurve
{
	/// <summary>
	/// An interval on the curve's time axis, with up to four prefabs (one per crossing kind) plus a
	/// display colour and visibility flag.
	/// </summary>
	[System.Serializable]
	public class CustomCurveTriggerVolume
	{
		/// <summary>
		/// Slot count for m_TriggerPrefabs, one per TriggerDirection member.
		/// </summary>
		private const int NUMBER_OF_TRIGGERS = 4;

		[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
		public enum TriggerDirection
		{
			/// <summary>
			/// Each member is a distinct bit, so several crossings can be combined into one int
			/// mask by adding or OR-ing them.
			/// </summary>
			ON_ENTER_LEFT	= 0x01, 
			ON_ENTER_RIGHT	= 0x02, 
			ON_EXIT_LEFT	= 0x04, 
			ON_EXIT_RIGHT	= 0x08 
		};

		[SerializeField]
		private string 		m_TriggerName;
		[SerializeField]
		private float  		m_TriggerLeft;
		[SerializeField]
		private float  		m_TriggerRight;
		[SerializeField]
		private bool   		m_Visible;
		[SerializeField]
		private Color 		m_Color;
		[SerializeField]
		private GameObject[] m_TriggerPrefabs;
		[SerializeField]
		private int 		m_TriggerDirection;
		[SerializeField]
		private CustomCurve	m_Owner;

		/// <summary>
		/// Not marked for serialization; holds the last time passed in by EvaluateTriggers.
		/// </summary>
		private float 		m_CurrentValue;


		public CustomCurveTriggerVolume(CustomCurve owner, string name, float left, float right, Color color)
		{
			m_Owner 		= owner;
			m_TriggerName 	= name;
			m_TriggerLeft 	= left;
			m_TriggerRight 	= right;
			m_Color 		= color;

			CodeUtils.Unused( m_Owner );
		}

		/// <summary>
		/// Copies the name, bounds and colour, and gives the copy its own prefab array holding the
		/// same GameObject references. Visibility, the direction mask and the current value are
		/// left at their defaults.
		/// </summary>
		public CustomCurveTriggerVolume Clone(CustomCurve owner)
		{
			CustomCurveTriggerVolume triggerVolume 	= new CustomCurveTriggerVolume(owner, m_TriggerName, m_TriggerLeft, m_TriggerRight, m_Color);
			triggerVolume.m_TriggerPrefabs 			= (m_TriggerPrefabs == null) ? null : new GameObject[m_TriggerPrefabs.Length]; 
			for( int i = 0; m_TriggerPrefabs != null && i < m_TriggerPrefabs.Length; i++ )
			{
				triggerVolume.m_TriggerPrefabs[i] = m_TriggerPrefabs[i];
			}
			
			return triggerVolume;
		}


		public float GetCurrentValue()
		{
			return m_CurrentValue;
		}

		public void SetCurrentValue(float inValue)
		{
			m_CurrentValue = inValue;
		}

		public string GetName()
		{
			return m_TriggerName;
		}

		/// <summary>
		/// Returns null when no array exists or it holds fewer than four slots. The slot order is
		/// enter-left, exit-left, enter-right, exit-right, which differs from the order of the flag
		/// bits.
		/// </summary>
		public GameObject GetObject(TriggerDirection direction)
		{
			if( m_TriggerPrefabs == null ||
				m_TriggerPrefabs.Length < NUMBER_OF_TRIGGERS)
			{
				return null;
			}
			else
			{
				if(direction == TriggerDirection.ON_ENTER_LEFT)
				{
					return m_TriggerPrefabs[0];
				}
				if(direction == TriggerDirection.ON_EXIT_LEFT)
				{
					return m_TriggerPrefabs[1];
				}
				if(direction == TriggerDirection.ON_ENTER_RIGHT)
				{
					return m_TriggerPrefabs[2];
				}
				if(direction == TriggerDirection.ON_EXIT_RIGHT)
				{
					return m_TriggerPrefabs[3];
				}
			}
			return null;
		}

		/// <summary>
		/// Creates a four-slot array on first use, then writes the slot matching the GetObject
		/// layout; passing a null object clears that slot.
		/// </summary>
		public void SetTriggerObject(TriggerDirection direction, GameObject inObject)
		{
			if( m_TriggerPrefabs == null)
			{
				m_TriggerPrefabs = new GameObject[NUMBER_OF_TRIGGERS];
			}

			if(direction == TriggerDirection.ON_ENTER_LEFT)
			{
				m_TriggerPrefabs[0] = inObject;
			}
			if(direction == TriggerDirection.ON_EXIT_LEFT)
			{
				m_TriggerPrefabs[1] = inObject;
			}
			if(direction == TriggerDirection.ON_ENTER_RIGHT)
			{
				m_TriggerPrefabs[2] = inObject;
			}
			if(direction == TriggerDirection.ON_EXIT_RIGHT)
			{
				m_TriggerPrefabs[3] = inObject;
			}
		}

		public float GetTriggerLeft()
		{
			return m_TriggerLeft;
		}

		public float GetTriggerRight()
		{
			return m_TriggerRight;
		}

		public void SetTriggerLeft(float left)
		{
			m_TriggerLeft = left;
		}

		public void SetTriggerRight(float right)
		{
			m_TriggerRight = right;
		}

		/// <summary>
		/// The bit is added only when it is not yet set, so repeated calls leave the mask unchanged
		/// and the addition acts as a bitwise OR.
		/// </summary>
		public void AddTriggerDirection(TriggerDirection triggerDirection)
		{
			if((m_TriggerDirection & (int)triggerDirection) == 0)
				m_TriggerDirection += (int)triggerDirection;
		}

		/// <summary>
		/// Subtracts only when the bit is present, so removing an absent direction leaves the mask
		/// unchanged.
		/// </summary>
		public void RemoveTriggerDirection(TriggerDirection triggerDirection)
		{
			if((m_TriggerDirection & (int)triggerDirection) > 0)
				m_TriggerDirection -= (int)triggerDirection;
		}

		/// <summary>
		/// With a combined mask as the argument, this is true if any one of its bits is set.
		/// </summary>
		public bool GetTriggersInGivenDirection(TriggerDirection triggerDirection)
		{
			return ((m_TriggerDirection & (int)triggerDirection) > 0) ? true : false;		
		}


		/// <summary>
		/// Evaluates whether the given incoming time, and the previous time value, triggers transitions across the trigger strip
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="time_previous">Time_previous.</param>
		public int Evaluate(float time, float time_previous)
		{
			// Reaching left from below counts as entering, and dropping to right or below from
			// above it counts as entering from the right side. Take left 2 and right 5 as an
			// example. Moving from 1 to 3 gives ON_ENTER_LEFT = 1. Moving from 1 to 6 gives 1 + 8
			// = 9. Moving from 6 to 1 gives ON_EXIT_LEFT 4 + ON_ENTER_RIGHT 2 = 6. Equal times
			// give 0.
			int directions = 0;

			if( time >= m_TriggerLeft && time_previous < m_TriggerLeft )
			{
				directions += (int)TriggerDirection.ON_ENTER_LEFT;
			}
			if( time < m_TriggerLeft && time_previous >= m_TriggerLeft )
			{
				directions += (int)TriggerDirection.ON_EXIT_LEFT;
			}
			if( time <= m_TriggerRight && time_previous > m_TriggerRight )
			{
				directions += (int)TriggerDirection.ON_ENTER_RIGHT;
			}
			if( time > m_TriggerRight && time_previous <= m_TriggerRight )
			{
				directions += (int)TriggerDirection.ON_EXIT_RIGHT;
			}
			return directions;
		}

		public Color GetUIColor()
		{
			return m_Color;
		}

		public void SetUIColor(Color color)
		{
			m_Color = color;
		}

		public bool GetUIVisible()
		{
			return m_Visible;
		}

		public void SetUIVisible(bool visible)
		{
			m_Visible = visible;
		}

	}

	/// <summary>
	/// Pairs a trigger volume with the crossing mask computed for it in one EvaluateTriggers call.
	/// </summary>
	public class CustomCurveTriggerResult
	{
		private CustomCurveTriggerVolume 	m_TriggerVolume;
		private int 						m_TriggeredDirections;
		
		public CustomCurveTriggerResult(CustomCurveTriggerVolume triggerVolume, int directions)
		{
			m_TriggerVolume = triggerVolume;
			m_TriggeredDirections = directions;
		}
		
		public CustomCurveTriggerVolume GetTriggerVolume() 
		{ 
			return m_TriggerVolume; 
		}
		
		/// <summary>
		/// Checks the four bits in a fixed order and instantiates a new copy of the prefab assigned
		/// to each set bit, skipping unassigned slots. The returned objects are new scene instances
		/// that the caller must manage. A zero mask yields an empty list.
		/// </summary>
		public List<GameObject> ResolveTriggers()
		{
			List<GameObject> spawns = new List<GameObject>();
			
			if((m_TriggeredDirections & (int)CustomCurveTriggerVolume.TriggerDirection.ON_ENTER_LEFT) > 0)
			{
				GameObject pObject = m_TriggerVolume.GetObject(CustomCurveTriggerVolume.TriggerDirection.ON_ENTER_LEFT);
				if(pObject != null)
				{
					spawns.Add(GameObject.Instantiate(pObject) as GameObject);
				}
			}
			
			if((m_TriggeredDirections & (int)CustomCurveTriggerVolume.TriggerDirection.ON_EXIT_LEFT) > 0)
			{
				GameObject pObject = m_TriggerVolume.GetObject(CustomCurveTriggerVolume.TriggerDirection.ON_EXIT_LEFT);
				if(pObject != null)
				{
					spawns.Add(GameObject.Instantiate(pObject) as GameObject);
				}
			}

			if((m_TriggeredDirections & (int)CustomCurveTriggerVolume.TriggerDirection.ON_ENTER_RIGHT) > 0)
			{
				GameObject pObject = m_TriggerVolume.GetObject(CustomCurveTriggerVolume.TriggerDirection.ON_ENTER_RIGHT);
				if(pObject != null)
				{
					spawns.Add(GameObject.Instantiate(pObject) as GameObject);
				}
			}
			
			if((m_TriggeredDirections & (int)CustomCurveTriggerVolume.TriggerDirection.ON_EXIT_RIGHT) > 0)
			{
				GameObject pObject = m_TriggerVolume.GetObject(CustomCurveTriggerVolume.TriggerDirection.ON_EXIT_RIGHT);
				if(pObject != null)
				{
					spawns.Add(GameObject.Instantiate(pObject) as GameObject);
				}
			}


			return spawns;
		}


	}

	/// <summary>
	/// A named marker for display next to the curve; yValue is meaningful only when hasYComponent
	/// is true.
	/// </summary>
	public struct RuntimeValue
	{
		public float  xValue;
		public float  yValue;	
		public bool   hasYComponent;
		public Color  color;
	}

	[SerializeField]
	private string 				m_Name;
	[SerializeField]
	private AnimationCurve 		m_Curve;
	[SerializeField]
	private Color 				m_Color;
	[SerializeField]
	private bool 				m_Enabled;
	[SerializeField]
	private Object 				m_Owner;

	/// <summary>
	/// Stays null until one of the runtime-value methods creates it.
	/// </summary>
	public Dictionary<string, RuntimeValue> 	m_RuntimeValues = null;
	[SerializeField]
	private List<CustomCurveTriggerVolume>		m_TriggerPoints = new List<CustomCurveTriggerVolume>();


	/// <summary>
	/// Starts with an empty AnimationCurve and no trigger volumes.
	/// </summary>
	public CustomCurve(Object pOwner, string name, Color color, bool enabled = true)
	{
		m_Owner 	= pOwner;
		m_Name 		= name;
		m_Curve 	= new AnimationCurve();
		m_Color 	= color;
		m_Enabled 	= enabled;

	}

	/// <summary>
	/// Stores the given curve reference as is, so later key edits through this object change that
	/// same AnimationCurve.
	/// </summary>
	public CustomCurve(Object pOwner, string name, AnimationCurve curve, Color color, bool enabled = true)
	{
		m_Owner 	= pOwner;
		m_Name 		= name;
		m_Curve 	= curve;
		m_Color 	= color;
		m_Enabled 	= enabled;
	}


	public CustomCurve Clone(Object pOwner)
	{
		// The constructor gives the copy an empty curve, which stays in place when the source
		// curve is null.
		CustomCurve newCurve 	= new CustomCurve(pOwner, m_Name, m_Color, m_Enabled);
		
		foreach(CustomCurveTriggerVolume triggerVolume in m_TriggerPoints)
		{
			// Each cloned volume gets newCurve as its owner before being added to it.
			CustomCurveTriggerVolume cloned	= triggerVolume.Clone(newCurve);
			newCurve.AddTriggerPoint(cloned);
		}

		if(m_Curve != null)
		{
			AnimationCurve cloned = new AnimationCurve();
			// Copies the keyframes into a fresh AnimationCurve so that edits to the clone do not
			// reach the source. Runtime values are not copied.
			foreach(Keyframe key in m_Curve.keys)
			{
				cloned.AddKey(key);
			}

			newCurve.m_Curve 		= cloned;
		}

		return newCurve;
	}

	public Object GetOwner()
	{
		return m_Owner;
	}
    
	public string GetName()
	{
		return m_Name;
	}

    public string SetName( string name )
    {
        m_Name = name;
        return m_Name;
    }

	public string GetOwnerName()
	{
		// Needs a non-null owner from construction.
		return m_Owner.name;
	}

	public bool GetEnabled()
	{
		return m_Enabled;
	}

	public void SetEnabled(bool enabled)
	{
		m_Enabled = enabled;
	}

	public Color GetUIColor()
	{
		return m_Color;
	}

	public void SetUIColor(Color color)
	{
		m_Color = color;
	}


	/// <summary>
	/// With no curve, every time evaluates to 0.
	/// </summary>
	public float Evaluate(float time)
	{
		if(m_Curve != null)
		{
			return m_Curve.Evaluate(time);
		}
		return 0.0f;
	}




	public int GetNumKeyframes()
	{
		if(m_Curve != null)
		{
			return m_Curve.keys.Length;
		}
		return 0;
	}

	
	/// <summary>
	/// When a curve exists, keyIndex must lie between 0 and GetNumKeyframes() minus 1. With no
	/// curve, a key at time 0 with value 0 is returned.
	/// </summary>
	public Keyframe GetKeyframe(int keyIndex)
	{
		if(m_Curve != null)
		{
			return m_Curve.keys[keyIndex];
		}
		return new Keyframe(0.0f, 0.0f);
	}

	
	public void AddKey(Keyframe newKey)
	{
		if(m_Curve != null)
		{
			m_Curve.AddKey(newKey);
		}
	}
	
	public void RemoveKeyframe(int keyIndex)
	{
		if(m_Curve != null)
		{
			m_Curve.RemoveKey(keyIndex);
		}
	}
	
	public void MoveKeyframe(int keyIndex, Keyframe moveTo)
	{
		if(m_Curve != null)
		{
			m_Curve.MoveKey(keyIndex, moveTo);
		}
	}


	public void AddTriggerPoint(CustomCurveTriggerVolume newTriggerPoint)
	{
		m_TriggerPoints.Add(newTriggerPoint);
	}

	public void RemoveTriggerPoint(CustomCurveTriggerVolume removeTriggerPoint)
	{
		m_TriggerPoints.Remove(removeTriggerPoint);
	}


	/// <summary>
	/// Evaluates whether the given incoming time, and the previous time value, triggers transitions across the trigger strip
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="time_previous">Time_previous.</param>
	public List<CustomCurveTriggerResult> EvaluateTriggers(float time, float time_previous)
	{
		// Adds one result per volume in list order, including volumes with a zero mask, for which
		// ResolveTriggers spawns nothing. Each volume's current value is set to time before the
		// crossing test.
		List<CustomCurveTriggerResult> resultList = new List<CustomCurveTriggerResult>();
		foreach(CustomCurveTriggerVolume trigger in m_TriggerPoints)
		{
			trigger.SetCurrentValue( time );
			int directions = trigger.Evaluate(time, time_previous);

			resultList.Add(new CustomCurveTriggerResult(trigger, directions));
		}
		return resultList;
	}

	/// <summary>
	/// Returns the live list, so changes made by the caller alter this curve's volumes.
	/// </summary>
	public List<CustomCurveTriggerVolume> GetTriggerPoints()
	{
		return m_TriggerPoints;
	}



	public void AddRuntimeValue(string name, float xValue, float yValue, Color color)
	{
		// Ignores a name that is already present and keeps its first values; UpdateRuntimeValue is
		// the way to change them.
		if(m_RuntimeValues == null)
			m_RuntimeValues = new Dictionary<string, RuntimeValue>();

		if(m_RuntimeValues.ContainsKey(name))
			return;
		
		RuntimeValue runtimeValue 	= new RuntimeValue();
		runtimeValue.xValue 		= xValue;
		runtimeValue.yValue 		= yValue;
		runtimeValue.hasYComponent  = true;
		runtimeValue.color 			= color;
		m_RuntimeValues.Add(name, runtimeValue);
	}

	public void AddRuntimeValue(string name, float xValue, Color color)
	{
		if(m_RuntimeValues == null)
			m_RuntimeValues = new Dictionary<string, RuntimeValue>();

		if(m_RuntimeValues.ContainsKey(name))
			return;
		
		// yValue stays 0 and hasYComponent is false.
		RuntimeValue runtimeValue 	= new RuntimeValue();
		runtimeValue.xValue 		= xValue;
		runtimeValue.hasYComponent  = false;
		runtimeValue.color 			= color;
		m_RuntimeValues.Add(name, runtimeValue);
	}

	public void UpdateRuntimeValue(string name, float xValue, float yValue)
	{
		if(m_RuntimeValues == null)
			m_RuntimeValues = new Dictionary<string, RuntimeValue>();
		
		// Unknown names are ignored, so a value must be added before it can be updated.
		if(!m_RuntimeValues.ContainsKey(name))
			return;

		// RuntimeValue is a struct, so the indexer returns a copy; writing it back is what stores
		// the change.
		RuntimeValue runtimeValue 	= m_RuntimeValues[name];
		runtimeValue.xValue 		= xValue;
		runtimeValue.yValue 		= yValue;
		m_RuntimeValues[name] 		= runtimeValue;
	}

	public void UpdateRuntimeValue(string name, float xValue)
	{
		if(m_RuntimeValues == null)
			m_RuntimeValues = new Dictionary<string, RuntimeValue>();
		
		if(!m_RuntimeValues.ContainsKey(name))
			return;
		
		// Only xValue changes; yValue and hasYComponent keep their stored values.
		RuntimeValue runtimeValue 	= m_RuntimeValues[name];
		runtimeValue.xValue 		= xValue;
		m_RuntimeValues[name] 		= runtimeValue;
	}
	

	public AnimationCurve GetAnimationCurve()
	{
		return m_Curve;
	}

	public float GetCurveXRangeMax()
	{
		if(m_Curve == null )
			return 0.0f;

		// AnimationCurve keeps its keys sorted by time, so the last key holds the largest time.
		// With no keys, the result is 0.
		Keyframe lastKeyFrame = (m_Curve.keys.Length > 0) ? m_Curve.keys[m_Curve.keys.Length-1] : new Keyframe(0.0f, 0.0f);
		return lastKeyFrame.time;
	}

	public float GetCurveXRangeMin()
	{
		if(m_Curve == null )
			return 0.0f;
		
		// The first key holds the smallest time.
		Keyframe lastKeyFrame = (m_Curve.length > 0) ? m_Curve.keys[0] : new Keyframe(0.0f, 0.0f);
		return lastKeyFrame.time;
	}

	public float GetCurveYRangeMax()
	{
		if(m_Curve == null )
			return 0.0f;
		
		// Returns the value at the last key, which is the curve's end value and may differ from
		// its highest point.
		Keyframe lastKeyFrame = (m_Curve.keys.Length > 0) ? m_Curve.keys[m_Curve.keys.Length-1] : new Keyframe(0.0f, 0.0f);
		return lastKeyFrame.value;
	}

	public float GetCurveYRangeMin()
	{
		if(m_Curve == null )
			return 0.0f;
		
		// Returns the value at the first key, which may differ from the curve's lowest point.
		Keyframe lastKeyFrame = (m_Curve.length > 0) ? m_Curve.keys[0] : new Keyframe(0.0f, 0.0f);
		return lastKeyFrame.value;
	}




}
