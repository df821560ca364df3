using UnityEngine;
using System;
using System.Globalization;
using Logging;

namespace CoreUtils
{
	public class EnumerationUtils
	{

		/// <summary>
		/// Convert a string representing a hex number into an integer.
		/// </summary>
		/// <param name="hex"></param>
		public static int HexToInt(string hex)
		{
			int iRet = -1;

			// TrimStart removes every leading '0' and 'x', so "0x00000000" would become empty and
			// Parse would throw. Other zero forms such as "0x0" also trim to empty and yield zero.
			if (hex == "0x00000000")
			{
				iRet = 0;	
			}
			else
			{
				// Combine NumberStyles from the bitwise flags. Parse 0x
				string trimmed = hex.TrimStart(new Char[] { '0', 'x' });
				iRet = trimmed.Length == 0 ? 0 : Int32.Parse(trimmed, (NumberStyles.AllowHexSpecifier | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite));
			}
	
			return iRet;
		}

		public static string IntToHex(int value)
		{
			// "x8" already pads to eight digits. Negative values print as two's complement, so -1
			// gives "0xffffffff".
			return "0x" + value.ToString("x8").PadLeft(8, '0');
		}

		public static string IntToHex<_e>(_e value) where _e: struct, IConvertible
		{
			Int32 newValue = value.ToInt32( System.Globalization.CultureInfo.CurrentCulture.NumberFormat );
			return "0x" + newValue.ToString("x8").PadLeft(8, '0');
		}

		// Check whether an enum element is part of an enum type.
		public static bool IsElementInEnum<_e>(object enumElement)
		{
			return Enum.IsDefined(typeof(_e), enumElement);
		}

		// Get the element of an enum type.
		public static _e[] GetEnumElements<_e>()
		{
			return (_e[])Enum.GetValues(typeof(_e));
		}

		// Get the element of an enum type.
		public static Array GetEnumElements( System.Type enumType )
		{
			return Enum.GetValues( enumType );
		}
		

		// Get the number of elements inside a enum type
		public static int GetEnumElementCount<_e>()
		{
			_e[] enumArray = (_e[])Enum.GetValues(typeof(_e));
			return enumArray.Length;
		}
		
		// Get the number of elements inside an enum type
		public static int GetEnumElementCount(Type enumType)
		{
			Array enumArray = Enum.GetValues(enumType);
			return enumArray.Length;
		}
		
		// Get the value of an enum element by its name.
		public static bool GetEnumElementValueFromName( System.Type enumType, string name, out int enumElementValue )
		{
			bool bRet = false;
			enumElementValue = 0;
			
			if ( !string.IsNullOrEmpty( name ) )
			{
				try
				{
					enumElementValue = (int)( Enum.Parse( enumType, name ) );
					
					bRet = true;
				}
				catch ( Exception ex )
				{
					Logger.Error(ELogGenericSystem.UsefulUtils, "GetEnumElementValueFromName - Invalid operation.");
					
					//Logging the inner exception.
					Debug.LogException( ex );
					
					throw ex;
				}
			}
			else
			{
				Logger.Error(ELogGenericSystem.UsefulUtils, "GetEnumElementValueFromName - Invalid operation, enum element name is null or empty");
			}
			
			return bRet;
		}
		
		/// <summary>
		/// The first member whose lower-cased name matches wins, using the current culture. An
		/// unknown name returns false instead of throwing.
		/// </summary>
		public static bool GetEnumElementValueFromNameCaseInsensitive( System.Type enumType, string name, out int enumElementValue )
		{
			bool bRet = false;
			enumElementValue = 0;
			
			if ( !string.IsNullOrEmpty( name ) )
			{
				// intelligently find the enumeration matching the name in a case insensitive way
				string strIgnoringCaseValue = string.Empty;
				string strNameToLower = name.ToLower();
				
				Array enumElements = EnumerationUtils.GetEnumElements( enumType );
				foreach ( object element in enumElements )
				{
					string strElement = element.ToString();
					if ( strElement.ToLower() == strNameToLower )
					{
						strIgnoringCaseValue = strElement;
						break;
					}
				}
				
				// if the name was a case insensitive match, use it
				if ( !string.IsNullOrEmpty( strIgnoringCaseValue ) )
				{
					try
					{
						// The exact member name is parsed here, so only the cast to int can fail.
						enumElementValue = (int)( Enum.Parse( enumType, strIgnoringCaseValue ) );
					
						bRet = true;
					}
					catch ( Exception ex )
					{
						Logger.Error(ELogGenericSystem.UsefulUtils, "GetEnumElementValueFromCaseInsensitiveName - Invalid operation.");

						//Logging the inner exception.
						Debug.LogException( ex );

						throw ex;
					}
				}
				else
				{
                    Logger.ErrorFormat(ELogGenericSystem.UsefulUtils, "GetEnumElementValueFromCaseInsensitiveName - Invalid operation: The enum element name '{0}' was not recognised as part of the enumeration '{1}'.", name, enumType.ToString());
				}
			}
			else
			{
				Logger.ErrorFormat(ELogGenericSystem.UsefulUtils, "GetEnumElementValueFromName - Invalid operation, enum element name is null or empty");
			}
			
			return bRet;
		}

