public enum SkinName
{
	Default
}
