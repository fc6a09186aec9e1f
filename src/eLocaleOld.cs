/// <summary>
/// The locales of the old mission map. NUM_LOCALS, the count, also stands for no locale.
/// </summary>
public enum eLocaleOld
{
	FAVELA = 0,
	SWAMP,
	PRISON,
	NUM_LOCALS
}