		// Get the full name of an enum element from its type and value.
		public static string GetFullEnumElementName<_e>(_e enumElementValue) where _e: struct, IConvertible
		{
			string enumElementFullName = string.Empty;
			
			enumElementFullName = typeof(_e).ToString();
			enumElementFullName += ".";
			enumElementFullName += enumElementValue.ToString();
			
			return enumElementFullName;
		}


		// Get the full name of an enum element from its type and value.
		public static string GetFullEnumElementName(System.Type enumType, int enumElementValue)
		{
			string enumElementFullName = string.Empty;
			
			try
			{
				// Enum.Parse accepts any numeric string, so a value that is not defined yields its
				// digits instead of throwing.
				string enumElementName = Enum.Parse(enumType, enumElementValue.ToString()).ToString();
				
				enumElementFullName = enumType.ToString();
				enumElementFullName += ".";
				enumElementFullName += enumElementName;				
			}
			catch (Exception ex)
			{
                Logger.ErrorFormat(ELogGenericSystem.UsefulUtils, "UtilsTU.GetFullEnumElementName - Invalid operation.\nEnum element type: {0}\nEnum element value: {1}", enumType.ToString(), EnumerationUtils.IntToHex(enumElementValue));

				//Logging the inner exception.
				Debug.LogException(ex);
                throw ex;
			}
			
			return enumElementFullName;
		}
		
		// Get a flag enum with all its elements combined.
		public static void GetCombinedFlagEnumElements<_e>(ref _e flagEnum) where _e: struct, IConvertible
		{
			// ORs all members together, so 1, 2 and 4 combine to 7. The result need not be a named
			// member.
			_e[] enumElements = EnumerationUtils.GetEnumElements<_e>();
			int combinedFlagValue = 0;
			
			foreach (_e element in enumElements)
			{
				combinedFlagValue |= element.ToInt32( System.Globalization.CultureInfo.CurrentCulture.NumberFormat );
			}
			
			try
			{
				flagEnum = (_e)Enum.Parse(typeof(_e), combinedFlagValue.ToString());
			}
			catch (Exception ex)
			{
				Logger.Error(ELogGenericSystem.UsefulUtils, "GetCombinedFlagEnumElements - Invalid operation.");

				//Logging the inner exception.
				Debug.LogException( ex );
                throw ex;
			}
		}
		
		public static System.Type GetEnumType( string enumNamespace, string enumType )
		{
			System.Type enumerationType = null;
			if ( string.IsNullOrEmpty ( enumNamespace ) )
			{
				throw new ApplicationException ("Failed to retrieve the type of an enumeration because the namespace supplied is null or empty.");
			}
			if ( string.IsNullOrEmpty ( enumType ) )
			{
				string strError = string.Format ("Failed to retrieve the type of an enumeration because the enumeration name supplied is null or empty." +
					"Enumeration namespace supplied: '{0}'", enumNamespace );
				throw new ApplicationException ( strError );
			}

			try
			{
				// A name that already begins with the namespace is used as it stands, for example
				// "A.B" with namespace "A". This is only a prefix test.
				if ( enumType.StartsWith( enumNamespace ) )
				{
					enumerationType = System.Type.GetType ( enumType );
				}
				else
				{
					enumerationType = System.Type.GetType ( enumNamespace + "." + enumType );
				}
			}
			catch ( Exception e )
			{
				Logger.ErrorFormat(ELogGenericSystem.UsefulUtils, "UtilsTU.GetEnumType - Invalid operation.\n" +
				                                                "Enumeration namespace: '{0}'\n" +
				                                                "Enumeration name: '{1}'", enumNamespace, enumType);
				Debug.LogException ( e );
				throw e;
			}
			
			// Type.GetType returns null for unknown names, and that is turned into an
			// ApplicationException here.
			if ( enumerationType == null )
			{
				string strError = string.Format ("Unable to resolve the enumeration type for '{0}.{1}'.", enumNamespace, enumType );
				throw new ApplicationException ( strError );
			}
			
			return enumerationType;
		}

	}
}
