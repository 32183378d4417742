/// <summary>
/// Wraps one PlayerScore as a scroll-list item. The parameterless form leaves data null and is used
/// for blank filler rows.
/// </summary>
public class RankingDataItem : ItemDataBase
{
    public PlayerScore data;

    public RankingDataItem(PlayerScore playerScore)
    {
        data = playerScore;
    }

    public RankingDataItem()
    {
    }
}
