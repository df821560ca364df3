/// <summary>
/// Base for strategies that map a resource identifier to a URL.
/// </summary>
public abstract class UrlProvider
{
	public abstract string GetUrl(string _resourceIdentifier);
}
