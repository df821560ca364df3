// SKELETON
public class TransformerFaction
{
}
