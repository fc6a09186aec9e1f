/// <summary>
/// Packs 32 boolean flags into one uint, with flag i stored in bit i. C# masks an int shift count
/// to its low five bits, so i = 32 reuses bit 0.
/// </summary>
public class BitField32
{
	uint m_fields;

	public BitField32()
	{
		m_fields = 0;
	}

	public void SetOn( int i )
	{
		uint mask = (uint)(1 << i);
		m_fields |= mask;
	}

	public void SetOff( int i )
	{
		uint mask = ~(uint)(1 << i);
		m_fields &= mask;
	}

	public bool IsSet( int i )
	{
		uint mask = (uint)(1 << i);
		return ( m_fields & mask ) != 0;
	}
};
