/// <summary>
/// URL provider that returns the resource identifier unchanged, with no base address.
/// </summary>
public class DirectUrlProvider : UrlProvider
{
	public DirectUrlProvider()
	{
	}

	public override string GetUrl(string _resourceIdentifier)
	{
		return _resourceIdentifier;
	}
}
