/// <summary>
/// The kind of place a globe location is. The values index the first dimension of LocaleHelper's
/// scene table, so their order matches it: city, factory, slum, swamp, prison.
/// </summary>
public enum eLocale
{
	CITY = 0,
	FACTORY,
	SLUM,
	SWAMP,
	PRISON
}
