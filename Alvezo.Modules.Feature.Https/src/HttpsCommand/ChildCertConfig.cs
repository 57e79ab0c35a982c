/*
 * Pairs an output file name with child-certificate creation flags in one value-type record.
 */
using System.Runtime.Versioning;
using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public record struct ChildCertConfig(string OutputFileName, ChildCertCreationFlags ChildFlags);
