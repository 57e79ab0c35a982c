/*
 * Returns a UTC window padded by 2 hours on each side: for 365 days at 12:00, it runs from 10:00
 * today to 14:00 in 365 days.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

internal struct CertificateTimeBuilder : ICertificateTimeBuilder
{
    public (DateTime,DateTime) GetCertificateTimes(int expirationDays)
    {
        
        var from = DateTime.UtcNow.AddHours(-2);
        var expireIn = DateTime.UtcNow.AddDays(expirationDays).AddHours(2);
        return (from,expireIn);
    }
}
