/*
 * Hands out copies of animation clips, creating one copy per clip name and suffix and returning
 * the cached copy afterwards. The map is created in Awake, so lookups work only after the instance
 * has woken.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationClipManager : RegistrySingleton<AnimationClipManager> {
	
	private Dictionary<string, AnimationClip> m_AnimationClipMap;
	private int m_NumDuplicateAnimationClips;
	
	private void Awake() {
		m_AnimationClipMap = new Dictionary<string, AnimationClip>();
		m_NumDuplicateAnimationClips = 0;
	}
	
	public static AnimationClip GetDuplicateAnimationClip(AnimationClip clip, string suffix) {
		
		AnimationClip returnClip;
		
		// For example, clip "Run" with suffix "A" gives the key "_DUPE_Run_A", so clips that share
		// a name also share one copy.
		string duplicateClipName = "_DUPE_" + clip.name + "_" + suffix;
		
		if (!instance.m_AnimationClipMap.ContainsKey(duplicateClipName)) {
			
			AnimationClip newclip = (AnimationClip)UnityEngine.Object.Instantiate(clip);
			newclip.name = duplicateClipName; 
			instance.m_AnimationClipMap.Add(duplicateClipName, newclip);
			instance.m_NumDuplicateAnimationClips ++;
		}
		
		returnClip = instance.m_AnimationClipMap[duplicateClipName];
		
		return returnClip;
	}
}
