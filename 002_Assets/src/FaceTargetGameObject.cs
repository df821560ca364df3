/*
 * Once at Start, turns this object to face the first object carrying its faction's target tag.
 * Decepticons use the Decepticon tag and every other faction uses the Autobot tag. The height
 * difference is zeroed, so only the yaw changes.
 */
using UnityEngine;

public class FaceTargetGameObject : MonoBehaviour
{
	GameObject target;

	public string targetTagAutobot;
	public string targetTagDecepticon;


	void Start()
	{
		if (target == null)
		{
			string targetTag = targetTagAutobot;

			if (FactionProvider.GetFaction(this.gameObject) == Faction.DECEPTICON)
			{
				targetTag = targetTagDecepticon;
			}

			if (!targetTag.IsNullOrWhiteSpace())
			{
				target = GameObject.FindGameObjectWithTag(targetTag);
			}
		}

		if (target)
		{
			Vector3 dir = (target.transform.position - this.transform.position);
			dir.y = 0;

			this.transform.rotation = Vector3Extensions.AlignToDir(dir);
		}
	}
}
