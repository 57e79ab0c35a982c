using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.Adapters;
using Alvezo.Modules.Feature.Https.Helper;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using static Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper.CertificateRequestBuilder;

namespace BackEnd.Tests.Https;

public class CertificateBuilderTests
{
    private static CertConfig Config(CertificateTypes type, string name, int days = -1) =>
        new(new CertificateProperties(type, new List<string>(), new List<string>()),
            new SslCertificateCreateConfig(name) { ExpirationInDaysFromCurrentTime = days });

    [Fact]
    public void RootSignsChildThatChainsOnlyToIt()
    {
        using var root = CertificateBuilder.Create(Config(CertificateTypes.RootSigningCertificate, "test-root", 10), "pw", CertificateBuilderDefault.NoDefaultDnsAndIp);
        using var child = CertificateBuilder.CreateFrom(root, Config(CertificateTypes.ClientAuth, "test-child", 365), "pw", CertificateBuilderDefault.NoDefaultDnsAndIp);
        using var other = CertificateBuilder.Create(Config(CertificateTypes.RootSigningCertificate, "other-root"), "pw", CertificateBuilderDefault.NoDefaultDnsAndIp);

        var rootCa = root.Extensions.OfType<X509BasicConstraintsExtension>().Single();
        var rootUsage = root.Extensions.OfType<X509KeyUsageExtension>().Single().KeyUsages;
        Assert.True(rootCa.CertificateAuthority);
        Assert.True(rootUsage.HasFlag(X509KeyUsageFlags.KeyCertSign) && rootUsage.HasFlag(X509KeyUsageFlags.CrlSign));
        Assert.False(child.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);
        Assert.True(CerValidationHelper.CheckIfCertSupportsOid(child, OidConstants.ClientAuthentication));
        Assert.False(CerValidationHelper.CheckIfCertSupportsOid(child, OidConstants.ServerAuthentication));
        Assert.Equal(root.Subject, child.Issuer);
        Assert.True(child.HasPrivateKey);
        // A child asked to outlive its root ends two hours before the root does.
        Assert.True(child.NotAfter <= root.NotAfter.AddHours(-2).AddSeconds(1));
        Assert.True(ValidateAuthenticationCertificate.VerifyCertificateChain(root, child));
        Assert.False(ValidateAuthenticationCertificate.VerifyCertificateChain(other, child));
    }

    [Fact]
    public void InvalidNamesAndDefaults()
    {
        using var root = CertificateBuilder.Create(Config(CertificateTypes.RootSigningCertificate, "name-root", 5), null, CertificateBuilderDefault.UseDefaultDnsAndIp);
        var san = root.Extensions.OfType<X509SubjectAlternativeNameExtension>().Single();
        Assert.Contains("localhost", san.EnumerateDnsNames());
        Assert.Contains(System.Net.IPAddress.Loopback, san.EnumerateIPAddresses());

        Assert.Throws<ArgumentException>(() => CertificateBuilder.CreateFrom(root, Config(CertificateTypes.ClientAuth, " "), "pw", CertificateBuilderDefault.NoDefaultDnsAndIp));
        Assert.Throws<ArgumentException>(() => CertHelper.CN("a=b"));
        Assert.Equal("CN=x, C=DE", CertHelper.BuildRdnFromConfig(new SslCertificateCreateConfig("x", true) { Country = "DE" }));
        Assert.Equal(SslCertificateCreateConfig.MaxExpirationInDaysFromCurrentTime,
            CertificateBuildHelper.GetExpirationDays(new SslCertificateCreateConfig { ExpirationInDaysFromCurrentTime = -5 }));
    }
}
