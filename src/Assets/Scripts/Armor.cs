using UnityEngine;

// An outfit part: hat, upper or pants.
public class Armor : Equipment
{
	public enum Category { Hat, Upper, Pants }
	public static string[] categoryStr = new string[3] { "hat", "upper", "pants" };

	public string m_name;
	public int m_style;
	public Category m_category;
}
