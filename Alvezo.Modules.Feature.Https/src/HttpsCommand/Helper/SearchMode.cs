/*
 * Three lookup strategies; the default value is SearchByThumbprint.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.Helper;

public enum SearchMode
{
    SearchByThumbprint,
    SearchBySubject,
    SearchByThumbThenBySubject
}
