// SKELETON
public class DonationRewardData
{
}
