/*
 * Resolves change-handler registrations against a type's serializer schema and dispatches change
 * notifications for the two holder bases, a plain object and a Unity component. AddChangeHandler
 * walks a dot-separated member path through schema member lists and stores the handler in an array
 * slot keyed by the resolved field's changeHandlerId. The returned listener keeps that id, so
 * removal targets the same slot. Each holder owns its own registry and PropertyState and forwards
 * interface calls to them. The two bases differ in CreateState: one instantiates its runtime type
 * directly, and the other adds a component of its type to a shared child GameObject.
 */
namespace PropertySystem
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;
	using Object = System.Object;

	public class MemberNotFoundException : Exception
	{
		/// <summary>
		/// The message carries the full path and the first part that failed to resolve, e.g. part
		/// "hp" of path "stats.hp".
		/// </summary>
		public MemberNotFoundException(Type type, string memberPath, string part)
			: base(string.Format("Cannot find member {0} in type {1}. {2} part doesn't exist", memberPath, type, part))
		{
		}
	}

	internal class PropertyChangeHandlerRegistry
	{
		/// <summary>
		/// Per-field handlers indexed by changeHandlerId. The array is allocated on the first
		/// AddChangeHandler, so it stays null until then, and OnChange checks for that.
		/// </summary>
		private PropertyChangedHandler[] changeHandlers;
		/// <summary>
		/// Multicast delegate invoked for changes to any field, unless suppressed in OnChange.
		/// </summary>
		private PropertyChangedHandler overallChangeHandlers;

		internal PropertyChangeListener AddChangeHandler(IPropertyHolder container, string memberPath, PropertyChangedHandler handler)
		{
			PropertySerializer.SchemaContainer schema = PropertySerializer.GetSchema(container.GetType());

			if (changeHandlers == null)
			{
				// Sized once from the schema of the owning holder's runtime type. Each registry
				// belongs to a single holder, so the size fits every id that schema hands out.
				changeHandlers = new PropertyChangedHandler[schema.FieldsCount];
			}
			PropertySerializer.Schema current = schema.root;

			// An empty path leaves current at the schema root, so the handler attaches to the
			// root's changeHandlerId. For "stats.hp", "stats" is found among the root's members,
			// and then "hp" among the members of that field's type.
			if (memberPath != string.Empty)
			{
				string[] parts = memberPath.Split(new char[] { '.' });

				for (int i = 0; i < parts.Length; i++)
				{
					string text = parts[i];
					List<PropertySerializer.Schema> members = current.fieldType.members;

					// An atomic field has no member list, so any further path part after it cannot
					// resolve.
					if (members == null)
					{
						throw new MemberNotFoundException(container.GetType(), memberPath, text);
					}
					// "@" selects the single element member of an array; any other name must match
					// a member exactly or MemberNotFoundException is thrown.
					if (text == "@" && members.Count == 1 && members[0].@field.name == "@")
					{
						current = members[0];
					}
					else
					{
						current = members.Find((PropertySerializer.Schema s) => s.@field.name == text);
						if (current == null)
						{
							throw new MemberNotFoundException(container.GetType(), memberPath, text);
						}
					}
				}
			}
			int changeHandlerId = current.@field.changeHandlerId;
			// Adding to a null slot just stores the handler. Adding the same handler twice makes
			// it run twice per change.
			changeHandlers[changeHandlerId] += handler;
			return new PropertyChangeListener
			{
				handler = handler,
				id = changeHandlerId
			};
		}

		internal void RemoveChangeHandler(PropertyChangeListener registration)
		{
			// Expects a listener returned by AddChangeHandler on this same registry, so the array
			// exists and the id is in range. Removing a handler that is absent leaves the slot
			// unchanged.
			changeHandlers[registration.id] -= registration.handler;
		}

		internal PropertyChangedHandler AddOverallChangeHandler(PropertyChangedHandler handler)
		{
			overallChangeHandlers += handler;
			// Returns the same delegate so the caller can pass it back to
			// RemoveOverallChangeHandler.
			return handler;
		}

		internal void RemoveOverallChangeHandler(PropertyChangedHandler handler)
		{
			overallChangeHandlers -= handler;
		}

		/// <summary>
		/// The per-field handler runs first. Overall handlers run only when notifyOverall is true
		/// and skipOverall is false. Each exception is logged and not rethrown, so a throwing field
		/// handler does not stop the overall call. Inside one multicast delegate, however, a
		/// throwing subscriber ends that delegate's remaining invocations.
		/// </summary>
		internal void OnChange(int handlerId, bool skipOverall, IPropertyHolder container, StringBuilder path, object oldValue, object newValue, bool notifyOverall)
		{
			if (changeHandlers != null && changeHandlers[handlerId] != null)
			{
				try
				{
					changeHandlers[handlerId](container, path, oldValue, newValue);
				}
				catch (Exception ex)
				{
					Logging.Logger.ErrorFormat<GameEngineLog>(GameEngineLog.PROPERTY_SYSTEM, "Exception in property change handler: {0}", new object[] { ex });
				}
			}
			if (notifyOverall && !skipOverall && this.overallChangeHandlers != null)
			{
				try
				{
					this.overallChangeHandlers(container, path, oldValue, newValue);
				}
				catch (Exception ex2)
				{
					Logging.Logger.ErrorFormat<GameEngineLog>(GameEngineLog.PROPERTY_SYSTEM, "Exception in property overall change handler: {0}", new object[] { ex2 });
				}
			}
		}
	}

	public abstract class PropertyHolder : IPropertyHolder
	{
		/// <summary>
		/// Per-instance state object exposed only through IPropertyHolder.State.
		/// </summary>
		private readonly bmb.PropertyState state = new bmb.PropertyState();
		private readonly PropertyChangeHandlerRegistry changeHandlers = new PropertyChangeHandlerRegistry();

		object IPropertyHolder.CreateState()
		{
			// Activator.CreateInstance(Type) needs a parameterless constructor on the concrete
			// type. The validator rejects constructors with parameters for this reason.
			return Activator.CreateInstance(base.GetType());
		}

		bmb.PropertyState IPropertyHolder.State
		{
			get
			{
				return this.state;
			}
		}

		object IPropertyHolder.EmptyState { get; set; }

		void IPropertyHolder.OnChange(int handlerId, bool skipOverall, StringBuilder path, object oldValue, object newValue, bool notifyOverall)
		{
			// Passes this holder as the container argument so handlers receive the object that
			// changed.
			this.changeHandlers.OnChange(handlerId, skipOverall, this, path, oldValue, newValue, notifyOverall);
		}

		public PropertyChangeListener AddChangeHandler(string memberPath, PropertyChangedHandler handler)
		{
			return this.changeHandlers.AddChangeHandler(this, memberPath, handler);
		}

		public void RemoveChangeHandler(PropertyChangeListener registration)
		{
			this.changeHandlers.RemoveChangeHandler(registration);
		}

		public PropertyChangedHandler AddOverallChangeHandler(PropertyChangedHandler handler)
		{
			return this.changeHandlers.AddOverallChangeHandler(handler);
		}

		public void RemoveOverallChangeHandler(PropertyChangedHandler handler)
		{
			this.changeHandlers.RemoveOverallChangeHandler(handler);
		}
	}

	public abstract class PropertyContainerComponent : uLink.MonoBehaviour, IPropertyHolder
	{
		/// <summary>
		/// Name of the child GameObject that hosts the state components created by CreateState.
		/// Awake compares against the same text.
		/// </summary>
		private const string statesName = "PropertyContainersStates";
		private readonly bmb.PropertyState state = new bmb.PropertyState();
		private readonly PropertyChangeHandlerRegistry changeHandlers = new PropertyChangeHandlerRegistry();

		object IPropertyHolder.CreateState()
		{
			// An existing child of this name is reused, so repeated calls add more components to
			// one child rather than creating new children.
			GameObject gameObject = GameObjectExtensions.FindChildGameObjectByName(base.gameObject, statesName, true);

			if (gameObject == null)
			{
				gameObject = new GameObject(statesName);
				gameObject.transform.parent = base.transform;
			}
			// The new component has the same runtime type as this one, so its Awake runs too; the
			// name check in Awake keeps it from adding a sync manager to the states child.
			return gameObject.AddComponent(base.GetType());
		}

		bmb.PropertyState IPropertyHolder.State
		{
			get
			{
				return this.state;
			}
		}

		object IPropertyHolder.EmptyState { get; set; }

		void IPropertyHolder.OnChange(int handlerId, bool skipOverall, StringBuilder path, object oldValue, object newValue, bool notifyOverall)
		{
			this.changeHandlers.OnChange(handlerId, skipOverall, this, path, oldValue, newValue, notifyOverall);
		}

		public PropertyChangeListener AddChangeHandler(string memberPath, PropertyChangedHandler handler)
		{
			return this.changeHandlers.AddChangeHandler(this, memberPath, handler);
		}

		public void RemoveChangeHandler(PropertyChangeListener registration)
		{
			this.changeHandlers.RemoveChangeHandler(registration);
		}

		private void Awake()
		{
			// State copies live on the "PropertyContainersStates" child. Only real containers get
			// a StateSyncClientManager.
			if (base.gameObject.name != "PropertyContainersStates")
			{
				// Several container components on one GameObject share a single
				// StateSyncClientManager.
				if (base.GetComponent<StateSyncClientManager>() == null)
				{
					base.gameObject.AddComponent<StateSyncClientManager>();
				}
			}
		}
	}

	public class DataAttributeBuildException : ApplicationException
	{
		public DataAttributeBuildException(string message)
			: base(message)
		{
		}
	}
}
