using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One balance of the player. The saved value is the balance, so every change is kept at once.
/// </summary>
public class Currency
{
	private const string SAVE_KEY = "Currency_";

	public Currencies _type;

	public Currency(Currencies type)
	{
		_type = type;
	}

	public int _displayValue
	{
		get { return ObscuredPrefs.GetInt(SAVE_KEY + _type, 0); }
	}

	public void AddToCurrency(int amount)
	{
		ObscuredPrefs.SetInt(SAVE_KEY + _type, _displayValue + amount);
	}

	/// <summary>
	/// All or nothing: false, and no change, when the balance is below the amount.
	/// </summary>
	public bool SubtractFromCurrency(int amount)
	{
		int balance = _displayValue;
		if (balance < amount)
		{
			return false;
		}
		ObscuredPrefs.SetInt(SAVE_KEY + _type, balance - amount);
		return true;
	}
}
