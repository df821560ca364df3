/*
 * Build architecture values; PatchingUnsupported is first, so it is zero and the default.
 */
using System;

[Serializable]
public enum EBuildArchitecture
{
	PatchingUnsupported,
	x86,
	x86_64,
	Universal,
}
