namespace CrimeLab.i18n
{
	/// <summary>
	/// The languages the game ships in, each named by the locale code of its string table (Localisation/Strings.{code}.json).
	/// </summary>
	public enum Locale
	{
		en,
		fr,
	}
}
