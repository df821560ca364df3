/*
 * Links one public int, float, bool or faction member of another component to an objective value
 * through reflection. In SetFieldFromObjective mode it listens to the objective while enabled and
 * writes each change into the member after scaling it by the multiplier. In GetFieldIntoObjective
 * mode it reads the member every frame and pushes it into the objective only when the raw value
 * changes. propertyName and propertyType pick the member, so both must match the component's
 * runtime type.
 */
using System;
using System.Reflection;
using UnityEngine;
using WelreLia;
using talneria;

public class FieldModifierComponent : MonoBehaviour
{
	public enum Mode : int
	{
		SetFieldFromObjective,
		GetFieldIntoObjective
	}
	/// <summary>
	/// OnEnable and OnDisable read this to decide whether to register, and Update reads it every
	/// frame.
	/// </summary>
	public FieldModifierComponent.Mode mode;

	[HideInInspector]
	public string propertyName;

	[HideInInspector]
	public MemberTypes propertyType;

	public Component component;

	[ObjectiveId]
	public int controlObjective;

	public float multiplier;

	/// <summary>
	/// Holds the last raw member value read, before scaling. It starts at 0, so a member that reads
	/// 0 on the first frame pushes nothing.
	/// </summary>
	private int lastValue;

	private void OnEnable()
	{
		// Registration is skipped in the other mode and for an invalid objective id. OnDisable
		// repeats the same test, so registration and deregistration stay paired.
		if (this.mode == FieldModifierComponent.Mode.SetFieldFromObjective && UidUtils.IsUidValid<int>(this.controlObjective))
		{
			Objectives.RegisterListener(this.controlObjective, new ObjectiveChangedCallback(this.OnObjectiveSet), ObjectiveListenerValue.All);
		}
	}

	private void OnDisable()
	{
		if (this.mode == FieldModifierComponent.Mode.SetFieldFromObjective && UidUtils.IsUidValid<int>(this.controlObjective))
		{
			Objectives.DeRegisterListener(this.controlObjective, new ObjectiveChangedCallback(this.OnObjectiveSet));
		}
	}

	private void OnObjectiveSet(int objectiveUid, int value)
	{
		// Callbacks for other objectives are ignored.
		if (objectiveUid == this.controlObjective)
		{
			this.DoChangeValue(value);
		}
	}

	private void Update()
	{
		if (this.mode == FieldModifierComponent.Mode.GetFieldIntoObjective)
		{
			this.DoGetValue();
		}
	}

	private void DoGetValue()
	{
		if (!string.IsNullOrEmpty(this.propertyName))
		{
			// Starting from lastValue means an unreadable or unsupported member leaves num
			// unchanged, so nothing is pushed.
			int num = this.lastValue;
			UnityEngine.Object @object = this.component;
			if (@object != null)
			{
				if (this.propertyType == MemberTypes.Property)
				{
					PropertyInfo property = @object.GetType().GetProperty(this.propertyName);
					if (property != null)
					{
						// Convert.ToInt32 rounds a float to the nearest integer, with halves going
						// to the even one (2.5 gives 2), and turns an enum into its underlying
						// number.
						if (property.PropertyType == typeof(int) || property.PropertyType == typeof(float) || property.PropertyType == typeof(Faction) || property.PropertyType == typeof(GameplayFactionId))
						{
							num = Convert.ToInt32(property.GetValue(this.component, null));
						}
						else if (property.PropertyType == typeof(bool))
						{
							// A bool becomes 1 for true and 0 for false.
							num = Convert.ToInt32(property.GetValue(this.component, null));
						}
					}
				}
				else if (this.propertyType == MemberTypes.Field)
				{
					FieldInfo field = @object.GetType().GetField(this.propertyName);
					if (field != null)
					{
						if (field.FieldType == typeof(int) || field.FieldType == typeof(float) || field.FieldType == typeof(Faction) || field.FieldType == typeof(GameplayFactionId))
						{
							num = Convert.ToInt32(field.GetValue(this.component));
						}
						else if (field.FieldType == typeof(bool))
						{
							num = Convert.ToInt32(field.GetValue(this.component));
						}
					}
				}
			}
			// Change detection compares raw values before scaling, so the objective gets the
			// scaled number only when the member itself changes.
			if (this.lastValue != num)
			{
				this.lastValue = num;
				// A multiplier of 0 means no scaling, not zeroing. For example, raw 7 with
				// multiplier 1.5 gives (int)10.5 = 10, because the cast truncates toward zero.
				if (this.multiplier != 0f)
				{
					num = (int)((float)num * this.multiplier);
				}
				if (UidUtils.IsUidValid<int>(this.controlObjective))
				{
					Objectives.SetObjective(this.controlObjective, num);
				}
			}
		}
	}

	private void DoChangeValue(int value)
	{
		if (!string.IsNullOrEmpty(this.propertyName))
		{
			// Scaling happens once, before the write, and truncates as in DoGetValue: objective 3
			// with multiplier 0.5 writes 1.
			if (this.multiplier != 0f)
			{
				value = (int)((float)value * this.multiplier);
			}
			UnityEngine.Object @object = this.component;
			if (@object != null)
			{
				if (this.propertyType == MemberTypes.Property)
				{
					PropertyInfo property = @object.GetType().GetProperty(this.propertyName);
					if (property != null)
					{
						if (property.PropertyType == typeof(int) || property.PropertyType == typeof(float) || property.PropertyType == typeof(Faction) || property.PropertyType == typeof(GameplayFactionId))
						{
							property.SetValue(this.component, value, null);
						}
						else if (property.PropertyType == typeof(bool))
						{
							// Any nonzero scaled value becomes true. Scaling can truncate to zero
							// first, so 1 with multiplier 0.5 writes false.
							property.SetValue(this.component, (value == 0) ? false : true, null);
						}
					}
				}
				else if (this.propertyType == MemberTypes.Field)
				{
					FieldInfo field = @object.GetType().GetField(this.propertyName);
					if (field != null)
					{
						if (field.FieldType == typeof(int) || field.FieldType == typeof(float) || field.FieldType == typeof(Faction) || field.FieldType == typeof(GameplayFactionId))
						{
							field.SetValue(this.component, value);
						}
						else if (field.FieldType == typeof(bool))
						{
							field.SetValue(this.component, (value == 0) ? false : true);
						}
					}
				}
			}
		}
	}
}
