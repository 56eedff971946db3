using UnityEngine;

/// <summary>
/// Riddle stages on the map (only with GameEnviroment.EnableRiddleStage): riddle n, the map
/// object "Riddle" + n, shows once stage n is passed and opens like a stage.
/// </summary>
public class RiddleManager
{
    public static RiddleManager Singleton = new RiddleManager();

    Transform m_mapArea;

    public void InitCurrentMap(Transform mapArea)
    {
        m_mapArea = mapArea;
        RefreshStages();
    }

    public void RefreshStages()
    {
        foreach (Transform child in m_mapArea)
        {
            if (child.name.StartsWith("Riddle"))
            {
                child.gameObject.SetActive(int.Parse(child.name.Substring(6)) <= LocalUser.Current.FinishedStageCount);
            }
        }
    }

    public void OnRiddleStageClick(int riddleNumber)
    {
        GlobalVars.CurAppFlow = TAppFlow.GameMode_Riddle;
        GlobalVars.CurStageNum = riddleNumber;
        LoginState.Instance.PopUpStageInfo();
    }
}
