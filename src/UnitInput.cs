/// <summary>
/// Input handler of a unit's button (SingleUnitInput).
/// </summary>
public interface UnitInput
{
	void UIClick(GarbezaUIButton btn);
}
