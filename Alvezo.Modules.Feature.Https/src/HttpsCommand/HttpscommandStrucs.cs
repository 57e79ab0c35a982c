/*
 * Pairs a store location and store name, telling AutomaticallyInstallChildLocally where the child
 * certificate goes.
 */
using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public partial class HttpsCommands
{
    public record struct StoreInfo(StoreLocation Location, StoreName StoreName);
}
