// Stand-in for the Arabic Support plug-in (ArabicSupport.ArabicFixer): the text is handed back as given (no letter
// shaping here).
namespace ArabicSupport
{
	public static class ArabicFixer
	{
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			return str;
		}
	}
}
