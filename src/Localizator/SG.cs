using System.Globalization;
using System.Resources;

namespace Localizator
{
	// The program's texts by id in the current UI culture, from the library's own string resources
	// (SG.resx and its cultures); where they hold none for the id, the text passed in stands.
	static class SG
	{
		static readonly ResourceManager s_strings = new ResourceManager(typeof(SG));

		public static string Get(int id, string text)
		{
			return s_strings.GetString(id.ToString(CultureInfo.InvariantCulture)) ?? text;
		}
	}
}
