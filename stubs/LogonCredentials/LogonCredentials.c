/* Stand-in for LogonCredentials.dll, the product's native DLL that checks a Windows user name,
 * password and domain through SSPI against the domain (a sign-in service that is not rebuilt here).
 * It checks them against a plain accounts file, named by the environment variable LOGON_ACCOUNTS,
 * one account a line: DOMAIN\user password (domain and user match without case, the password
 * exactly). It answers as SSPI does: SEC_E_OK for a match, SEC_E_LOGON_DENIED for any other user
 * or domain, and SEC_E_NO_AUTHENTICATING_AUTHORITY when the accounts (the domain) can't be reached.
 * Built by LogonCredentials.csproj into bin/libLogonCredentials.so, where Mono finds it. */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <stdlib.h>

#define SEC_E_OK 0L
#define SEC_E_LOGON_DENIED 0x8009030CL
#define SEC_E_NO_AUTHENTICATING_AUTHORITY 0x80090311L

long DLLSSPAuthenticateUserW(const char *user, const char *password, const char *domain)
{
	const char *path = getenv("LOGON_ACCOUNTS");
	FILE *file = path ? fopen(path, "r") : NULL;
	char line[1024];
	long result = SEC_E_LOGON_DENIED;
	if (file == NULL)
		return SEC_E_NO_AUTHENTICATING_AUTHORITY;
	user = user ? user : "";
	password = password ? password : "";
	domain = domain ? domain : "";
	while (result != SEC_E_OK && fgets(line, sizeof line, file) != NULL)
	{
		char *slash = strchr(line, '\\');
		char *space = slash ? strchr(slash, ' ') : NULL;
		if (space == NULL)
			continue;
		*slash = *space = '\0';
		space[1 + strcspn(space + 1, "\r\n")] = '\0';
		if (strcasecmp(line, domain) == 0 && strcasecmp(slash + 1, user) == 0 && strcmp(space + 1, password) == 0)
			result = SEC_E_OK;
	}
	fclose(file);
	return result;
}
