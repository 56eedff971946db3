public enum Language
{
	Chinese
}
