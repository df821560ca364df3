/*
 * Builds resource URLs by joining the configured CDN base address and the identifier with a slash.
 * One StringBuilder per instance is cleared and reused on each call, so base B and id a.png give
 * B/a.png.
 */
using System.Text;

public class CdnUrlProvider : UrlProvider
{
	private readonly string cdnAaddress;
	private readonly StringBuilder addressBuilder;

	public CdnUrlProvider(string _cdnAaddress)
	{
		if (_cdnAaddress == null)
		{
			throw new System.ArgumentNullException("_cdnAaddress");
		}

		cdnAaddress = _cdnAaddress;
		addressBuilder = new StringBuilder();
	}

	public override string GetUrl(string _resourceIdentifier)
	{
		addressBuilder.Length = 0;
		addressBuilder.Append(cdnAaddress);
		addressBuilder.Append('/').Append(_resourceIdentifier);

		return addressBuilder.ToString();
	}
}
