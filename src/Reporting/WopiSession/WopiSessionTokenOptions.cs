/*
 * Holds the key, issuer, audience, key id and lifetime settings for WOPI session tokens; the
 * lifetime defaults to one hour.
 */
using System;

namespace Melteria.Pacs.Web.Reporting.WopiSession;

public class WopiSessionTokenOptions
{
    public string SigningKey { get; set; }

    public string Issuer { get; set; } = "melteria-pacs-wopi";

    public string Audience { get; set; } = "Pacs";

    public string KeyId { get; set; } = "melteria-pacs-wopi";

    public TimeSpan Lifetime { get; set; } = TimeSpan.FromHours(1);
}
