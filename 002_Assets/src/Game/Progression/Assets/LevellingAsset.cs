using System;
using Logging;
using System.Collections.Generic;
using talneria;
using WelreLia;
using UnityEngine;

namespace Game.Progression.Assets
{
	/// <summary>
	/// Contains the base initialisation calculations for an XP or Aether levelling value asset and provides access to the
	/// levelling information.
	/// </summary>
	[Serializable]
	public class LevellingAsset : ScriptableObject
	{
		/// <summary>
		/// The levelling data type.
		/// </summary>
		[UnityEngine.SerializeField, TextField(TextFieldLineStyle.SingleLine)]
		private LevellingAssetType m_levellingAssetType;

		/// <summary>
		/// The maximum possible level available in this levelling asset.
		/// </summary>
		[UnityEngine.SerializeField]
		private int m_levelCap;

		/// <summary>
		/// Levelling information containing values for each level
		/// </summary>
		[UnityEngine.SerializeField]
		private ProgressionLevelInfo[] m_levellingInfo;

		public LevellingAsset()
		{
			m_levellingAssetType = LevellingAssetType.None;
			m_levelCap = 0;
			m_levellingInfo = null;
		}

		public LevellingAssetType LevellingAssetType
		{
			get { return m_levellingAssetType; }
		}
		public int LevelCap
		{
			get
			{
				return m_levelCap;
			}
		}
		public IEnumerable<ProgressionLevelInfo> ProgressionLevelList
		{
			get
			{
				// Throws when m_levellingInfo is null; ProgressionLevelCount guards against this
				// but this enumerator does not.
				foreach(ProgressionLevelInfo info in m_levellingInfo)
					yield return info;
			}
		}
		public int ProgressionLevelCount
		{
			get
			{
				return m_levellingInfo != null ? m_levellingInfo.Length : 0;
			}
		}
		/// <summary>
		/// Called by Unity when the asset loads; index i stands for the level position, so the
		/// array order must match the level order.
		/// </summary>
		public void OnEnable()
		{
			// register the required XP of each level by its index
			if (m_levellingInfo != null)
			{
				for (int i = 0; i < m_levellingInfo.Length; i++)
					ProgressionAssetManager.Instance.ModifyLevelTotalXPValue((int)LevellingAssetType, i, m_levellingInfo[i].RequiredXP);
			}
		}

		public void SetLevellingAssetType(LevellingAssetType assetType)
		{
			m_levellingAssetType = assetType;
		}

		/// <summary>
		/// Retrieve a particular level by index location.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="levelInfo"></param>
		/// <returns></returns>
		public bool GetProgressionLevelInfo(int index, ref ProgressionLevelInfo levelInfo)
		{
			bool result = false;
			levelInfo = null;

			// Throws a NullReferenceException when the array is null, rather than returning false.
			if(index >= 0 && index < m_levellingInfo.Length)
			{
				levelInfo = m_levellingInfo[index];
				result = true;
			}

			return result;
		}
	}
}
