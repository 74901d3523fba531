using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using log4net;

namespace TELLERA.Components.Valdera
{
    /// <summary>
    /// This is a class to hold the vault box registration information of a customer.
    /// </summary>
    public class CustomerVaultBoxInformation
    {
        /// <summary>
        /// Public static that has an invalid customer.
        /// </summary>
        public const int m_InvalidCustomer = -1;

        /// <summary>
        /// Logger for this class.
        /// </summary>
        private readonly ILog m_logger = LogManager.GetLogger(typeof(CustomerVaultBoxInformation));

        /// <summary>
        /// The registration key.
        /// </summary>
        private string m_registrationKey;

        /// <summary>
        /// The public key in XML format.
        /// </summary>
        private string m_publicKeyXML;

        /// <summary>
        /// The Customer ID.
        /// </summary>
        private int m_customerID;


        /// <summary>
        /// The RSA key parameters.
        /// </summary>
        private RSAParameters m_RSAKeyInfo = new RSAParameters();

        /// <summary>
        /// The RSA for this machine for customer.
        /// </summary>
        private RSACryptoServiceProvider m_RSA = new RSACryptoServiceProvider();

        /// <summary>
        /// The key exchange formatter for the RSA.
        /// </summary>
        private RSAOAEPKeyExchangeFormatter m_keyFormatter;

        /// <summary>
        /// Only holds the customer's public key when the three-argument constructor parsed it.
        /// Otherwise the provider has no imported key.
        /// </summary>
        public RSACryptoServiceProvider RSA
        {
            get { return m_RSA; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="regKey">registration key.</param>
        /// <param name="publicKey">public key in XML format.</param>
        /// <param name="custID">The customer id.</param>
        public CustomerVaultBoxInformation(string regKey, string publicKey, int custID)
        {
            m_registrationKey = regKey;
            m_publicKeyXML = publicKey;
            m_customerID = custID;

            // UseEncryption reads PublicKeyXML, so m_publicKeyXML must be assigned before this
            // check.
            if (UseEncryption)
            {

                m_RSAKeyInfo.Modulus = null;
                m_RSAKeyInfo.Exponent = null;
                // Replaces the provider made by the field initializer, so only this provider
                // receives the imported key.
                m_RSA = new RSACryptoServiceProvider();
                m_RSA.KeySize = 512;

                m_keyFormatter = new RSAOAEPKeyExchangeFormatter(m_RSA);

                // A parse failure is logged and the constructor throws, so no instance reports
                // encryption without an imported key.
                if (!ReadPublicKeyFromXML(m_publicKeyXML))
                {
                    m_logger.Error("Could not parse XML for customer " + custID);
                    throw new CryptographicException("Could not parse public key XML for customer.");
                }

                // IDs of 0 or below, such as InvalidCustomer (-1), are kept out of the log text.
                if (custID > 0)
                {
                    m_logger.Info("Successfully processed public key file for customer " + custID + ".");
                }
                else
                {
                    m_logger.Info("Successfully processed public key file for customer.");
                }
            }
            else
            {
                if (custID > 0)
                {
                    m_logger.Info("Transport encryption in use for customer " + custID + ".");
                }
                else
                {
                    m_logger.Info("Transport encryption in use for customer.");
                }
            }
        }

        /// <summary>
        /// No public key is kept, so UseEncryption is always false for these instances and RSA
        /// holds no imported key.
        /// </summary>
        public CustomerVaultBoxInformation(string regKey, int custID)
        {
            m_registrationKey = regKey;
            m_customerID = custID;

            if (custID > 0)
            {
                m_logger.Info("Transport encryption in use for customer " + custID + ".");
            }
            else
            {
                m_logger.Info("Transport encryption in use for customer.");
            }
        }


        public static int InvalidCustomer
        {
            get
            {
                return m_InvalidCustomer;
            }
        }

        /// <summary>
        /// Reads the public key from an XML
        /// </summary>
        /// <param name="publicKeyXML">XML string to parse.</param>
        private bool ReadPublicKeyFromXML(string publicKeyXML)
        {
            // Any exception, such as malformed XML or invalid base64, is logged at Debug level and
            // turned into a false result.
            try
            {
                string modulous = "";
                string exponent = "";
                StringReader stringReader = null;
                XmlTextReader reader = null;
                try
                {
                    stringReader = new StringReader(publicKeyXML);
                    reader = new XmlTextReader(stringReader);
                    // With no resolver, the reader does not fetch external resources referenced by
                    // the XML.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Takes the node right after the start tag. Names match
                            // case-sensitively, and if an element repeats, the last one wins. An
                            // empty element yields "", which the check below rejects.
                            if (reader.Name == "Modulus")
                            {
                                reader.Read();
                                modulous = reader.Value;
                            }
                            else if (reader.Name == "Exponent")
                            {
                                reader.Read();
                                exponent = reader.Value;
                            }
                        }
                    }

                    // Both parts must be present, or no key is imported.
                    if (modulous.Equals("") ||
                        exponent.Equals(""))
                    {
                        m_logger.Error
                            ("Modulous is [" + modulous +
                             "] Exponent is [" + exponent + "]");
                        return false;
                    }
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                }

                // Base64 decoding runs after the reader is closed. A FormatException here goes to
                // the outer catch.
                m_RSAKeyInfo.Modulus = Convert.FromBase64String(modulous);
                m_RSAKeyInfo.Exponent = Convert.FromBase64String(exponent);
                m_RSA.ImportParameters(m_RSAKeyInfo);
                return true;
            }
            catch (Exception m)
            {
                m_logger.Debug("Exception occurred getting public XML key.", m);
                return false;
            }
        }

        /** 
	     * This method returns the registration key.
	     */
        public string RegistrationKey
        {
            get
            {
                return m_registrationKey;
            }
        }

        /**
         * Returns the public key in XML
         */
        public string PublicKeyXML
        {
            get
            {
                return m_publicKeyXML;
            }
        }


        /**
         * This method returns if we are going to use encryption
         */
        public bool UseEncryption
        {
            get
            {
                // Encryption is on exactly when a public key string was supplied. An empty string
                // still counts as on.
                return (PublicKeyXML != null);
            }
        }
        /**
         * This method returns the customer's ID for this registration info.
        */
        public int CustomerID
        {
            get
            {
                return m_customerID;
            }
        }
    }
}
