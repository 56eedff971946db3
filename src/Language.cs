/// <summary>
/// Has no named members, so a value of it is only a cast integer.
/// </summary>
public enum Language
{
}
