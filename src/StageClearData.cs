/// <summary>
/// Holds a stage's best score and star count, both starting at zero.
/// </summary>
public class StageClearData
{
    public int bestScore;
    public int getStars;
    public StageClearData()
    {
        bestScore = 0;
        getStars = 0;
    }
}
