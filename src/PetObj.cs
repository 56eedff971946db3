/// <summary>
/// A pet the player owns.
/// </summary>
public class PetObj
{
    public PetManager.PetData petData;
    public int level;
}
