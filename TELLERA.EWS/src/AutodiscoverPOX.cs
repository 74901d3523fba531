/*
 * Finds Autodiscover settings for an e-mail address and dumps the returned protocol entries.
 * Discover first asks the directory for service connection point URLs through GetScpUrlList, which
 * may restart itself on pointer records. It then tries the two HTTPS URLs built from the address's
 * domain, and finally asks the plain HTTP autodiscover host for a redirect. Each URL goes through
 * DiscoverTryUrls and DiscoverTryUrl, which POST a serialized request and deserialize the reply
 * into the nested XML classes at the end. One maxHops counter, passed by reference, is shared by
 * every Discover and GetScpUrlList call, including those started by address redirects and pointer
 * restarts, and bounds the whole search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Xml;
using System.Xml.Serialization;

namespace TELLERA.EWS
{
public class AutodiscoverPOX
{
	/// <summary>
	/// Keyword values that tell the two kinds of SCP record apart: records carrying
	/// ScpUrlGuidString supply URLs for the result list, while records carrying ScpPtrGuidString
	/// supply an LDAP path where the search restarts. Keywords are matched case-insensitively
	/// through Contains.
	/// </summary>
	private const string ScpUrlGuidString = "77378F46-2C66-4aa9-A6A6-3E7A48B19596";
	private const string ScpPtrGuidString = "67661d7F-8FC4-4fa7-BFAC-E1D7794C1F68";
	private const string AutodiscoverPath = "/autodiscover/autodiscover.xml";
	/// <summary>
	/// Sent as the User-Agent header on every Autodiscover POST built by ConfigureWebRequest.
	/// </summary>
	private const string OutlookUserAgent = "Microsoft Office/14.0 (Windows NT 0.0; Microsoft Outlook 14.0.6112; Pro)";
	private const string OutlookRequestNamespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006";
	private const string OutlookResponseNamespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";
	private const string AutodiscoverResponseNamespace = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006";
	
	/// <summary>
	/// Shared by every static method here; debug output, including certificate dumps and protocol
	/// dumps, is written only when this logger has debug enabled.
	/// </summary>
	private static log4net.ILog m_logger = log4net.LogManager.GetLogger(typeof(AutodiscoverPOX));
	
	/// <summary>
	/// Returns the last response obtained, which may be null or may carry only an ErrorResponse if
	/// every stage fails. It throws ArgumentOutOfRangeException once maxHops runs out. For example,
	/// with maxHops = 3 this call leaves 2, GetScpUrlList leaves 1, and one pointer restart leaves
	/// 0, so a second restart or a redirect address makes the next check throw.
	/// </summary>
	public static AutodiscoverResponseXml Discover(string emailAddress, NetworkCredential nc, ref int maxHops, bool allowSelfSignedCerts)
	{
		// The hop check runs before argument validation, so even a null address consumes a hop or
		// throws for exhausted hops first.
		CheckAndDecrementHops(ref maxHops);
		
		if(emailAddress == null)
		{
			throw new ArgumentNullException("E-mail address should not be null");
		}
		
		// Only the part after the first '@' is used as the domain; with "a@b@c" the domain is "b".
		string[] addressParts = emailAddress.Split('@');
		if (addressParts.Length < 2 || string.IsNullOrEmpty(addressParts[1]))
		{
			throw new ArgumentException("Invalid format for e-mail address: domain is not specified");
		}
		string domainName = addressParts[1];
		
		// Directory lookup failures are logged inside GetScpUrlList and give an empty list, so the
		// code falls through to the domain-based URLs.
		List<string> urlList = GetScpUrlList(domainName, null, ref maxHops);
		AutodiscoverResponseXml response = null;
		if(urlList.Count > 0)
		{
			// SCP URLs are tried as authoritative, so web errors from them are logged at Error
			// level rather than Info.
			response = DiscoverTryUrls(emailAddress, nc, urlList, true, allowSelfSignedCerts, ref maxHops);
			if(IsOutlookDataReturned(response))
			{
				// A valid response is returned. Our search is completed.
				m_logger.Info("A valid response is returned, the search is completed.");
				return response;
			}
			// The list is cleared so that SCP URLs that produced no account data are not retried
			// together with the two default URLs below.
			urlList.Clear(); // Start url search from scratch
		}
		
		// Order matters: the bare domain is tried before the autodiscover subdomain, and
		// DiscoverTryUrls stops at the first URL returning account data.
		urlList.Add(string.Format("https://{0}{1}", domainName, AutodiscoverPath));
		urlList.Add(string.Format("https://autodiscover.{0}{1}", domainName, AutodiscoverPath));
		
		m_logger.Info("No response returned from SCP URLs, trying two default SSL URLs from the domain part of the SMTP address:");
		m_logger.Info(" url: 'https://" + domainName + AutodiscoverPath + "'");
		m_logger.Info(" url: 'https://autodiscover." + domainName + AutodiscoverPath + "'");
		
		response = DiscoverTryUrls(emailAddress, nc, urlList, false, allowSelfSignedCerts, ref maxHops);
		
		if(!IsOutlookDataReturned(response))
		{
			m_logger.Info("Try non-SSL URL to get SSL redirect URL");
			
			// Only an HTTPS redirect to the Autodiscover path is accepted; anything else yields
			// null and ends the search with the response from the default URLs.
			string redirectUrl = GetRedirectUrl(domainName);
			if(!string.IsNullOrEmpty(redirectUrl))
			{
				urlList.Clear();
				urlList.Add(redirectUrl);
				response = DiscoverTryUrls(emailAddress, nc, urlList, false, allowSelfSignedCerts, ref maxHops);
			}
			else
			{
				m_logger.Error("All attempts has failed to perform AutoDiscover");
			}
		}
		else
		{
			m_logger.Info("A valid response is returned from SSL URL");
		}
		return response;
	}
	/// <summary>
	/// ldapPath null means the local RootDSE; otherwise it is the binding path taken from a pointer
	/// record. The method returns the exact-site URL records first, then wildcard records, then
	/// records for other sites. The directory query failing gives an empty list, not an exception.
	/// </summary>
	internal static List<string> GetScpUrlList(string domainName, string ldapPath, ref int maxHops)
	{
		CheckAndDecrementHops(ref maxHops);
		
		m_logger.Info("Starting SCP URLs lookup for domainName='" + domainName + "', root path='" + ldapPath + "'");
		
		string preferredSCPValue = null;
		string ldapQuery = null;
		string configPath = null;
		SearchResultCollection resultCollection;
		List<string> resultList = new List<string>();
		
		try
		{
			// RootDSE supplies the configurationNamingContext, under which the SCP records are
			// searched.
			ldapQuery = (ldapPath == null) ? "LDAP://RootDSE" : ldapPath + "/RootDSE";
			DirectoryEntry rootDSE = new DirectoryEntry(ldapQuery);
			configPath = rootDSE.Properties["configurationNamingContext"].Value as string;
			
			DirectoryEntry entry = new DirectoryEntry("LDAP://" + configPath);
			DirectorySearcher directorySearcher = new DirectorySearcher(entry);
			// One search fetches both pointer and URL records, so the single result collection is
			// scanned twice below, once per record kind.
			directorySearcher.Filter = "(&(objectClass=serviceConnectionPoint)"
											+ "(|(keywords=" + ScpPtrGuidString + ")(keywords=" + ScpUrlGuidString + ")))";
			directorySearcher.PropertiesToLoad.Add("keywords");
			directorySearcher.PropertiesToLoad.Add("serviceBindingInformation");
			
			m_logger.Info("Searching for SCP entries in " + entry.Path);
			
			resultCollection = directorySearcher.FindAll();
		}
		catch(Exception ex)
		{
			m_logger.Error("LDAP call failed with " + ex.ToString());
			return resultList;
		}
		
		// Go through every SCP record and check for certain words
		// Checking SCP Ptr objects
		string domainCheck = "Domain=" + domainName;
		
		m_logger.Info("Scanning for SCP pointers, " + domainCheck);
		
		foreach (SearchResult result in resultCollection)
		{
			ResultPropertyValueCollection kwCollection = result.Properties["keywords"];
			// A pointer whose keywords include "Domain=<domain>" wins at once and restarts the
			// whole search under its binding path, spending another hop.
			if(Contains(kwCollection, ScpPtrGuidString))
			{
				string scpUrlCollection = result.Properties["serviceBindingInformation"][0] as string;
				if(Contains(kwCollection, domainCheck))
				{
					// The specific match is found in the SCP pointer
					m_logger.Debug("SCP pointer for " + domainCheck + " is found in '" + result.Path + ". Restarting seach in '" + scpUrlCollection + "'");
					
					// This return skips the site scan and any saved fallback pointer, so the
					// restarted search alone decides the result.
					return GetScpUrlList(domainName, scpUrlCollection, ref maxHops);
				}
				else if(kwCollection.Count == 1 && string.IsNullOrEmpty(preferredSCPValue))
				{
					// No domain match, but this SCP PTR (has ony 1 keyword GUID) is a potential fallback 
					preferredSCPValue = scpUrlCollection;
					// Only the first pointer that has a single keyword and no domain match is
					// kept; later ones are ignored.
					m_logger.Debug("Fallback SCP pointer='" + preferredSCPValue + "'for " + domainCheck + " is found in '" + result.Path + "' and saved");
				}
			}
		}
		m_logger.Info("No SCP pointers found for " + domainCheck + " in configPath='" + configPath + "'");
		
		// Without a site name the URL scan is skipped entirely, leaving resultList empty so only
		// the fallback pointer, if any, can produce URLs.
		string siteName = null;
		try
		{
			siteName = GetSiteName();
		}
		catch(Exception ex)
		{
			m_logger.Error("Unable to get computer's current site name" + "\n" + ex.ToString());
		}
		if(!string.IsNullOrEmpty(siteName))
		{
			const string siteDesignatorPrefix = "Site=";
			string siteCheck = siteDesignatorPrefix + siteName;
			// Holds wildcard and other-site URLs until all exact-site URLs are collected.
			// Wildcards are inserted at the front and others appended. With records A (this site),
			// B (no site), C (another site), D (no site) in that order, the final list is A, D, B,
			// C.
			List<string> deferredList = new List<string>();
			m_logger.Debug("Scanning for SCP urls for the current computer " + siteCheck);
			
			foreach (SearchResult result in resultCollection)
			{
				ResultPropertyValueCollection kwCollection = result.Properties["keywords"];
				if(Contains(kwCollection, ScpUrlGuidString))
				{
					string scpUrlCollection = result.Properties["serviceBindingInformation"][0] as string;
					if(Contains(kwCollection, siteCheck))
					{
						if(!Contains(resultList, scpUrlCollection))
						{
							m_logger.Debug(" adding (prio 1) '" + scpUrlCollection + "' for the " + siteCheck + " from '" + result.Path + "' to the top of the list (exact match)");
							resultList.Add(scpUrlCollection);
						}
					}
					else
					{
						// Check if the HTTP record contains some specific Site
						bool hasSiteDesignator = false;
						// Any keyword starting with "Site=", in any case, marks the record as
						// belonging to some site.
						foreach(string keyword in kwCollection)
						{
							hasSiteDesignator |= keyword.StartsWith(siteDesignatorPrefix, StringComparison.InvariantCultureIgnoreCase);
						}
						// Duplicates are checked only within deferredList here; the merge below
						// drops URLs already present among the exact-site entries.
						if(!Contains(deferredList, scpUrlCollection))
						{
							if(!hasSiteDesignator)
							{
								// The HTTP record does not specify any site, but the IP is not from
								// this site
								// So, this is a wildcard scp record, thus it has higher priority
								m_logger.Debug(" adding (prio 2) '" + scpUrlCollection + "' from '" + result.Path + "' into the middle of the list (wildcard)");
								deferredList.Insert(0, scpUrlCollection);
							}
							else
							{
								// The HTTP record does specify site, but the IP is not from this site
								// However, the keyword is in GUID form in addition to the site,
								// so we can guess domain.
								// Place them to the end
								m_logger.Debug(" adding (prio 3) '" + scpUrlCollection + "' from '" + result.Path + "' to the end of the list (site mismatch)");
								deferredList.Add(scpUrlCollection);
							}
						}
					}
				}
			}
			if(deferredList.Count > 0)
			{
				foreach(string url in deferredList)
				{
					if(!Contains(resultList, url))
					{
						resultList.Add(url);
					}
				}
			}
		}
		
		// The fallback pointer is used only when neither pass produced a URL, and it costs another
		// hop through the recursive call.
		if(resultList.Count == 0 && !string.IsNullOrEmpty(preferredSCPValue))
		{
			m_logger.Debug("Restarting search for domain:" + domainName + " in SCP fallback pointer:" + preferredSCPValue);
			return GetScpUrlList(domainName, preferredSCPValue, ref maxHops);
		}
		return resultList;
	}
	
	/// <summary>
	/// Stops at the first URL whose reply has OutlookData with a non-null Account. Otherwise the
	/// result is the reply from the last URL tried, which may be null or an error response. A reply
	/// with OutlookData but no Account does not stop the loop.
	/// </summary>
	internal static AutodiscoverResponseXml DiscoverTryUrls(string emailAddress, NetworkCredential nc, List<string> urls, bool authoritative, bool allowSelfSignedCerts, ref int maxHops)
	{
		AutodiscoverResponseXml response = null;
		foreach(string url in urls)
		{
			response = DiscoverTryUrl(emailAddress, nc, url, authoritative, allowSelfSignedCerts);
			if(IsOutlookDataReturned(response) && response.OutlookData.Account != null)
			{
				// A redirectAddr action restarts the full discovery for the new address with the
				// same hop counter, so a redirect loop ends in ArgumentOutOfRangeException instead
				// of recursing forever.
				if(response.OutlookData.Account.Action == "redirectAddr")
				{
					string redirectEmailAddress = response.OutlookData.Account.RedirectAddr;
					m_logger.Debug("Redirect EmailAddress='" + redirectEmailAddress + "' is returned, restarting the search");
					
					response = Discover(redirectEmailAddress, nc, ref maxHops, allowSelfSignedCerts);
				}
				break;
			}
			else if(IsErrorResponseReturned(response))
			{
				m_logger.Warn("ErrorCode='" + response.ErrorResponse.Error.ErrorCode + "', Message='" + response.ErrorResponse.Error.Message + "' is returned by Audiscover service");
			}
		}
		return response;
	}
	
	/// <summary>
	/// Returns null when a WebException occurs; other exceptions, such as XmlSerializer failing on
	/// a malformed body, are not caught here and propagate to the caller.
	/// </summary>
	internal static AutodiscoverResponseXml DiscoverTryUrl(string emailAddress, NetworkCredential nc, string url, bool authoritative, bool allowSelfSignedCerts)
	{
		AutodiscoverResponseXml response = null;
		
		m_logger.Info("Trying " + emailAddress + " at url: " + url);
		try
		{
			if(allowSelfSignedCerts)
			{
				m_logger.Debug("Set the callback to handle certificate validation");
				// ServicePointManager's callback is process-wide, so while this handler is
				// attached it also applies to other HTTPS requests in the process; the finally
				// block detaches it.
				System.Net.ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CertificateValidationCallBack);
			}
			
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			ConfigureWebRequest(ref webRequest, nc);
			
			// The request body must be written and its stream closed before GetResponse is called.
			using (Stream requestStream = webRequest.GetRequestStream())
			{
				SerializeRequest(emailAddress, requestStream);
			}

			using (WebResponse webResponse = webRequest.GetResponse())
			using (Stream responseStream = webResponse.GetResponseStream())
			{
				response = DeserializeResponse(responseStream);
			}
		}
		catch(WebException ex)
		{
			// Authoritative URLs came from the directory, so their failures are logged as errors;
			// failures on guessed URLs are expected and logged at Info.
			if(authoritative)
			{
				m_logger.Error(ex.ToString());
			}
			else
			{
				m_logger.Info(ex.ToString());
			}
		}
		finally
		{
			if(allowSelfSignedCerts)
			{
				System.Net.ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(CertificateValidationCallBack);
			}
		}
		return response;
	}
	
	/// <summary>
	/// A null credential falls back to the default credentials of the running process instead of
	/// sending an anonymous request.
	/// </summary>
	private static void ConfigureWebRequest(ref HttpWebRequest webRequest, NetworkCredential nc)
	{
		if(nc == null)
		{
			webRequest.UseDefaultCredentials = true;
		}
		else
		{
			webRequest.Credentials = nc;
		}
		webRequest.Method ="POST";
		webRequest.ContentType = "text/xml";
		webRequest.UserAgent = OutlookUserAgent;
	}
	
	/// <summary>
	/// Sends an anonymous GET over plain HTTP to the autodiscover subdomain and returns the
	/// Location of a 301 or 302 reply, or null in all other cases.
	/// </summary>
	internal static string GetRedirectUrl(string domainName)
	{
		string url = "http://autodiscover." + domainName + AutodiscoverPath;
		m_logger.Debug("Trying GET redirect URL on non-SSL URL '" + url + "'");
		try
		{
			HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
			httpRequest.Method = "GET";
			httpRequest.AuthenticationLevel = AuthenticationLevel.None;
			httpRequest.ImpersonationLevel = TokenImpersonationLevel.Anonymous;
			// Automatic redirects are off so that the 301/302 status and Location header stay
			// visible instead of being followed.
			httpRequest.AllowAutoRedirect = false;
			httpRequest.PreAuthenticate = false;
			// Error statuses such as 404 surface as a WebException caught below, giving null.
			HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
			
			if(httpResponse.StatusCode == HttpStatusCode.Found || httpResponse.StatusCode == HttpStatusCode.MovedPermanently)
			{
				string newUrl = httpResponse.Headers["Location"];
				bool isValidUrl = false;
				if (string.IsNullOrEmpty(newUrl))
				{
					isValidUrl = false;
				}
				else
				{
					UriBuilder ubNewUrl = new UriBuilder(newUrl);
					// Scheme and path are both compared case-insensitively; an http Location, or
					// an https one pointing at another path, is rejected and the method returns
					// null.
					isValidUrl = ((string.Compare(ubNewUrl.Scheme, "https", StringComparison.CurrentCultureIgnoreCase) == 0) &&
						(string.Compare(ubNewUrl.Path, AutodiscoverPath, StringComparison.CurrentCultureIgnoreCase) == 0));
				}
				if(isValidUrl)
				{
					m_logger.Debug(url + " returns valid redirect url: " + newUrl);
					return newUrl;
				}
				else
				{
					m_logger.Debug(url + " returns invalid redirect url: " + newUrl);
				}
			}
			else
			{
				m_logger.Debug(url + " is not configured for redirection");
			}
		}
		catch(WebException ex)
		{
			m_logger.Error(ex.ToString());
		}
		return null;
	}
	
	/// <summary>
	/// A certificate is accepted when there are no policy errors, or when the only policy error is
	/// chain errors and every failing chain status is an untrusted root on a certificate whose
	/// Subject equals its Issuer.
	/// </summary>
	internal static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		string sCerts = string.Empty;
		// This is an exact equality on the flags, so a name mismatch combined with chain errors
		// skips both branches and ends at the final false.
		if (sslPolicyErrors == SslPolicyErrors.None)
		{
			// No problem with certificate, return true
			sCerts = sCerts + "[Valid Cert - No Errors]----------------------------\r\n\r\n";
			LogCertificateDetail(certificate, ref sCerts);
			return true;
		}
		// If there are errors in the certificate chain, look at each error to
		// determine the cause.
		if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
		{
			if (chain == null || chain.ChainStatus == null)
			{
				return false;
			}
			else
			{
				foreach (X509ChainStatus status in chain.ChainStatus)
				{
					// Self-signing is judged by comparing the Subject and Issuer strings; a chain
					// element with any other non-NoError status rejects the certificate on the
					// spot.
					if ((certificate.Subject == certificate.Issuer) && (status.Status == X509ChainStatusFlags.UntrustedRoot))
					{
						// Self signed certificates with an untrusted root are valid. 
						sCerts = sCerts + "    [Self-signed certificates with an untrusted root - Considered as valid]----------------------------\r\n\r\n";
						sCerts = sCerts + "    Status Information:   " + status.StatusInformation + "\r\n\r\n";
						LogCertificateDetail(certificate, ref sCerts);
						continue;
					}
					else
					{
						if (status.Status != X509ChainStatusFlags.NoError)
						{
							m_logger.Debug("Chain Error status='"+status.Status+"', statusInformation='"+status.StatusInformation+"'");
							// If there are any other errors in the certificate chain, the certificate is invalid,
							// so the method returns false.
							sCerts = sCerts + "    [Certificate Errors - Considered as invalid]----------------------------\r\n";
							sCerts = sCerts + "    Status Information:   " + status.StatusInformation + "\r\n\r\n";
							LogCertificateDetail(certificate, ref sCerts);
							return false;
						}
					}
				}
			}
			// When processing reaches this line, the only errors in the certificate chain are 
			// untrusted root errors for self-signed certificates. Certificate is considered valid.
			return true;
		}
		// In all other cases, return false.
		return false;
	}
	
	/// <summary>
	/// Appends the certificate fields to sCerts, logs the whole text at debug level, and then
	/// resets sCerts to empty. As a result, each call logs only what was gathered since the
	/// previous call.
	/// </summary>
	private static void LogCertificateDetail(X509Certificate certificate, ref string sCerts)
	{
		sCerts = sCerts + "Issuer:               " + certificate.Issuer + "\r\n";
		sCerts = sCerts + "Subject:              " + certificate.Subject + "\r\n";
		sCerts = sCerts + "EffectiveDateString:  " + certificate.GetEffectiveDateString() + "\r\n";
		sCerts = sCerts + "ExpirationDate:       " + certificate.GetExpirationDateString() + "\r\n";
		sCerts = sCerts + "Format:               " + certificate.GetFormat() + "\r\n";
		sCerts = sCerts + "SerialNumber:         " + certificate.GetSerialNumberString() + "\r\n";
		sCerts = sCerts + "RawCertData:          " + certificate.GetRawCertDataString() + "\r\n";
		sCerts = sCerts + "PublicKey:            " + certificate.GetPublicKeyString() + "\r\n";
		sCerts = sCerts + "\r\n---------------------------------\r\n\r\n";
		m_logger.Debug(sCerts);
		sCerts = string.Empty;
	}
	
	/// <summary>
	/// Compares ignoring case under the current culture and skips non-string items. It serves both
	/// directory keyword collections and the plain URL lists, which is why it takes a non-generic
	/// ICollection.
	/// </summary>
	private static bool Contains(ICollection collection, string match)
	{
		foreach(object o in collection)
		{
			string s = o as string;
			if(s != null && string.Compare(s, match, StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Throws when no hops remain and otherwise uses one up. Because the count is passed by
	/// reference, the decrement is seen by every caller sharing the counter.
	/// </summary>
	private static void CheckAndDecrementHops(ref int maxHops)
	{
		if(maxHops <= 0)
		{
			m_logger.Error("The number of hops exceeded the limit");
			throw new ArgumentOutOfRangeException("maxHops", "The number of hops exceeded the limit");
		}
		maxHops--;
	}
	
	/// <summary>
	/// True only when the reply's Response element was in the Outlook response namespace, since
	/// only that fills OutlookData.
	/// </summary>
	private static bool IsOutlookDataReturned(AutodiscoverResponseXml autodiscoverResponse)
	{
		return (autodiscoverResponse != null && autodiscoverResponse.OutlookData != null);
	}
	
	private static bool IsErrorResponseReturned(AutodiscoverResponseXml autodiscoverResponse)
	{
		return (autodiscoverResponse != null && autodiscoverResponse.ErrorResponse != null);
	}
	
	/// <summary>
	/// The request is written straight to the HTTP request stream; no content length is set
	/// beforehand.
	/// </summary>
	private static void SerializeRequest(string emailAddress, Stream requestStream)
	{
		AutodiscoverRequestXml request = AutodiscoverRequestXml.NewRequest(emailAddress);
		
		XmlSerializer serializer = new XmlSerializer(typeof(AutodiscoverRequestXml));
		serializer.Serialize(requestStream, request);
		m_logger.Debug("Finished serializing the xml request to stream");
	}
	
	private static AutodiscoverResponseXml DeserializeResponse(Stream responseStream)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(AutodiscoverResponseXml));
		AutodiscoverResponseXml response = serializer.Deserialize(responseStream) as AutodiscoverResponseXml;
		m_logger.Debug("Finished deserializing the response stream to response xml");
		return response;
	}
	
	/// <summary>
	/// GetComputerSite throws when the computer's site cannot be determined; GetScpUrlList catches
	/// that and skips the site scan.
	/// </summary>
	private static string GetSiteName()
	{
		System.DirectoryServices.ActiveDirectory.ActiveDirectorySite site = System.DirectoryServices.ActiveDirectory.ActiveDirectorySite.GetComputerSite();
		return site.Name;
	}
	
	/// <summary>
	/// Returns false on any exception, including a response that lacks OutlookData, an Account or a
	/// Protocol array. The file name carries a timestamp down to the second.
	/// </summary>
	public static bool WriteExchangeProtocolsToFile(AutodiscoverResponseXml response, string outputDir)
	{
		try
		{
			string file = Path.Combine(outputDir, "ExchangeProtocols" + DateTime.Now.ToString("_MMddyyyyHHmmss") + ".txt");
			using (StreamWriter sw = new StreamWriter(file))
			{
				sw.WriteLine("------------------------------------------");
				sw.WriteLine("   AutoDiscover - Exchange protocols      ");
				sw.WriteLine("------------------------------------------");
				sw.WriteLine();
				// Every protocol element is written as a block of name=value lines followed by a
				// blank line.
				foreach (ProtocolXml protocol in response.OutlookData.Account.Protocol)
				{
					WriteValueToFile(sw, "Type", protocol.Type);
					WriteValueToFile(sw, "ASUrl", protocol.ASUrl);
					WriteValueToFile(sw, "AuthPackage", protocol.AuthPackage);
					WriteValueToFile(sw, "CertPincipalName", protocol.CertPrincipalName);
					WriteValueToFile(sw, "DirectoryPort", protocol.DirectoryPort);
					WriteValueToFile(sw, "FBPublish", protocol.FBPublish);
					WriteValueToFile(sw, "MdbDN", protocol.MdbDN);
					WriteValueToFile(sw, "OABUrl", protocol.OABUrl);
					WriteValueToFile(sw, "OOFUrl", protocol.OOFUrl);
					WriteValueToFile(sw, "Port", protocol.Port);
					WriteValueToFile(sw, "ReferralPort", protocol.ReferralPort);
					WriteValueToFile(sw, "Server", protocol.Server);
					WriteValueToFile(sw, "ServerDN", protocol.ServerDN);
					WriteValueToFile(sw, "ServerVersion", protocol.ServerVersion);
					WriteValueToFile(sw, "SSL", protocol.SSL);
					WriteValueToFile(sw, "TTL", protocol.TTL);
					WriteValueToFile(sw, "UMUrl", protocol.UMUrl);
					sw.WriteLine();
				}
				sw.Close();
			}
			m_logger.Info("Done writing Exchange protocols to file: " + file);
		}
		catch(Exception ex)
		{
			m_logger.Error("Failed to write Exchange protocols to file");
			m_logger.Error(ex);
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Null values are written as "*NULL*". The int fields Port, DirectoryPort and ReferralPort are
	/// never null and print 0 when the element was absent.
	/// </summary>
	private static void WriteValueToFile(StreamWriter file, string name, object value)
	{
		if(value != null)
		{
			file.WriteLine(name + "=" + value.ToString());
		}
		else
		{
			file.WriteLine(name + "= *NULL*");
		}
	}
	
	/// <summary>
	/// Nothing is evaluated unless debug logging is on; when it is,
	/// response.OutlookData.Account.Protocol must all be non-null or the loop throws.
	/// </summary>
	public static void WriteExchangeProtocolsToLog(AutodiscoverResponseXml response)
	{
		if (m_logger.IsDebugEnabled)
		{
			m_logger.Debug("   AutoDiscover response, here is the Exchange protocols dump:");
			foreach (ProtocolXml protocol in response.OutlookData.Account.Protocol)
			{
				m_logger.Debug("\t----------------------");
				m_logger.Debug("\tType: " + protocol.Type);
				m_logger.Debug("\tASUrl: " + protocol.ASUrl);
				m_logger.Debug("\tAuthPackage: " + protocol.AuthPackage);
				m_logger.Debug("\tCertPincipalName: " + protocol.CertPrincipalName);
				m_logger.Debug("\tDirectoryPort: " + protocol.DirectoryPort);
				m_logger.Debug("\tFBPublish: " + protocol.FBPublish);
				m_logger.Debug("\tMdbDN: " + protocol.MdbDN);
				m_logger.Debug("\tOABUrl: " + protocol.OABUrl);
				m_logger.Debug("\tOOFUrl: " + protocol.OOFUrl);
				m_logger.Debug("\tPort: " + protocol.Port);
				m_logger.Debug("\tReferralPort: " + protocol.ReferralPort);
				m_logger.Debug("\tServer: " + protocol.Server);
				m_logger.Debug("\tServerDN: " + protocol.ServerDN);
				m_logger.Debug("\tServerVersion: " + protocol.ServerVersion);
				m_logger.Debug("\tSSL: " + protocol.SSL);
				m_logger.Debug("\tTTL: " + protocol.TTL);
				m_logger.Debug("\tUMUrl: " + protocol.UMUrl);
				m_logger.Debug("\t----------------------");
			}
		}
	}
	
	#region Helper classes that define serializable elements of an AutoDiscover xml request/response
	
	#region Request Xml
	/// <summary>
	/// Root of the POSTed body. NewRequest fills in the address and asks for replies in the Outlook
	/// response schema.
	/// </summary>
	[XmlRootAttribute(Namespace = OutlookRequestNamespace, ElementName = "Autodiscover")]
	public class AutodiscoverRequestXml
	{
		[XmlElementAttribute(IsNullable = false)]
		public RequestXml Request;
		
		public static AutodiscoverRequestXml NewRequest(string address)
		{
			RequestXml request = new RequestXml();
			request.EMailAddress = address;
			request.AcceptableResponseSchema = OutlookResponseNamespace;
			return new AutodiscoverRequestXml { Request = request };
		}
	}
	
	[XmlRootAttribute(Namespace = OutlookRequestNamespace, ElementName = "Request")]
	public class RequestXml
	{
		public string EMailAddress;
		public string AcceptableResponseSchema;
	}
	#endregion
	
	#region Response Xml
	/// <summary>
	/// Both fields map an element named Response and differ only by namespace. The reply's Response
	/// namespace decides which one is filled while the other stays null, and IsOutlookDataReturned
	/// and IsErrorResponseReturned test exactly that.
	/// </summary>
	[XmlRootAttribute(Namespace = AutodiscoverResponseNamespace, ElementName = "Autodiscover")]
	public class AutodiscoverResponseXml
	{
		[XmlElementAttribute(IsNullable = false, Namespace = OutlookResponseNamespace, ElementName = "Response")]
		public OutlookDataXml OutlookData;
		
		[XmlElementAttribute(IsNullable = false, Namespace = AutodiscoverResponseNamespace, ElementName = "Response")]
		public ErrorResponseXml ErrorResponse;
	}
	
	[XmlRootAttribute(Namespace = OutlookResponseNamespace, ElementName = "Response")]
	public class OutlookDataXml
	{
		public UserXml User;
		public AccountXml Account;
	}
	
	[XmlRootAttribute(Namespace=OutlookResponseNamespace, ElementName="User")] 
	public class UserXml
	{
		public string DisplayName;
		public string LegacyDN;
		public string DeploymentId;
	} 
	
	/// <summary>
	/// Action and RedirectAddr drive the address redirect in DiscoverTryUrls, and Protocol collects
	/// every repeated Protocol child element into one array.
	/// </summary>
	[XmlRootAttribute(Namespace=OutlookResponseNamespace, ElementName="Account")]
	public class AccountXml
	{
		public string AccountType;
		public string Action;
		public string RedirectAddr;
		[XmlElementAttribute()]
		public ProtocolXml[] Protocol;
		public string SSL;
		public string AuthPackage;
	}
	
	/// <summary>
	/// Child elements with no matching field are kept in OtherXml, so unknown protocol settings
	/// survive deserialization instead of being dropped.
	/// </summary>
	[XmlRootAttribute(Namespace=OutlookResponseNamespace, ElementName="Protocol")]
	public class ProtocolXml
	{
		public string Type;
		public string Server;
		public string ServerDN;
		public string ServerVersion;
		public string MdbDN;
		public string ASUrl;
		public string OOFUrl;
		public string OABUrl;
		public string UMUrl;
		public int Port;
		public int DirectoryPort;
		public int ReferralPort;
		public string FBPublish;
		public string SSL;
		public string TTL;
		public string AuthPackage;
		public string CertPrincipalName;
		[XmlAnyElementAttribute()]
		public object[] OtherXml;
	}
	
	[XmlRootAttribute(Namespace = AutodiscoverResponseNamespace, ElementName = "Response")]
	public class ErrorResponseXml
	{
		public ErrorXml Error;
	}
	
	[XmlRootAttribute(Namespace = AutodiscoverResponseNamespace, ElementName = "Error")]
	public class ErrorXml
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create this type while
		/// deserializing.
		/// </summary>
		public ErrorXml()
		{
		}
		
		/// <summary>
		/// Time and Id are read from attributes on the Error element, while ErrorCode, Message and
		/// DebugData come from its child elements.
		/// </summary>
		[XmlAttribute]
		public string Time;
		
		[XmlAttribute]
		public string Id;
		
		public string ErrorCode;
		
		public string Message;
		
		public string DebugData;
	}
	#endregion
	#endregion
}
}
