/* Stand-in for CFXSU.dll (the installer's licence-token and host calls) for runs on Linux. */
/* Tokens and codes are computed from their inputs; nothing is accepted. Strings come back malloc'ed. */
#include "standin.h"

/* cy / ComputeLicenseToken(installationCode, serverKey): a hash of both. */
EXPORT char *cy(BSTR installationCode, BSTR serverKey) { return hash_bstrs("license-token", installationCode, serverKey); }

/* db / ReadStationCode: a code computed from the host name. */
EXPORT char *db(void)
{
    char *host = host_name(), *r = hash_code("station", host, "");
    free(host);
    return r;
}

/* de / GetTriggerScript: the installer's trigger script, which the stand-in can't know: empty. */
EXPORT char *de(void) { return strdup(""); }

/* dg / ReadHostInfo: the host name. */
EXPORT char *dg(void) { return host_name(); }
