using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Pets (shop clerks) from Resources/Pets.txt; the owned ones are kept in DB "MyPets" as
/// "id,level,id,level" and pet points in "PetPoint".
/// </summary>
public class PetManager
{
    public class PetData
    {
        public PetEnum id;
        public string name;
        public int type;
        /// <summary>
        /// Reaching this stage unlocks the pet; 9999 for pets not unlocked by stages.
        /// </summary>
        public int openStage;
        /// <summary>
        /// Skill text; {0} is the pet's level.
        /// </summary>
        public string skill;
        public string special;
    }

    static PetManager m_singleton;

    public List<PetData> PetsList = new List<PetData>();
    public Dictionary<PetEnum, PetObj> MyPets = new Dictionary<PetEnum, PetObj>();

    public static PetManager Singleton
    {
        get
        {
            if (m_singleton == null)
            {
                m_singleton = new PetManager();
            }
            return m_singleton;
        }
    }

    PetManager()
    {
        foreach (var row in CapsConfig.LoadTable("Pets"))
        {
            PetsList.Add(new PetData { id = (PetEnum)int.Parse(row[0]), name = row[1], type = int.Parse(row[2]), openStage = int.Parse(row[3]), skill = row[4], special = row[5] });
        }
    }

    public void Load()
    {
        MyPets.Clear();
        int[] pets = DB.GetString("MyPets", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        for (int i = 0; i + 1 < pets.Length; i += 2)
        {
            PetData data = GetPetData((PetEnum)pets[i]);
            MyPets[data.id] = new PetObj { petData = data, level = pets[i + 1] };
        }
    }

    public PetData GetPetData(PetEnum id)
    {
        return PetsList.FirstOrDefault(p => p.id == id);
    }

    public PetObj GetPetObj(PetEnum id)
    {
        PetObj pet;
        MyPets.TryGetValue(id, out pet);
        return pet;
    }

    /// <summary>
    /// Gives the player the first pet whose open stage has been reached and that is not owned
    /// yet, at level 1; null when there is none.
    /// </summary>
    public PetObj UnlockNormalPet()
    {
        PetData data = PetsList.FirstOrDefault(p => p.openStage != 9999 && p.openStage <= LocalUser.Current.StageAvailableCount && !MyPets.ContainsKey(p.id));
        if (data == null)
        {
            return null;
        }
        PetObj pet = new PetObj { petData = data, level = 1 };
        MyPets.Add(data.id, pet);
        DB.SetString("MyPets", string.Join(",", MyPets.Values.Select(p => (int)p.petData.id + "," + p.level)));
        return pet;
    }

    public void GetPetSkillDescription(PetEnum id, out string unlockString, out string specialString)
    {
        PetObj pet = GetPetObj(id);
        GetPetSkillDescription(id, pet == null ? 1 : pet.level, out unlockString, out specialString);
    }

    public void GetPetSkillDescription(PetEnum id, int level, out string unlockString, out string specialString)
    {
        PetData data = GetPetData(id);
        unlockString = string.Format(data.skill, level);
        specialString = data.special;
    }

    public void AddPetPoint(int count)
    {
        DB.SetInt("PetPoint", DB.GetInt("PetPoint", 0) + count);
    }
}
