/*
 * Keeps audio bundles referenced by attaching its own AudioRequire copies with the given
 * BundleNames, replacing any earlier set.
 */
using System;
using UnityEngine;

public class PlayerBundlePreserver : RegistrySingleton<PlayerBundlePreserver>
{
	public void SetAudioRequiresToPreserve(AudioRequire[] audioRequiresToPreserve)
	{
		Logging.Logger.Info<GameLog>(GameLog.PLAYER, new object[]
		{
			"Preserving some audio bundles"
		});
		AudioRequire[] array = new AudioRequire[audioRequiresToPreserve.Length];
		for (int i = 0; i < audioRequiresToPreserve.Length; i++)
		{
			array[i] = base.gameObject.AddComponent<AudioRequire>();
			array[i].BundleName = audioRequiresToPreserve[i].BundleName;
		}
		// The new copies are attached before the old ones are destroyed, so this object never
		// holds an empty set.
		AudioRequire[] array2 = this.audioRequires;
		this.audioRequires = array;
		if (array2 != null)
		{
			int num = array2.Length;
			for (int j = 0; j < num; j++)
			{
				UnityEngine.Object.Destroy(array2[j]);
			}
		}
	}

	/// <summary>
	/// Removes the components it added when it is torn down.
	/// </summary>
	private void OnDestroy()
	{
		if (this.audioRequires != null)
		{
			int num = this.audioRequires.Length;
			for (int i = 0; i < num; i++)
			{
				UnityEngine.Object.Destroy(this.audioRequires[i]);
			}
		}
	}

	private AudioRequire[] audioRequires;
}
