using System;
using System.Globalization;

using UnityEngine;

using Logging;

namespace WelreLia
{
	// This class provides a list of utility methods to work with UIDs and their respective UID sections.
	public class UidUtils
	{
		/// <summary>The target a server sends with a projectile (RPC homing info), resolved to its object.</summary>
		public class ResolvedFnTu : ProjectileTargetListenerData
		{
			public ResolvedFnTu(ProjectileTargetData id) : base(id)
			{
			}
		}

		#region //constants
		/// <summary>
		/// UID layout: bits 28-31 are the group, bits 17-27 (11 bits) are the section, and bits
		/// 0-16 (17 bits, at most 131071) are the value. For example, 0x00060005 has section
		/// 0x00060000 and value 5.
		/// </summary>
		public const string UidNamespaceName = "WelreLia";

		// FLAG MASK: UID values with only this mask are considered as invalid UIDs.
		const uint UidGroupMask   = 0xF0000000;
		
		// UID SECTION MASK: This mask captures a specified section inside the UID as part of the mask.
		const uint UidSectionMask = 0x0FFE0000;
		
		// UID VALUE MASK: This mask captures the value inside the UID as part of the mask.
		const uint UidValueMask   = 0x0001FFFF;
		#endregion //constants

		public static uint ValueMask()
		{
			return UidValueMask;
		}

		//Check whether a UID is valid or not.
		public static bool IsUidValid<_e>(_e uid) where _e: struct, IConvertible
		{
			// A value above Int32.MaxValue throws an OverflowException here.
			Int32 inputUID = uid.ToInt32( System.Globalization.CultureInfo.CurrentCulture.NumberFormat );
			// Only the value bits count, so a UID holding just section or group bits, such as
			// 0x00060000, is invalid.
			bool isValid = ((inputUID & UidValueMask) != 0);
			
			return isValid;
		}

		// Check whether a data element ID is part of a given UID section or not.
		public static bool IsUidInSection<_e>(object uid)
		{
			// Enum.IsDefined throws if uid is neither the enum type, its underlying type nor a
			// string.
			return Enum.IsDefined(typeof(_e), uid);
		}

		// Get the UID section elements.
		public static _e[] GetUidSectionElements<_e>()
		{
			return (_e[])Enum.GetValues(typeof(_e));
		}

		// Get the number of elements inside a UIDsection
		public static int GetUidSectionElementCount<_e>()
		{
			_e[] uidArray = (_e[])Enum.GetValues(typeof(_e));
			return uidArray.Length;
		}

		// Get the UID section elements from the section Type.
		public static Array GetUidSectionElements(Type sectionType)
		{
			return Enum.GetValues(sectionType);
		}

		// Get the number of elements inside a UID section.
		public static int GetUidSectionElementCount(Type sectionType)
		{
			Array uidArray = GetUidSectionElements(sectionType);
			return uidArray.Length;
		}
		
		// Get the UID section value.
		public static uint GetUidSectionValue(int uid)
		{
			// The section bits are returned in place without shifting, so 0x00060005 gives
			// 0x00060000. UidSections members must hold these unshifted values for the Enum.Parse
			// calls below to find them.
			return (uint)(uid & UidSectionMask);
		}
		
		// Get an UID value from its UID section name.
		public static int GetUidValueFromName(Type mydata, string name)
		{
			// Returns 0 when the name is null, empty or cannot be parsed.
			int uidValue = 0;
			
			if (false == string.IsNullOrEmpty(name))
			{
				try
				{
					uidValue = (int)(Enum.Parse(mydata, name));
				}
				catch (Exception ex)
				{
					Logger.Error(ELogGenericSystem.UidUtils, "GetUidValue - Invalid operation.");
					
					//Logging the inner exception.
					Debug.LogException(ex);
				}
			}
			
			return uidValue;
		}
		
		// Get a UIDs full name including its section name.
		public static string GetFullUidName(int uid)
		{
            string uitName = Uid.Invalid.ToString();

            if (IsUidValid(uid) == true)
            {
                uint uidSectionValue = GetUidSectionValue(uid);
                try
                {
                    UidSections currentUidSection = (UidSections)Enum.Parse(typeof(UidSections), uidSectionValue.ToString());
                    // The section's enum type is looked up by the member's name in the UidSections
                    // namespace. Type.GetType without an assembly name only searches the calling
                    // assembly and mscorlib.
                    Type uidType = Type.GetType(currentUidSection.GetType().Namespace + '.' + currentUidSection.ToString());

                    uitName = currentUidSection.ToString();
                    uitName += ".";
                    // The whole UID, section bits included, is parsed, so section enum members
                    // must hold full UID values. If this throws, the returned name keeps the
                    // section name and dot.
                    uitName += Enum.Parse(uidType, uid.ToString()).ToString();
                }
                catch (Exception ex)
                {
                    Logger.Error(ELogGenericSystem.UidUtils, "GetFullUidName - Invalid operation.");

                    //Logging the inner exception.
                    Debug.LogException(ex);
                }
            }
			
			return uitName;
		}

