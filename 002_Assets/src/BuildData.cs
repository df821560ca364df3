/*
 * Holds build identification values in a Unity asset and joins them into dot-separated strings.
 * The architecture is stored as a serialized string and converted to and from the
 * EBuildArchitecture enum on every access, so an unrecognised stored name reads back as null
 * instead of failing.
 */
using System;
using UnityEngine;
public class BuildData : ScriptableObject
{
	public int BuildRevision;

	public string BuildDesc = string.Empty;

	public string BuildMachine = string.Empty;

	public string BuildDate = "1/1/1";

	public string BuildTime = "0:0";

	public string BuildBranch = string.Empty;

	[SerializeField]
	private string _buildArchitecture = string.Empty;

	public EBuildArchitecture? BuildArchitecture
	{
		get
		{
			EBuildArchitecture? result = null;
			// IsDefined checks the exact stored name first, so Enum.Parse never throws. An empty
			// or unknown string yields null.
			if (Enum.IsDefined(typeof(EBuildArchitecture), this._buildArchitecture))
			{
				result = new EBuildArchitecture?((EBuildArchitecture)Enum.Parse(typeof(EBuildArchitecture), this._buildArchitecture));
			}
			return result;
		}
		set
		{
			// Null is rejected because it has no enum name to store.
			if (!value.HasValue)
			{
				throw new ArgumentNullException();
			}
			this._buildArchitecture = value.ToString();
		}
	}

	public string GetDateTime()
	{
		return this.BuildDate + "." + this.BuildTime;
	}

	public string GetNumDesc()
	{
		return string.Concat(new object[]
		{
			this.BuildBranch,
			".",
			this.BuildRevision,
			".",
			this.BuildDesc
		});
	}

	public string GetNumDescName()
	{
		return string.Concat(new object[]
		{
			this.BuildBranch,
			".",
			this.BuildRevision,
			".",
			this.BuildDesc,
			".",
			this.BuildMachine
		});
	}

	public string GetNumDescNameDate()
	{
		return string.Concat(new object[]
		{
			this.BuildBranch,
			".",
			this.BuildRevision,
			".",
			this.BuildDesc,
			".",
			this.BuildMachine,
			".",
			this.BuildDate
		});
	}

	public string GetNumDescNameTime()
	{
		return string.Concat(new object[]
		{
			this.BuildBranch,
			".",
			this.BuildRevision,
			".",
			this.BuildDesc,
			".",
			this.BuildMachine,
			".",
			this.BuildTime
		});
	}

	/// <summary>
	/// Unlike the other Get methods, this one leaves out BuildBranch and starts at the revision.
	/// With the defaults it gives e.g. "0...1/1/1.0:0".
	/// </summary>
	public string GetNumDescNameDateTime()
	{
		return string.Concat(new object[]
		{
			this.BuildRevision,
			".",
			this.BuildDesc,
			".",
			this.BuildMachine,
			".",
			this.BuildDate,
			".",
			this.BuildTime
		});
	}
}
