/// <summary>The player's state as the sensor triggers see it.</summary>
public class PlayerStateInfo
{
}
