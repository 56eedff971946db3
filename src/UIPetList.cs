/// <summary>
/// One owned pet: picture, level, name and skill.
/// </summary>
public class UIPetList : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }

    public void ShowPetList(PetEnum id)
    {
        // Popped up first, and the icon and labels are filled in afterwards.
        BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(this);
        var pet = PetManager.Singleton.GetPetObj(id);
        string unlockString;
        string specialString;
        PetManager.Singleton.GetPetSkillDescription(id, pet.level, out unlockString, out specialString);
        // The sprite is "User" plus the enum's number, e.g. a pet whose value is 2 gets "User2".
        GetChildComponent<UISprite>("PetIcon").spriteName = "User" + id.ToInt();
        // Reads, e.g., "Lv3  " followed by the name, with two spaces between them.
        GetChildComponent<UILabel>("PetName").text = "Lv" + pet.level + "  " + pet.petData.name;
        GetChildComponent<UILabel>("PetSkill").text = unlockString;
    }
}
