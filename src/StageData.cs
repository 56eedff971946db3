/// <summary>
/// A stage's settings from Resources/StageData.txt ("stage stepLimit" rows).
/// </summary>
public class StageData
{
    public int StageNum;
    /// <summary>
    /// Moves allowed in the stage; 0 for a stage without a move limit.
    /// </summary>
    public int StepLimit;

    public void LoadStageData(int stageNum, bool reload)
    {
        StageNum = stageNum;
        foreach (var row in CapsConfig.LoadTable("StageData"))
        {
            if (int.Parse(row[0]) == stageNum)
            {
                StepLimit = int.Parse(row[1]);
            }
        }
    }
}
