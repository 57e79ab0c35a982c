/*
 * None aliases Invalid at value 0, so default(WriteMode) is Invalid.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.Helper;

public enum WriteMode
{
    Invalid,
    IfNotExist,
    Overwrite,
    WriteAlways,
    None = Invalid
}
