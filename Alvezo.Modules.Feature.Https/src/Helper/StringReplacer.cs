/*
 * Replaces each {machinename} placeholder, in any letter case, with Environment.MachineName.
 */
namespace Alvezo.Modules.Feature.Https.Helper;

internal class StringReplacer
{
	public static string ReplaceKnownStrings(string input)
	{
		var result = input;
		result = result.Replace("{machinename}", Environment.MachineName, StringComparison.InvariantCultureIgnoreCase);
		return result;
	}
}
