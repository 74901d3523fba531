/*
 * Holds an RSA private key and uses it to decrypt PKCS#1 key-exchange data read as base64 text
 * from a stream. The key comes as an XML string, either passed in or fetched from the registration
 * component using the recovery options' username and password. LoadPrivateKey parses that XML into
 * RSAParameters and imports them into m_RSA, which DecryptStream, Clear and Dispose share.
 * DecryptStream logs read, base64 and decryption failures and returns null for them instead of
 * throwing.
 */
namespace TELLERA.Recovery.Archive {
  using System;
  using System.IO;
  using System.Linq;
  using System.Security.Cryptography;
  using System.Xml;
  using log4net;

  /// <summary>
  /// Class to encapsulate RSA private key for TELLERA Archive secure communication
  /// </summary>
  public class RSAPrivateKey : IDisposable {
    protected static readonly ILog s_logger = LogManager.GetLogger(typeof(RSAPrivateKey));

    /// <summary>
    /// RSA crypto for encryption/decryption
    /// </summary>
    private RSACryptoServiceProvider m_RSA;

    /// <summary>
    /// Makes Dispose run its cleanup once; later calls return at once.
    /// </summary>
    private bool m_isDisposed;

    public RSAPrivateKey() {
      LoadPrivateKey();
    }

    public RSAPrivateKey(string privatekey) {
      LoadPrivateKey(privatekey);
    }

    public void Clear() {
      m_RSA.Clear();
    }

    /// <summary>
    /// Disposing the StreamReader also closes inStream, so the caller cannot read it afterwards.
    /// </summary>
    public byte[] DecryptStream(Stream inStream) {
      Byte[] symKeyBytes = null;
      try {
        using(TextReader tr = new StreamReader(inStream)) {
          String text = tr.ReadToEnd();
          text = text.Replace("\n", String.Empty);

          Byte[] encryptedBytes = Convert.FromBase64String(text);

          try {
            // The deformatter removes PKCS#1 v1.5 padding with m_RSA's private key, and the
            // recovered key bytes are returned.
            RSAPKCS1KeyExchangeDeformatter def = new RSAPKCS1KeyExchangeDeformatter(m_RSA);
            symKeyBytes = def.DecryptKeyExchange(encryptedBytes);
          } catch(Exception ex) {
            s_logger.Warn("Unable to decrypt the stream.", ex);
            symKeyBytes = null;
          }
        }
      } catch(Exception ex) {
        s_logger.Warn("Unable to read the input stream ", ex);
        symKeyBytes = null;
      }

      return symKeyBytes;
    }

    /**
     * Load the private key from configuration
     */
    void LoadPrivateKey() {
      // Any failure here, such as a failed registration lookup, propagates out of the
      // parameterless constructor.
      TELLERA.Components.Registration.RegistrationComponent rc = RecoveryContext.Instance.Components.registrationComponent;
      String username = RecoveryContext.Instance.Options.Username;
      String password = RecoveryContext.Instance.Options.Password;
      String key = rc.getPrivateXmlKey(username, password);
      LoadPrivateKey(key);
    }

    /**
     * Load the private key using the supplied key as a string
     */
    void LoadPrivateKey(String privateXmlKey) {
      String mod = String.Empty;
      String priv = String.Empty;
      String pub = String.Empty;
      String primep = String.Empty;
      String primeq = String.Empty;
      String primepExp = String.Empty;
      String primeqExp = String.Empty;
      String coef = String.Empty;

      StringReader stringReader = null;
      XmlTextReader reader = null;

      try {
        stringReader = new StringReader(privateXmlKey);
        reader = new XmlTextReader(stringReader);
        // A null resolver stops the reader from fetching external DTDs or entities named in the
        // key XML.
        reader.XmlResolver = null;

        // For each matching element the reader moves one node further and takes its Value, so
        // <Modulus>abc</Modulus> yields "abc". Any element not found leaves its variable as
        // String.Empty.
        while(reader.Read()) {
          if(reader.NodeType == XmlNodeType.Element) {
            if(reader.Name == "Modulus") {
              reader.Read();
              mod = reader.Value;
            } else if(reader.Name == "ExponentPrivate") {
              reader.Read();
              priv = reader.Value;
            } else if(reader.Name == "Exponent") {
              reader.Read();
              pub = reader.Value;
            } else if(reader.Name == "PrimeP") {
              reader.Read();
              primep = reader.Value;
            } else if(reader.Name == "PrimeQ") {
              reader.Read();
              primeq = reader.Value;
            } else if(reader.Name == "ExponentPrimeP") {
              reader.Read();
              primepExp = reader.Value;
            } else if(reader.Name == "ExponentPrimeQ") {
              reader.Read();
              primeqExp = reader.Value;
            } else if(reader.Name == "Coefficient") {
              reader.Read();
              coef = reader.Value;
            }
          }
        }

        RSAParameters rsaparameters;
        rsaparameters = new RSAParameters();
        // Each value is base64-decoded; ExponentPrivate becomes D and Coefficient becomes
        // InverseQ. Malformed base64 throws FormatException out of the constructor.
        rsaparameters.Modulus = System.Convert.FromBase64String(mod);
        rsaparameters.Exponent = System.Convert.FromBase64String(pub);
        rsaparameters.D = System.Convert.FromBase64String(priv);
        rsaparameters.P = System.Convert.FromBase64String(primep);
        rsaparameters.Q = System.Convert.FromBase64String(primeq);
        rsaparameters.DP = System.Convert.FromBase64String(primepExp);
        rsaparameters.DQ = System.Convert.FromBase64String(primeqExp);
        rsaparameters.InverseQ = System.Convert.FromBase64String(coef);

        m_RSA = new RSACryptoServiceProvider();
        m_RSA.ImportParameters(rsaparameters);
      } finally {
        // The readers are closed even when parsing or import throws, and the exception still
        // propagates.
        if(reader != null)
          reader.Close();
        if(stringReader != null) {
          stringReader.Close();
          stringReader.Dispose();
        }

        // This drops the local references only; the immutable string contents stay in memory until
        // collected.
        mod = null;
        priv = null;
        pub = null;
        primep = null;
        primeq = null;
        primepExp = null;
        primeqExp = null;
        coef = null;
      }
    }

    #region IDisposable Members

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// When called from the finalizer, isDisposing is false, so m_RSA, a managed object that may
    /// already be finalized, is not touched.
    /// </summary>
    protected virtual void Dispose(bool isDisposing) {
      if(m_isDisposed) {
        return;
      }

      if(isDisposing) {
        m_RSA.Clear();
        m_RSA = null;
      }
      m_isDisposed = true;
    }

    ~RSAPrivateKey() {
      Dispose(false);
    }

    #endregion
  }
}
