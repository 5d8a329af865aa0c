/*
 * Stores an int in a 12-byte buffer so its plain bits do not sit in one fixed place. Bits 0 to 15
 * are moved by a shuffled bit map. The four resulting bytes are XORed with masks and written to
 * slots picked by a shuffled byte map, and the masks are kept in m_rBytes. Scramble decodes the
 * value, refills the buffer with random bytes, reshuffles both maps and encodes again. The
 * mutators, operators, comparisons, Equals and ToString all call it, so even reads change the
 * stored bytes. Serialize and TryDeserialize carry the buffer, maps and masks as one compact
 * base64 string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// xor, shufle each time that is used, values are stored bit by bit
public class ScrambledInt
{
	private const int				k_bufferSize = 12; // xor, shufle each time that is used, values are stored bit by bit
    private byte[]                  m_bytes;
	/// <summary>
	/// Only entries 0 to 3 are read, as indexes into m_bytes. Scramble reshuffles the list, so the
	/// slots in use move around the buffer.
	/// </summary>
	private List<byte>				m_byteMapping;
	/// <summary>
	/// Target bit positions for value bits 0 to 15; bits 16 to 31 are never remapped. SetValue and
	/// GetValue must see the same list, so it may only change between a decode and a re-encode, as
	/// in Scramble, or in Deserialize.
	/// </summary>
	private List<byte>				m_bitMapping;
	private byte[]					m_bytesTmp;
	/// <summary>
	/// Each mask is the byte that sat in the target slot before SetValue overwrote it, so after
	/// Scramble the masks are random bytes.
	/// </summary>
	private byte[]					m_rBytes;
	private Random					m_random;
	//Prevents identical prng seeds in different instances
	private static int				m_seedOffset = 0;

	//
	//
	//
	public ScrambledInt(int value)
	{
		// Two instances built in the same millisecond still get different seeds. At millisecond
		// 250 with offset 3 the seed is 253, and the next instance gets 254. The offset restarts
		// at 0 once it reaches 1000.
		int seed = DateTime.UtcNow.Millisecond + m_seedOffset++;
		if (m_seedOffset >= 1000)
		{
			m_seedOffset = 0;
		}

        m_bytes = new byte[k_bufferSize];
        m_bytesTmp = new byte[4];
        m_rBytes = new byte[4];
        m_random = new Random(seed);

		m_byteMapping = new List<byte>();
		m_bitMapping = new List<byte>();
		// Both maps must be filled before SetValue, which indexes into them.
		m_byteMapping.LinearFill(k_bufferSize);
		m_bitMapping.LinearFill(16);

		SetValue(value);
		Scramble();
	}

	//
	//
	//
	public string ValueBase64
	{
		get
		{
			return Convert.ToBase64String(m_bytes);
		}
	}

	//
	//
	//
	public string MappingBase64
	{
		get
		{
			// The result is three comma-separated parts: the packed byte map, the packed bit map
			// and the four masks. Deserialize splits on the same commas.
			var result = Convert.ToBase64String(m_byteMapping.ToArray().Pack());
			result += ',' + Convert.ToBase64String(m_bitMapping.ToArray().Pack());
			result += ',' + Convert.ToBase64String(m_rBytes);

			return result;
		}
	}

	/// <summary>
	/// The value is decoded first, because refilling m_bytes and reshuffling destroy the old
	/// layout. SetValue then takes the fresh random bytes in the target slots as its new masks.
	/// </summary>
	public void Scramble()
	{
		var tmpValue = GetValue();
		m_random.NextBytes(m_bytes);
		m_byteMapping.Shuffle(m_random);
		m_bitMapping.Shuffle(m_random);
		SetValue(tmpValue);
	}
	/// <summary>
	/// Reads the value without reshuffling, unlike the operators and comparisons.
	/// </summary>
	public int GetUnsafeValue()
	{
		return this.GetValue();
	}

	//Compact form, without the base64 padding chars of the mappings
	public string Serialize()
	{
		string result = null;

		var mappings = MappingBase64.Split(',');
		if (mappings.Length >= 3)
		{
			var valueBase64 = ValueBase64;
			// remove padding chars
			var byteMapping = mappings[0];
			// Drops one trailing char of the bit map and two of the masks, treating them as base64
			// padding; TryDeserialize adds '=' and '==' back. The parts are joined with no
			// separator, so they are found again by fixed lengths of 16, 8, 11 and 6 chars.
			var bitMapping = mappings[1].Substring(0, mappings[1].Length - 1);
			var rBytes = mappings[2].Substring(0, mappings[2].Length - 2);

			result = String.Format("{0}{1}{2}{3}", valueBase64,byteMapping,bitMapping,rBytes);
		}

		return result;
	}

	public bool TryDeserialize(string base64)
	{
		if (String.IsNullOrEmpty(base64))
		{
			return false;
		}
		// A 35-char string holds the value, byte map and bit map with no masks. Longer input is
		// read as the 41-char form, with the masks at offset 35.
		if (base64.Length >= 35)
		{
			var chunks = new string[4];
			chunks[0] = base64.Substring(0, 16);//valueBase64
			chunks[1] = base64.Substring(16, 8);//byteMapping;
			chunks[2] = base64.Substring(24, 11);//bitMapping;

			var valueBase64 = chunks[0];
			string mappingBase64 = null;
			if (base64.Length > 35)
			{
				chunks[3] = base64.Substring(35, 6);//rBytes;

				mappingBase64 = String.Format("{0},{1}{2},{3}{4}", chunks[1], chunks[2], '=', chunks[3], "==");
			}
			else
			{
				// Without a mask part, Deserialize zeroes the masks, so the buffer bytes are read
				// as the encoded value directly.
				mappingBase64 = String.Format("{0},{1}{2}", chunks[1], chunks[2], '=');
			}

			if (!String.IsNullOrEmpty(valueBase64))
			{
				try
				{
					// Exceptions from base64 decoding become false. By then m_bytes or the maps
					// may already have been replaced.
					this.Deserialize(valueBase64, mappingBase64);
				}
				catch
				{ 
                   return false;
                }
			}
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }
    public void Deserialize(string valueBase64, string mappingBase64)
	{
		m_bytes = Convert.FromBase64String(valueBase64);

		string[] mappings = mappingBase64.Split(',');
		m_byteMapping = Convert.FromBase64String(mappings[0]).Unpack().ToList();
		m_bitMapping = Convert.FromBase64String(mappings[1]).Unpack().ToList();

		if (mappings.Length > 2)
		{
			m_rBytes = Convert.FromBase64String(mappings[2]);
		}
		else
		{
			// Zeroed in place. A zero mask leaves each buffer byte unchanged under XOR.
			m_rBytes[0] = 0;
			m_rBytes[1] = 0;
			m_rBytes[2] = 0;
			m_rBytes[3] = 0;
		}
	}

	public static ScrambledInt AssignOrCreate(ScrambledInt target, int source)
	{
		if (target == null)
		{
			target = new ScrambledInt(source);
		}
		else
		{
			target.Assign(source);
		}

		return target;
	}

    /// <summary>
    /// A null source counts as 0. Only the source's value is taken; the target keeps its own buffer
    /// and maps.
    /// </summary>
    public static ScrambledInt AssignOrCreate(ScrambledInt target, ScrambledInt source)
	{
		if (source == null)
		{
			return AssignOrCreate(target, 0);
		}

		if (target == null)
		{
			target = new ScrambledInt(source.GetUnsafeValue());
		}
		else
		{
			target.Assign(source.GetUnsafeValue());
		}

		return target;
	}

    public void Assign(int value)
	{
		SetValue(value);
		Scramble();
	}


    public void Assign(ScrambledInt value)
	{
		if (value != null)
		{
			SetValue(value.GetUnsafeValue());
		}
		else
		{
			SetValue(0);
		}
		Scramble();
	}

	public void Add(int a)
	{
		SetValue(GetValue() + a);
		Scramble();
	}

	public void Subtract(int a)
	{
		SetValue(GetValue() - a);
		Scramble();
	}

	public void SubtractThis(int a)
	{
		SetValue(a - GetValue());
		Scramble();
	}

	public void Multiply(int a)
	{
		SetValue(GetValue() * a);
		Scramble();
	}

	/// <summary>
	/// GetValue() / a runs before SetValue, so an a of 0 throws DivideByZeroException and leaves
	/// the value unchanged.
	/// </summary>
	public void DivideBy(int a)
	{
		SetValue(GetValue() / a);
		Scramble();
	}

	public void DivideByThis(int a)
	{
		// Throws DivideByZeroException when the stored value is 0, before anything is written.
		SetValue(a / GetValue());
		Scramble();
	}

	//
	//
	//
	private void SetValue(int value)
	{
		int mappingResult = 0;
		// Example: value 5 sets bits 0 and 2. With m_bitMapping[0] = 7 and m_bitMapping[2] = 3,
		// mappingResult is 136. Bits 16 to 31, including the sign bit, keep their positions.
		for (int index = 0; index < 32; ++index)
		{
			if ((value & (1 << index)) != 0)
			{
				byte targetIndex = (index >= 16) ? (byte)index : m_bitMapping[index];
				mappingResult |= (1 << targetIndex);
			}
		}

		mappingResult.GetBytes(ref m_bytesTmp);

		// Each of the four bytes lands in slot m_byteMapping[i], XORed with the byte already
		// there, and that old byte is kept as the mask.
		for (int index = 0; index < 4; ++index)
		{
			byte src = m_bytesTmp[index];
			byte dst = m_bytes[m_byteMapping[index]];
			m_rBytes[index] = dst;
			m_bytes[m_byteMapping[index]] = (byte)(src ^ dst);
		}
	}

	//
	//
	//
	private int GetValue()
	{
		// Undoes SetValue in reverse: it XORs each mapped slot with its mask, then moves bit
		// m_bitMapping[i] back to bit i.
		for (int index = 0; index < 4; ++index)
		{
			byte mask = m_rBytes[index];
			m_bytesTmp[index] = (byte)(m_bytes[m_byteMapping[index]] ^ mask);
		}

		int mappingResult = BitConverter.ToInt32(m_bytesTmp, 0);
		int result = 0;
		for (int index = 0; index < 32; ++index)
		{
			byte targetIndex = (index >= 16) ? (byte)index : m_bitMapping[index];
			if ((mappingResult & (1 << targetIndex)) != 0)
			{
				result |= (1 << index);
			}
		}

		return result;
	}

	//
	//
	//
	public static implicit operator ScrambledInt(int a)
	{
		return new ScrambledInt(a);
	}

	//
	//
	//
	public static ScrambledInt operator +(ScrambledInt a, int b)
	{
		// The operand is reshuffled but keeps its value. The result is a new instance with its own
		// seed and maps.
		a.Scramble();
		return new ScrambledInt(a.GetValue() + b);
	}

	//
	//
	//
	public static ScrambledInt operator +(int a, ScrambledInt b)
	{
		b.Scramble();
		return new ScrambledInt(a + b.GetValue());
	}

	//
	//
	//
	public static ScrambledInt operator -(ScrambledInt a, int b)
	{
		a.Scramble();
		return new ScrambledInt(a.GetValue() - b);
	}

	//
	//
	//
	public static ScrambledInt operator -(int a, ScrambledInt b)
	{
		b.Scramble();
		return new ScrambledInt(a - b.GetValue());
	}

	//
	//
	//
	public static ScrambledInt operator *(ScrambledInt a, int b)
	{
		a.Scramble();
		return new ScrambledInt(a.GetValue() * b);
	}

	//
	//
	//
	public static ScrambledInt operator *(int a, ScrambledInt b)
	{
		b.Scramble();
		return new ScrambledInt(a * b.GetValue());
	}

	//
	//
	//
	public static ScrambledInt operator /(ScrambledInt a, int b)
	{
		a.Scramble();
		return new ScrambledInt(a.GetValue() / b);
	}

	//
	//
	//
	public static ScrambledInt operator /(int a, ScrambledInt b)
	{
		// Unlike the other operators, a null b gives null here instead of a division.
		if (b == null)
		{
			return null;
		}

		b.Scramble();
		return new ScrambledInt(a / b.GetValue());
	}

	//
	//
	//
	public static bool operator ==(ScrambledInt a, int b)
	{
		// Comparisons also reshuffle the operand, so a read changes the stored bytes and masks but
		// not the value.
		a.Scramble();
		return a.GetValue() == b;
	}

	//
	//
	//
	public static bool operator ==(int a, ScrambledInt b)
	{
		b.Scramble();
		return a == b.GetValue();
	}

	//
	//
	//
	public static bool operator !=(ScrambledInt a, int b)
	{
		a.Scramble();
		return !(a.GetValue() == b);
	}

	//
	//
	//
	public static bool operator !=(int a, ScrambledInt b)
	{
		b.Scramble();
		return !(a == b.GetValue());
	}

	//
	//
	//
	public static bool operator <(ScrambledInt a, int b)
	{
		a.Scramble();
		return a.GetValue() < b;
	}

	//
	//
	//
	public static bool operator <(int a, ScrambledInt b)
	{
		b.Scramble();
		return a < b.GetValue();
	}

	//
	//
	//
	public static bool operator >(ScrambledInt a, int b)
	{
		a.Scramble();
		return a.GetValue() > b;
	}

	//
	//
	//
	public static bool operator >(int a, ScrambledInt b)
	{
		b.Scramble();
		return a > b.GetValue();
	}

	//
	//
	//
	public static bool operator <=(ScrambledInt a, int b)
	{
		a.Scramble();
		return a.GetValue() <= b;
	}

	//
	//
	//
	public static bool operator <=(int a, ScrambledInt b)
	{
		b.Scramble();
		return a <= b.GetValue();
	}

	//
	//
	//
	public static bool operator >=(ScrambledInt a, int b)
	{
		a.Scramble();
		return a.GetValue() >= b;
	}

	//
	//
	//
	public static bool operator >=(int a, ScrambledInt b)
	{
		b.Scramble();
		return a >= b.GetValue();
	}

	//
	//
	//
	public override bool Equals(object obj)
	{
		this.Scramble();
		if (obj.GetType() == typeof(System.Int32))
		{
			return this.GetValue() == (int)obj;
		}
		if (obj.GetType() == typeof(ScrambledInt))
		{
			var rhs = (ScrambledInt)obj;
			rhs.Scramble();
			return this.GetValue() == rhs.GetValue();
		}
		return base.Equals(obj);
	}

	//
	//
	//
	public override string ToString()
	{
		this.Scramble();

		return String.Format("{0}", this.GetValue().ToString());
	}
	//
	//
	//
	public override int GetHashCode()
	{
		// Built from the current encoded bytes and maps, which change on every Scramble.
		return (ValueBase64 + MappingBase64).GetHashCode();
	}
}
