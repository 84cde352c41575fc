/*
 * Maps each GladiatorAvatarColorEnum value to an avatar tint, a team colour and a team display
 * name through three independent switches. ID1 to ID10 each get explicit values. The Random value
 * and any unlisted value fall back to white, or to the name "NULL".
 */
using System;
using UnityEngine;

/// <summary>
/// Extension for colors ids
/// </summary>
public static class GladiatorAvatarColorEnum_Extension
{
	/// <summary>
	/// The caller supplies alpha. The ten tints are separate from the team colours below, and only
	/// ID1 has the same RGB in both tables.
	/// </summary>
	public static Color GetAvatarColor(this GladiatorAvatarColorEnum gladiatorAvatarColorEnum, float alpha)
	{
		switch(gladiatorAvatarColorEnum)
		{
			case GladiatorAvatarColorEnum.ID1: return new Color(0.62352943f, 0.2784314f, 0.2784314f, alpha);
            case GladiatorAvatarColorEnum.ID2: return new Color(0.62352943f, 0.2784314f, 0.41568628f, alpha);
            case GladiatorAvatarColorEnum.ID3: return new Color(0.54901963f, 0.2784314f, 0.62352943f, alpha);
            case GladiatorAvatarColorEnum.ID4: return new Color(0.41568628f, 0.2784314f, 0.62352943f, alpha);
            case GladiatorAvatarColorEnum.ID5: return new Color(0.2784314f, 0.41568628f, 0.62352943f, alpha);
            case GladiatorAvatarColorEnum.ID6: return new Color(0.2784314f, 0.62352943f, 0.54901963f, alpha);
            case GladiatorAvatarColorEnum.ID7: return new Color(0.2784314f, 0.62352943f, 0.41568628f, alpha);
            case GladiatorAvatarColorEnum.ID8: return new Color(0.2784314f, 0.62352943f, 0.2784314f, alpha);
            case GladiatorAvatarColorEnum.ID9: return new Color(0.41568628f, 0.62352943f, 0.2784314f, alpha);
            case GladiatorAvatarColorEnum.ID10: return new Color(0.54901963f, 0.62352943f, 0.2784314f, alpha);

			// Random shares the default branch, so it yields white just like an unlisted value.
			default:
			case GladiatorAvatarColorEnum.Random: return new Color(1f, 1f, 1f, alpha);

		}
	}

	/// <summary>
	/// alpha defaults to 1, so callers get an opaque team colour unless they pass one.
	/// </summary>
	public static Color GetTeamColor(this GladiatorAvatarColorEnum gladiatorAvatarColorEnum, float alpha = 1f)
	{
		switch(gladiatorAvatarColorEnum)
		{
			case GladiatorAvatarColorEnum.ID1: return new Color(0.62352943f, 0.2784314f, 0.2784314f, alpha);
			case GladiatorAvatarColorEnum.ID2: return new Color(0.9137255f, 0.11372549f, 0.7176471f, alpha);
			case GladiatorAvatarColorEnum.ID3: return new Color(0.5647059f, 0.007843138f, 0.7019608f, alpha);
			case GladiatorAvatarColorEnum.ID4: return new Color(0.22745098f, 0.34117648f, 0.5176471f, alpha);
			case GladiatorAvatarColorEnum.ID5: return new Color(0.3019608f, 0.27450982f, 0.18431373f, alpha);
			case GladiatorAvatarColorEnum.ID6: return new Color(0.2784314f, 0.62352943f, 0.2784314f, alpha);
			case GladiatorAvatarColorEnum.ID7: return new Color(0.84705883f, 0.7372549f, 0.05490196f, alpha);
			case GladiatorAvatarColorEnum.ID8: return new Color(0.83137256f, 0.3647059f, 0.050980393f, alpha);
			case GladiatorAvatarColorEnum.ID9: return new Color(0.7490196f, 0.75686276f, 0.7764706f, alpha);
			case GladiatorAvatarColorEnum.ID10: return new Color(0.21960784f, 0.23529412f, 0.24313726f, alpha);
			
			// Random and any unlisted value get white.
			default : return new Color(1f, 1f, 1f, alpha);
		}
	}

	/// <summary>
	/// These names are plain English strings, and an unlisted value returns the literal "NULL"
	/// rather than null.
	/// </summary>
	public static string GetTeamName(this GladiatorAvatarColorEnum gladiatorAvatarColorEnum)
	{
		switch(gladiatorAvatarColorEnum)
		{
			case GladiatorAvatarColorEnum.ID1: return "Red";
			case GladiatorAvatarColorEnum.ID2: return "Rose";
			case GladiatorAvatarColorEnum.ID3: return "Violet";
			case GladiatorAvatarColorEnum.ID4: return "Blue";
			case GladiatorAvatarColorEnum.ID5: return "Brown";
			case GladiatorAvatarColorEnum.ID6: return "Green";
			case GladiatorAvatarColorEnum.ID7: return "Yellow";
			case GladiatorAvatarColorEnum.ID8: return "Orange";
			case GladiatorAvatarColorEnum.ID9: return "White";
			case GladiatorAvatarColorEnum.ID10: return "Black";

			// Callers comparing names must expect the text "NULL" here, not a null reference.
			default: return "NULL";
		}
	}
}
