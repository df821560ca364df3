/// <summary>A resolved item uid (the value UidUtils hands out for an id).</summary>
public struct FnTu
{
    public int value;

    public FnTu(int value)
    {
        this.value = value;
    }

    public static implicit operator int(FnTu id)
    {
        return id.value;
    }
}
