// Stands in for Anti-Cheat Toolkit's ObscuredInt/ObscuredLong: the value is kept xor-ed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int key, hidden;

		ObscuredInt(int value)
		{
			key = Random.Shared.Next();
			hidden = value ^ key;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt o) { return o.hidden ^ o.key; }
		public static ObscuredInt operator ++(ObscuredInt o) { return (int)o + 1; }
		public static ObscuredInt operator --(ObscuredInt o) { return (int)o - 1; }
		public override string ToString() { return ((int)this).ToString(); }
	}

	public struct ObscuredLong
	{
		readonly long key, hidden;

		ObscuredLong(long value)
		{
			key = Random.Shared.NextInt64();
			hidden = value ^ key;
		}

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong o) { return o.hidden ^ o.key; }
		public override string ToString() { return ((long)this).ToString(); }
	}
}
