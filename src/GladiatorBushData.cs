/// <summary>
/// An entry of Bush.hiddenGladiators: a gladiator standing in a bush.
/// </summary>
public class GladiatorBushData
{
	public Gladiator gladiator;
}
