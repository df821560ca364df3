/// <summary>
/// A type with no value, for iterators that only step and never yield a result
/// (AudioManager's loader is an IEnumerator&lt;Void&gt;).
/// </summary>
public struct Void
{
}
