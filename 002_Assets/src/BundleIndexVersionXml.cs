using UnityEngine;

// This class will be serialised in Xml format.
[System.Serializable]
public class BundleIndexVersionXml {
	/// <summary>
	/// Plain fields so that the class can be serialised to Xml.
	/// </summary>
	public int version;
	public int crc;
}
