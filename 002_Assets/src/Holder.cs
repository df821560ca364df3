/// <summary>
/// A mutable box that holds one value of type T in the public field val.
/// </summary>
public class Holder<T> {
	public T val;

	public Holder() {
	}
	public Holder(T value) {
		val = value;
	}
}
