/*
 * Lazily finds or creates one component of type T under the GameObject tagged Registry and caches
 * it in a static field per T. The first access creates that GameObject if none exists, adds T if
 * no child has it, then calls OnCreateInstance. ResetSingleton drops the cache, so the next access
 * searches again.
 */
using Logging;
using uLink;
using UnityEngine;

public abstract class RegistrySingleton<T> : uLink.MonoBehaviour where T : RegistrySingleton<T> {
	private static T _instance;

	protected RegistrySingleton() { }

	public static bool isInstantiated {
		get { return _instance != null; }
	}

	public static void InstantiateSingleton()
	{
		CodeUtils.Unused<T>(instance);
	}

	public static T instance
	{
		get
		{
			// ReferenceEquals bypasses Unity's overloaded ==, so a cached component that was later
			// destroyed is not searched for again; the check below then logs a warning and the
			// destroyed object is returned.
			if (ReferenceEquals(_instance, null))
			{
				var container = GameObject.FindGameObjectWithTag("Registry");

				if (container == null)
				{
					Logger.Warning<GameEngineLog>(GameEngineLog.UTIL, "Registry GO instantiated automatically");
					container = new GameObject("Registry (not for server/client mode)") { tag = "Registry" };
					DontDestroyOnLoad(container);
				}

				_instance = container.GetComponentInChildren<T>();

				if (_instance == null)
				{
					_instance = container.AddComponent<T>();
				}

				_instance.OnCreateInstance();
			}

			if (_instance == null)
			{
				Logger.WarningFormat<GameEngineLog>(GameEngineLog.UTIL, "{0} has already been destroyed. Please check the callstack if this was called during application quitting (e.g. from OnDestroy() handler) when Registry GameObject was already destroyed.", typeof(T));
			}

			return _instance;
		}
	}

	protected virtual void OnCreateInstance() { }

	public static void ResetSingleton()
	{
		_instance = null;
	}
}
