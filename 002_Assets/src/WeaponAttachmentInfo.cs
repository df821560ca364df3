/*
 * Serializable description of how a weapon attaches: the joint, whether associated meshes are
 * removed, animation tables and clips, and scale. A static table maps each attach joint to a joint
 * name and an optional associated mesh name.
 */
using UnityEngine;

[System.Serializable]
public class WeaponAttachmentInfo
{
	// Human we could attach weapon to the following locations...			
	public enum AttachJoint
	{
		None,
		RightHand,
		LeftElbow,
		RightElbow,
		LeftShoulder,		
		RightShoulder,
		LeftBack,
		RightBack,
		VehicleSingle,
		LeftVehicleDual,
		RightVehicleDual,
		LeftHand
	}

	/// <summary>
	/// Defaults to the right hand.
	/// </summary>
	public AttachJoint m_AttachJoint					= AttachJoint.RightHand;

	public bool	 m_RemoveAnyAssociatedMeshes			= true;
	
	[AssetGroup(0)]
	public AnimationDataTable[] m_WeaponAnimTables		= null;
	[AssetGroup(0)]
	public AnimationData[]		m_WeaponAnimList		= null;

	public float	m_Scale								= 1.0f;
	/// <summary>
	/// A scale for each axis, stored apart from the uniform m_Scale.
	/// </summary>
	public Vector3 m_XYZScale							= new Vector3(1,1,1);
	
	
	
	// ------------------------------------------------------------------------

	private static AttachJointInfo[] s_JointStrings = new AttachJointInfo[]
	{
		new AttachJointInfo(string.Empty, string.Empty),
		new AttachJointInfo("T_SH_rHandAttachment02J", string.Empty),
		new AttachJointInfo("T_SH_lElbowAttachment01J", "ArmsLowerL_01"),
		new AttachJointInfo("T_SH_rElbowAttachment01J", "ArmsLowerR_01"),
		new AttachJointInfo("T_SH_lFloatingShoulderAttachmentJ", string.Empty),
		new AttachJointInfo("T_SH_rFloatingShoulderAttachmentJ", string.Empty),
		new AttachJointInfo("T_SH_lBackAttachmentJ", string.Empty),
		new AttachJointInfo("T_SH_rBackAttachmentJ", string.Empty),
		new AttachJointInfo("T_WeaponAttachment01PVJ", string.Empty),
		new AttachJointInfo("T_lWeaponAttachment01PVJ", string.Empty),
		new AttachJointInfo("T_rWeaponAttachment01PVJ", string.Empty),
		new AttachJointInfo("T_SH_lHandAttachment02J", string.Empty)
	};

	/// <summary>
	/// Indexes the table by the enum's numeric value, so the table order must match the AttachJoint
	/// declaration order exactly. LeftElbow is 2, so it reads the third entry, which is one of the
	/// two entries that name an associated mesh. A new enum member needs a table entry at the same
	/// position, or this call will read the wrong entry or throw.
	/// </summary>
	public static AttachJointInfo GetAttachJointInfo(AttachJoint a_joint)
	{
		return s_JointStrings[(int)a_joint];
	}
}

/// <summary>
/// Pairs a joint name with an associated mesh name; the mesh name is empty when there is none.
/// </summary>
public class AttachJointInfo
{
	public AttachJointInfo(string a_joint, string a_mesh)
	{
		m_Joint = a_joint;
		m_AssociatedMesh = a_mesh;
	}

	public string	m_Joint;
	public string	m_AssociatedMesh;
}
