using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Achievements: "Archivement id kind target" rows of CapsConfig.txt, kind Stage (stages
/// passed) or Pet (pets owned). Claimed ids are kept in DB "ArchivementRewarded".
/// </summary>
public class ArchivementManager
{
    static ArchivementManager m_instance;

    public int CanGetRewardAchivementCount;

    List<string[]> m_archivements = CapsConfig.LoadTable("CapsConfig").FindAll(r => r[0] == "Archivement");

    public static ArchivementManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ArchivementManager();
                m_instance.RefreshArchivement();
            }
            return m_instance;
        }
    }

    public void RefreshArchivement()
    {
        string[] rewarded = DB.GetStringArray("ArchivementRewarded", ',');
        CanGetRewardAchivementCount = m_archivements.Count(r => !rewarded.Contains(r[1])
            && (r[2] == "Stage" ? LocalUser.Current.FinishedStageCount : PetManager.Singleton.MyPets.Count) >= int.Parse(r[3]));
    }
}
