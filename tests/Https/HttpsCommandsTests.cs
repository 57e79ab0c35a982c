using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.Helper;
using Alvezo.Modules.Feature.Https.HttpsCommand;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;

namespace BackEnd.Tests.Https;

public class HttpsCommandsTests
{
    // The parser lowercases whole arguments, file names included.
    private static string NewTempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "https-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void CreateCertificate_WritesPfxThatDumpCertificateReads()
    {
        var dir = NewTempDir();
        var pwdFile = Path.Combine(dir, "pwd.txt");
        File.WriteAllText(pwdFile, "secret-pw\n");
        var pfx = Path.Combine(dir, "api.pfx");
        var commands = new HttpsCommands(null, null);

        var created = commands.ParseCommandLineAndExecuteCommands(new[] { "createcertificate", "CertName=Api-Test", "outfilename=" + pfx,
            "passwordfilename=" + pwdFile, "certificateusage=ClientAuthAndSsl", "nodefaults", "dnsname=api.local" });
        var dumped = commands.ParseCommandLineAndExecuteCommands(new[] { "dumpcertificate=" + pfx, "passwordfilename=" + pwdFile });

        Assert.Equal(HttpsCommandsResult.CommandsHandled, created);
        Assert.Equal(HttpsCommandsResult.Successful, dumped);
        using var cert = X509CertificateLoader.LoadPkcs12FromFile(pfx, "secret-pw");
        Assert.Equal("CN=api-test", cert.Subject);
        Assert.True(CerValidationHelper.CheckIfCertSupportsOid(cert, OidConstants.ServerAuthentication));
        Assert.True(CerValidationHelper.CheckIfCertSupportsOid(cert, OidConstants.ClientAuthentication));
        var san = cert.Extensions.OfType<X509SubjectAlternativeNameExtension>().Single();
        Assert.Equal(new[] { "api.local" }, san.EnumerateDnsNames());
        Assert.Empty(san.EnumerateIPAddresses());
    }

    [Fact]
    public void Commands_AreDispatchedInOrderAndFailWithoutName()
    {
        var commands = new HttpsCommands(null, null);
        Assert.Equal(HttpsCommandsResult.DisableConfiguredCertificates,
            commands.ParseCommandLineAndExecuteCommands(new[] { "autocert", "DisableConfiguredSslCertificates" }));
        Assert.Equal(HttpsCommandsResult.NoCommands, commands.ParseCommandLineAndExecuteCommands(new[] { "/usr/bin/app", "--verbose" }));
        Assert.Equal(HttpsCommandsResult.ErrorOccurred, commands.ParseCommandLineAndExecuteCommands(new[] { "createcertificate" }));
        Assert.True(FeatureHttpCommandLineArguments.HasCertificateCommands(new[] { "DumpCertificate=x.pfx" }));
        Assert.False(FeatureHttpCommandLineArguments.HasCertificateCommands(new[] { "installclientcert", "autocheck" }));
    }

    [Fact]
    public void Parse_MapsOptions()
    {
        var p = ParseCommandLineParams.Parse(new[] { "DnsName = Web01", "dnsname=web02", "exportroot", "exportssl", "autoconfig",
            "outfilename={hostname}.pfx", "expiresindays=30", "storelocation=currentuser", "writecertificate=overwrite", "certificateusage=rootsigningcertificate" });

        Assert.Equal(new[] { "web01", "web02" }, p.DnsList);
        Assert.Equal(ExportFlag.ExportRoot | ExportFlag.ExportSsl, p.ExportFlag);
        Assert.Equal("default", p.AutoConfig);
        Assert.Equal(Environment.MachineName + ".pfx", p.OutputFileName);
        Assert.Equal(30, p.ExpiresInDays);
        Assert.Equal(StoreLocation.CurrentUser, p.StoreLocation);
        Assert.Equal(WriteMode.Overwrite, p.WriteCert);
        Assert.Equal(CertificateUsageTypes.RootSigningCertificate, p.CertificateUsage);
        Assert.Equal(WriteMode.None, ParseCommandLineParams.Parse(Array.Empty<string>()).WriteCert);
        Assert.Throws<ArgumentException>(() => ParseCommandLineParams.Parse(new[] { "certificateusage=everything" }));
    }
}
