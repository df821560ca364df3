/*
 * Builds the inverse kinematics targets for one arm of a character. It looks up the spine-top
 * transform and three arm bones by name, then creates ten empty target GameObjects parented under
 * the spine-top transform. Only the hand and elbow targets are handed to the IKLimbSolver. The
 * pitch and yaw extreme targets are created here and left in public fields for other code to
 * position.
 */
using UnityEngine;

public class ArmIKTargets
{
	public ArmIKTargets(GameObject character, string limbName, string unusedBoneName, string rootBoneName, string midBoneName, string endBoneName)
	{
		this.m_IKLimb = new IKLimbSolver();
		// Must be assigned before any CreateTargetObject call, because that method parents every
		// new object to this field.
		this.m_IKParent = GameObjectExtensions.FindChildTransformByName(character, "T_SH_spineTopJ", true);
		Transform rootBone = GameObjectExtensions.FindChildTransformByName(character, rootBoneName, true);
		Transform midBone = GameObjectExtensions.FindChildTransformByName(character, midBoneName, true);
		Transform endBone = GameObjectExtensions.FindChildTransformByName(character, endBoneName, true);
		// Each target is named limbName plus a suffix, such as "Left Hand IK Target" when limbName
		// is "Left", and starts at the spine-top origin.
		this.m_HandTarget = this.CreateTargetObject(limbName + " Hand IK Target", this.m_IKParent);
		this.m_ElbowTarget = this.CreateTargetObject(limbName + " Elbow IK Target", this.m_IKParent);
		this.m_HandTargetAtMinPitch = this.CreateTargetObject(limbName + " Hand IK Target @ Min Pitch", this.m_IKParent);
		this.m_ElbowTargetAtMinPitch = this.CreateTargetObject(limbName + " Elbow IK Target @ Min Pitch", this.m_IKParent);
		this.m_HandTargetAtMaxPitch = this.CreateTargetObject(limbName + " Hand IK Target @ Max Pitch", this.m_IKParent);
		this.m_ElbowTargetAtMaxPitch = this.CreateTargetObject(limbName + " Elbow IK Target @ Max Pitch", this.m_IKParent);
		this.m_HandTargetAtMinYaw = this.CreateTargetObject(limbName + " Hand IK Target @ Min Yaw", this.m_IKParent);
		this.m_ElbowTargetAtMinYaw = this.CreateTargetObject(limbName + " Elbow IK Target @ Min Yaw", this.m_IKParent);
		this.m_HandTargetAtMaxYaw = this.CreateTargetObject(limbName + " Hand IK Target @ Max Yaw", this.m_IKParent);
		this.m_ElbowTargetAtMaxYaw = this.CreateTargetObject(limbName + " Elbow IK Target @ Max Yaw", this.m_IKParent);
		// The solver is started last, once the hand and elbow target transforms exist, and
		// receives the character's parent transform.
		this.m_IKLimb._Start(character.transform.parent, rootBone, midBone, endBone, this.m_HandTarget.transform, this.m_ElbowTarget.transform, limbName);
	}

	public IKLimbSolver IKLimb()
	{
		return this.m_IKLimb;
	}

	/// <summary>
	/// Parents the new object to m_IKParent with a zero local offset.
	/// </summary>
	private GameObject CreateTargetObject(string name, Transform parent)
	{
		return new GameObject(name)
		{
			transform = 
			{
				parent = this.m_IKParent,
				localPosition = Vector3.zero
			}
		};
	}

	public GameObject m_HandTarget;

	public GameObject m_ElbowTarget;

	public GameObject m_HandTargetAtMinPitch;

	public GameObject m_ElbowTargetAtMinPitch;

	public GameObject m_HandTargetAtMaxPitch;

	public GameObject m_ElbowTargetAtMaxPitch;

	public GameObject m_HandTargetAtMinYaw;

	public GameObject m_ElbowTargetAtMinYaw;

	public GameObject m_HandTargetAtMaxYaw;

	public GameObject m_ElbowTargetAtMaxYaw;

	public Transform m_IKParent;

	public IKLimbSolver m_IKLimb;
}
