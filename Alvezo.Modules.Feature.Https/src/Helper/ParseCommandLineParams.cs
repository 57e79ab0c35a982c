/*
 * Converts the commands extracted by FeatureHttpCommandLineArguments.GetCommands into one
 * HttpsCommandLineParams object. Command names are matched case-insensitively against a fixed set,
 * and unmatched names are ignored. A later repeat of a single-value option overwrites the earlier
 * one. dnsname and ipaddress entries accumulate, and the export options combine as flags. Enum and
 * integer values are parsed right away, so one bad value throws and aborts the whole parse,
 * leaving no partial result for the caller.
 */
using Alvezo.Modules.Feature.Https.HttpsCommand;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Helper;

public class ParseCommandLineParams
{
	public static HttpsCommandLineParams Parse(IEnumerable<string> args)
	{
		var parameter = new HttpsCommandLineParams();
		var commands = FeatureHttpCommandLineArguments.GetCommands(args);
		foreach (var command in commands)
		{
			// Lower-casing with the invariant culture keeps matching stable under cultures such as
			// Turkish, where 'I' lowers to a different letter.
			switch (command.Name.ToLower(CultureInfo.InvariantCulture))
			{
				case "nodefaults":
					{
						parameter.NoDefaultSettings = true;
						break;
					}
				case "onlycerttextoutput":
					{
						parameter.OnlyCertTextOutput = true;
						break;
					}
				case "dnsname":
					{
						// Each dnsname occurrence adds its parameter, so several DNS names can be
						// supplied by repeating the option.
						parameter.DnsList.Add(command.Param);
						break;
					}
				case "ipaddress":
					{
						parameter.IpAddressList.Add(command.Param);
						break;
					}
				case "certname":
					{
						parameter.CertificateName = command.Param;
						break;
					}
				case "dumpcertificate":
					{
						parameter.DumpCertificate = command.Param;
						break;
					}
				case "passwordfilename":
					{
						parameter.PasswordInputFileName = command.Param;
						break;
					}
				case "autoconfig":
					{
						// A bare autoconfig with an empty parameter is stored as "default"; any
						// other parameter is kept as given.
						parameter.AutoConfig = command.Param == string.Empty ? "default" : command.Param;
						break;
					}
				case "exportroot":
					{
						// The export options OR together, so giving exportroot and exportssl sets
						// the same bits as exportall, and repeats change nothing.
						parameter.ExportFlag |= ExportFlag.ExportRoot;
						break;
					}
				case "exportssl":
					{
						parameter.ExportFlag |= ExportFlag.ExportSsl;
						break;
					}
				case "exportall":
					{
						parameter.ExportFlag |= ExportFlag.ExportRoot | ExportFlag.ExportSsl;
						break;
					}
				case "passwordfilenamenewchild":
					{
						parameter.PasswordOutFileNameCreateChild = command.Param;
						break;
					}
				case "createfrom":
					{
						parameter.CreateChildFrom = command.Param;
						break;
					}
				case "cerexport":
					{
						parameter.ExportCerFormat = true;
						break;
					}
				case "createfromcurrentroot":
					{
						parameter.CreateChildFromCurrentRoot = true;
						break;
					}
				case "checkauth":
					{
						parameter.CheckAuthCertificateInStore = true;
						break;
					}
				case "checkssl":
					{
						parameter.CheckSslCertificateInStore = true;
						break;
					}
				case "storename":
					{
						// Enum.Parse ignores case, so "my" and "My" both work. A name outside
						// StoreName throws ArgumentException, and numeric strings are accepted as
						// raw values.
						parameter.StoreName = Enum.Parse<StoreName>(command.Param, true);
						break;
					}
				case "storelocation":
					{
						parameter.StoreLocation = Enum.Parse<StoreLocation>(command.Param, true);
						break;
					}
				case "infilename":
					{
						parameter.CertificateInputFileName = command.Param;
						break;
					}
				case "clientcertpath":
					{
						parameter.ClientCertPath = command.Param;
						break;
					}
				case "installclientcert":
					{
						parameter.CommandInstallClientCert = true;
						break;
					}
				case "autoclientcertinstall":
					{
						parameter.CommandAutoClientCertInstall = true;
						break;
					}
				case "writeexportable":
					{
						parameter.WriteCertExportable = true;
						break;
					}
				case "search":
					{
						// Like the store options, an unknown search mode throws from Enum.Parse
						// instead of being reported.
						parameter.SearchMode = Enum.Parse<SearchMode>(command.Param, true);
						break;
					}
				case "writecertificate":
					{
						parameter.WriteCert = Enum.Parse<WriteMode>(command.Param, true);
						break;
					}
				case "expiresindays":
					{
						// int.Parse uses the current culture and throws on bad input: "30" gives
						// 30, while "30d" raises FormatException.
						parameter.ExpiresInDays = int.Parse(command.Param);
						break;
					}
				case "outfilename":
					{
						parameter.OutputFileName = command.Param;
						break;
					}
				case "helphttps":
					{
						parameter.Help = true;
						break;
					}
				case "certificateusage":
					{
						// Unlike the other enum options, an invalid usage is written to standard
						// error before the ArgumentException is thrown.
						bool parseSuccessful = Enum.TryParse(command.Param, ignoreCase: true,
							   out HttpsCommand.CreateCertificate.CertificateHelper.CertificateUsageTypes certificateUsage);

						if (parseSuccessful)
						{
							parameter.CertificateUsage = certificateUsage;
						}
						else
						{
							var errMessage = $"ERROR: Invalid certificate usage type: {command.Param}";
							Console.Error.WriteLine(errMessage);
							throw new ArgumentException(errMessage);
						}
						break;
					}
			}
		}

		return parameter;
	}
}
