using TriggerProperties;
using System;
using System.Collections.Generic;
using Logging;
using talneria;
using WelreLia;
using UnityEngine;

namespace Game.Progression.Assets
{
	/// <summary>
	/// System to initialise and retrieve experience point values for different experience point sources
	/// outside of the levelling system.
	/// </summary>
	[Serializable]
	public class XPAsset : ScriptableObject
	{
		/// <summary>
		/// The type of XP that this XPAsset is capable of storing.
		/// </summary>
		[UnityEngine.SerializeField, TextField(TextFieldLineStyle.SingleLine)]
		private ProgressionXPType m_progressionXPType;

		/// <summary>
		/// Accessible list of XP values and their types
		/// </summary>
		[UnityEngine.SerializeField]
		private XPValueInfo[] m_xpValueList;
		/// <summary>
		/// XP and value info.
		/// </summary>
		private Dictionary<int, XPValueInfo> m_xpValues = null;

		public XPAsset()
		{
		}

		public ProgressionXPType ProgressionXPType { get { return m_progressionXPType; } }

		/// <summary>
		/// Returns a specific XP value
		/// </summary>
		/// <param name="xpValueTypeUid"></param>
		/// <returns></returns>
		public int GetXPValue(int xpValueTypeUid)
		{
			// Built lazily on first lookup, so edits made to m_xpValueList after that are not
			// seen.
			if(m_xpValues == null)
			{
				PopulateXPValues();
			}

			XPValueInfo valueInfo = null;
			if( m_xpValues.TryGetValue(xpValueTypeUid, out valueInfo))
			{
				return valueInfo.XPValue;
			}

			// An unknown value type is worth 0 XP.
			return 0;
		}
		
		public void SetXPType(ProgressionXPType xpType)
		{
			m_progressionXPType = xpType;

			//get the corresponding UId type
			Array uidEnumTypeArray = GetUidSectionTypeList();
			
			// Sized to the section, and duplicates are skipped without moving i, so any trailing
			// slots stay null.
			m_xpValueList = new XPValueInfo[uidEnumTypeArray.Length];
			
			int i = 0;

			
			foreach(object type in uidEnumTypeArray)
			{
				int valueTypeUid = (int)type;
				
				//check if the uid value has already been added
				bool alreadyAdded = false;
				// Scans only the filled slots, since the null check passes over the empty ones
				// after them.
				foreach(XPValueInfo valueInfo in m_xpValueList)
				{
					if(valueInfo != null && valueInfo.XPValueTypeUid == valueTypeUid)
					{
						alreadyAdded = true;
						break;
					}
				}
				
				if(!alreadyAdded)
				{
					m_xpValueList[i] = new XPValueInfo(valueTypeUid);
					i++;
				}
			}
		}

		private Array GetUidSectionTypeList()
		{
			/*
			 * Check to see if the type starts with the ProgressionXPType type so that we can removed it before its passed
			 * to the GetUidSectionType. This enables us to prefix the xp type enum with a type name to make a more readable
			 * result, e.g. XPPickup_ = turns into = ProgressionXPType.XPPickup_ and so we have to remove the ProgressionXPType element.
			 */
			string progressionXPTypeString = m_progressionXPType.ToString();
			string justEnumTypeName = "ProgressionXPType.";
			// Strips a "ProgressionXPType." prefix so the bare name is what matches a UID section.
			if (progressionXPTypeString.StartsWith(justEnumTypeName))
			{
				progressionXPTypeString = progressionXPTypeString.Substring(justEnumTypeName.Length, progressionXPTypeString.Length - justEnumTypeName.Length);
			}
			Type uidEnumType = UidUtils.GetUidSectionType(progressionXPTypeString);
			return UidUtils.GetUidSectionElements(uidEnumType);
		}

		private void PopulateXPValues()
		{
			m_xpValues = new Dictionary<int, XPValueInfo>();
			// Null slots left by SetXPType are skipped.
			foreach(XPValueInfo valueInfo in m_xpValueList)
			{
				if(valueInfo == null)
				{
					continue;
				}
				if(UidUtils.IsUidValid(valueInfo.XPValueTypeUid))
				{
					// Add throws if the serialized list holds the same type ID twice.
					m_xpValues.Add(valueInfo.XPValueTypeUid, valueInfo);
				}
				else
				{
					Logger.Error(ELogProgressionSystem.XPSystem, "The XP value asset with ID {0} was not populated successfully.", UidUtils.GetFullUidName<ProgressionXPType>(m_progressionXPType) );
				}
			}
		}
	}

	/// <summary>
	/// Stores the data on an individual XP value and the type of XP that the value represents.
	/// </summary>
	[Serializable]
	public class XPValueInfo
	{
		/// <summary>
		/// The XP value type ID.
		/// </summary>
		[UnityEngine.SerializeField]
		private int m_xpValueTypeUid;

		/// <summary>
		/// The name of the XP value type to display in the editor UI.
		/// </summary>
		[UnityEngine.SerializeField, TextField(TextFieldLineStyle.SingleLine)]
		private string m_xpValueName;

		/// <summary>
		/// The XP value
		/// </summary>
		[UnityEngine.SerializeField, NumericField(PropertyNumberLimiter.UnsignedInt)]
		private int m_xpValue;

		public XPValueInfo()
		{
			m_xpValueTypeUid = 0;
			m_xpValueName = string.Empty;
			// -1 marks an entry that was never set, unlike the UID constructors, which start at 0.
			m_xpValue = -1;
		}
		public XPValueInfo(int xpValueUid)
		{
			m_xpValueTypeUid = xpValueUid;
			m_xpValueName = UidUtils.GetUidName(xpValueUid);
			m_xpValue = 0;
		}
		public XPValueInfo(int xpValueUid, int xpValue)
		{
			m_xpValueTypeUid = xpValueUid;
			m_xpValueName = UidUtils.GetUidName(xpValueUid);
			m_xpValue = xpValue;
		}

		public int XPValueTypeUid 	{ get { return m_xpValueTypeUid; } }
		public int XPValue 			{ get { return m_xpValue; } }
		public string XPValueName 	{ get { return m_xpValueName; } }
	}
}
