/*
 * Returns Chinese when the system language is Chinese, else English.
 */
using UnityEngine;

// The device's language.
public class Language
{
	public enum LanguageId { English, Chinese }

	public static LanguageId GetLanguage()
	{
		if (Application.systemLanguage == SystemLanguage.Chinese)
			return LanguageId.Chinese;
		return LanguageId.English;
	}
}
