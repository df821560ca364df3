/// <summary>Closes the queue window of the social panel.</summary>
public class SocialRightCloseWindow : Cueb
{
}
