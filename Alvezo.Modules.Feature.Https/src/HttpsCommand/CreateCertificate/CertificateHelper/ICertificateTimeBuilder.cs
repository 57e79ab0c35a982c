/*
 * Returns a start and end time for a given number of expiration days.
 */
using System;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

public interface ICertificateTimeBuilder
{ 
    (DateTime start, DateTime end) GetCertificateTimes(int expirationDays);
}
