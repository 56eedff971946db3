/// <summary>
/// Pet ids, parsed by PetManager from the first column of the Pets table.
/// </summary>
public enum PetEnum
{
    Pet_Rabbit = 1,
    Pet_Goat = 2
}
