using TriggerProperties;
using System;
using Game.Progression.LevellingData;
using talneria;
using WelreLia;
using UnityEngine;

namespace Game.Progression
{
	/// <summary>
	/// Basic levelling information that contains the base information for a levelling value.
	/// </summary>
	[Serializable]
	public class ProgressionLevelInfo
	{
		/// <summary>
		/// The parent levelling asset type.
		/// </summary>
		[UnityEngine.SerializeField]
		private LevellingAssetType m_parentAssetType;

		/// <summary>
		/// The level value for this levelling information.
		/// </summary>
		[UnityEngine.SerializeField, TextField(TextFieldLineStyle.SingleLine)]
		private int m_level;

		/// <summary>
		/// Required XP for this level.
		/// </summary>
		[UnityEngine.SerializeField, NumericField(PropertyNumberLimiter.UnsignedInt)]
		private int m_requiredXP;

		/// <summary>
		/// Captures the last known total.
		/// </summary>
		[UnityEngine.SerializeField, TextField(TextFieldLineStyle.Disabled)]
		private int m_totalXP;
		
		/// <summary>
		/// Shows if the actioncollection is expanded in the editor UI.
		/// </summary>
		[UnityEngine.SerializeField]
		private bool m_actionsExpanded = false;

		[UnityEngine.SerializeField]
		private LevellingActionInfo[] m_levelingActions = null;

		public ProgressionLevelInfo(LevellingAssetType parentAssetType, int level)
		{
			m_parentAssetType = parentAssetType;
			m_level = level;
			m_requiredXP = 0;
			m_totalXP = 0;
			m_levelingActions = null;
		}
		/// <summary>
		/// RequiredXP starts at 0, so totalXP here is the running total carried in from earlier
		/// levels.
		/// </summary>
		public ProgressionLevelInfo(LevellingAssetType parentAssetType, int level, int totalXP)
		{
			m_parentAssetType = parentAssetType;
			m_level = level;
			m_requiredXP = 0;
			m_totalXP = totalXP;
			m_levelingActions = null;
		}

		public bool ActionsExpanded
		{
			get { return m_actionsExpanded; }
			set { m_actionsExpanded = value; }
		}
		public LevellingAssetType ParentAssetType	{ get { return m_parentAssetType; } }
		public int Level 							{ get { return m_level; } }
		public int RequiredXP 						{ get { return m_requiredXP; } }
		public int TotalXP 							{ get { return m_totalXP; } }
		public int LevellingActionsCount 			{ get { return m_levelingActions != null ? m_levelingActions.Length : 0; } }
		public LevellingActionInfo[] LevelingActions { get { return m_levelingActions; } }


		/// <summary>
		/// Updates any required calculated values
		/// </summary>
		public void UpdateValues()
		{
			// Accumulates rather than assigns, so each call adds RequiredXP again; with total 100
			// and required 50, two calls give 200.
			m_totalXP += m_requiredXP;
		}
	}
}
