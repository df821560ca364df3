/*
 * On Awake, registers uLink BitStream codecs for arrays of three enum ID types. Each array is sent
 * as an int array and rebuilt on read by converting every int back to the enum type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelreLia;
using uLink;

public class UIDStreamRegistrar : UnityEngine.MonoBehaviour
{
    private void Awake()
	{
		BitStreamCodec.Add<GameModeId[]>(DeserializeArray<GameModeId>, SerializeArray<GameModeId>);
		BitStreamCodec.Add<GameModeRulesetId[]>(DeserializeArray<GameModeRulesetId>, SerializeArray<GameModeRulesetId>);
		BitStreamCodec.Add<MapId[]>(DeserializeArray<MapId>, SerializeArray<MapId>);
	}

    private static void SerializeArray<T>(BitStream stream, object value, params object[] codecOptions) where T: struct
    {
        Type type = typeof(T);
        // The struct constraint admits any value type, so both directions check at runtime that T
        // is an enum backed by int and throw otherwise.
        if (!type.IsEnum || System.Enum.GetUnderlyingType(type) != typeof(int))
        {
            throw new ArgumentException("T must be an enumerated type with underlying type of int32");
        }
        if (value.GetType() != typeof(T[]))
        {
            throw new ArgumentException(string.Concat("The provided 'value' must be of type '", typeof(T[]), "'."));
        }
        // Each enum element is converted to its int value, so an element whose value is 3 is
        // written as 3.
        stream.Write<int[]>(Enumerable.ToArray(Enumerable.Cast<int>((T[])value)));
    }

    private static object DeserializeArray<T>(BitStream stream, params object[] codecOptions) where T : struct
    {
        Type type = typeof(T);
        if (!type.IsEnum || System.Enum.GetUnderlyingType(type) != typeof(int))
        {
            throw new ArgumentException("T must be an enumerated type with underlying type of int32");
        }
        int[] value = stream.Read<int[]>(new object[0]);
        // Ints are converted back to T without any range check, so a value with no matching enum
        // member still becomes a T.
        return ((IEnumerable<int>)value).Cast<T>().ToArray();
    }
}
