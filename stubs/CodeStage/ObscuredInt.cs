// Stands in for the CodeStage Anti-Cheat Toolkit's ObscuredInt: an int kept in memory masked with a key of
// its own; default(ObscuredInt) reads 0.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		static int _keySeed = 444444;

		int _key;
		int _hiddenValue;

		ObscuredInt(int value)
		{
			unchecked
			{
				_keySeed = _keySeed * 1103515245 + 12345;
			}
			_key = _keySeed;
			_hiddenValue = value ^ _key;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value._hiddenValue ^ value._key;
		}

		public override string ToString()
		{
			return ((int)this).ToString();
		}
	}
}