		// Get a UIDs full name including its section name.
		public static string GetFullUidName<_e>(_e uid) where _e: struct, IConvertible
		{
			// This overload does not consult UidSections and uses the full name of the enum type.
			string uitName = Uid.Invalid.ToString();
			
			if (IsUidValid(uid) == true)
            {
                uitName = typeof(_e).ToString();
                uitName += ".";
                uitName += uid.ToString();
            }
			
			return uitName;
		}
		
		// Get a UID section name from its UID value.
		public static string GetUidSectionName(int uid)
		{
			string uitSectionName = Uid.Invalid.ToString();
			
			if (IsUidValid(uid) == true)
            {
                uint uidSectionValue = GetUidSectionValue(uid);
                try
                {
                    UidSections currentUidSection = (UidSections)Enum.Parse(typeof(UidSections), uidSectionValue.ToString());
                    uitSectionName = currentUidSection.ToString();
                }
                catch (Exception ex)
                {
                    Logger.Error(ELogGenericSystem.UidUtils, "GetUidSectionName - Invalid operation.");

                    //Logging the inner exception.
                    Debug.LogException(ex);
                }			
            }
			
			return uitSectionName;
		}
		
		// Get a UID name (without its section name) from its UID value.
		public static string GetUidName(int uid)
		{
			string uitName = Uid.Invalid.ToString();
			
			if (IsUidValid(uid) == true)
            {
                uint uidSectionValue = GetUidSectionValue(uid);
                try
                {
                    UidSections currentUidSection = (UidSections)Enum.Parse(typeof(UidSections), uidSectionValue.ToString());
                    Type uidType = Type.GetType(currentUidSection.GetType().Namespace + '.' + currentUidSection.ToString());

                    uitName = Enum.Parse(uidType, uid.ToString()).ToString();
                }
                catch (Exception ex)
                {
                    Logger.Error(ELogGenericSystem.UidUtils, "GetUidName - Invalid operation.");

                    //Logging the inner exception.
                    Debug.LogException(ex);
                }
            }
			
			return uitName;
		}
		
		// Get the Enum type associated with an UID section from its UID ID.
		public static Type GetUidSectionType(int uid)
		{
			Type sectionType;
			// An invalid UID gives typeof(Uid), while a failed lookup gives null.
			if (IsUidValid(uid) == false)
			{
				sectionType = typeof(Uid);
				return sectionType;
			}

			//Assume the class is in the same namespace and same assembly.
			sectionType = null;
			uint uidSectionValue = GetUidSectionValue(uid);
			try
			{
				UidSections currentUidSection = (UidSections)Enum.Parse(typeof(UidSections), uidSectionValue.ToString());
				sectionType = Type.GetType(currentUidSection.GetType().Namespace + '.' + currentUidSection.ToString());
			}
			catch (Exception ex)
			{
			    Logger.Error(ELogGenericSystem.UidUtils, "GetUidSectionType from UID - Invalid operation.");

				//Logging the inner exception.
				Debug.LogException(ex);
			}
			
			return sectionType;
		}

		// Get the Enum type associated with an UID section from its name.
		public static Type GetUidSectionType(string uidSectionName)
		{
			//Assume the class is in the same namespace and same assembly.
			Type sectionType = null;
				
			if (string.IsNullOrEmpty(uidSectionName) == false)
			{
				try
				{
					UidSections uidSection = (UidSections)Enum.Parse(typeof(UidSections), uidSectionName);
					sectionType = Type.GetType(uidSection.GetType().Namespace + '.' + uidSection.ToString());
				}
				catch (Exception ex)
				{
					Logger.Error(ELogGenericSystem.UidUtils, "GetUidSectionType from UID section name - Invalid operation.");
					
					//Logging the inner exception.
					Debug.LogException(ex);
				}
			}
			
			return sectionType;
		}
		
		// Get an UID section type based from a full UID name.
		public static Type GetUIDSectionFromFullName(string fullUIDName)
		{
			// Without a '.', the whole string is treated as the section name.
			string[] uidStringTree = fullUIDName.Split('.');
			return GetUidSectionType(uidStringTree[0]);
		}

		// Get an UID value from a fulls UID name.
		public static int GetUIDValueFromFullName<_e>(string fullUIDName) where _e : struct, IConvertible
		{
			// Only the second segment is used, and a name without a '.' throws
			// IndexOutOfRangeException.
			string[] uidStringTree = fullUIDName.Split('.');
			return UidUtils.GetUidValueFromName(typeof(_e), uidStringTree[1]);
		}
	}
}
