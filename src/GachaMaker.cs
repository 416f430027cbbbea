/// <summary>
/// GachaMaker values start at None as 0; Length is 4, the count of members before it.
/// </summary>
public enum GachaMaker
{
	None,
	Event,
	PriceDown,
	Other,
	Length
}
