/// <summary>
/// One named field of a row the online server answers, e.g. "rank" = "3".
/// </summary>
public class FormDataEntry
{
	public string _name;
	public string _value;

	public FormDataEntry(string name, string value)
	{
		_name = name;
		_value = value;
	}
}
