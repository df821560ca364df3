/*
 * Declares the change-handler delegate, the property flags, and the holder interface.
 * PropertyUsageFlags, PropertySync and PropertyScope are all global aliases of PropertyFlags.
 * ChangeHandlerId aliases PropertyChangeListener, which pairs a handler with an int id.
 */
global using PropertyUsageFlags = PropertySystem.PropertyFlags;
global using PropertySync = PropertySystem.PropertyFlags;
global using ChangeHandlerId = PropertySystem.PropertyChangeListener;
global using PropertyScope = PropertySystem.PropertyFlags;
using System;
using System.Text;
using bmb;

namespace PropertySystem
{
	public delegate void PropertyChangedHandler(object owner, StringBuilder log, object oldValue, object newValue);

	/// <summary>
	/// syncAll (3) is syncOwner | syncOthers, and all (7) adds save (4) to it.
	/// </summary>
	[Flags]
	public enum PropertyFlags : byte
	{
		Default = 0,
		syncOwner = 1,
		syncOthers = 2,
		syncAll = 3,
		save = 4,
		all = 7,
	}

	public enum SyncFrequency
	{
		defaultFrequency,
		instantly,
	}

	public interface IPropertyHolder
	{
		PropertyState State { get; }
		object EmptyState { get; set; }
		object CreateState();
		void OnChange(int id, bool sync, StringBuilder log, object oldValue, object newValue, bool force);
	}

	public struct PropertyChangeListener
	{
		public PropertyChangedHandler handler;
		public int id;
	}
}
