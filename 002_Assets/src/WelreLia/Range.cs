/*
 * Single value, Random; inside WelreLia, Range names this enum ahead of imported types.
 */
using UnityEngine;
using System;

namespace WelreLia
{
	public enum Range : int
	{
		Random = 816054273
	}
}
