/*
 * Scans raw command-line arguments for HTTPS certificate commands and splits them into name/value
 * pairs. Each Has... check walks the whole argument list on its own, so the checks can run in any
 * order and an empty list makes every one of them false. Most checks need an exact match ignoring
 * case. The certificate-command and connection checks match by prefix, so an argument that carries
 * a value still counts. GetCommands lowercases every argument and turns it into a Command whose
 * name and value are split at the first '='.
 */
using Alvezo.Modules.Feature.Https;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public class FeatureHttpCommandLineArguments
{
    /// <summary>
    /// Used as prefixes, so 'autocertexport' matches through both its own entry and 'autocert', and
    /// 'createcertificate=x' matches through 'createcertificate'.
    /// </summary>
    public static readonly string[] CertificateCommands = new[]
    {
            "createcertificate",
            "createsslcertificate",
            "createfromcurrentroot",
            "storecertificate",
            "createdefaultcertificateconfig",
            "autocert",
            "autocertexport",
            "dumpcertificate",
            "helphttps",
        };

    public static bool HasCertificateCommands(IEnumerable<string> args)
    {
        // True as soon as any argument starts with any listed command, ignoring case; a longer
        // word with a listed prefix also counts.
        return args.Any(s => CertificateCommands.Any(c => s.StartsWith(c, StringComparison.OrdinalIgnoreCase)));
    }

    public static bool HasStoreCommands(IEnumerable<string> args)
    {
        return args.Any(s => s.Equals("storecertificate", StringComparison.OrdinalIgnoreCase));
    }

    public static bool HasAutoCheckCommand(IEnumerable<string> args)
    {
        return args.Any(s => s.Equals("autocheck", StringComparison.OrdinalIgnoreCase));
    }

    public static bool HasAutoCheckConnection(IEnumerable<string> args, out string checkConnectionCommand)
    {
        // The out value is this fixed name whether or not a match is found.
        checkConnectionCommand = "autocheckconnection";
        // Prefix match, so an argument with a value such as 'autocheckconnection=host' is found,
        // while the other auto-check methods need the bare word.
        var found = args.Any(s => s.StartsWith("autocheckconnection", StringComparison.OrdinalIgnoreCase));
        return found;
    }

    public static bool HasDetailedAutoCheckCommand(IEnumerable<string> args)
    {
        return args.Any(s => s.Equals("autocheckdetail", StringComparison.OrdinalIgnoreCase));
    }

    public static bool HasClientInstallCertCommand(IEnumerable<string> args)
    {
        return args.Any(s => s.Equals("installclientcert", StringComparison.OrdinalIgnoreCase));
    }

    public static bool HasDisableConfiguredCertificatesCommand(IEnumerable<string> args)
    {
        return args.Any(s => s.Equals("disableconfiguredsslcertificates", StringComparison.OrdinalIgnoreCase));
    }

    public static bool HasCreateDefaultCertificateConfig(IEnumerable<string> args)
    {
        // Exact matches only, so 'autocert=x' makes this false even though HasCertificateCommands
        // returns true for it.
        return args.Any(s => s.Equals("createdefaultcertificateconfig", StringComparison.OrdinalIgnoreCase)
            || s.Equals("autocert", StringComparison.OrdinalIgnoreCase)
            || s.Equals("autocertexport", StringComparison.OrdinalIgnoreCase)
        );
    }

    internal static List<Command> GetCommands(IEnumerable<string> args)
    {
        var list = new List<Command>();
        foreach (var f in args)
        {
            // The invariant culture keeps lowercasing the same in every locale; values are
            // lowercased along with names.
            var s = f.ToLower(CultureInfo.InvariantCulture);
            if (s.Contains('='))
            {
                // A limit of two parts keeps later '=' signs in the value: 'dns=a=b' gives name
                // 'dns' and value 'a=b', and 'dns=' gives an empty value.
                var res = s.Split('=', 2, StringSplitOptions.None);
                list.Add(new Command(res[0].Trim(), res[1].Trim()));
            }
            else
            {
                // An argument without '=' becomes a flag-style command with an empty value.
                list.Add(new Command(s.Trim(), string.Empty));
            }
        }
        return list;
    }
}
